// Plays the host program's part and no more: loads the step dimming plug-in, connects it to a
// stand-in driver and runs a read, a save, a write and a load with the values given on the
// command line:
// <enabled> <mode> <bi-level> <tri-level line 1> <tri-level line 2>
using System;
using System.Linq;
using FeatureGenerics;
using FeatureGenerics.DataHandler;
using FeatureGenerics.Interfaces;
using FeatureGenerics.Scripts;
using FeatureGenerics.ViewModel;
using FeatureStepDimming;
using NetworkLayout;
using Utility;

// Each of the three levels gets the limits 1 to 100 and an enabled byte is reported, so every
// level typed on the command line from 1 to 100 passes the save check.
var driver = new StandInDriver(1)
{
    BiMinDimLevel = 1,
    BiMaxDimLevel = 100,
    TriLine1MinDimLevel = 1,
    TriLine1MaxDimLevel = 100,
    TriLine2MinDimLevel = 1,
    TriLine2MaxDimLevel = 100,
    StepDimmingHasEnabled = true
};
byte[] bank = driver.MemoryBanks[MemBanks.ApplicationDimMemBank] = new byte[8];

IFeaturePlugin plugin = new FeatureStepDimming.FeatureStepDimming();
FeatureScript script = plugin.GetScript(StringTable.br(18852), new StandInCommunicationManager(driver));
var model = (StepDimmingViewModel)plugin.GetViewModel(1);
plugin.InitializeViewModel(driver, model);
FeatureDataHandlerBase handler = plugin.GetDataHandler(model);
// Setting the script also subscribes the handler to the script's read event, so it has to come
// before any queue is run.
handler.Script = script;
// One node serves both directions, so the read-back after the write sees the bytes just written.
handler.ReadNode = handler.WriteNode = new NetworkNode(driver.Address);
string error = null;
handler.ErrorMessage += (message, details) => error = message;

// Reads land in handler.TempModel and leave the model untouched.
Read();
Print("read from the device", handler.TempModel);

// Fewer than five arguments or unparsable text throw here. A level above 255 overflows the byte
// parse.
model.FeatureEnabled = bool.Parse(args[0]);
model.Mode.Value = byte.Parse(args[1]);
model.BiLevelActiveDimLevel.Value = byte.Parse(args[2]);
model.TriLevelLine1ActiveDimLevel.Value = byte.Parse(args[3]);
model.TriLevelLine2ActiveDimLevel.Value = byte.Parse(args[4]);

// A level outside the driver's limits makes this report an error and return no items, which the
// check below turns into exit code 1.
FeatureData data = ((IFileDataHandler)handler).GetFeatureData(true);
if (error != null)
{
    Console.WriteLine(error);
    return 1;
}
Console.WriteLine("saved: " + string.Join(" ", data.ItemData.Values.Select(item => $"{item.ItemName}={item.FeatureData.Rows[0][0]}")));

// These only queue actions, and the bank is unchanged until RunQueue runs them in order.
handler.WriteEnabled();
handler.WriteConfiguration();
script.RunQueue();
Console.WriteLine($"bank {MemBanks.ApplicationDimMemBank} after the write: {string.Join(" ", bank)}");

Read();
Console.WriteLine($"read back equals the model: {model.EqualsViewModelFromDevice(handler.TempModel, true, true)}");

// SetFeatureData returns a separate validated model holding the saved values, and Copy moves them
// into the live model.
model.Copy(((IFileDataHandler)handler).SetFeatureData(data, true, true));
Print("loaded into the model", model);
return 0;

// Queues both reads and runs them. After each read the script raises its read event, which the
// handler uses to fill TempModel.
void Read()
{
    handler.ReadEnabled();
    handler.ReadConfiguration();
    script.RunQueue();
}

static void Print(string what, FeatureViewModel viewModel)
{
    var values = (StepDimmingViewModelData)viewModel;
    Console.WriteLine($"{what}: enabled {values.FeatureEnabled}, mode {values.Mode.Value}, levels {values.BiLevelActiveDimLevel.Value} {values.TriLevelLine1ActiveDimLevel.Value} {values.TriLevelLine2ActiveDimLevel.Value}");
}

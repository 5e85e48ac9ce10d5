using FeatureGenerics.DataHandler;
using FeatureGenerics.Scripts;
using NetworkLayout;
using Utility;
using Xunit;

namespace FeatureStepDimming.Tests
{
    /// <summary>
    /// Reads from and writes to stand-in drivers, with the queue run as the host runs it.
    /// </summary>
    public class DeviceTests
    {
        private const int Enabled = (int)MemoryOffsetScalable.StepDimming.Enabled;
        private const int Mode = (int)MemoryOffsetScalable.StepDimming.Mode;
        private const int LockByte = 2;

        private readonly FeatureStepDimming _plugin = new FeatureStepDimming();

        /// <summary>
        /// The bank is Mode + 4 = 8 bytes long: the enabled byte at 3, then mode and the three
        /// levels at 4 to 7. The lock byte at 2 stays zero, so every bank starts locked.
        /// </summary>
        private static StandInDriver Driver(int address, byte enabled, byte mode, byte biLevel, byte triLevelLine1, byte triLevelLine2, bool hasEnabled = true)
        {
            StandInDriver driver = PluginTests.Device(address, hasEnabled);
            byte[] bank = new byte[Mode + 4];
            bank[Enabled] = enabled;
            new[] { mode, biLevel, triLevelLine1, triLevelLine2 }.CopyTo(bank, Mode);
            driver.MemoryBanks[MemBanks.ApplicationDimMemBank] = bank;
            return driver;
        }

        /// <summary>
        /// Limits come from the read driver. Both drivers share one communication manager keyed by
        /// address, so two distinct drivers need distinct addresses.
        /// </summary>
        private (FeatureDataHandlerBase Handler, FeatureScript Script) Connect(StandInDriver readDriver, StandInDriver writeDriver)
        {
            FeatureScript script = _plugin.GetScript(StringTable.br(18852), new StandInCommunicationManager(readDriver, writeDriver));
            var model = (StepDimmingViewModel)_plugin.GetViewModel(1);
            _plugin.InitializeViewModel(readDriver, model);
            FeatureDataHandlerBase handler = _plugin.GetDataHandler(model);
            handler.Script = script;
            handler.ReadNode = new NetworkNode(readDriver.Address);
            handler.WriteNode = new NetworkNode(writeDriver.Address);
            return (handler, script);
        }

        [Fact]
        public void ReadLandsTheBankBytesInTheTempModel()
        {
            // The read driver's enabled byte is 2, and the later equality with a model set to
            // enabled shows it reads as enabled.
            var (handler, script) = Connect(Driver(1, 2, 1, 30, 70, 45), Driver(2, 0, 0, 1, 1, 1));
            // Cleared first, so the test shows that the read sets the enabled state.
            handler.TempModel.FeatureEnabled = false;

            handler.ReadEnabled();
            handler.ReadConfiguration();
            // Before the queue runs, the temp model still holds the default bi-level value 8.
            Assert.Equal(8, ((StepDimmingViewModelData)handler.TempModel).BiLevelActiveDimLevel.Value);
            script.RunQueue();

            var model = (StepDimmingViewModelData)handler.Model;
            // Differs because the model still has its defaults: mode 0 and levels 8, 9, 10.
            Assert.False(model.EqualsViewModelFromDevice(handler.TempModel, true, true));
            PluginTests.Set(model, true, 1, 30, 70, 45);
            Assert.True(model.EqualsViewModelFromDevice(handler.TempModel, true, true));
        }

        [Fact]
        public void WriteLandsTheModelInTheBankAndLocksItAgain()
        {
            StandInDriver target = Driver(2, 1, 1, 50, 50, 50);
            var (handler, script) = Connect(Driver(1, 0, 0, 1, 1, 1), target);
            PluginTests.Set((StepDimmingViewModelData)handler.Model, false, 0, 10, 20, 30);

            handler.WriteEnabled();
            handler.WriteConfiguration();
            // Still the target's old enabled byte, because the queued writes have not run yet.
            Assert.Equal(1, target.MemoryBanks[MemBanks.ApplicationDimMemBank][Enabled]);
            script.RunQueue();

            // Bytes 3 to 7 after the write: 0 for disabled, mode 0, then the three levels. The
            // target's bank started locked, so the write went through an unlock.
            Assert.Equal(new byte[] { 0, 0, 10, 20, 30 }, target.MemoryBanks[MemBanks.ApplicationDimMemBank][Enabled..]);
            Assert.NotEqual(0x55, target.MemoryBanks[MemBanks.ApplicationDimMemBank][LockByte]);
        }

        [Fact]
        public void ADeviceWithoutAnEnabledByteHasNoneReadOrWritten()
        {
            // The enabled byte 7 is not one the plug-in would write for a boolean, so finding it
            // unchanged afterwards shows it was never written.
            StandInDriver driver = Driver(1, 7, 1, 30, 70, 45, hasEnabled: false);
            var (handler, script) = Connect(driver, driver);
            PluginTests.Set((StepDimmingViewModelData)handler.Model, false, 0, 10, 20, 30);

            handler.ReadEnabled();
            handler.ReadConfiguration();
            script.RunQueue();
            Assert.Equal(70, ((StepDimmingViewModelData)handler.TempModel).TriLevelLine1ActiveDimLevel.Value);

            handler.WriteEnabled();
            handler.WriteConfiguration();
            script.RunQueue();
            Assert.Equal(new byte[] { 7, 0, 10, 20, 30 }, driver.MemoryBanks[MemBanks.ApplicationDimMemBank][Enabled..]);
        }
    }
}

/*
 * Maps step-dimming settings onto one memory bank of a network node. Reads pass a callback that
 * appends the returned bytes as rows to per-setting FeatureData tables. Writes unlock the bank,
 * write bytes at the setting's offset, then lock it again. The enabled flag is one byte, and mode
 * plus three dim levels are four consecutive bytes starting at the Mode offset.
 */
using CommLayer;
using DeviceLayerInterface;
using FeatureGenerics;
using NetworkLayout;
using System.Collections.Generic;
using CommLayerInterface;
using Utility;

internal class StepDimmingController : StepDimmingScript
{
    public StepDimmingController(ICommunicationManager commManager) : base(commManager)
    {

    }

    /// <summary>
    /// Only ApplicationDimMemBank is reported as used.
    /// </summary>
    public override List<ushort> UsedMemoryBanks()
    {
        return new List<ushort>() {MemBanks.ApplicationDimMemBank};
    }

    protected override void ReadEnabled(NetworkNode node)
    {
        ReadMemoryBank(MemBanks.ApplicationDimMemBank, (byte)MemoryOffsetScalable.StepDimming.Enabled, sizeof(byte), ProcessEnabledRead, node);
    }

    private void ProcessEnabledRead(CommunicationMessage message)
    {
        // Any nonzero byte counts as enabled, so 0x02 gives true.
        FeatureData[Utility.FeatureSet.StepDimming.Enabled].Rows.Add((message.Data[0] >= 1));
    }
    

    protected override void WriteEnabled(bool enabled, NetworkNode node)
    {
        byte selected = (byte)(enabled ? 1 : 0);

        // The single write sits between unlock and lock, the same order WriteDimLevels uses.
        UnlockMemoryBank(MemBanks.ApplicationDimMemBank,  node);
        WriteMemoryBank(MemBanks.ApplicationDimMemBank, (byte) MemoryOffsetScalable.StepDimming.Enabled, new[] {selected}, node);
        LockMemoryBank(MemBanks.ApplicationDimMemBank, node);
    }

    protected override void ReadDimLevels(NetworkNode node)
    {
        ReadMemoryBank(MemBanks.ApplicationDimMemBank, (byte) MemoryOffsetScalable.StepDimming.Mode, 4, ProcessDimLevelsRead, node);
    }

    /// <summary>
    /// values must hold all four keys, or the dictionary indexer throws KeyNotFoundException.
    /// </summary>
    protected override void WriteDimLevels(Dictionary<string,byte> values, NetworkNode node)
    {
        //Make a byte array of the values to write to the memory bank
        byte[] passedValues = new[] {values[Utility.FeatureSet.StepDimming.Mode], values[Utility.FeatureSet.StepDimming.BiLevelActiveDimLevel], values[Utility.FeatureSet.StepDimming.TriLevelLine1ActiveDimLevel], values[Utility.FeatureSet.StepDimming.TriLevelLine2ActiveDimLevel]};
        // Unlock the memory bank, write and lock it back
        UnlockMemoryBank(MemBanks.ApplicationDimMemBank, node);
        WriteMemoryBank(MemBanks.ApplicationDimMemBank, (byte) MemoryOffsetScalable.StepDimming.Mode, passedValues, node);
        LockMemoryBank(MemBanks.ApplicationDimMemBank, node);
    }

    private void ProcessDimLevelsRead(CommunicationMessage message)
    {
        // Expects at least four bytes in message.Data, in the order WriteDimLevels writes them.
        FeatureData[Utility.FeatureSet.StepDimming.Mode].Rows.Add(message.Data[0]);
        FeatureData[Utility.FeatureSet.StepDimming.BiLevelActiveDimLevel].Rows.Add(message.Data[1]);
        FeatureData[Utility.FeatureSet.StepDimming.TriLevelLine1ActiveDimLevel].Rows.Add(message.Data[2]);
        FeatureData[Utility.FeatureSet.StepDimming.TriLevelLine2ActiveDimLevel].Rows.Add(message.Data[3]);
    }

}

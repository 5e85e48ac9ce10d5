// Stands in for a lighting driver on the bus: it keeps memory banks of bytes as IEC 62386-102
// drivers do and reports its step dimming properties. It is not a driver and sends nothing.
using System;
using System.Collections.Generic;
using DeviceLayerInterface.FeatureProperties;

public class StandInDriver : IPropertiesStepDimming
{
    private const byte LockByteOffset = 2;
    private const byte Unlocked = 0x55;

    public StandInDriver(int address)
    {
        Address = address;
    }

    public int Address { get; }

    /// <summary>
    /// The bytes of each memory bank by its number; bank 0 is read-only.
    /// </summary>
    public Dictionary<ushort, byte[]> MemoryBanks { get; } = new Dictionary<ushort, byte[]>();

    public int? BiMinDimLevel { get; set; }
    public int? BiMaxDimLevel { get; set; }
    public int? TriLine1MinDimLevel { get; set; }
    public int? TriLine1MaxDimLevel { get; set; }
    public int? TriLine2MinDimLevel { get; set; }
    public int? TriLine2MaxDimLevel { get; set; }
    public bool? StepDimmingHasEnabled { get; set; }

    public byte[] ReadMemoryBank(ushort memoryBank, byte offset, int length)
    {
        return MemoryBanks[memoryBank].AsSpan(offset, length).ToArray();
    }

    /// <summary>
    /// The lock byte can always be written; the other bytes only while it holds 0x55.
    /// </summary>
    public void WriteMemoryBank(ushort memoryBank, byte offset, byte[] data)
    {
        byte[] bytes = MemoryBanks[memoryBank];
        bool lockByteOnly = offset == LockByteOffset && data.Length == 1;
        if (memoryBank == 0 || (!lockByteOnly && bytes[LockByteOffset] != Unlocked))
        {
            throw new InvalidOperationException($"Memory bank {memoryBank} of the driver at {Address} refuses the write: it is locked.");
        }
        data.CopyTo(bytes, offset);
    }
}

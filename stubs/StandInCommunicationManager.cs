// Stands in for the host's communication manager: it routes each memory bank call, by the node's
// address, to the stand-in driver there.
using System.Collections.Generic;
using CommLayer;
using NetworkLayout;

public class StandInCommunicationManager : ICommunicationManager
{
    private readonly Dictionary<int, StandInDriver> _drivers = new Dictionary<int, StandInDriver>();

    public StandInCommunicationManager(params StandInDriver[] drivers)
    {
        foreach (StandInDriver driver in drivers)
        {
            _drivers[driver.Address] = driver;
        }
    }

    public byte[] ReadMemoryBank(NetworkNode node, ushort memoryBank, byte offset, int length)
    {
        return _drivers[node.Address].ReadMemoryBank(memoryBank, offset, length);
    }

    public void WriteMemoryBank(NetworkNode node, ushort memoryBank, byte offset, byte[] data)
    {
        _drivers[node.Address].WriteMemoryBank(memoryBank, offset, data);
    }
}

// Stands in for the host program's framework (CommLayer, CommLayerInterface, NetworkLayout): only
// the members the step dimming plug-in calls.
using NetworkLayout;

namespace CommLayer
{
    /// <summary>
    /// Handed in by the host: memory bank access on a node of the bus.
    /// </summary>
    public interface ICommunicationManager
    {
        byte[] ReadMemoryBank(NetworkNode node, ushort memoryBank, byte offset, int length);
        void WriteMemoryBank(NetworkNode node, ushort memoryBank, byte offset, byte[] data);
    }
}

namespace CommLayerInterface
{
    public class CommunicationMessage
    {
        public byte[] Data { get; set; }
    }
}

namespace NetworkLayout
{
    /// <summary>
    /// A device's address on the bus.
    /// </summary>
    public class NetworkNode
    {
        public NetworkNode(int address)
        {
            Address = address;
        }

        public int Address { get; }
    }
}

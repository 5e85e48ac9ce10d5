// Stands in for the host program's framework (FeatureGenerics.Scripts): only the members the step
// dimming plug-in calls.
using System;
using System.Collections.Generic;
using System.Data;
using CommLayer;
using CommLayerInterface;
using NetworkLayout;
using Utility.Protocol.Enum;

namespace FeatureGenerics.Scripts
{
    /// <summary>
    /// A feature's device access: actions are queued and run when the host runs the queue; memory
    /// banks are reached through the host's communication manager.
    /// </summary>
    public abstract class FeatureScript
    {
        // Memory banks as IEC 62386-102 has them: the lock byte at offset 2, 0x55 unlocks.
        private const byte LockByteOffset = 2;
        private const byte Unlocked = 0x55;
        private const byte Locked = 0x00;

        private readonly ICommunicationManager _commManager;
        private readonly Queue<(Action Action, string Name, ReadWriteStatus Status)> _queue = new Queue<(Action, string, ReadWriteStatus)>();

        protected FeatureScript(ICommunicationManager commManager, object specialParameters)
        {
            _commManager = commManager;
        }

        /// <summary>
        /// Raised with the queued name after a read action has run.
        /// </summary>
        public event Action<string> FeatureDataRead;

        public Dictionary<string, DataTable> FeatureData { get; } = new Dictionary<string, DataTable>();

        public DataTable GetData(string name)
        {
            return FeatureData[name];
        }

        public virtual List<ushort> UsedMemoryBanks()
        {
            return new List<ushort>();
        }

        /// <summary>
        /// The host's part: runs the queued actions in the order they were queued.
        /// </summary>
        public void RunQueue()
        {
            while (_queue.Count > 0)
            {
                var queued = _queue.Dequeue();
                queued.Action();
                if (queued.Status == ReadWriteStatus.Read)
                {
                    FeatureDataRead?.Invoke(queued.Name);
                }
            }
        }

        protected void QueueAction(Action action, string name, ReadWriteStatus status, NetworkNode node)
        {
            _queue.Enqueue((action, name, status));
        }

        protected void ReadMemoryBank(ushort memoryBank, byte offset, int length, Action<CommunicationMessage> callback, NetworkNode node)
        {
            callback(new CommunicationMessage { Data = _commManager.ReadMemoryBank(node, memoryBank, offset, length) });
        }

        protected void WriteMemoryBank(ushort memoryBank, byte offset, byte[] data, NetworkNode node)
        {
            _commManager.WriteMemoryBank(node, memoryBank, offset, data);
        }

        protected void UnlockMemoryBank(ushort memoryBank, NetworkNode node)
        {
            WriteMemoryBank(memoryBank, LockByteOffset, new[] { Unlocked }, node);
        }

        protected void LockMemoryBank(ushort memoryBank, NetworkNode node)
        {
            WriteMemoryBank(memoryBank, LockByteOffset, new[] { Locked }, node);
        }
    }
}

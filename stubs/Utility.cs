// Stands in for the host program's framework (Utility): only the members the step dimming plug-in
// calls.
namespace Utility
{
    public static class FeatureSet
    {
        /// <summary>
        /// Parameter names match the keys of the plug-in's Strings resource.
        /// </summary>
        public static class StepDimming
        {
            public const string FeatureId = "StepDimming";
            public const string ShortName = "Step Dimming";
            public const string Enabled = "Enabled";
            public const string Mode = "Mode";
            public const string BiLevelActiveDimLevel = "BiLevelActiveDimLevel";
            public const string TriLevelLine1ActiveDimLevel = "TriLevelLine1ActiveDimLevel";
            public const string TriLevelLine2ActiveDimLevel = "TriLevelLine2ActiveDimLevel";
            public const string Values = "Values";
        }
    }

    public static class MemBanks
    {
        public const ushort ApplicationDimMemBank = 1;
    }

    public static class MemoryOffsetScalable
    {
        /// <summary>
        /// Mode to Mode + 3 hold the mode and the three dim levels; offset 2 is the bank's lock byte.
        /// </summary>
        public enum StepDimming : byte
        {
            Enabled = 3,
            Mode = 4
        }
    }
}

namespace Utility.Protocol.Enum
{
    public enum ReadWriteStatus
    {
        Read,
        Write
    }
}

// Stands in for the host program's framework (DeviceLayerInterface): only the members the step
// dimming plug-in calls.
namespace DeviceLayerInterface
{
    public interface IDeviceProperties
    {
    }
}

namespace DeviceLayerInterface.FeatureProperties
{
    /// <summary>
    /// The step dimming limits a device reports; null where it reports none.
    /// </summary>
    public interface IPropertiesStepDimming : IDeviceProperties
    {
        int? BiMinDimLevel { get; }
        int? BiMaxDimLevel { get; }
        int? TriLine1MinDimLevel { get; }
        int? TriLine1MaxDimLevel { get; }
        int? TriLine2MinDimLevel { get; }
        int? TriLine2MaxDimLevel { get; }
        bool? StepDimmingHasEnabled { get; }
    }
}

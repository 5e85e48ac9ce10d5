/*
 * Applies device-reported limits to a step dimming view model. The public entry point checks the
 * model, narrows the properties to IPropertiesStepDimming, and passes both to a private overload.
 * That overload copies each reported minimum, maximum and HasEnabled value that is present. Absent
 * values leave the model's current settings, such as its Reset defaults, unchanged.
 */
using DeviceLayerInterface;
using DeviceLayerInterface.FeatureProperties;
using FeatureGenerics;
using FeatureGenerics.ViewModel;
using FeatureStepDimming;
using System;

internal static class StepDimmingPropertyBinder
{
    internal static void ValidateAndApply(IDeviceProperties properties, FeatureViewModel model)
    {
        // A null model throws ArgumentException, while a model of another type throws
        // InvalidCastException with its FeatureId in the message.
        if (model == null)
        {
            throw new ArgumentException(FeatureGenericStrings.Validator_ViewModelIsNull);
        }

        if ((model as StepDimmingViewModelData) == null)
        {
            throw new InvalidCastException(String.Format(FeatureGenericStrings.Validator_ViewModelTypeIncorrect, model.FeatureId));
        }

        // Properties that do not implement IPropertiesStepDimming become null here, and the
        // private overload treats that as nothing to apply.
        ValidateAndApply(properties as IPropertiesStepDimming, (StepDimmingViewModelData)model);
    }

    private static void ValidateAndApply(IPropertiesStepDimming properties, StepDimmingViewModelData model)
    {
        if (properties == null)
        {
            return;
        }

        // Each limit is written only when the device reports it. Convert.ToByte throws
        // OverflowException for a numeric value outside 0..255, and any limits assigned before
        // that point stay applied.
        if (properties.BiMinDimLevel != null)
        {
            model.BiLevelActiveDimLevel.Min = Convert.ToByte(properties.BiMinDimLevel.Value);
        }
        if (properties.BiMaxDimLevel != null)
        {
            model.BiLevelActiveDimLevel.Max = Convert.ToByte(properties.BiMaxDimLevel.Value);
        }
        if (properties.TriLine1MinDimLevel != null)
        {
            model.TriLevelLine1ActiveDimLevel.Min = Convert.ToByte(properties.TriLine1MinDimLevel.Value);
        }
        if (properties.TriLine1MaxDimLevel != null)
        {
            model.TriLevelLine1ActiveDimLevel.Max = Convert.ToByte(properties.TriLine1MaxDimLevel.Value);
        }
        if (properties.TriLine2MinDimLevel != null)
        {
            model.TriLevelLine2ActiveDimLevel.Min = Convert.ToByte(properties.TriLine2MinDimLevel.Value);
        }
        if (properties.TriLine2MaxDimLevel != null)
        {
            model.TriLevelLine2ActiveDimLevel.Max = Convert.ToByte(properties.TriLine2MaxDimLevel.Value);
        }
        
        if (properties.StepDimmingHasEnabled != null)
        {
            model.HasEnabled = properties.StepDimmingHasEnabled.Value;
        }
    }

}

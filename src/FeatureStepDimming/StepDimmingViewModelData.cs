/*
 * Holds the step dimming configuration as four byte parameters (mode and three active dim levels)
 * in the base class's Parameters dictionary, with typed accessors that look each one up by key.
 * Construction builds that dictionary first and then applies default ranges and values. Cloning
 * instead builds a fresh dictionary and fills it through the base copy. Copy and device comparison
 * work only with instances of this type, and the sealed StepDimmingViewModel wraps Copy by
 * unsubscribing and resubscribing its events around it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using FeatureGenerics.ViewModel;
using DeviceLayerInterface.FeatureProperties;
using DeviceLayerInterface;
using CommLayer;

namespace FeatureStepDimming
{
    /// <summary>
    /// StepDimmingViewModelData class.
    /// </summary>
    public class StepDimmingViewModelData : FeatureViewModel
    {
        #region Constructors
        /// <summary>
        /// The dictionary must exist before Reset runs, because Reset sets ranges through the
        /// accessors, which index into Parameters by key.
        /// </summary>
        public StepDimmingViewModelData(string featureId, string readableName, int featureVersion = 1, int? featureIdExtension = null)
            : base(featureId, readableName, featureVersion, featureIdExtension: featureIdExtension)
        {
            InitializeParameterDictionary();
            Reset();
        }

        /// <summary>
        /// Called from Clone. It creates new Parameter objects for the clone, so the clone does not
        /// share this instance's dictionary. Its state comes from base.Copy rather than Reset, so
        /// no defaults are applied.
        /// </summary>
        private StepDimmingViewModelData(StepDimmingViewModelData model)
            : base(model.FeatureId, model.ReadableName, model.FeatureVersion, model.FeatureIdExtension)
        {
            InitializeParameterDictionary();
            base.Copy(model);
        }
        #endregion

        #region Properties

        #region Parameters
        /// <summary>
        /// Each accessor looks up its key and casts the entry to Parameter&lt;byte&gt;. A key
        /// missing from InitializeParameterDictionary raises KeyNotFoundException, and an entry of
        /// another Parameter type raises InvalidCastException.
        /// </summary>
        public Parameter<byte> Mode
        {
            get
            {
                return ((Parameter<byte>)base.Parameters[Utility.FeatureSet.StepDimming.Mode]);
            }
        }

        public Parameter<byte> BiLevelActiveDimLevel
        {
            get
            {
                return ((Parameter<byte>)base.Parameters[Utility.FeatureSet.StepDimming.BiLevelActiveDimLevel]);
            }
        }

        public Parameter<byte> TriLevelLine1ActiveDimLevel
        {
            get
            {
                return ((Parameter<byte>)base.Parameters[Utility.FeatureSet.StepDimming.TriLevelLine1ActiveDimLevel]);
            }
        }

        public Parameter<byte> TriLevelLine2ActiveDimLevel
        {
            get
            {
                return ((Parameter<byte>)base.Parameters[Utility.FeatureSet.StepDimming.TriLevelLine2ActiveDimLevel]);
            }
        }
        #endregion
        #endregion

        #region Copy
        public override object Clone()
        {
            return new StepDimmingViewModelData(this);
        }

        /// <summary>
        /// Compares view model to a view model from device. Returns true if both view models are equal.
        /// </summary>
        /// <param name="other">Other view model.</param>
        /// <param name="compareEnable">If true compares feature enable status.</param>
        /// <param name="compareConfiguration">If true compares feature configuration.</param>
        /// <returns>True if view models are equal.</returns>
        public override bool EqualsViewModelFromDevice(FeatureViewModel other, bool compareEnable, bool compareConfiguration)
        {
            // A null argument, or one of another feature type, yields false rather than an
            // exception.
            StepDimmingViewModelData viewModel = other as StepDimmingViewModelData;
            if (viewModel == null)
            {
                return false;
            }

            // &= does not short-circuit, so every comparison runs even after a mismatch. For
            // example, versions 1 and 2 make the result false, yet HasEnabled and the parameters
            // are still compared.
            bool areEqual = this.FeatureVersion == viewModel.FeatureVersion;

            areEqual &= this.HasEnabled == viewModel.HasEnabled;
            // The enabled state is compared only on request, whereas HasEnabled is always
            // compared.
            if (compareEnable)
            {
                areEqual &= this.FeatureEnabled == viewModel.FeatureEnabled;
            }

            areEqual &= this.EqualsWithParams(viewModel, compareEnable, compareConfiguration);
            
            return areEqual;
        }

        /// <summary>
        /// Copy <paramref name="model"/> to current view model. Copied view model will have the same value as <paramref name="model"/>
        /// </summary>
        /// <param name="model">View model to copy</param>
        public override void Copy(FeatureViewModel model)
        {
            // Both null and a view model of another type are rejected with the same
            // ArgumentException.
            StepDimmingViewModelData modelStepDimming = model as StepDimmingViewModelData;
            if (modelStepDimming == null)
            {
                throw new ArgumentException("Cannot copy from the null to the real instance.");
            }
            base.Copy(model);
            // Listeners are notified once, after all values have been copied.
            this.InvokeViewModelChanged(forceUpdate: false);
        }

        public sealed override void InitializeParameterDictionary()
        {
            // Assigning a new dictionary replaces every Parameter object, so calling this after
            // construction discards current values and ranges. The keys here must match the ones
            // the accessors read.
            Parameters = new Dictionary<string, Parameter>()
            {
                {Utility.FeatureSet.StepDimming.Mode, new Parameter<byte>(Utility.FeatureSet.StepDimming.Mode,Strings.ModeText)},
                {Utility.FeatureSet.StepDimming.BiLevelActiveDimLevel, new Parameter<byte>(Utility.FeatureSet.StepDimming.BiLevelActiveDimLevel,Strings.BiLevelDimLevelText)},
                {Utility.FeatureSet.StepDimming.TriLevelLine1ActiveDimLevel, new Parameter<byte>(Utility.FeatureSet.StepDimming.TriLevelLine1ActiveDimLevel,Strings.TriLevelLine1DimLevelText)},
                {Utility.FeatureSet.StepDimming.TriLevelLine2ActiveDimLevel, new Parameter<byte>(Utility.FeatureSet.StepDimming.TriLevelLine2ActiveDimLevel,Strings.TriLevelLine2DimLevelText)},
            };
        }

        #endregion Copy

        #region Reset
        /// <summary>
        /// Resets all the StepDimming parameters to default values.
        /// </summary>
        private void Reset()
        {
            // Defaults are: feature enabled, mode range 0..1 starting at 0, and a minimum of 1 for
            // each dim level.
            this._enabled = true;

            //Mode
            Mode.Min = 0;
            Mode.Max = 1;
            Mode.Value = 0;
            
            // BiLevelActiveDimLevel
            BiLevelActiveDimLevel.Min = 1;
            // All three dim levels get their maximum from the same IndexHelper.bu(7) call, while
            // their default values come from three different arguments (8, 9 and 10).
            BiLevelActiveDimLevel.Max = (byte)IndexHelper.bu(7);
            BiLevelActiveDimLevel.Value = (byte)IndexHelper.bu(8);

            // TriLevelLine1ActiveDimLevel
            TriLevelLine1ActiveDimLevel.Min = 1;
            TriLevelLine1ActiveDimLevel.Max = (byte)IndexHelper.bu(7);
            TriLevelLine1ActiveDimLevel.Value = (byte)IndexHelper.bu(9);

            // TriLevelLine2ActiveDimLevel
            TriLevelLine2ActiveDimLevel.Min = 1;
            TriLevelLine2ActiveDimLevel.Max = (byte)IndexHelper.bu(7);
            TriLevelLine2ActiveDimLevel.Value = (byte)IndexHelper.bu(10);
        }
        #endregion
    }
}

using FeatureGenerics.ViewModel;
using System.Linq;

namespace FeatureStepDimming
{
    /// <summary>
    /// StepDimmingViewModel implements ViewModel part of MVVM pattern. StepDimming ViewModel 
    /// synchronizes StepDimming Configuration UI with StepDimming Model, thus making any real time
    /// configuration feature possible.
    /// </summary>
    public sealed class StepDimmingViewModel : StepDimmingViewModelData
    {
        #region Constructors
        /// <summary>
        /// Subscribing in the constructor follows the base setup, which has already filled the
        /// parameters with their defaults.
        /// </summary>
        public StepDimmingViewModel(string featureId, string readableName, int featureVersion = 1, int? featureIdExtension = null)
            : base(featureId, readableName, featureVersion: featureVersion, featureIdExtension: featureIdExtension)
        {
            SubscribeEvents();
        }
        #endregion Constructors

        #region Public Methods

        #region Copy
        /// <summary>
        /// Copies <paramref name="model"/> configuration to current object.
        /// </summary>
        /// <param name="model">Source to copy configuration from.</param>
        public override void Copy(FeatureViewModel model)
        {
            // Events stay unsubscribed during the base copy so per-parameter changes do not raise
            // notifications midway; one change notification is raised after resubscribing.
            UnsubscribeEvents();
            base.Copy(model);
            SubscribeEvents();
            base.InvokeViewModelChanged(forceUpdate: false);
        }
        #endregion
        #endregion
    }
}

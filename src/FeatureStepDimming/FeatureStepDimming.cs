/*
 * Connects the step-dimming feature to the generic feature framework. It returns a controller
 * script only for one matching script id, and a view model built from the feature set's own id and
 * short name. A property binder fills that view model from device properties, and the data handler
 * is built around it.
 */
using FeatureGenerics.DataHandler;
using FeatureGenerics.Interfaces;
using FeatureGenerics.Scripts;
using FeatureGenerics.ViewModel;
using Utility;

namespace FeatureStepDimming
{
    public class FeatureStepDimming : IFeaturePlugin
    {
        public string FeatureId => FeatureSet.StepDimming.FeatureId;
        public FeatureScript GetScript(string scriptId, CommLayer.ICommunicationManager commManager, object specialParametersObject = null)
        {
            // The comparison is exact and case-sensitive; any other script id returns null instead
            // of a script.
            if (scriptId != StringTable.br(18852))
            {
                return null;
            }
            return new StepDimmingController(commManager);
        }

        public FeatureViewModel GetViewModel(int featureVersion, string featureId = null, string readableName = null, object specialParametersObject = null)
        {
            // The featureId, readableName and special parameters arguments are ignored; only
            // featureVersion changes the result.
            return new StepDimmingViewModel(FeatureSet.StepDimming.FeatureId, FeatureSet.StepDimming.ShortName, featureVersion);
        }

        public void InitializeViewModel(DeviceLayerInterface.IDeviceProperties properties, FeatureViewModel viewModel, NetworkLayout.NetworkNode readNode = null)
        {
            StepDimmingPropertyBinder.ValidateAndApply(properties, viewModel);
        }

        public FeatureDataHandlerBase GetDataHandler(FeatureViewModel viewModel, IFeatures featureSet = null, PrivilegesData privilegesData = null)
        {
            // The as cast yields null when the view model is not a StepDimmingViewModel, and the
            // handler is then built around that null.
            return new StepDimmingDataHandler(viewModel as StepDimmingViewModel);
        }
    }
}

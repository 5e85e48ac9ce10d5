// Stands in for the host program's framework (FeatureGenerics.DataHandler): only the members the
// step dimming plug-in calls.
using System;
using FeatureGenerics.Scripts;
using FeatureGenerics.ViewModel;
using NetworkLayout;

namespace FeatureGenerics.DataHandler
{
    public interface IFileDataHandler
    {
        bool IsDataValidForSaving();
        FeatureViewModel SetFeatureData(FeatureData data, bool allowLoadingEnabled, bool allowLoadingConfiguration);
        FeatureData GetFeatureData(bool allowSaving);
    }

    /// <summary>
    /// Moves a feature's values between its model and a device through the script the host sets.
    /// </summary>
    public abstract class FeatureDataHandlerBase
    {
        private FeatureScript _script;

        protected FeatureDataHandlerBase(FeatureViewModel viewModel, string featureId)
        {
            Model = viewModel;
            FeatureId = featureId;
            TempModel = (FeatureViewModel)viewModel.Clone();
        }

        /// <summary>
        /// Raised with a message and its details.
        /// </summary>
        public event Action<string, string> ErrorMessage;

        public string FeatureId { get; }
        public FeatureViewModel Model { get; }

        /// <summary>
        /// Takes the values read from a device.
        /// </summary>
        public FeatureViewModel TempModel { get; }

        public NetworkNode ReadNode { get; set; }
        public NetworkNode WriteNode { get; set; }

        public FeatureScript Script
        {
            get
            {
                return _script;
            }
            set
            {
                _script = value;
                _script.FeatureDataRead += HandleFeatureDataReceived;
            }
        }

        public abstract void ReadEnabled();
        public abstract void WriteEnabled();
        public abstract void ReadConfiguration();
        public abstract void WriteConfiguration();
        public abstract void HandleFeatureDataReceived(string featureName);

        protected void ExecuteReadWriteFunction(Action action, string name)
        {
            action();
        }

        protected void InvokeErrorMessage(string message, string details)
        {
            ErrorMessage?.Invoke(message, details);
        }
    }
}

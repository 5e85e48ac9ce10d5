/*
 * Drives the plug-in the way a host does: creating its script, view model and handler, binding
 * device limits, saving to and loading from feature data, and comparing and copying models. Models
 * are built at version 1 and bound to a device with limits 1 to 100, except where a test varies
 * the device. Handlers made through FileHandler collect every error message in a list, which the
 * tests check for exactly one error or none.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FeatureGenerics;
using FeatureGenerics.DataHandler;
using FeatureGenerics.ViewModel;
using Utility;
using Xunit;

namespace FeatureStepDimming.Tests
{
    /// <summary>
    /// Entry, device limits, save, load, compare and copy, through the plug-in as a host uses it.
    /// </summary>
    public class PluginTests
    {
        private readonly FeatureStepDimming _plugin = new FeatureStepDimming();
        private readonly List<string> _errors = new List<string>();

        /// <summary>
        /// Every level gets the limits 1 to 100, and hasEnabled decides whether the device reports
        /// an enabled byte.
        /// </summary>
        internal static StandInDriver Device(int address, bool hasEnabled = true)
        {
            return new StandInDriver(address)
            {
                BiMinDimLevel = 1,
                BiMaxDimLevel = 100,
                TriLine1MinDimLevel = 1,
                TriLine1MaxDimLevel = 100,
                TriLine2MinDimLevel = 1,
                TriLine2MaxDimLevel = 100,
                StepDimmingHasEnabled = hasEnabled
            };
        }

        /// <summary>
        /// Sets each value straight through its parameter. Once the model is bound, each Value
        /// change revalidates it, as DeviceLimitsBindToTheViewModel shows.
        /// </summary>
        internal static void Set(StepDimmingViewModelData model, bool enabled, byte mode, byte biLevel, byte triLevelLine1, byte triLevelLine2)
        {
            model.FeatureEnabled = enabled;
            model.Mode.Value = mode;
            model.BiLevelActiveDimLevel.Value = biLevel;
            model.TriLevelLine1ActiveDimLevel.Value = triLevelLine1;
            model.TriLevelLine2ActiveDimLevel.Value = triLevelLine2;
        }

        private StepDimmingViewModel BoundModel()
        {
            var model = (StepDimmingViewModel)_plugin.GetViewModel(1);
            _plugin.InitializeViewModel(Device(1), model);
            return model;
        }

        private IFileDataHandler FileHandler(FeatureViewModel model)
        {
            FeatureDataHandlerBase handler = _plugin.GetDataHandler(model);
            handler.ErrorMessage += (message, details) => _errors.Add(message);
            return (IFileDataHandler)handler;
        }

        [Fact]
        public void PluginHandsOutItsScriptViewModelAndHandler()
        {
            FeatureGenerics.Scripts.FeatureScript script = _plugin.GetScript(StringTable.br(18852), new StandInCommunicationManager());
            Assert.IsType<StepDimmingController>(script);
            Assert.Equal(new List<ushort> { MemBanks.ApplicationDimMemBank }, script.UsedMemoryBanks());
            // A script id other than the plug-in's own gives null.
            Assert.Null(_plugin.GetScript("another script", new StandInCommunicationManager()));

            var model = Assert.IsType<StepDimmingViewModel>(_plugin.GetViewModel(3));
            Assert.Equal((_plugin.FeatureId, FeatureSet.StepDimming.ShortName, 3), (model.FeatureId, model.ReadableName, model.FeatureVersion));
            Assert.True(model.FeatureEnabled);
            // Mode runs from 0 to 1 and starts at 0. Bi-level runs from 1 to 7 but starts at 8.
            Assert.Equal((0, 1, 0), (model.Mode.Min, model.Mode.Max, model.Mode.Value));
            Assert.Equal((1, 7, 8), (model.BiLevelActiveDimLevel.Min, model.BiLevelActiveDimLevel.Max, model.BiLevelActiveDimLevel.Value));
            Assert.Equal(new byte[] { 9, 10 }, new[] { model.TriLevelLine1ActiveDimLevel.Value, model.TriLevelLine2ActiveDimLevel.Value });
            // Invalid because the bi-level default 8 lies above its maximum 7.
            Assert.False(model.IsValid);
            // Display names come back in the order the parameters were added.
            Assert.Equal(new[] { "Mode", "Bi-Level ActiveDimLevel", "Tri-Level Line1 ActiveDimLevel", "Tri-Level Line2 ActiveDimLevel" },
                model.Parameters.Values.Select(parameter => parameter.DisplayName));

            FeatureDataHandlerBase handler = Assert.IsType<StepDimmingDataHandler>(_plugin.GetDataHandler(model));
            Assert.Same(model, handler.Model);
            // The temp model is a separate clone of the data type, not the model itself.
            Assert.IsType<StepDimmingViewModelData>(handler.TempModel);
        }

        [Fact]
        public void DeviceLimitsBindToTheViewModel()
        {
            var model = (StepDimmingViewModel)_plugin.GetViewModel(1);
            _plugin.InitializeViewModel(new StandInDriver(1) { BiMaxDimLevel = 50, TriLine1MinDimLevel = 5, TriLine2MaxDimLevel = 200, StepDimmingHasEnabled = false }, model);

            Assert.Equal((1, 50), (model.BiLevelActiveDimLevel.Min, model.BiLevelActiveDimLevel.Max));
            Assert.Equal((5, 7), (model.TriLevelLine1ActiveDimLevel.Min, model.TriLevelLine1ActiveDimLevel.Max));
            Assert.Equal((1, 200), (model.TriLevelLine2ActiveDimLevel.Min, model.TriLevelLine2ActiveDimLevel.Max));
            Assert.False(model.HasEnabled);
            Assert.False(model.IsValid);
            model.TriLevelLine1ActiveDimLevel.Value = 7;
            Assert.True(model.IsValid);
        }

        [Fact]
        public void BindingRejectsAMissingOrForeignModelAndIgnoresDevicesWithoutStepDimming()
        {
            // A null model is refused with ArgumentException, and a model of another type with
            // InvalidCastException.
            Assert.Throws<ArgumentException>(() => _plugin.InitializeViewModel(Device(1), null));
            Assert.Throws<InvalidCastException>(() => _plugin.InitializeViewModel(Device(1), new OtherViewModel()));

            var model = (StepDimmingViewModel)_plugin.GetViewModel(1);
            // With no device properties, binding changes nothing: the default bi-level maximum 7
            // and HasEnabled stay as they were.
            _plugin.InitializeViewModel(null, model);
            Assert.Equal(7, model.BiLevelActiveDimLevel.Max);
            Assert.True(model.HasEnabled);
        }

        [Fact]
        public void SaveGivesOneTablePerItem()
        {
            StepDimmingViewModel model = BoundModel();
            Set(model, false, 1, 40, 60, 20);
            IFileDataHandler handler = FileHandler(model);

            Assert.True(handler.IsDataValidForSaving());
            FeatureData data = handler.GetFeatureData(true);

            Assert.Equal(FeatureSet.StepDimming.FeatureId, data.FeatureId);
            // Each item's table has one row with a column named after the item, and that cell
            // holds the value: a bool for Enabled and a byte for each other item.
            var saved = data.ItemData.ToDictionary(item => item.Key, item => item.Value.FeatureData.Rows.Cast<System.Data.DataRow>().Single()[item.Key]);
            Assert.Equal(new Dictionary<string, object>
            {
                { FeatureSet.StepDimming.Enabled, false },
                { FeatureSet.StepDimming.Mode, (byte)1 },
                { FeatureSet.StepDimming.BiLevelActiveDimLevel, (byte)40 },
                { FeatureSet.StepDimming.TriLevelLine1ActiveDimLevel, (byte)60 },
                { FeatureSet.StepDimming.TriLevelLine2ActiveDimLevel, (byte)20 }
            }, saved);
            // With saving not allowed, no items are returned and no error is reported.
            Assert.Empty(handler.GetFeatureData(false).ItemData);
            Assert.Empty(_errors);
        }

        [Fact]
        public void SaveOfALevelOutsideTheDeviceLimitsReportsTheErrorAndGivesNoItems()
        {
            StepDimmingViewModel model = BoundModel();
            // The bi-level value 0 is below the device minimum 1.
            Set(model, true, 1, 0, 60, 20);
            IFileDataHandler handler = FileHandler(model);

            Assert.False(handler.IsDataValidForSaving());
            Assert.Empty(handler.GetFeatureData(true).ItemData);
            // Exactly one error is reported, with the feature id filled into the message.
            Assert.Equal(string.Format(FeatureGenericStrings.DataHandler_Error_FeatureDataIsInvalid, FeatureSet.StepDimming.FeatureId), Assert.Single(_errors));
        }

        [Fact]
        public void LoadGivesAValidatedCloneWithTheSavedValues()
        {
            StepDimmingViewModel source = BoundModel();
            Set(source, false, 1, 40, 60, 20);
            FeatureData data = FileHandler(source).GetFeatureData(true);
            StepDimmingViewModel model = BoundModel();

            // Loading returns a new model and does not change the handler's model.
            var loaded = Assert.IsType<StepDimmingViewModelData>(FileHandler(model).SetFeatureData(data, true, true));

            Assert.NotSame(model, loaded);
            Assert.True(loaded.IsValid);
            Assert.True(loaded.EqualsViewModelFromDevice(source, true, true));
            // The live model keeps its default bi-level value 8.
            Assert.Equal(8, model.BiLevelActiveDimLevel.Value);

            // With configuration loading off, only the enabled state comes from the data. The
            // bi-level value stays at the default 8.
            var enabledOnly = (StepDimmingViewModelData)FileHandler(model).SetFeatureData(data, true, false);
            Assert.False(enabledOnly.FeatureEnabled);
            Assert.Equal(8, enabledOnly.BiLevelActiveDimLevel.Value);
            Assert.Empty(_errors);
        }

        [Fact]
        public void LoadWithAMissingItemReportsTheErrorAndGivesNull()
        {
            StepDimmingViewModel model = BoundModel();
            FeatureData data = FileHandler(model).GetFeatureData(true);
            // Dropping one item is enough to make the load fail.
            data.ItemData.Remove(FeatureSet.StepDimming.TriLevelLine2ActiveDimLevel);

            // The load gives null and reports exactly one error.
            Assert.Null(FileHandler(model).SetFeatureData(data, true, true));
            Assert.Equal(string.Format(FeatureGenericStrings.DataHandler_Error_WhileLoadingFeatureValues, FeatureSet.StepDimming.FeatureId), Assert.Single(_errors));
        }

        [Fact]
        public void ClonesCompareAndCopyIntoTheLiveModel()
        {
            StepDimmingViewModel model = BoundModel();
            var changes = 0;
            model.ViewModelChanged += (sender, forceUpdate) => changes++;
            var clone = (StepDimmingViewModelData)model.Clone();

            // A fresh clone compares equal with both the enabled state and the configuration
            // included.
            Assert.True(model.EqualsViewModelFromDevice(clone, true, true));
            Set(clone, false, 1, 40, 60, 20);
            // After Set, the clone differs in both the enabled state and the configuration. Each
            // flag alone finds a difference, and with both off the comparison is true. A model of
            // another type never compares equal, even with both flags off.
            Assert.False(model.EqualsViewModelFromDevice(clone, false, true));
            Assert.False(model.EqualsViewModelFromDevice(clone, true, false));
            Assert.True(model.EqualsViewModelFromDevice(clone, false, false));
            Assert.False(model.EqualsViewModelFromDevice(new OtherViewModel(), false, false));

            changes = 0;
            // The clone was taken from the bound model, so Copy brings the same limits back, and
            // the maximum stays 100.
            model.Copy(clone);
            Assert.True(model.EqualsViewModelFromDevice(clone, true, true));
            Assert.Equal(100, model.BiLevelActiveDimLevel.Max);
            // The copy raises one or two change events, not one for every parameter change.
            Assert.InRange(changes, 1, 2);
            // A model of another type is refused with ArgumentException.
            Assert.Throws<ArgumentException>(() => model.Copy(new OtherViewModel()));
        }

        /// <summary>
        /// A model of another type with no parameters set. Parameters stays null and it never
        /// compares equal.
        /// </summary>
        private sealed class OtherViewModel : FeatureViewModel
        {
            public OtherViewModel() : base("Other", "Other", 1)
            {
            }

            public override object Clone()
            {
                return new OtherViewModel();
            }

            public override bool EqualsViewModelFromDevice(FeatureViewModel other, bool compareEnable, bool compareConfiguration)
            {
                return false;
            }

            public override void InitializeParameterDictionary()
            {
            }
        }
    }
}

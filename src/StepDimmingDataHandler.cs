/*
 * Moves step-dimming settings between file data, the model held by the base handler, and the
 * device through the controller script. In file data each setting is a FeatureItemData holding a
 * one-column, one-row DataTable. The table and its column are both named after the item.
 * SetFeatureData reads such data into a clone of the model and returns it, and GetFeatureData
 * builds the same shape from the model. Device reads and writes go through
 * ExecuteReadWriteFunction, using small context objects that capture the script and handler and
 * queue the request. When values arrive, HandleFeatureDataReceived copies them into the temp
 * model. The Enabled item takes part only when the model reports HasEnabled.
 */
using FeatureGenerics;
using FeatureGenerics.DataHandler;
using FeatureGenerics.ViewModel;
using FeatureStepDimming;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Utility;

internal class StepDimmingDataHandler : FeatureDataHandlerBase, IFileDataHandler
{
    /// <summary>
    /// Typed view of the base model; the cast throws InvalidCastException if the base model is of
    /// another type.
    /// </summary>
    private StepDimmingViewModelData StepDimmingModel
    {
        get
        {
            return (StepDimmingViewModelData)base.Model;
        }
    }

    /// <summary>
    /// Device values land here in HandleFeatureDataReceived, apart from Model, which file loads and
    /// writes use.
    /// </summary>
    private StepDimmingViewModelData StepDimmingTempModel
    {
        get
        {
            return (StepDimmingViewModelData)base.TempModel;
        }
    }

    public StepDimmingDataHandler(FeatureViewModel viewModel) : base(viewModel, FeatureSet.StepDimming.FeatureId)
    {
    }

    /// <summary>
    /// Returns the validity the model last computed; nothing is re-validated here.
    /// </summary>
    public bool IsDataValidForSaving()
    {
        return base.Model.IsValid;
    }

    public FeatureViewModel SetFeatureData(FeatureData data, bool allowLoadingEnabled, bool allowLoadingConfiguration)
    {
        FeatureItemData featureItemData;
        // Every key is checked up front so the dictionary lookups below cannot throw for a missing
        // item. When HasEnabled is true, Enabled is required even if allowLoadingEnabled is false.
        bool featureDataIsValid = HasRequiredItems(data, base.Model.HasEnabled);
        if (!featureDataIsValid)
        {
            string message = string.Format(FeatureGenericStrings.DataHandler_Error_WhileLoadingFeatureValues, base.FeatureId);
            base.InvokeErrorMessage(message, null);
            return null;
        }
        // Values go into a clone, so the live model is unchanged; the caller gets the filled copy.
        var modelData = (StepDimmingViewModelData)StepDimmingModel.Clone();
        if (allowLoadingEnabled && base.Model.HasEnabled)
        {
            featureItemData = data.ItemData[FeatureSet.StepDimming.Enabled];
            // The (bool) cast unboxes, so the stored cell must be a bool exactly or
            // InvalidCastException is thrown.
            modelData.FeatureEnabled = (bool)featureItemData.FeatureData.Rows[IndexHelper.bu(0)][FeatureSet.StepDimming.Enabled];
        }
        if (allowLoadingConfiguration)
        {
            // Events are held back while the four related values are set, then resumed together
            // after the last one.
            modelData.SuspendEvents();
            featureItemData = data.ItemData[FeatureSet.StepDimming.Mode];
            // Unboxing to byte needs a boxed byte in the cell; a boxed int, for example, throws.
            modelData.Mode.Value = (byte)featureItemData.FeatureData.Rows[IndexHelper.bu(0)][FeatureSet.StepDimming.Mode];
            featureItemData = data.ItemData[FeatureSet.StepDimming.BiLevelActiveDimLevel];
            modelData.BiLevelActiveDimLevel.Value = (byte)featureItemData.FeatureData.Rows[IndexHelper.bu(0)][FeatureSet.StepDimming.BiLevelActiveDimLevel];
            featureItemData = data.ItemData[FeatureSet.StepDimming.TriLevelLine1ActiveDimLevel];
            modelData.TriLevelLine1ActiveDimLevel.Value = (byte)featureItemData.FeatureData.Rows[IndexHelper.bu(0)][FeatureSet.StepDimming.TriLevelLine1ActiveDimLevel];
            featureItemData = data.ItemData[FeatureSet.StepDimming.TriLevelLine2ActiveDimLevel];
            modelData.TriLevelLine2ActiveDimLevel.Value = (byte)featureItemData.FeatureData.Rows[IndexHelper.bu(0)][FeatureSet.StepDimming.TriLevelLine2ActiveDimLevel];
            modelData.ResumeEvents();
        }
        // Runs even when neither flag allowed loading, so the returned copy always carries freshly
        // computed validity.
        modelData.Validate();
        return modelData;
    }

    public FeatureData GetFeatureData(bool allowSaving)
    {
        // The header is built first, so the invalid and no-saving paths still return an object
        // with id, extension and version but no items.
        FeatureData featureData = new FeatureData(base.FeatureId, base.Model.FeatureIdExtension, base.Model.FeatureVersion);
        if (!StepDimmingModel.IsValid)
        {
            string message = string.Format(FeatureGenericStrings.DataHandler_Error_FeatureDataIsInvalid, base.FeatureId);
            base.InvokeErrorMessage(message, null);
            return featureData;
        }
        // Not saving is not an error: no message is raised, and the item-less object is returned.
        if (!allowSaving)
        {
            return featureData;
        }
        if (base.Model.HasEnabled)
        {
            // Each item gets a table and a single column named after it, plus one row, which is
            // the shape SetFeatureData and HasRequiredItems expect.
            DataTable enabledTable = new DataTable(FeatureSet.StepDimming.Enabled);
            enabledTable.Columns.Add(FeatureSet.StepDimming.Enabled, typeof(bool));
            object[] enabledRow = new object[IndexHelper.bu(1)];
            enabledRow[IndexHelper.bu(0)] = StepDimmingModel.FeatureEnabled;
            enabledTable.Rows.Add(enabledRow);
            var enabledItem = new FeatureItemData
            {
                ItemName = FeatureSet.StepDimming.Enabled,
                FeatureData = enabledTable
            };
            featureData.ItemData.Add(enabledItem.ItemName, enabledItem);
        }

        DataTable modeTable = new DataTable(FeatureSet.StepDimming.Mode);
        // Byte columns match the byte casts that SetFeatureData uses when reading the same items
        // back.
        modeTable.Columns.Add(FeatureSet.StepDimming.Mode, typeof(byte));
        object[] modeRow = new object[IndexHelper.bu(1)];
        modeRow[IndexHelper.bu(0)] = StepDimmingModel.Mode.Value;
        modeTable.Rows.Add(modeRow);
        var modeItem = new FeatureItemData
        {
            ItemName = FeatureSet.StepDimming.Mode,
            FeatureData = modeTable
        };
        featureData.ItemData.Add(modeItem.ItemName, modeItem);

        DataTable biLevelTable = new DataTable(FeatureSet.StepDimming.BiLevelActiveDimLevel);
        biLevelTable.Columns.Add(FeatureSet.StepDimming.BiLevelActiveDimLevel, typeof(byte));
        object[] biLevelRow = new object[IndexHelper.bu(1)];
        biLevelRow[IndexHelper.bu(0)] = StepDimmingModel.BiLevelActiveDimLevel.Value;
        biLevelTable.Rows.Add(biLevelRow);
        var biLevelItem = new FeatureItemData
        {
            ItemName = FeatureSet.StepDimming.BiLevelActiveDimLevel,
            FeatureData = biLevelTable
        };
        featureData.ItemData.Add(biLevelItem.ItemName, biLevelItem);

        // The two tri-level lines repeat the same table pattern, each under its own item name.
        DataTable triLevelLine1Table = new DataTable(FeatureSet.StepDimming.TriLevelLine1ActiveDimLevel);
        triLevelLine1Table.Columns.Add(FeatureSet.StepDimming.TriLevelLine1ActiveDimLevel, typeof(byte));
        object[] triLevelLine1Row = new object[IndexHelper.bu(1)];
        triLevelLine1Row[IndexHelper.bu(0)] = StepDimmingModel.TriLevelLine1ActiveDimLevel.Value;
        triLevelLine1Table.Rows.Add(triLevelLine1Row);
        var triLevelLine1Item = new FeatureItemData
        {
            ItemName = FeatureSet.StepDimming.TriLevelLine1ActiveDimLevel,
            FeatureData = triLevelLine1Table
        };
        featureData.ItemData.Add(triLevelLine1Item.ItemName, triLevelLine1Item);

        DataTable triLevelLine2Table = new DataTable(FeatureSet.StepDimming.TriLevelLine2ActiveDimLevel);
        triLevelLine2Table.Columns.Add(FeatureSet.StepDimming.TriLevelLine2ActiveDimLevel, typeof(byte));
        object[] triLevelLine2Row = new object[IndexHelper.bu(1)];
        triLevelLine2Row[IndexHelper.bu(0)] = StepDimmingModel.TriLevelLine2ActiveDimLevel.Value;
        triLevelLine2Table.Rows.Add(triLevelLine2Row);
        var triLevelLine2Item = new FeatureItemData
        {
            ItemName = FeatureSet.StepDimming.TriLevelLine2ActiveDimLevel,
            FeatureData = triLevelLine2Table
        };
        featureData.ItemData.Add(triLevelLine2Item.ItemName, triLevelLine2Item);

        return featureData;
    }

    public override void HandleFeatureDataReceived(string featureName)
    {
        // Only the Values notification refreshes the temp model; all other names are ignored.
        if (featureName != FeatureSet.StepDimming.Values)
        {
            return;
        }
        DataTable dataTable;
        if (base.Model.HasEnabled)
        {
            dataTable = base.Script.GetData(FeatureSet.StepDimming.Enabled);
            // Field<bool> throws InvalidCastException if the cell holds DBNull, so the script's
            // table must carry a value.
            StepDimmingTempModel.FeatureEnabled = dataTable.Rows[IndexHelper.bu(0)].Field<bool>(FeatureSet.StepDimming.Enabled);
        }
        dataTable = base.Script.GetData(FeatureSet.StepDimming.Mode);
        StepDimmingTempModel.Mode.Value = dataTable.Rows[IndexHelper.bu(0)].Field<byte>(FeatureSet.StepDimming.Mode);
        dataTable = base.Script.GetData(FeatureSet.StepDimming.BiLevelActiveDimLevel);
        StepDimmingTempModel.BiLevelActiveDimLevel.Value = dataTable.Rows[IndexHelper.bu(0)].Field<byte>(FeatureSet.StepDimming.BiLevelActiveDimLevel);
        dataTable = base.Script.GetData(FeatureSet.StepDimming.TriLevelLine1ActiveDimLevel);
        StepDimmingTempModel.TriLevelLine1ActiveDimLevel.Value = dataTable.Rows[IndexHelper.bu(0)].Field<byte>(FeatureSet.StepDimming.TriLevelLine1ActiveDimLevel);
        dataTable = base.Script.GetData(FeatureSet.StepDimming.TriLevelLine2ActiveDimLevel);
        StepDimmingTempModel.TriLevelLine2ActiveDimLevel.Value = dataTable.Rows[IndexHelper.bu(0)].Field<byte>(FeatureSet.StepDimming.TriLevelLine2ActiveDimLevel);
    }

    /// <summary>
    /// Without an enabled flag there is nothing to read, so no request is queued; WriteEnabled uses
    /// the same guard.
    /// </summary>
    public override void ReadEnabled()
    {
        if (!base.Model.HasEnabled)
        {
            return;
        }
        // The context lets a parameterless delegate reach the script and handler. ReadNode is read
        // when LoadEnabled runs, not when the context is built.
        var context = new ReadEnabledContext();
        context.Handler = this;
        context.Script = (StepDimmingController)base.Script;
        base.ExecuteReadWriteFunction(context.LoadEnabled, FeatureSet.StepDimming.Enabled);
    }

    public override void WriteEnabled()
    {
        if (!base.Model.HasEnabled)
        {
            return;
        }
        // FeatureEnabled and WriteNode are both read from the handler when SaveEnabled runs, not
        // captured here.
        var context = new WriteEnabledContext();
        context.Handler = this;
        context.Script = (StepDimmingController)base.Script;
        base.ExecuteReadWriteFunction(context.SaveEnabled, FeatureSet.StepDimming.Enabled);
    }

    public override void ReadConfiguration()
    {
        var context = new ReadConfigurationContext();
        context.Handler = this;
        context.Script = (StepDimmingController)base.Script;
        // Configuration is tracked under the Values name, the same name HandleFeatureDataReceived
        // waits for.
        base.ExecuteReadWriteFunction(context.LoadConfiguration, FeatureSet.StepDimming.Values);
    }

    public override void WriteConfiguration()
    {
        var context = new WriteConfigurationContext();
        context.Handler = this;
        // The four byte values are copied from the model now, at call time, while WriteNode is
        // only looked up when SaveConfiguration runs.
        context.Values = new Dictionary<string, byte>
        {
            {
                FeatureSet.StepDimming.Mode,
                StepDimmingModel.Mode.Value
            },
            {
                FeatureSet.StepDimming.BiLevelActiveDimLevel,
                StepDimmingModel.BiLevelActiveDimLevel.Value
            },
            {
                FeatureSet.StepDimming.TriLevelLine1ActiveDimLevel,
                StepDimmingModel.TriLevelLine1ActiveDimLevel.Value
            },
            {
                FeatureSet.StepDimming.TriLevelLine2ActiveDimLevel,
                StepDimmingModel.TriLevelLine2ActiveDimLevel.Value
            }
        };
        context.Script = (StepDimmingController)base.Script;
        base.ExecuteReadWriteFunction(context.SaveConfiguration, FeatureSet.StepDimming.Values);
    }

    /// <summary>
    /// The four configuration items are always required, and Enabled is added only when the model
    /// has it. The result is true only if every name is a key in data.ItemData.
    /// </summary>
    private static bool HasRequiredItems(FeatureData data, bool modelHasEnabled)
    {
        List<string> itemNames = new List<string>
        {
            FeatureSet.StepDimming.BiLevelActiveDimLevel,
            FeatureSet.StepDimming.Mode,
            FeatureSet.StepDimming.TriLevelLine1ActiveDimLevel,
            FeatureSet.StepDimming.TriLevelLine2ActiveDimLevel
        };
        if (modelHasEnabled)
        {
            itemNames.Add(FeatureSet.StepDimming.Enabled);
        }
        return itemNames.All(data.ItemData.ContainsKey);
    }

    private sealed class ReadEnabledContext
    {
        public StepDimmingScript Script;

        public StepDimmingDataHandler Handler;

        internal void LoadEnabled()
        {
            // Only queues the read on the script; the values come back later through
            // HandleFeatureDataReceived.
            Script.QueueEnabledRead(Handler.ReadNode);
        }
    }

    private sealed class WriteEnabledContext
    {
        public StepDimmingScript Script;

        public StepDimmingDataHandler Handler;

        internal void SaveEnabled()
        {
            Script.QueueEnabledWrite(Handler.Model.FeatureEnabled, Handler.WriteNode);
        }
    }

    private sealed class ReadConfigurationContext
    {
        public StepDimmingScript Script;

        public StepDimmingDataHandler Handler;

        internal void LoadConfiguration()
        {
            // One queued read covers every configuration setting.
            Script.QueueDimLevelRead(Handler.ReadNode);
        }
    }

    private sealed class WriteConfigurationContext
    {
        public StepDimmingScript Script;

        public Dictionary<string, byte> Values;

        public StepDimmingDataHandler Handler;

        internal void SaveConfiguration()
        {
            // All four settings go to the script in one dictionary keyed by item name.
            Script.QueueDimLevelWrite(Values, Handler.WriteNode);
        }
    }
}

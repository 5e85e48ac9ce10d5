/*
 * Base class for step dimming device scripts. It keeps a cache table for each parameter and queues
 * reads and writes of the enabled flag and of the dim-level group, while derived classes supply
 * the actual transfers through four abstract methods. The constructor creates one single-column
 * DataTable per parameter in FeatureData, each keyed, named and column-named after the same
 * FeatureSet constant. The Queue methods pass closures to QueueAction with a key and a
 * ReadWriteStatus, so the abstract methods run later rather than during the call. The read methods
 * first empty the matching tables.
 */
using System;
using System.Collections.Generic;
using System.Data;

using CommLayer;
using Utility;
using Utility.Protocol.Enum;

using CommLayerInterface;

using NetworkLayout;

using FeatureGenerics.Scripts;

internal abstract class StepDimmingScript : FeatureScript
{
    #region Abstract Methods
    /// <summary>
    /// The Queue methods below call these only through queued closures.
    /// </summary>
    protected abstract void ReadEnabled(NetworkNode node);
    protected abstract void ReadDimLevels(NetworkNode node);
    protected abstract void WriteEnabled(bool enabled, NetworkNode node);
    protected abstract void WriteDimLevels(Dictionary<string, byte> values, NetworkNode node);
    #endregion

    #region Constructor
    protected StepDimmingScript(ICommunicationManager commManager)
        : base(commManager, null)
    {
        // Create the DataTable Schema for all the parameters of the feature.
        DataTable enabledTable = new DataTable(Utility.FeatureSet.StepDimming.Enabled);
        // Enabled is stored as bool, and the other four tables use byte columns to match the byte
        // parameters of the view model.
        enabledTable.Columns.Add(Utility.FeatureSet.StepDimming.Enabled, typeof(bool));
        this.FeatureData.Add(Utility.FeatureSet.StepDimming.Enabled, enabledTable);

        //Mode.
        DataTable modeTable = new DataTable(Utility.FeatureSet.StepDimming.Mode);
        modeTable.Columns.Add(Utility.FeatureSet.StepDimming.Mode, typeof(byte));
        this.FeatureData.Add(Utility.FeatureSet.StepDimming.Mode, modeTable);

        // BiLevelActiveDimLevel
        DataTable biLevelActiveDimLevelTable = new DataTable(Utility.FeatureSet.StepDimming.BiLevelActiveDimLevel);
        biLevelActiveDimLevelTable.Columns.Add(Utility.FeatureSet.StepDimming.BiLevelActiveDimLevel, typeof(byte));
        this.FeatureData.Add(Utility.FeatureSet.StepDimming.BiLevelActiveDimLevel, biLevelActiveDimLevelTable);

        // TriLevelLine1ActiveDimLevel
        DataTable triLevelLine1ActiveDimLevelTable = new DataTable(Utility.FeatureSet.StepDimming.TriLevelLine1ActiveDimLevel);
        triLevelLine1ActiveDimLevelTable.Columns.Add(Utility.FeatureSet.StepDimming.TriLevelLine1ActiveDimLevel, typeof(byte));
        this.FeatureData.Add(Utility.FeatureSet.StepDimming.TriLevelLine1ActiveDimLevel, triLevelLine1ActiveDimLevelTable);

        // TriLevelLine2ActiveDimLevel
        DataTable triLevelLine2ActiveDimLevelTable = new DataTable(Utility.FeatureSet.StepDimming.TriLevelLine2ActiveDimLevel);
        triLevelLine2ActiveDimLevelTable.Columns.Add(Utility.FeatureSet.StepDimming.TriLevelLine2ActiveDimLevel, typeof(byte));
        this.FeatureData.Add(Utility.FeatureSet.StepDimming.TriLevelLine2ActiveDimLevel, triLevelLine2ActiveDimLevelTable);
    }
    #endregion

    #region Action Methods
    /// <summary>
    /// Rows from an earlier read are removed before the new read is queued, so they cannot be
    /// mistaken for its result.
    /// </summary>
    internal void QueueEnabledRead(NetworkNode node)
    {
        //initialize cache
        FeatureData[Utility.FeatureSet.StepDimming.Enabled].Clear();
        
        //queue action for later execution
        QueueAction(() => this.ReadEnabled(node), Utility.FeatureSet.StepDimming.Enabled, ReadWriteStatus.Read, node);
    }

    /// <summary>
    /// Writes leave the cache untouched. The lambda captures enabled and node, so the flag passed
    /// at call time is the one written.
    /// </summary>
    internal void QueueEnabledWrite(bool enabled, NetworkNode node)
    {
        //queue action for later execution
        QueueAction(() => this.WriteEnabled(enabled, node), Utility.FeatureSet.StepDimming.Enabled, ReadWriteStatus.Write, node);
    }

    /// <summary>
    /// Mode and the three dim levels are cleared together and read as a single action queued under
    /// the Values key rather than under their own keys.
    /// </summary>
    internal void QueueDimLevelRead(NetworkNode node)
    {
        //initialize cache
        FeatureData[Utility.FeatureSet.StepDimming.Mode].Clear();
        FeatureData[Utility.FeatureSet.StepDimming.BiLevelActiveDimLevel].Clear();
        FeatureData[Utility.FeatureSet.StepDimming.TriLevelLine1ActiveDimLevel].Clear();
        FeatureData[Utility.FeatureSet.StepDimming.TriLevelLine2ActiveDimLevel].Clear();

        //queue action for later execution
        QueueAction(() => this.ReadDimLevels(node), Utility.FeatureSet.StepDimming.Values, ReadWriteStatus.Read, node);
    }

    /// <summary>
    /// The closure holds a reference to values, so any change made to the dictionary after
    /// queueing, and before the action runs, changes what is written.
    /// </summary>
    internal void QueueDimLevelWrite(Dictionary<string, byte> values, NetworkNode node)
    {
        //queue action for later execution
        QueueAction(() => this.WriteDimLevels(values, node), Utility.FeatureSet.StepDimming.Values, ReadWriteStatus.Write, node);
    }
    #endregion

}

/*
 * Turns a list of devices with missing updates into Excel sheet columns. GenerateReportExcelData
 * runs three steps in a fixed order. MapReportToDictionary flattens each device report into a
 * key-to-value dictionary, CreateReportColumns builds the column set from a flattened template
 * device, and FillData appends each report's values to the columns whose names match. An empty
 * device list short-circuits to a single placeholder column. Mapping errors are logged through the
 * task manager instead of being thrown.
 */
using System;
using System.Collections.Generic;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.WindowsAgent.MissingUpdatesReport;
using TalleRex.EnterpriseServer.Code.Common.Managers;
using TalleRex.EnterpriseServer.Code.Reports;
using TalleRex.EnterpriseServer.Code.Tasks;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent.Managers;

public class DevicesMissingUpdatesManager : ReportManager
{
    #region Constants

    /// <summary>
    /// Root name given to the mapper for both the real reports and the template device, so that
    /// keys from both come out alike and can be matched in FillData.
    /// </summary>
    private const string DEFAULT_DEVICE_REPORT_ROOT_NAME = "DevicesMissingUpdates";

    #endregion

    #region Variables

    private readonly List<MissingUpdateDevice> _deviceReports;
    private readonly ITaskManager _taskManager;

    #endregion

    #region Constructor

    public DevicesMissingUpdatesManager(List<MissingUpdateDevice> deviceReports, ITaskManager taskManager)
    {
        _taskManager = taskManager;
        _deviceReports = deviceReports;
        DevicesMissingUpdatesReportDictionaries = new List<Dictionary<string, PropertyValue>>();
        Columns = new Dictionary<string, ExcelSheetColumn>();
    }

    #endregion

    #region Properties

    /// <summary>
    /// Holds one flattened dictionary per successfully mapped report. MapReportToDictionary fills
    /// it and FillData reads it.
    /// </summary>
    private List<Dictionary<string, PropertyValue>> DevicesMissingUpdatesReportDictionaries { get; }

    #endregion
    
    #region Methods

    #region Public

    public override IEnumerable<ExcelSheetColumn> GenerateReportExcelData()
    {
        // With no reports, no mapping is done and the caller gets one column whose header explains
        // that no data is available.
        if (!_deviceReports.Any())
        {
            var notAvailableColumn = CreateExcelSheetColumn("Devices Missing Updates reports data not available", 20);
            return [notAvailableColumn];
        }

        MapReportToDictionary();
        CreateReportColumns();
        FillData();
        return Columns.Select(c => c.Value).ToList();
    }
    
    #endregion

    #region Protected methods

    protected override void MapReportToDictionary()
    {
        foreach (var report in _deviceReports)
        {
            try
            {
                // A report whose mapping throws is logged and skipped, so it produces no rows, and
                // the loop continues with the remaining reports.
                DevicesMissingUpdatesReportDictionaries.Add(ObjectToDictionaryMapper.MapToDictionary(report, DEFAULT_DEVICE_REPORT_ROOT_NAME));
            }
            catch (Exception e)
            {
                _taskManager.WriteError(e);
            }
        }
    }

    protected override void CreateReportColumns()
    {
        // Starts from an empty set each time, so columns from an earlier run are not kept.
        Columns = new Dictionary<string, ExcelSheetColumn>();
        foreach (var column in CreateBaseColumns())
        {
            // Keys that ModifyIfArrayItem turns into the same name share one column, which uses
            // the display name of the first such key.
            string colName = ModifyIfArrayItem(column.Key);
            if (!Columns.ContainsKey(colName))
            {
                Columns.Add(colName, CreateExcelSheetColumn(column.Value.DisplayAttributeValue, 20));
            }
        }
    }

    protected override Dictionary<string, PropertyValue> CreateBaseColumns()
    {
        try
        {
            // The template device gets one MissingUpdateInfo so that the mapper also yields keys
            // for the fields of an update entry, not just the device's own fields.
            var device = new MissingUpdateDevice();
            device.MissingUpdateInfos = new List<MissingUpdateInfo>();
            device.MissingUpdateInfos.Add(new MissingUpdateInfo());
            return ObjectToDictionaryMapper.MapToDictionary(device, DEFAULT_DEVICE_REPORT_ROOT_NAME);

        }
        catch (Exception e)
        {
            _taskManager.WriteError(e);
            // On failure an empty set is returned, so CreateReportColumns creates no columns.
            return new Dictionary<string, PropertyValue>();
        }
    }

    protected override void FillData()
    {
        foreach (var missingUpdatesDataDictionary in DevicesMissingUpdatesReportDictionaries)
        {
            // Keys without a matching column are ignored.
            foreach (string key in missingUpdatesDataDictionary.Keys)
            {
                string colName = ModifyIfArrayItem(key);
                if (Columns.ContainsKey(colName))
                {
                    Columns[colName].Values.Add(missingUpdatesDataDictionary[key].CurrentValue);
                }
            }

            // After each report, every column is padded with nulls to the length of the longest
            // one, so the next report starts on the same row in every column. For example, if a
            // report put 1 value in one column and 3 in another, the first column gets 2 nulls.
            var maxCount = Columns.Max(v => v.Value.Values.Count);
            foreach (var column in Columns)
            {
                for (int i = column.Value.Values.Count; i < maxCount; i++)
                {
                    column.Value.Values.Add(null);
                }
            }
        }
    }

    #endregion

    #endregion
}

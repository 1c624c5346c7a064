/*
 * Builds Excel sheet columns for a software report over a list of device reports.
 * GenerateReportExcelData runs three steps in order. First, each report is flattened into a
 * property dictionary. Next, columns are built from the property keys of an empty
 * SoftwareDeviceReport. Finally, the values are filled in one report at a time. Columns are keyed
 * by the key after ModifyIfArrayItem, and after each report every column is padded with nulls so
 * all columns stay the same length and rows stay aligned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.CoreEnterpriseServer.Base.Common;
using TalleRex.CoreEnterpriseServer.Base.WindowsAgent.DevicesReport;
using TalleRex.EnterpriseServer;
using TalleRex.EnterpriseServer.Code.Common.Managers;
using TalleRex.EnterpriseServer.Code.Reports;

namespace TalleRex.CoreEnterpriseServer.Code.WindowsAgent.Managers
{
    public class DevicesSoftwareReportManager : ReportManager
	{
		private readonly Lazy<ITaskManager> _taskManager;
		private readonly List<SoftwareDeviceReport> _deviceReports;

        private const string DEFAULT_DEVICE_REPORT_ROOT_NAME = "DevicesSoftware";
        private List<Dictionary<string, PropertyValue>> DevicesSoftwareReportDictionaries { get; set; }
		
		public DevicesSoftwareReportManager(List<SoftwareDeviceReport> deviceReports, Lazy<ITaskManager> taskManager)
		{
			_taskManager = taskManager;
			_deviceReports = deviceReports;
            DevicesSoftwareReportDictionaries = new List<Dictionary<string, PropertyValue>>();
            Columns = new Dictionary<string, ExcelSheetColumn>();
		}

        public override IEnumerable<ExcelSheetColumn> GenerateReportExcelData()
        {
			// With no reports, a single column holding a message is returned, and none of the
			// three steps run.
			if (!_deviceReports.Any())
			{
				var empty = CreateExcelSheetColumn("Devices software reports data not available", 20);
				return new List<ExcelSheetColumn>() { empty };
			}
			MapReportToDictionary();
            CreateReportColumns();
            FillData();

            return Columns.Select(c => c.Value).ToList();
        }

		protected override void MapReportToDictionary()
        {
			foreach (var report in _deviceReports)
			{
				try
				{
                    // A report that fails to map is logged and skipped, so it adds no values.
                    DevicesSoftwareReportDictionaries.Add(ObjectToDictionaryMapper.MapToDictionary(report, DEFAULT_DEVICE_REPORT_ROOT_NAME));
                }
				catch (Exception e)
				{
					_taskManager.Value.WriteError(e);
                }
			}
        }

		protected override void CreateReportColumns()
		{
            // Reset, so columns built in an earlier call do not carry over.
            Columns = new Dictionary<string, ExcelSheetColumn>();
            var baseColumns = CreateBaseColumns();

            foreach (var column in baseColumns)
            {
                // Several raw keys can map to the same key here. Only the first one creates the
                // column, and the display text comes from that key's property.
                var columnKey = ModifyIfArrayItem(column.Key);
                if (!Columns.ContainsKey(columnKey))
                {
                    Columns.Add(columnKey, CreateExcelSheetColumn(column.Value.DisplayAttributeValue, 20));
                }
            }
        }

		protected override Dictionary<string, PropertyValue> CreateBaseColumns()
        {
			try
			{
                // The column set comes from an empty report. Keys that only appear in filled
                // reports get no column unless they map to an existing key, and their values are
                // dropped in FillData.
                return ObjectToDictionaryMapper.MapToDictionary(new SoftwareDeviceReport(), DEFAULT_DEVICE_REPORT_ROOT_NAME);
            }
			catch (Exception e)
			{
				_taskManager.Value.WriteError(e);
				return new Dictionary<string, PropertyValue>();
			}
		}

		protected override void FillData()
		{
			foreach (var dictionary in DevicesSoftwareReportDictionaries)
            {
                int maxColumnCount;

                foreach (var key in dictionary.Keys)
                {
                    var columnKey = ModifyIfArrayItem(key);

                    // Keys with no matching column are skipped.
                    if (Columns.ContainsKey(columnKey))
                    {
                        Columns[columnKey].Values.Add(dictionary[key].CurrentValue);
                    }
                }

                // Example: if two keys of one report map to "Name" and one maps to "Version", Name
                // now holds one more value than Version. Version gets a null appended so both
                // reach the same count before the next report.
                maxColumnCount = Columns.Max(v => v.Value.Values.Count);
                foreach (var pair in Columns)
                {
                    for (var i = pair.Value.Values.Count; i < maxColumnCount; i++)
                    {
                        pair.Value.Values.Add(null);
                    }
                }
            }
		}
	}
}

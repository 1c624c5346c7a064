/*
 * Turns a list of cloud-file checkup reports into Excel sheet columns. GenerateReportExcelData
 * drives three steps in a fixed order. MapReportToDictionary flattens every report item into a
 * property dictionary, one per row. CreateReportColumns builds the column set from the properties
 * of an empty CloudFilesCheckupExcelReport. FillData appends each row's values to those columns
 * and pads the shorter columns with nulls. The row dictionaries and the Columns map are state
 * shared between these steps, so each step depends on the one before it.
 */
using TalleRex.CoreEnterpriseServer.Base.Common;
using TalleRex.CoreEnterpriseServer.Base.ExchangeServer;
using TalleRex.EnterpriseServer;
using TalleRex.EnterpriseServer.Code.Common.Managers;
using TalleRex.EnterpriseServer.Code.Reports;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TalleRex.CoreEnterpriseServer.Code.ExchangeOnline.Managers
{
    public class CloudFilesCheckupReportManager : ReportManager
    {
        /// <summary>
        /// Holds one property dictionary per output row. FillData reads them in the order they were
        /// added.
        /// </summary>
        private List<Dictionary<string, PropertyValue>> FileProperiesDictionaries { get; set; }
        private readonly List<CloudFilesReport> _fileReports;
        private List<CloudFilesCheckupExcelReport> _cloudFilesExcelReport;

        private ITaskManager _taskManager;

        /// <summary>
        /// Root name passed to the mapper for both row dictionaries and column definitions, so the
        /// keys on both sides match.
        /// </summary>
        private const string DEFAULT_FILE_REPORT_ROOT_NAME = "CloudFilesReport";

        public CloudFilesCheckupReportManager(List<CloudFilesReport> fileReports, ITaskManager taskManager)
        {
            _taskManager = taskManager;
            _fileReports = fileReports;
            _cloudFilesExcelReport = new List<CloudFilesCheckupExcelReport>();
            FileProperiesDictionaries = new List<Dictionary<string, PropertyValue>>();
            // Columns starts empty here and is replaced in CreateReportColumns.
            Columns = new Dictionary<string, ExcelSheetColumn>();
        }

        public override IEnumerable<ExcelSheetColumn> GenerateReportExcelData()
        {
            // With no reports, the result is a single column whose header is the message, and the
            // mapping steps are skipped.
            if (!_fileReports.Any())
            {
                var dataNotAvailableMessage = CreateExcelSheetColumn("Cloud File checkup reports data not available",
                    20);
                return new List<ExcelSheetColumn>{ dataNotAvailableMessage };
            }
            MapReportToDictionary();
            CreateReportColumns();
            FillData();

            return Columns.Select(c => c.Value).ToList();
        }

        protected override void MapReportToDictionary()
        {
            foreach (var report in _fileReports)
            {
                // A failure while mapping one report is logged, and the loop continues with the
                // next report.
                try
                {
                    var cloudFilesExcelReport = new CloudFilesCheckupExcelReport()
                    {
                        OrganizationName = report.OrganizationName
                    };

                    // An organization with no items still produces one row, carrying only its
                    // organization name.
                    if (report.Items.Count == 0)
                    {
                        _cloudFilesExcelReport.Add(cloudFilesExcelReport);
                        FileProperiesDictionaries.Add(
                            ObjectToDictionaryMapper.MapToDictionary(cloudFilesExcelReport,
                                DEFAULT_FILE_REPORT_ROOT_NAME));
                        continue;
                    }

                    // Each item's fields are set on the same object, which is then mapped right
                    // away, once per item.
                    foreach (var item in report.Items)
                    {
                        cloudFilesExcelReport.FolderType = item.FolderType;
                        cloudFilesExcelReport.Type = item.ItemType;
                        cloudFilesExcelReport.FileName = item.Name;
                        cloudFilesExcelReport.FolderName = item.FolderName;
                        cloudFilesExcelReport.Url = item.Url;
                        cloudFilesExcelReport.UncPath = item.UncPath;
                        cloudFilesExcelReport.ContainsSpecialChars = item.ContainsSpecialChars;
                        cloudFilesExcelReport.ExceedMaximumLength = item.ExceedMaximumLength;
                        cloudFilesExcelReport.Reason = item.Reason;


                        _cloudFilesExcelReport.Add(cloudFilesExcelReport);
                        FileProperiesDictionaries.Add(
                            ObjectToDictionaryMapper.MapToDictionary(cloudFilesExcelReport,
                                DEFAULT_FILE_REPORT_ROOT_NAME));
                    }
                }
                catch (Exception e)
                {
                    _taskManager.WriteError(e);
                }
            }
        }

        protected override void CreateReportColumns()
        {
            Columns = new Dictionary<string, ExcelSheetColumn>();

            // Columns come from a blank report object, not from the data. Any data key without a
            // matching column is dropped later in FillData.
            foreach (KeyValuePair<string, PropertyValue> data in CreateBaseColumns())
            {
                var modifiedKeyName = ModifyIfArrayItem(data.Key);

                // Keys are normalized by ModifyIfArrayItem. When several keys normalize to the
                // same name, only the first creates a column.
                if (!Columns.ContainsKey(modifiedKeyName))
                {
                    Columns.Add(modifiedKeyName,
                        CreateExcelSheetColumn(data.Value.DisplayAttributeValue, 20));
                }
            }
        }

        protected override Dictionary<string, PropertyValue> CreateBaseColumns()
        {
            try
            {
                return ObjectToDictionaryMapper.MapToDictionary(new CloudFilesCheckupExcelReport(),
                    DEFAULT_FILE_REPORT_ROOT_NAME);
            }
            catch (Exception e)
            {
                _taskManager.WriteError(e);
                // On a mapping failure, no base columns are produced.
                return new Dictionary<string, PropertyValue>();
            }
        }

        protected override void FillData()
        {
            foreach (var report in FileProperiesDictionaries)
            {
                foreach (var key in report.Keys)
                {
                    var modifiedKeyName = ModifyIfArrayItem(key);

                    if (Columns.ContainsKey(modifiedKeyName))
                    {
                        // Values are appended only to columns that match the row's normalized
                        // keys.
                        Columns[modifiedKeyName].Values.Add(report[key].CurrentValue);
                    }
                }

                // Padding keeps the columns the same length so each index lines up as one row.
                // Example: after row 1, columns A and B each hold 1 value. If row 2 has only a key
                // for A, A holds 2 and B holds 1, so B gets one null and both hold 2.
                var maxRowsCount = Columns.Max(v => v.Value.Values.Count);

                foreach (var col in Columns)
                {
                    for (var i = col.Value.Values.Count; i < maxRowsCount; i++)
                    {
                        col.Value.Values.Add(null);
                    }
                }
            }
        }
    }
}

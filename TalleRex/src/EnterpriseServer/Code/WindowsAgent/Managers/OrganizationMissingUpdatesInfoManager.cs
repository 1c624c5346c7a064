/*
 * Converts a list of OrganizationMissingUpdatesInfo records into Excel sheet columns. An empty
 * template record is flattened to choose the column keys and headers. Each real record is
 * flattened with the same root name, and its values are appended to the matching columns. After
 * each record, every column is padded with nulls to a common length so that rows stay aligned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.CoreEnterpriseServer.Base.Common;
using TalleRex.CoreEnterpriseServer.Base.WindowsAgent.MissingUpdatesReport;
using TalleRex.EnterpriseServer.Code.Common.Managers;
using TalleRex.EnterpriseServer.Code.Reports;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent.Managers
{
    public class OrganizationMissingUpdatesInfoManager : ReportManager
    {
        #region Fields

        /// <summary>
        /// Shared by the template and each record so that their flattened keys match.
        /// </summary>
        private const string DEFAULT_DEVICE_REPORT_ROOT_NAME = "OrganizationMissingUpdatesInfo";
        private readonly List<OrganizationMissingUpdatesInfo> _deviceReports;
        private readonly Lazy<ITaskManager> _taskManager;

        #endregion

        #region Properties

        /// <summary>
        /// Holds one flattened dictionary per record that mapped without error.
        /// </summary>
        private List<Dictionary<string, PropertyValue>> OrganizationMissingUpdatesInfoReportDictionaries { get; set; }

        #endregion

        #region Constructors

        public OrganizationMissingUpdatesInfoManager(List<OrganizationMissingUpdatesInfo> deviceReports, Lazy<ITaskManager> taskManager)
        {
            _taskManager = taskManager;
            _deviceReports = deviceReports;
            OrganizationMissingUpdatesInfoReportDictionaries = new List<Dictionary<string, PropertyValue>>();
            Columns = new Dictionary<string, ExcelSheetColumn>();
        }

        #endregion

        #region Public methods

        public override IEnumerable<ExcelSheetColumn> GenerateReportExcelData()
        {
            // An empty input list returns only a placeholder message column.
            if (!_deviceReports.Any())
            {
                var column = CreateExcelSheetColumn("Organization Missing Updates Info reports data not available", 20);
                return new List<ExcelSheetColumn> { column };
            }

            // The order matters: FillData reads both the mapped dictionaries and the Columns built
            // just before it.
            MapReportToDictionary();
            CreateReportColumns();
            FillData();

            return Columns.Select(c => c.Value).ToList();
        }

        #endregion

        #region Protected methods

        protected override void MapReportToDictionary()
        {
            // A mapping exception is logged and that record is left out of the sheet.
            foreach (var report in _deviceReports)
            {
                try
                {
                    var orgProperties = ObjectToDictionaryMapper.MapToDictionary(report, DEFAULT_DEVICE_REPORT_ROOT_NAME);
                    OrganizationMissingUpdatesInfoReportDictionaries.Add(orgProperties);
                }
                catch (Exception e)
                {
                    _taskManager.Value.WriteError(e);
                }
            }
        }

        protected override void CreateReportColumns()
        {
            // Columns is replaced before it is filled, so a repeated call starts clean.
            Columns = new Dictionary<string, ExcelSheetColumn>();
            var dictionary = CreateBaseColumns();


            foreach (var pair in dictionary)
            {
                // Keys are normalized by ModifyIfArrayItem, and duplicate normalized keys keep
                // only the first header. Unlike the device report, no cell type is passed here.
                var value = ModifyIfArrayItem(pair.Key);
                if (!Columns.ContainsKey(value))
                    Columns.Add(value, CreateExcelSheetColumn(pair.Value.DisplayAttributeValue, 20));
            }
        }

        protected override Dictionary<string, PropertyValue> CreateBaseColumns()
        {
            try
            {
                // A default-constructed record supplies the column set, so only properties that
                // the mapper emits for it become columns.
                var baseUpdateData = new OrganizationMissingUpdatesInfo();
                return ObjectToDictionaryMapper.MapToDictionary(baseUpdateData, DEFAULT_DEVICE_REPORT_ROOT_NAME);
            }
            catch (Exception e)
            {
                _taskManager.Value.WriteError(e);
                // A mapping failure leaves an empty dictionary and therefore no columns.
                return new Dictionary<string, PropertyValue>();
            }
        }

        protected override void FillData()
        {
            foreach (var orgData in OrganizationMissingUpdatesInfoReportDictionaries)
            {
                foreach (var key in orgData.Keys)
                {
                    var keyValue = ModifyIfArrayItem(key);
                    // Values whose normalized key has no column are ignored.
                    if (Columns.ContainsKey(keyValue))
                    {
                        Columns[keyValue].Values.Add(orgData[key].CurrentValue);
                    }
                }
                // Each column is padded up to the longest one after every record, so a record that
                // added two values to one column occupies two rows, with nulls in the columns that
                // got only one.
                var maxValues = Columns.Max(v => v.Value.Values.Count);
                foreach (var column in Columns)
                {
                    for (var i = column.Value.Values.Count; i < maxValues; i++)
                    {
                        column.Value.Values.Add(null);
                    }
                }
            }
        }
        #endregion
    }
}

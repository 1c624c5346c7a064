/*
 * Turns a list of RDS user reports into Excel sheet columns, one column per report property and
 * one row per user. GenerateReportExcelData runs three steps in a fixed order:
 * MapReportToDictionary flattens each report into UserProperiesDictionaries, CreateReportColumns
 * builds the shared Columns dictionary, and FillData then walks the stored dictionaries to append
 * values. Errors are logged through the task manager instead of stopping the report.
 */
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.RDS;
using TalleRex.EnterpriseServer.Code.Common.Managers;
using TalleRex.EnterpriseServer.Code.Reports;
using TalleRex.EnterpriseServer.Code.Tasks;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TalleRex.EnterpriseServer.Code.RemoteDesktopServices
{
    public class RDSUsersReportManager : ReportManager, IRDSUsersReportManager
    {
        /// <summary>
        /// Root name passed to the mapper for both the per-user maps and the header template, so
        /// their keys match.
        /// </summary>
        private const string DEFAULT_USERS_REPORT_ROOT_NAME = "UserReport";
        private readonly ITaskManager _taskManager;
        private readonly List<RDSUsersReport> _usersReport;

        public RDSUsersReportManager(List<RDSUsersReport> usersReport, ITaskManager taskManager)
        {
            _taskManager = taskManager;
            _usersReport = usersReport;
            UserProperiesDictionaries = new List<Dictionary<string, PropertyValue>>();
            Columns = new Dictionary<string, ExcelSheetColumn>();
        }

        private List<Dictionary<string, PropertyValue>> UserProperiesDictionaries {get;}

        public override IEnumerable<ExcelSheetColumn> GenerateReportExcelData()
        {
            // With no reports, a single placeholder column carrying the message is returned, and
            // mapping and filling are skipped.
            if (!_usersReport.Any())
            {
                ExcelSheetColumn firstColumn = CreateExcelSheetColumn("User reports data not available", 20);
                return new List<ExcelSheetColumn>() { firstColumn };
            }

            MapReportToDictionary();
            CreateReportColumns();
            FillData();

            return Columns.Select(c => c.Value).ToList();
        }

        protected override void MapReportToDictionary()
        {
            foreach (RDSUsersReport user in _usersReport)
            {
                try
                {
                    UserProperiesDictionaries.Add(ObjectToDictionaryMapper.MapToDictionary(user, DEFAULT_USERS_REPORT_ROOT_NAME));
                }
                catch (Exception ex)
                {
                    // A report that fails to map is logged and skipped, so it contributes no row.
                    _taskManager.WriteError(ex);
                }
            }
        }

        protected override void CreateReportColumns()
        {
            Columns = new Dictionary<string, ExcelSheetColumn>();
            Dictionary<string, PropertyValue> baseColumnsDictonary = CreateBaseColumns();
            foreach (KeyValuePair<string, PropertyValue> column in baseColumnsDictonary)
            {
                string columnName = ModifyIfArrayItem(column.Key);
                // Several keys can resolve to one column name, so only the first creates the
                // column.
                if (!Columns.ContainsKey(columnName))
                {
                    Columns.Add(columnName, ReportManager.CreateExcelSheetColumn(column.Value.DisplayAttributeValue, 20));
                }
            }
        }

        protected override Dictionary<string, PropertyValue> CreateBaseColumns()
        {
            try
            {
                // Headers come from an empty report instance, so the column set does not depend on
                // which users happen to have values.
                return ObjectToDictionaryMapper.MapToDictionary(new RDSUsersReport(), DEFAULT_USERS_REPORT_ROOT_NAME);
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
                return new Dictionary<string, PropertyValue>();
            } 
        }

        protected override void FillData()
        {
            foreach (Dictionary<string, PropertyValue> user in UserProperiesDictionaries)
            {
                foreach (string propertyName in user.Keys)
                {
                    string property = ModifyIfArrayItem(propertyName);
                    if (Columns.ContainsKey(property))
                    {
                        Columns[property].Values.Add(user[propertyName].CurrentValue);
                    }
                }

                // Padding after each user keeps rows aligned: if user one fills X and Y but not Z,
                // counts are 1, 1 and 0, so Z gets a null and all three reach 1.
                int maximumColumnFilling = Columns.Max(v => v.Value.Values.Count);

                foreach (KeyValuePair<string, ExcelSheetColumn> column in Columns)
                {
                    // Starts at the column's current count, so columns already at the maximum get
                    // nothing added.
                    for (int i = column.Value.Values.Count; i < maximumColumnFilling; i++)
                    {
                        column.Value.Values.Add(null);
                    }
                }
            } 
        }
    }
}

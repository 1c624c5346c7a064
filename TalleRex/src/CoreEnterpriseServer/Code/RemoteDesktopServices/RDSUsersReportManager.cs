/*
 * Turns RDS user reports into Excel sheet columns. GenerateReportExcelData first flattens each
 * report into a property dictionary. It then builds the columns from a blank RDSUsersReport and
 * appends each user's values as one row. When there are no reports, the result is a single
 * placeholder column. Any report or blank instance that fails to map is logged through the task
 * manager and skipped.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using TalleRex.EnterpriseServer;
using TalleRex.CoreEnterpriseServer.Base.RDS;
using TalleRex.CoreEnterpriseServer.Base.Common;
using TalleRex.CoreEnterpriseServer.Base.Exceptions;
using TalleRex.EnterpriseServer.Code.Common.Managers;
using TalleRex.EnterpriseServer.Code.Reports;

namespace TalleRex.CoreEnterpriseServer.Code.RemoteDesktopServices
{
    public class RDSUsersReportManager : ReportManager, IRDSUsersReportManager
    {
        private readonly List<RDSUsersReport> _usersReport;
        private readonly Lazy<ITaskManager> _taskManager;

        /// <summary>
        /// Holds one dictionary per report that mapped without error. MapReportToDictionary fills
        /// it and FillData reads it; nothing here clears it.
        /// </summary>
        private List<Dictionary<string, PropertyValue>> UserProperiesDictionaries { get; set; }

        private const string DEFAULT_USERS_REPORT_ROOT_NAME = "UserReport";

        public RDSUsersReportManager(List<RDSUsersReport> usersReport, Lazy<ITaskManager> taskManager)
        {
            _taskManager = taskManager;
            _usersReport = usersReport;
            UserProperiesDictionaries = new List<Dictionary<string, PropertyValue>>();

            Columns = new Dictionary<string, ExcelSheetColumn>();
        }

        public override IEnumerable<ExcelSheetColumn> GenerateReportExcelData()
        {
            if (!_usersReport.Any())
            {
                var x = CreateExcelSheetColumn("User reports data not available", 20);
                return new List<ExcelSheetColumn> { x };
            }

            // This order is required: FillData keeps only keys that already have a column, so the
            // columns must exist before values are added.
            MapReportToDictionary();
            CreateReportColumns();
            FillData();

            return Columns.Select(c => c.Value).ToList();
        }

        protected override void MapReportToDictionary()
        {
            foreach (var item in _usersReport)
            {
                try
                {
                    UserProperiesDictionaries.Add(ObjectToDictionaryMapper.MapToDictionary(item, DEFAULT_USERS_REPORT_ROOT_NAME));
                }
                catch (Exception ex)
                {
                    _taskManager.Value.WriteError(ex);
                }
            }
        }

        protected override void CreateReportColumns()
        {
            // Columns is rebuilt from scratch, which drops anything left over from an earlier
            // build.
            Columns = new Dictionary<string, ExcelSheetColumn>();

            foreach (KeyValuePair<string, PropertyValue> item in CreateBaseColumns())
            {
                string key = ModifyIfArrayItem(item.Key);

                // Several array-item keys can be normalized by ModifyIfArrayItem into one column
                // name. Only the first of them creates the column and sets its display name.
                if (!Columns.ContainsKey(key))
                {
                    Columns.Add(key, CreateExcelSheetColumn(item.Value.DisplayAttributeValue, 20));
                }
            }
        }

        protected override Dictionary<string, PropertyValue> CreateBaseColumns()
        {
            try
            {
                // The column set comes from a blank instance, so it does not depend on which
                // properties the real reports fill in. If mapping fails, no columns are built.
                return ObjectToDictionaryMapper.MapToDictionary(new RDSUsersReport(), DEFAULT_USERS_REPORT_ROOT_NAME);
            }
            catch (Exception ex)
            {
                _taskManager.Value.WriteError(ex);

                return new Dictionary<string, PropertyValue>();
            }
        }

        protected override void FillData()
        {
            foreach (var userProperties in UserProperiesDictionaries)
            {
                foreach (var key in userProperties.Keys)
                {
                    var columnName = ModifyIfArrayItem(key);

                    // Keys with no matching column are dropped.
                    if (Columns.ContainsKey(columnName))
                    {
                        Columns[columnName].Values.Add(userProperties[key].CurrentValue);
                    } 
                }

                // After each user, every column is padded with nulls to the length of the longest
                // one, so the next user starts on the same row in all columns. Example: if two of
                // a user's keys fall into column X and one falls into Y, then X holds 2 values and
                // Y gets one null to reach 2.
                int countOfValues = Columns.Max(v => v.Value.Values.Count);

                foreach (var item in Columns)
                {
                    for (int i = item.Value.Values.Count; i < countOfValues; i++)
                    {
                        item.Value.Values.Add(null);
                    }
                }
            }
        }
    }
}

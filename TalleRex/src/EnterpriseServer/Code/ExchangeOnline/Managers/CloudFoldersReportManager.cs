/*
 * Turns a list of per-customer cloud folder reports into Excel sheet columns.
 * GenerateReportExcelData runs three steps in a fixed order. MapReportToDictionary flattens
 * customers, organizations and folders into row dictionaries. CreateReportColumns builds one
 * column per property of an empty CloudFoldersExcelReport. FillData appends each row's values to
 * the column with the same key. Rows and base columns are mapped with the same root name, which is
 * what lets FillData match their keys, and mapping errors are logged through the task manager
 * instead of ending the report.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TalleRex.CoreBase;
using TalleRex.CoreBase.Prototypes;
using TalleRex.Core.Common.HostedSolution;
using TalleRex.CoreEnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Code.Common.Managers;
using TalleRex.EnterpriseServer.Code.Reports;
using TalleRex.CoreEnterpriseServer;
using TalleRex.CoreEnterpriseServer.Base.ExchangeServer;

namespace TalleRex.EnterpriseServer.Code.ExchangeOnline.Managers
{
    public class CloudFoldersReportManager: ReportManager
    {        
        /// <summary>
        /// Source data, one entry per customer; if it is null or empty, GenerateReportExcelData
        /// returns a single no-data column.
        /// </summary>
        private readonly List<CloudFoldersReport> _cloudFoldersReport;        
        private readonly Lazy<ITaskManager> _taskManager;
        private List<CloudFoldersExcelReport> _cloudFoldersExcelReport;
        /// <summary>
        /// This root name is passed to every MapToDictionary call, for rows and for the base
        /// columns alike, so both produce matching keys.
        /// </summary>
        private const string DEFAULT_CLOUD_FOLDERS_REPORT_ROOT_NAME = "CloudFoldersReport";
        /// <summary>
        /// Row dictionaries in the order they were emitted; FillData reads them in this order, so
        /// this list fixes the row order of the sheet.
        /// </summary>
        private List<Dictionary<string, PropertyValue>> CloudFoldersReportDictionaries { get; set; }

        public CloudFoldersReportManager(List<CloudFoldersReport> cloudFoldersReport, Lazy<ITaskManager> taskManager)
        {
            _cloudFoldersReport = cloudFoldersReport;            
            _taskManager = taskManager;
            _cloudFoldersExcelReport = new List<CloudFoldersExcelReport>();
            CloudFoldersReportDictionaries = new List<Dictionary<string, PropertyValue>>();
            Columns = new Dictionary<string, ExcelSheetColumn>();
        }

        public override IEnumerable<ExcelSheetColumn> GenerateReportExcelData()
        {
            // An empty report still yields a sheet: one column of width 20 whose header is the
            // no-data message, with no values.
            if (_cloudFoldersReport == null || _cloudFoldersReport.Count == 0)
            {
                //no data for report
                var genericNoDataColumn = CreateExcelSheetColumn("Cloud folders reports data not available", 20);                
                return new List<ExcelSheetColumn> {genericNoDataColumn};
            }

            // Order matters because FillData needs both the row dictionaries and the Columns built
            // by CreateReportColumns; filling before either step would add nothing.
            MapReportToDictionary();

            CreateReportColumns();

            FillData();

            // Columns come back in the order the Columns dictionary enumerates them, and each
            // column's Values hold one entry per row dictionary that has its key.
            return Columns.Select(c => c.Value).ToList();
        }        
        /// <summary>
        /// A row object is created per customer and again per organization, and is mutated for
        /// each folder. A dictionary snapshot is taken at every emit point, and the sheet is built
        /// from those snapshots.
        /// </summary>
        protected override void MapReportToDictionary()
        {
            foreach (var cloudFoldersReport in _cloudFoldersReport)
            {
                // A failure for one customer is logged and the loop moves on to the next customer;
                // rows already emitted for the failed customer stay in the report.
                try
                {
                    var cloudFoldersExcelReport = new CloudFoldersExcelReport
                    {
                        CustomerName = cloudFoldersReport.CustomerName,
                        CustomerEmail = cloudFoldersReport.CustomerEmail
                    };

                    // A customer without organizations still gets one row, with only name and
                    // email filled and every other column left unset.
                    if (cloudFoldersReport.Organizations.Count == 0)
                    {
                        _cloudFoldersExcelReport.Add(cloudFoldersExcelReport);
                        CloudFoldersReportDictionaries.Add(ObjectToDictionaryMapper.MapToDictionary(cloudFoldersExcelReport, DEFAULT_CLOUD_FOLDERS_REPORT_ROOT_NAME));
                        continue;
                    }

                    foreach (var organization in cloudFoldersReport.Organizations)
                    {
                        // A fresh row object per organization, so folder values from the previous
                        // organization never carry over into this one.
                        cloudFoldersExcelReport = new CloudFoldersExcelReport
                        {
                            CustomerName = cloudFoldersReport.CustomerName,
                            CustomerEmail = cloudFoldersReport.CustomerEmail,
                            OrganizationName = organization.OrganizationName
                        };

                        // An organization without folders gets one row with only the customer and
                        // organization columns filled.
                        if (organization.CloudFolders.Count == 0)
                        {
                            _cloudFoldersExcelReport.Add(cloudFoldersExcelReport);
                            CloudFoldersReportDictionaries.Add(ObjectToDictionaryMapper.MapToDictionary(cloudFoldersExcelReport, DEFAULT_CLOUD_FOLDERS_REPORT_ROOT_NAME));
                            continue;
                        }

                        foreach (var cloudFolder in organization.CloudFolders)
                        {
                            // All thirteen folder fields are reassigned for every folder, so no
                            // value from the previous folder of the same organization survives
                            // into the next row.
                            cloudFoldersExcelReport.Type = cloudFolder.Type;
                            cloudFoldersExcelReport.Name = cloudFolder.Name;
                            cloudFoldersExcelReport.Url = cloudFolder.Url;
                            cloudFoldersExcelReport.AdministratorEmail = cloudFolder.AdministratorEmail;
                            cloudFoldersExcelReport.DriveLetter = cloudFolder.DriveLetter;
                            // Quota and Size are formatted with the invariant culture, so the
                            // decimal separator is a dot whatever the server culture, giving 2.5
                            // rather than 2,5.
                            cloudFoldersExcelReport.Quota = cloudFolder.Quota.ToString(CultureInfo.InvariantCulture);
                            cloudFoldersExcelReport.Size = cloudFolder.Size.ToString(CultureInfo.InvariantCulture);
                            cloudFoldersExcelReport.UsagePercentage = cloudFolder.UsagePercentage;
                            cloudFoldersExcelReport.OverQuota = cloudFolder.OverQuota;
                            cloudFoldersExcelReport.QuotaType = cloudFolder.QuotaType;
                            cloudFoldersExcelReport.PermissionRead = cloudFolder.PermissionRead;
                            cloudFoldersExcelReport.PermissionReadWrite = cloudFolder.PermissionReadWrite;
                            cloudFoldersExcelReport.GenerateNotification = cloudFolder.GenerateNotification;

                            _cloudFoldersExcelReport.Add(cloudFoldersExcelReport);
                            CloudFoldersReportDictionaries.Add(ObjectToDictionaryMapper.MapToDictionary(cloudFoldersExcelReport, DEFAULT_CLOUD_FOLDERS_REPORT_ROOT_NAME));
                        }
                    }                    
                } 
                catch (Exception ex)
                {
                    _taskManager.Value.WriteError(ex);
                }
            }
        }        
        protected override void CreateReportColumns()
        {
            // Columns are rebuilt from scratch, so calling this again drops any values already
            // filled.
            Columns = new Dictionary<string, ExcelSheetColumn>();

            var baseColumnCollection = CreateBaseColumns();
            
            foreach (var column in baseColumnCollection)
            {
                // Guards against a key appearing twice, and the first occurrence wins; every
                // column gets width 20 and the mapped property's display attribute value as its
                // header.
                if (!Columns.ContainsKey(column.Key))
                    Columns.Add(column.Key,CreateExcelSheetColumn(column.Value.DisplayAttributeValue, 20));                
            }
        }

        protected override Dictionary<string, PropertyValue> CreateBaseColumns()
        {
            try
            {
                // An empty instance is mapped only to obtain the key set and header texts; on
                // failure the error is logged, and the empty dictionary leaves the report without
                // columns.
                return ObjectToDictionaryMapper.MapToDictionary(new CloudFoldersExcelReport(), DEFAULT_CLOUD_FOLDERS_REPORT_ROOT_NAME);
            }
            catch (Exception ex)
            {
                _taskManager.Value.WriteError(ex);
                return new Dictionary<string, PropertyValue>();
            }
        }
        protected override void FillData()
        {
            // Each row dictionary appends exactly one value to each column whose key it contains,
            // so columns stay row-aligned as long as every dictionary has a value for every column
            // key.
            foreach (var dictionary in CloudFoldersReportDictionaries)
            {
                foreach (var key in dictionary.Keys)
                {
                    // Keys that have no matching column are skipped.
                    if(Columns.ContainsKey(key))
                        Columns[key].Values.Add(dictionary[key].CurrentValue);                        
                }
            }
        }
    }
}

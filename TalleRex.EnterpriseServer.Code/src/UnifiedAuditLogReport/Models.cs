/*
 * Plain data holders for an audit log report, with no logic of their own.
 * UnifiedAuditLogReportInputDataModel carries the schedule, parent package, notification address
 * and filter choices. UnifiedAuditLogReportData gathers an owner, an organization, a log version
 * and the collected logs and records. UnifiedAuditLogReportDataExcel holds one row of text values.
 */
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Base.Scheduling; 
using TalleRex.EnterpriseServer.Code.SchedulerTasks;
using TalleRex.Providers.Base.ExchangeOnlineServices;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AuditLog;
using System;
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Code.UnifiedAuditLogReport
{
    public class UnifiedAuditLogReportData
    {
        public UserInfo PackageOwner { get; set; }
        public Organization Organization { get; set; }
        public bool SendReportToCustomer { get; set; }
        public string SendReportToCustomerEmail { get; set; }
        public bool IsUnifiedAuditLogEnabled { get; set; }
        /// <summary>
        /// Both collections start empty rather than null, so code that reads or enumerates them
        /// works even if nothing was assigned; a setter can still replace either of them with null.
        /// </summary>
        public List<ExchangeOnlineUnifiedAuditLog> UnifiedAuditLogs { get; set; } = new List<ExchangeOnlineUnifiedAuditLog>();
        public AuditLogRecord[] AuditLogRecords { get; set; } = Array.Empty<AuditLogRecord>();
        public LogVersion LogVersion { get; set; }
    }

    /// <summary>
    /// Every column is a string, so dates, flags and audit payloads must already be formatted as
    /// text when a row is filled.
    /// </summary>
    public class UnifiedAuditLogReportDataExcel
    {
        public string CustomerUsername { get; set; }
        public string CustomerName { get; set; }
        public string OrganizationName { get; set; }

        public string CreationDate { get; set; }
        public string RecordType { get; set; }
        public string Operations { get; set; }
        public string UserIds { get; set; }
        public string Item { get; set; }
        public string AuditData { get; set; }
        public string Identity { get; set; }
        public string PSComputerName { get; set; }
        public string RunspaceId { get; set; }
        public string IsValid { get; set; }
        public string ObjectState { get; set; }
    }

    public class UnifiedAuditLogReportInputDataModel
    {
        public ScheduleType ScheduleType { get; set; }
        public int ParentPackageId { get; set; }
        public string EmailToNotify { get; set; }
        public int GetDataStartWithinLastXDays { get; set; }
        /// <summary>
        /// Unlike the report data collections, these filter lists and the user principal name array
        /// have no initializer and stay null until something sets them.
        /// </summary>
        public List<string> FilterByOperations { get; set; }
        public List<string> FilterByKeywords { get; set; }
        public bool RemoveDuplicates { get; set; }
        public string FreeText { get; set; }
        public string[] FilterByUserPrincipalNames { get; set; }
    }
}

/*
 * Plain data holders for scheduled-task reports. A record carries error, warning and info counts,
 * its log entries, package id, parameters, date and notification groups. Each log entry holds a
 * date, a severity and two message forms.
 */
using TalleRex.EnterpriseServer.Base.Tasks;
using System;
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Code.ScheduledTasksReport
{
    public class ScheduledTasksReportsRecord
    {
        public string TaskId { get; set; }
        /// <summary>
        /// Nothing here derives the counts from LogRecords; they are set separately and need not
        /// match.
        /// </summary>
        public int ErrorsCount { get; set; }
        public int WarningsCount { get; set; }
        public int InfosCount { get; set; }
        public LogRecordInfo[] LogRecords { get; set; }
        public int PackageId { get; set; }
        public Dictionary<string, string> Parameters  { get; set; } 
        public DateTimeOffset Date { get; set; }
        public string NotificationGroups { get; set; }
    }

    public class LogRecordInfo
    {
        public DateTimeOffset Date { get; set; }
        public AuditLogSeverity Severity { get; set; }
        public string FullMessage { get; set; }
        public string FriendlyMessage { get; set; }
    }
}

/*
 * Selects audit log records to clear by user, item, date range and severity. Its item, source and
 * task name filters default to empty strings, not null.
 */
using System;
using TalleRex.EnterpriseServer.Base.Common;

namespace TalleRex.EnterpriseServer.Base.Log
{
    public class AuditLogClearFilter
    {
        public int UserId { get; set; }
        public int ItemId { get; set; }
        public DateTimeOffset StartDate { get; set; }
        public DateTimeOffset EndDate { get; set; }
        public int SeverityId { get; set; }
        public string ItemName { get; set; } = string.Empty;
        public string SourceName { get; set; } = string.Empty;
        public string TaskName { get; set; } = string.Empty;
    }
}

/*
 * One page of log records with total count and paging numbers; Records starts empty, not null.
 */
using System;

namespace TalleRex.EnterpriseServer.Base.Log
{
    public class AuditLogRecordsPaged
    {
        public LogRecord[] Records { get; set; } = Array.Empty<LogRecord>();
        public int TotalCount { get; set; }
        public int PageSize { get; set; }
        public int PageNumber { get; set; }
        public int TotalPages { get; set; }
    }
}

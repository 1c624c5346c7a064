/*
 * A plain data holder for one execution log row: its timestamp, audit severity, parameter strings,
 * an information message and a stack trace.
 */
using System;
using TalleRex.EnterpriseServer.Base.Tasks;

namespace TalleRex.EnterpriseServer.Code.ScheduledTasksReport
{
    public class ExecutionLogRow
    {
        public DateTime Date { get; set; }
        public AuditLogSeverity Severity { get; set; }
        public string[] Parameters { get; set; }
        public string Information { get; set; }
        public string StackTrace { get; set; }
    }
}

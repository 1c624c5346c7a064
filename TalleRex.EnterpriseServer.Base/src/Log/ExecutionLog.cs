/*
 * Holds named parameters and dated, severity-tagged entries with text, an Ident value, a stack
 * trace and text parameters. ExecutionLog starts both of its arrays empty, and every string and
 * array on the parameter and entry types also starts empty, so a new object holds no null
 * collections or texts.
 */
using System;
using TalleRex.EnterpriseServer.Base.Tasks;

namespace TalleRex.EnterpriseServer.Base.Log
{
    public class ExecutionLog
    {
        public ExecutionLog()
        {
            this.ExecutionLogParameters = Array.Empty<ExecutionLogParameter>();
            this.ExecutionLogRecords = Array.Empty<ExecutionLogRecord>();
        }

        public ExecutionLogParameter[] ExecutionLogParameters { get; set; }
        public ExecutionLogRecord[] ExecutionLogRecords { get; set; }
    }

    public class ExecutionLogParameter
    {
        public string Name { get; set; } = string.Empty;

        public string Value { get; set; } = string.Empty;
    }

    public class ExecutionLogRecord
    {
        public DateTimeOffset Date { get; set; }

        public AuditLogSeverity Severity { get; set; }

        public string Information { get; set; } = string.Empty;

        public int Ident { get; set; }

        public string StackTrace { get; set; } = string.Empty;

        public string[] TextParameters { get; set; } = Array.Empty<string>();
    }
}

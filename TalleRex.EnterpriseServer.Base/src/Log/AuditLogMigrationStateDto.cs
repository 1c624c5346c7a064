/*
 * Tracks copying of audit log rows into a named database: last copied id, rows left, a state text
 * starting as "NotStarted", and start, finish and error times.
 */
using System;

namespace TalleRex.EnterpriseServer.Base.Log
{
    [Serializable]
    public class AuditLogMigrationStateDto
    {
        public string AuditLogDbName { get; set; }
        public long LastCopiedAuditLogId { get; set; }

        public long? AuditLogRowsRemaining { get; set; }
        public string State { get; set; } = "NotStarted";
        public DateTime? StartedUtc { get; set; }
        public DateTime? CompletedUtc { get; set; }
        public DateTime? LastErrorUtc { get; set; }
        public string LastErrorMessage { get; set; }
    }
}

/*
 * Holds the last run's id, start date and severity, each nullable and so possibly absent.
 */
using System;

namespace TalleRex.EnterpriseServer.Base.Log
{
    [Serializable]
    public class AuditLogMigrationLastRunInfoDto
    {
        public long? Id { get; set; }
        public DateTime? StartDate { get; set; }
        public int? SeverityId { get; set; }
    }
}

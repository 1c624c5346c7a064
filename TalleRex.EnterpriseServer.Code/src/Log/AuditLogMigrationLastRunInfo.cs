using System;

namespace TalleRex.EnterpriseServer.Code.Log;

/// <summary>
/// Identifies the last audit log row read during a migration run.
/// </summary>
public class AuditLogMigrationLastRunInfo
{
    /// <summary>
    /// Every field is null when no row has been read yet.
    /// </summary>
    public long? Id { get; set; }

    public DateTime? StartDate { get; set; }

    public int? SeverityId { get; set; }
}

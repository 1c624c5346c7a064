/*
 * Holds the checkpoint of an audit-log move as plain settable properties: a string State drawn
 * from the constants below, the target database name, the last copied audit log id, a
 * remaining-row count, UTC timestamps and the last error message.
 */
using System;

namespace TalleRex.EnterpriseServer.Code.Log;

/// <summary>
/// Audit-log move checkpoint.
/// </summary>
public class AuditLogMigrationState
{
    public const string StateNotStarted = "NotStarted";
    public const string StateInitialising = "Initialising";
    public const string StateInProgress = "InProgress";
    public const string StateCutover = "Cutover";
    public const string StateCompleted = "Completed";
    public const string StateError = "Error";

    /// <summary>
    /// New instances start as NotStarted; State is a free string, so values outside these constants
    /// are possible.
    /// </summary>
    public string State { get; set; } = StateNotStarted;

    public string? AuditLogDbName { get; set; }

    public long LastCopiedAuditLogId { get; set; }

    public long? AuditLogRowsRemaining { get; set; }

    public DateTime? StartedUtc { get; set; }

    public DateTime? CompletedUtc { get; set; }

    public DateTime? LastErrorUtc { get; set; }

    public string? LastErrorMessage { get; set; }

    /// <summary>
    /// True while the move is initialising, in progress or in cutover.
    /// </summary>
    public bool IsActivelyMigrating
    {
        get
        {
            // Ordinal, case-sensitive comparison; NotStarted, Completed, Error and any unknown
            // string all give false.
            return State == StateInitialising || State == StateInProgress || State == StateCutover;
        }
    }
}

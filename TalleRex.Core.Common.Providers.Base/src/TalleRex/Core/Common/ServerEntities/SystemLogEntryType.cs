/*
 * Log entry kinds, numbered from zero upward in declared order.
 */
namespace TalleRex.Core.Common.ServerEntities
{
    public enum SystemLogEntryType
    {
        Information,
        Warning,
        Error,
        SuccessAudit,
        FailureAudit
    }
}

/*
 * Log entry types numbered 1 to 5, with All set to zero.
 */
namespace TalleRex.Providers.Base.Common
{
    public enum SystemLogEntryType
    {
        Information = 1,
        Warning,
        Error,
        SuccessAudit,
        FailureAudit,
        All = 0
    }
}

/*
 * Two small enums: whether a process is new or continued, and a three-level log severity.
 */
namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.MailboxArchiving
{
    public enum ProcessState
    {
        NewProcess,
        ContinuedProcess,
    }
    public enum LogActionSeverity
    {
        Info,
        Warning,
        Error
    }
}

/*
 * Write-log severity levels, numbered in alphabetical order rather than by severity.
 */
namespace TalleRex.Providers.WinAgent.Commands
{
    public enum WriteLogCommandLogType
    {
        Debug = 0,
        Error = 1,
        Fatal = 2,
        Info = 3,
        Warn = 4
    }
}

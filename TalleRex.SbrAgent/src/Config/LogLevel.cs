/*
 * Verbosity thresholds; higher numbers let more kinds of log entry through.
 */
namespace TalleRex.SbrAgent.Config
{
    public enum LogLevel
    {
        NoLog=0,
        OnlyErrors=1,
        Normal=2,
        Detail=3
    }
}

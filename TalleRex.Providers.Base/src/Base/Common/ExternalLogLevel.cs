/*
 * Severity values numbered in order: Info 0, Warning 1, Error 2.
 */
namespace TalleRex.Providers.Base.Common
{
    /// <summary>
    /// Log severity level
    /// </summary>
    public enum ExternalLogLevel
    {
        Info,
        Warning,
        Error
    }
}

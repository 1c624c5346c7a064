/*
 * Defines the enums for event tracing: commands, severity levels, a single empty task value and
 * 64-bit keyword flags. Levels run from LogAlways (0) to Verbose (5). The commands are negative
 * except Update (0).
 */
using System.IO.Pipes;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace System.IO
{
    public enum EventCommand
    {
        Disable = -3,
        Enable = -2,
        SendManifest = -1,
        Update = 0
    }

    public enum EventLevel
    {
        LogAlways = 0,
        Critical = 1,
        Error = 2,
        Warning = 3,
        Informational = 4,
        Verbose = 5
    }

    public enum EventTask
    {
        None = 0
    }

    /// <summary>
    /// Keywords are bit flags, so several can be combined with a bitwise OR.
    /// </summary>
    [Flags]
    public enum EventKeywords : long
    {
        /// <summary>
        /// No filtering on keywords 
        /// </summary>
        None = 0x0,

        WdiContext = 0x0002000000000000,
        WdiDiagnostic = 0x0004000000000000,
        Sqm = 0x0008000000000000,
        /// <summary>
        /// AuditFailure and CorrelationHint share one bit, so a flag test for either one also
        /// matches the other.
        /// </summary>
        AuditFailure = 0x0010000000000000,
        CorrelationHint = 0x0010000000000000,
        AuditSuccess = 0x0020000000000000,
        EventLogClassic = 0x0080000000000000,
    };
}

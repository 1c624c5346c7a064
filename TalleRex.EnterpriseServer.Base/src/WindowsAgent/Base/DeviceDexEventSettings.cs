/*
 * Supplies the built-in catalog of rules that DexEventClassifier.Match walks to give a reported
 * device event a category and severity. Each rule pins one channel and a list of event IDs, and
 * may add provider names and a minimum level. Match compares channel and provider ignoring case,
 * requires the event ID to be in the rule's list, and returns the first rule that passes every
 * test, or null. The Default getter is the only behavior here; Rules itself is a plain settable
 * array that can be replaced wholesale.
 */
using System;

namespace TalleRex.EnterpriseServer.Base.WindowsAgent.Base
{
    /// <summary>
    /// Per-org catalog of the rules that map incoming device events into categories.
    /// </summary>
    public class DeviceDexEventSettings
    {
        /// <summary>
        /// Rules evaluated in order against each reported event. The first matching rule's Category and Severity
        /// is applied.
        /// </summary>
        public DeviceDexEventRule[] Rules { get; set; }

        /// <summary>
        /// Returns a new <see cref="DeviceDexEventSettings"/> populated with the
        /// default event catalog.
        /// </summary>
        public static DeviceDexEventSettings Default
        {
            // Builds a new settings object and new arrays on every read. A caller that edits the
            // returned rules, such as renaming a category or appending a rule, changes only its
            // own copy, and the next read of Default starts from the untouched catalog again.
            get
            {
                // There are sixteen rules. No two of them share both a channel and an event ID, so
                // among these defaults the first-match order never decides the outcome; it starts
                // to matter once added or edited rules overlap. The six rules without
                // ProviderNames (slow boot and logon, DNS, the two Security-channel rules and the
                // alert rule) accept any provider, because ProviderMatches treats a null or empty
                // list as no requirement.
                return new DeviceDexEventSettings
                {
                    Rules = new[]
                    {
                        new DeviceDexEventRule
                        {
                            // Trace: an event on channel "application" with ID 1002, provider
                            // "application hang" and no level matches here. Channel and provider
                            // compare case-insensitively, 1002 is in EventIds, and a rule without
                            // MinLevel passes any level, so the event gets "App Crash" and High.
                            // The same ID on the System channel fails this rule, and since no
                            // other rule lists 1002, Match returns null. Only the Hardware Error
                            // rule sets MinLevel (Warning). An event there whose level number is
                            // at or below Warning's passes, a higher number fails, and an event
                            // with no level passes.
                            Category = "App Crash",
                            Channel = "Application",
                            EventIds = new[] { 1000, 1002 },
                            ProviderNames = new[] { "Application Error", "Application Hang" },
                            Severity = DeviceDexEventSeverity.High
                        },
                        new DeviceDexEventRule
                        {
                            Category = "BSOD",
                            Channel = "System",
                            EventIds = new[] { 1001 },
                            ProviderNames = new[] { "Microsoft-Windows-WER-SystemErrorReporting" },
                            Severity = DeviceDexEventSeverity.Critical
                        },
                        new DeviceDexEventRule
                        {
                            Category = "Unexpected Reboot",
                            Channel = "System",
                            EventIds = new[] { 6008 },
                            ProviderNames = new[] { "EventLog" },
                            Severity = DeviceDexEventSeverity.High
                        },
                        new DeviceDexEventRule
                        {
                            Category = "Disk Error",
                            Channel = "System",
                            EventIds = new[] { 7, 11, 51, 55 },
                            ProviderNames = new[] { "disk", "Disk", "Ntfs", "Microsoft-Windows-Ntfs", "volmgr", "storahci", "stornvme", "iScsiPrt" },
                            Severity = DeviceDexEventSeverity.High
                        },
                        new DeviceDexEventRule
                        {
                            Category = "Hardware Error",
                            Channel = "System",
                            EventIds = new[] { 18, 19 },
                            ProviderNames = new[] { "Microsoft-Windows-WHEA-Logger" },
                            MinLevel = DeviceDexEventLevel.Warning,
                            Severity = DeviceDexEventSeverity.Critical
                        },
                        new DeviceDexEventRule
                        {
                            Category = "Dirty Shutdown",
                            Channel = "System",
                            EventIds = new[] { 41 },
                            ProviderNames = new[] { "Microsoft-Windows-Kernel-Power" },
                            Severity = DeviceDexEventSeverity.Critical
                        },
                        new DeviceDexEventRule
                        {
                            Category = "Memory Diagnostic",
                            Channel = "System",
                            EventIds = new[] { 1201 },
                            ProviderNames = new[] { "Microsoft-Windows-MemoryDiagnostics-Results" },
                            Severity = DeviceDexEventSeverity.High
                        },
                        new DeviceDexEventRule
                        {
                            Category = "Slow Boot",
                            Channel = "Microsoft-Windows-Diagnostics-Performance/Operational",
                            EventIds = new[] { 100 },
                            Severity = DeviceDexEventSeverity.Medium
                        },
                        new DeviceDexEventRule
                        {
                            Category = "Slow Logon",
                            Channel = "Microsoft-Windows-Diagnostics-Performance/Operational",
                            EventIds = new[] { 102 },
                            Severity = DeviceDexEventSeverity.Medium
                        },
                        new DeviceDexEventRule
                        {
                            Category = "Service Crash",
                            Channel = "System",
                            EventIds = new[] { 7031, 7034 },
                            ProviderNames = new[] { "Service Control Manager" },
                            Severity = DeviceDexEventSeverity.High
                        },
                        new DeviceDexEventRule
                        {
                            Category = "Service Start Fail",
                            Channel = "System",
                            EventIds = new[] { 7023, 7024 },
                            ProviderNames = new[] { "Service Control Manager" },
                            Severity = DeviceDexEventSeverity.High
                        },
                        new DeviceDexEventRule
                        {
                            Category = "NIC Disconnected",
                            Channel = "System",
                            EventIds = new[] { 4201, 4202 },
                            ProviderNames = new[] { "Tcpip" },
                            Severity = DeviceDexEventSeverity.Medium
                        },
                        new DeviceDexEventRule
                        {
                            Category = "DNS Failure",
                            Channel = "Microsoft-Windows-DNS-Client/Operational",
                            EventIds = new[] { 1014 },
                            Severity = DeviceDexEventSeverity.Medium
                        },
                        new DeviceDexEventRule
                        {
                            Category = "Account Lockout",
                            Channel = "Security",
                            EventIds = new[] { 4740 },
                            Severity = DeviceDexEventSeverity.High
                        },
                        new DeviceDexEventRule
                        {
                            Category = "Failed Logon",
                            Channel = "Security",
                            EventIds = new[] { 4625 },
                            Severity = DeviceDexEventSeverity.Medium
                        },
                        new DeviceDexEventRule
                        {
                            Category = "Office Alert",
                            Channel = "Microsoft Office Alerts",
                            EventIds = new[] { 300 },
                            Severity = DeviceDexEventSeverity.Medium
                        }
                    }
                };
            }
        }
    }
}

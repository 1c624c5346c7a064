/*
 * String constants for product names, Windows service names, descriptions and component
 * identifiers under the TalleRex and Sytera brandings; the two branding providers read the
 * per-brand ones.
 */
namespace TalleRex.Desktop.Agent.Common.Configuration
{
    /// <summary>
    /// Holds only const members, so their values compile into callers, and changing one needs those
    /// callers rebuilt.
    /// </summary>
    public class ProjectNames
    {
        /// <summary>
        /// ProjectOldName and WindowsOldServiceName hold the same text, which differs from both
        /// current brand names.
        /// </summary>
        public const string ProjectOldName = "TalleRex Desktop Agent";
        public const string SyteraProjectName = "Sytera Autopilot";
        public const string TalleRexProjectName = "TalleRex Autopilot";
        public const string WindowsOldServiceName = "TalleRex Desktop Agent";
        /// <summary>
        /// Within each brand, the service name and the display name are the same string.
        /// </summary>
        public const string TalleRexWindowsServiceName = "TalleRex Autopilot";
        public const string SyteraWindowsServiceName = "Sytera Autopilot";
        public const string TalleRexWindowsServiceDisplayName = "TalleRex Autopilot";
        public const string SyteraWindowsServiceDisplayName = "Sytera Autopilot";
        /// <summary>
        /// The two descriptions differ only in the brand word.
        /// </summary>
        public const string TalleRexWindowsServiceDescription = "Synchronize clients with TalleRex powered panel";
        public const string SyteraWindowsServiceDescription = "Synchronize clients with Sytera powered panel";
        /// <summary>
        /// These are namespaced component names that keep the TalleRex prefix under both brandings;
        /// renaming any of them changes what existing installs are known by.
        /// </summary>
        public const string ConfigurationName = "TalleRex.Desktop.Agent.Configuration";
        public const string CommunicationName = "TalleRex.Desktop.Agent.Communication";
        public const string AppsUpdaterName = "TalleRex.Desktop.Agent.ApplicationsUpdater";
        public const string UserMigratorName = "TalleRex.Desktop.Agent.UserMigrator";
        public const string CommonName = "TalleRex.Desktop.Agent.Common";
        public const string CommonUserName = "TalleRex.Desktop.Agent.Common.User";
        public const string CommonServiceName = "TalleRex.Desktop.Agent.Common.Service";
        public const string TalleRexBootstrapperName = "TalleRex.Desktop.Agent.Bootstrapper";
        /// <summary>
        /// The Sytera bootstrapper still carries the TalleRex prefix, in step with the other
        /// component names.
        /// </summary>
        public const string SyteraBootstrapperName = "TalleRex.Desktop.Agent.SyteraBootstrapper";
        /// <summary>
        /// This ServiceName is a dotted component identifier, distinct from the per-brand Windows
        /// service names above.
        /// </summary>
        public const string ServiceName = "TalleRex.Desktop.Agent.Service";
        public const string SetupName = "TalleRex.Desktop.Agent.Setup";
        public const string VeeamO365 = "TalleRex.Desktop.Agent.VeeamO365";
        /// <summary>
        /// Short brand words that the two branding providers return as PoweredByText.
        /// </summary>
        public const string TalleRexPoweredByText = "TalleRex";
        public const string SyteraPoweredByText = "Sytera";

    }
}

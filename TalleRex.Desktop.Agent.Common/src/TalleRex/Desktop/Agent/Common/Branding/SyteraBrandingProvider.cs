namespace TalleRex.Desktop.Agent.Common.Branding
{
    /// <summary>
    /// Branding values for Sytera installs, taken from the Sytera constants in ProjectNames.
    /// </summary>
    public class SyteraBrandingProvider : IBrandingProvider
    {
        public string ServiceName
        {
            get { return Configuration.ProjectNames.SyteraWindowsServiceName; }
        }

        public string DisplayName
        {
            get { return Configuration.ProjectNames.SyteraWindowsServiceDisplayName; }
        }

        public string Description
        {
            get { return Configuration.ProjectNames.SyteraWindowsServiceDescription; }
        }

        public string PackageName
        {
            // This package name carries no brand prefix, unlike the TalleRex branded package.
            get { return "tallerexdesktopagent"; }
        }

        public string PoweredByText
        {
            get { return Configuration.ProjectNames.SyteraPoweredByText; }
        }
    }
}

namespace TalleRex.Desktop.Agent.Common.Branding
{
    /// <summary>
    /// Branding values for TalleRex installs; the service, display and description strings all come
    /// from ProjectNames.
    /// </summary>
    public class TalleRexBrandingProvider : IBrandingProvider
    {
        public string ServiceName
        {
            get { return Configuration.ProjectNames.TalleRexWindowsServiceName; }
        }

        public string DisplayName
        {
            get { return Configuration.ProjectNames.TalleRexWindowsServiceDisplayName; }
        }

        public string Description
        {
            get { return Configuration.ProjectNames.TalleRexWindowsServiceDescription; }
        }

        public string PackageName
        {
            // This package name differs from the Sytera one, so the two brandings never share a
            // package.
            get { return "tallerexbrandeddesktopagent"; }
        }

        public string PoweredByText
        {
            get { return Configuration.ProjectNames.TalleRexPoweredByText; }
        }
    }
}

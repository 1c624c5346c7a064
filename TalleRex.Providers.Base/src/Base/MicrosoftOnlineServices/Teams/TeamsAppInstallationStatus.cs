/*
 * Installation state of a Teams app: whether it is installed, whether it needs an update, and the
 * local and installed versions.
 */
namespace TalleRex.Providers.Base.MicrosoftOnlineServices.Teams
{
    public class TeamsAppInstallationStatus
    {
        public bool IsInstalled { get; set; }
        public bool NeedUpdate { get; set; }

        public string LocalVersion { get; set; }

        public string InstalledVersion { get; set; }
        public string InternalAppId { get; set; }
    }
}

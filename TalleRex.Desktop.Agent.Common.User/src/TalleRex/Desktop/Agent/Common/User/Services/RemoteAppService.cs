using System;
using System.IO;

namespace TalleRex.Desktop.Agent.Common.User.Services
{
    /// <summary>
    /// Keeps the user's RemoteApp files (.rdp files, icons, the desktop folder) as the organization
    /// sets them: with the RemoteApp folder on, the portal's apps are provisioned (only what
    /// changed, unless forced); with it off, the folder is removed.
    /// </summary>
    public class RemoteAppService : Singleton<RemoteAppService>
    {
        public static bool IsSytera => false;
        /// <summary>The branded icons shipped beside the agent, for shortcuts of apps without their own icon.</summary>
        public const string SyteraIconName = "sytera.ico";
        public const string TalleRexIconName = "tallerex.ico";

        private RemoteAppService()
        {
        }

        /// <summary>
        /// The desktop the user sees (OneDrive may have moved it into the OneDrive folder).
        /// </summary>
        public static string GetVisibleDesktopPath()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
        }

        /// <summary>
        /// The profile's own Desktop folder when it is not the visible desktop (OneDrive moved the
        /// desktop), else null.
        /// </summary>
        public static string GetLocalDesktopPathIfDifferent()
        {
            var local = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Desktop");
            var visible = GetVisibleDesktopPath();
            return Directory.Exists(local) && !string.Equals(Path.GetFullPath(local).TrimEnd('\\'), Path.GetFullPath(visible).TrimEnd('\\'), StringComparison.OrdinalIgnoreCase)
                ? local
                : null;
        }

        public void SetUpConnection(bool forced)
        {
            var settings = Singleton<ServiceManagerProvider>.Inst.GetServiceManager().GetOrgSettings();
            if (settings == null)
            {
                Log.Warn("SetUpConnection: organization settings are not available.");
                return;
            }

            var folder = settings.RemoteAppFolderName;
            if (!settings.RemoteAppFolderEnabled)
            {
                Singleton<RdpFileService>.Inst.RemoveRemoteApps(folder);
                return;
            }

            // Without the hashes of what is already here the portal sends every app in full.
            var request = forced ? null : Singleton<RdpFileService>.Inst.BuildHashRequest(folder);
            var apps = Singleton<UserApiService>.Inst.GetUserRemoteApps(request);
            if (apps == null)
            {
                Log.Warn("SetUpConnection: no answer from the server; RemoteApps left as they are.");
                return;
            }
            Singleton<RdpFileService>.Inst.ProvisionRemoteApps(apps, folder);
        }
    }
}

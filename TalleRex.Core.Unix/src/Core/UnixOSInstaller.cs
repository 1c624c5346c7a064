using System.Net.NetworkInformation;

namespace TalleRex.Core
{
    /// <summary>
    /// Every member only forwards to the shared installer, so overriding here changes nothing until
    /// a body is added.
    /// </summary>
    public class UnixOSInstaller : OSInstaller
    {
        /// <summary>
        /// Do a complete rescue setup
        /// </summary>
        /// <returns>true if installation was successful</returns>
        public override PackageInstallerResult InstallRescue(Platforms platform = Platforms.Unspecified)
        {
            return base.InstallRescue(platform);
        }

        /// <summary>
        /// Gets a value if this os is running inside the environment for
        /// rescue os or not
        /// </summary>
        public override bool IsRescue
        {
            get
            {
                return base.IsRescue;
            }
         }

        public override void RebootIntoRescue()
        {
            base.RebootIntoRescue();
        }

        /// <summary>
        /// Reinstall passes the disk URL to the shared installer unchanged; this override adds no
        /// checks of its own.
        /// </summary>
        public override PackageInstallerResult ReinstallFromDisk(string diskUrl)
        {
            return base.ReinstallFromDisk(diskUrl);

        }
    }
}

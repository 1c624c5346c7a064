/*
 * Static entry points over the runtime's OS object. Installer exposes its package, setup and
 * plugin installers, and Chocolatey forwards every call to the runtime's ChocolateyInstaller. That
 * property is read again on each call, so a replaced instance is picked up.
 */
using TalleRex.CoreBase.OS.Launch.Admin;
using TalleRex.CoreBase.OS.Runtime;
using TalleRex.Core.Web.TestTools;
using System.Collections.Generic;
using TalleRex.Core.Common.Providers.Base.OS;
using TalleRex.Extensions;
using TalleRex.Core.Common.Attributes;

namespace TalleRex.Core
{
    public class Installer
    {
        public static IPackageInstaller OS => TalleRex.CoreBase.OS.Runtime.OS.Installer;
        public static ITalleRexInstaller Setup => TalleRex.CoreBase.OS.Runtime.OS.Setup;
        public static PluginInstaller Plugins => TalleRex.CoreBase.OS.Runtime.OS.PluginInstaller;
    }

    public static class Chocolatey
    {
        private static ChocolateyInstaller Choco => TalleRex.CoreBase.OS.Runtime.OS.Chocolatey;

        /// <summary>
        /// Calls the parameterless Open on the instance, not the Open(Installers) overload, which
        /// throws NotSupportedException.
        /// </summary>
        public static IPackageInstaller Open() => Choco.Open();

        public static PackageInstallerResult Install(params InstallerPackage[] packages) => Choco.Install(packages);
        public static bool IsInstalled(params InstallerPackage[] packages) => Choco.IsInstalled(packages);
        public static PackageInstallerResult Uninstall(params InstallerPackage[] packages) => Choco.Uninstall(packages);
        public static PackageInstallerResult Upgrade(params InstallerPackage[] packages) => Choco.Upgrade(packages);

        /// <summary>
        /// Plain URL strings can be passed here through InstallerFeed's implicit conversion to
        /// UrlFeed.
        /// </summary>
        public static ExecuteResult AddFeeds(params InstallerFeed[] feeds) => Choco.AddFeeds(feeds);
        public static ExecuteResult RemoveFeeds(params InstallerFeed[] feeds) => Choco.RemoveFeeds(feeds);
        public static IEnumerable<InstallerFeed> Feeds => Choco.Feeds;

        public static IEnumerable<InstallerPackage> Info(params InstallerPackage[] packages) => Choco.Info(packages);
    }
}

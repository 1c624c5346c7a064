/*
 * Installs, upgrades and removes the product through a Chocolatey installer, and caches the newest
 * package version found on the product feed. Static state shared by all instances records whether
 * the feed was set up and when the version was last fetched, each guarded by its own lock.
 * Install, Uninstall and GetLatestVersion first make sure the feed is registered.
 */
using TalleRex.CoreBase.OS.Launch.Admin;
using TalleRex.CoreBase.OS.Runtime;
using TalleRex.Core.Web.TestTools;
using System;
using System.Linq;
using TalleRex.Core.Common.Providers.Base.OS;
using TalleRex.Extensions;
using TalleRex.Core.Common.Attributes;

namespace TalleRex.Core
{
    [AutoDataContract]
    public class SiteInstallOptions
    {
        public string Url { get; set; }
        public bool? CreateUser { get; set; }
        public string AppPoolUser { get; set; }
        public string AppPoolUserPassword { get; set; }
    }

    [AutoDataContract]
    public class ServerInstallOptions : SiteInstallOptions
    {
        public string Password { get; set; }
    }

    [AutoDataContract]
    public class EnterpriseServerInstallOptions : SiteInstallOptions
    {
        public string ServerAdminPassword { get; set; }
        public string DatabaseEncryptionPassword { get; set; }
        public string Database { get; set; }
        public string DatabaseUser { get; set; }
        public string DatabasePassword { get; set; }
    }

    [AutoDataContract]
    public class FullInstallOptions : SiteInstallOptions
    {
        public EnterpriseServerInstallOptions EnterpriseServer { get; set; }
        public EnterpriseServerInstallOptions Server { get; set; }
        public PortalInstallOptions Portal { get; set; }
        public WebDavInstallOptions WebDav { get; set; }
    }

    [AutoDataContract]
    public class PortalInstallOptions : SiteInstallOptions
    {
    }

    [AutoDataContract]
    public class WebDavInstallOptions : SiteInstallOptions
    {
    }

    public abstract class TalleRexInstaller : ITalleRexInstaller, IShellOutput
    {
        public const string TalleRexChocoFeed = "https://packages.example/api/v2";
        public const string TalleRexPackageId = "tallerex20";
        /// <summary>
        /// Shared by every TalleRexInstaller instance, so the feed is checked once per process, not
        /// once per installer.
        /// </summary>
        static object feedLock = new object();
        static bool feedSetup = false;
        static object fetchLock = new object();
        static DateTime latestFetch = DateTime.MinValue;
        static TalleRexVersion latestVersion;

        public abstract string InstallerLog { get; }

        /// <summary>
        /// Only the first caller claims the setup inside the lock. The feed lookup and add then run
        /// outside the lock, so concurrent callers return without waiting, and the flag stays set
        /// even if the add throws.
        /// </summary>
        private void SetupFeed() {
            var create = false;
            lock (feedLock) {
                if (!feedSetup) {
                    feedSetup = true;
                    create = true;
                }
            }

            if (create) {
                // URLs are compared exactly. The string constant becomes a UrlFeed through
                // InstallerFeed's implicit conversion.
                if (!Choco.Feeds.OfType<UrlFeed>().Any(feed => feed.Url == TalleRexChocoFeed))
                    Choco.AddFeeds(TalleRexChocoFeed);
            }
        }

        /// <summary>
        /// The as cast gives null when the runtime object is not a ChocolateyInstaller, and the
        /// members below then throw NullReferenceException.
        /// </summary>
        public ChocolateyInstaller Choco { get; set; } = TalleRex.CoreBase.OS.Runtime.OS.Chocolatey.Open() as ChocolateyInstaller;

        public virtual TalleRexVersion CurrentVersion => new TalleRexVersion() {
            Version = TalleRex.CoreBase.OS.Server.Version,
            BuildDate = TalleRex.CoreBase.OS.Server.BuildDate,
            ServerType = TalleRex.CoreBase.OS.Server.Type
        };

        public virtual string Errors => Choco.Errors;
        public virtual string Outputs => Choco.Outputs;
        public virtual string OutputsAndErrors => Choco.OutputsAndErrors;
        public virtual bool Success => Choco.Success;
        public virtual int ExitCode => Choco.ExitCode;

        public virtual InstallerPackage Package => new TalleRexChocoPackage();

        public virtual TalleRexVersion GetLatestVersion(ServerTypes servers = ServerTypes.None) {
            SetupFeed();
            lock (fetchLock) {
                // Refetches only when the last successful fetch is over a minute old. Example: a
                // fetch 30 seconds ago returns the cache, while a fetch 61 seconds ago queries
                // Chocolatey again under the lock.
                if (latestFetch < DateTime.Now - 1.Minutes()) {
                    // Sorts by System.Version rather than by text, so 2.10.0 ranks above 2.9.0. A
                    // version string that Version cannot parse throws.
                    var latest = Choco.Info(Package)
                        .OrderByDescending(info => new Version(info.Version))
                        .FirstOrDefault();
                    // With no package info, this returns the previous cache (null before any
                    // success) and leaves latestFetch unchanged, so the next call queries again.
                    if (latest == null) return latestVersion;
                    latestVersion = new TalleRexVersion() {
                        Version = new Version(latest.Version),
                        BuildDate = latest.Published,
                        ServerType = ServerTypes.All
                    };
                    latestFetch = DateTime.Now;
                }
            }
            return latestVersion;
        }

        public virtual PackageInstallerResult Upgrade(ServerTypes servers = ServerTypes.None, params SiteInstallOptions[] options) {
            return Choco.Upgrade(TalleRexPackageId);
        }

        public virtual PackageInstallerResult Install(ServerTypes servers = ServerTypes.Server, params SiteInstallOptions[] options) {
            SetupFeed();
            // The empty anonymous object leaves Settings empty, so NativeId adds no switches.
            return Choco.Install(Package, new InstallOptions(new { }));
        }

        public virtual PackageInstallerResult Uninstall(ServerTypes servers = ServerTypes.All) {
            SetupFeed();
            // Only ServerTypes.All removes the package; any other value reports success without
            // running Chocolatey.
            if (servers == ServerTypes.All)
                return Choco.Uninstall(Package);
            return new PackageInstallerResult() { Success = true };
        }

        /// <summary>
        /// Answers from Remote.IsWorking on the URL, not from Chocolatey's package list.
        /// </summary>
        public virtual bool IsInstalled(string url) => Remote.IsWorking(url);

        public virtual ServerTypes Installed() => TalleRex.CoreBase.OS.Server.Type;
    }
}

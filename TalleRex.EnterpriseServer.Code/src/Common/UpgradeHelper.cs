using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using System.Xml.Linq;
using TalleRex.Base.Configuration;
using TalleRex.Base.OS;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.Core;

namespace TalleRex.Base.Upgrade
{
    /// <summary>
    /// Version checks of the upgrade feature: this build's version, and the latest version of a
    /// package on the update feed (the NuGet v2 / Chocolatey feed the setting
    /// TalleRex:EnterpriseServer:UpdateFeedUrl names), asked through the server's outgoing proxy.
    /// </summary>
    public static class UpgradeHelper
    {
        // The enterprise server's own package on the feed, as the installer (TalleRex.Core) names it.
        private const string CynedexPackageId = "tallerex20";

        /// <summary>This build's version, major.minor.build.</summary>
        public static string GetCurrentVersion()
        {
            return Server.ShortVersion;
        }

        public static string GetLatestCynedexVersionNumber(ProxySettings proxySettings)
        {
            return GetLatestVersionNumber(CynedexPackageId, proxySettings);
        }

        /// <summary>
        /// The highest released (not pre-release) version of the package on the feed, major.minor.build;
        /// null when no feed is set or the feed lists no such package.
        /// </summary>
        public static string GetLatestVersionNumber(string packageName, ProxySettings proxySettings)
        {
            XDocument atom = GetFeedEntriesAsync(packageName, proxySettings).GetAwaiter().GetResult();
            if (atom == null)
                return null;

            Version latest = atom.Descendants(FeedData + "Version")
                .Select(v => Version.TryParse(v.Value, out var parsed) ? parsed : null)
                .Where(v => v != null)
                .OrderByDescending(v => v)
                .FirstOrDefault();

            return latest == null ? null : Server.ToShortVersion(latest.ToString());
        }

        /// <summary>
        /// The date the given version of the enterprise server's package was built, as the feed lists it (the
        /// entry's Created date); null when no feed is set or the feed lists no such version.
        /// </summary>
        public static async Task<DateTime?> GetBuildDate(string version, ProxySettings proxySettings)
        {
            XDocument atom = await GetFeedEntriesAsync(CynedexPackageId, proxySettings);
            if (atom == null || string.IsNullOrWhiteSpace(version))
                return null;

            string wanted = Server.ToShortVersion(version);
            var created = atom.Descendants(FeedData + "Version")
                .Where(v => Server.ToShortVersion(v.Value) == wanted)
                .Select(v => v.Parent?.Element(FeedData + "Created")?.Value)
                .FirstOrDefault(c => c != null);

            return DateTime.TryParse(created, System.Globalization.CultureInfo.InvariantCulture,
                System.Globalization.DateTimeStyles.AdjustToUniversal | System.Globalization.DateTimeStyles.AssumeUniversal, out var date)
                ? date
                : null;
        }

        /// <summary>The date this build was made: the time the running program's assembly was written.</summary>
        public static DateTime GetCurrentBuildDate()
        {
            var assembly = Assembly.GetEntryAssembly() ?? typeof(UpgradeHelper).Assembly;
            return File.GetLastWriteTime(assembly.Location);
        }

        /// <summary>
        /// Installing an update package on this server is the installer's work, and no installer package feed is
        /// configured here (the agent's ServiceProvider.UpgradeServer answers the same).
        /// </summary>
        public static void UpgradeServer(ProxySettings proxySettings)
        {
            throw new NotSupportedException("No installer package feed is configured on this server.");
        }

        /// <summary>
        /// The log of the last installation on this server (App_Data/Install.log beside the program), as the agent
        /// answers its own; empty when there was none.
        /// </summary>
        public static InstallerLogEntry GetInstallationLog()
        {
            string log = Path.Combine(AppContext.BaseDirectory, "App_Data", "Install.log");
            return File.Exists(log) ? File.ReadAllText(log) : "";
        }

        private static readonly XNamespace FeedData = "http://schemas.microsoft.com/ado/2007/08/dataservices";

        /// <summary>The feed's entries of the package (FindPackagesById), null when no feed is set.</summary>
        private static async Task<XDocument> GetFeedEntriesAsync(string packageName, ProxySettings proxySettings)
        {
            string feed = Settings.EnterpriseServer.UpdateFeedUrl;
            if (string.IsNullOrWhiteSpace(feed) || string.IsNullOrWhiteSpace(packageName))
                return null;

            var proxy = proxySettings?.GetWebProxy();
            using var handler = new HttpClientHandler { Proxy = proxy, UseProxy = proxy != null };
            using var client = new HttpClient(handler) { Timeout = TimeSpan.FromSeconds(30) };

            string url = feed.TrimEnd('/') + "/FindPackagesById()?id='" + Uri.EscapeDataString(packageName) + "'";
            return XDocument.Parse(await client.GetStringAsync(url));
        }
    }
}

using System;
using System.Linq;
using System.Net.Http;
using System.Xml.Linq;
using TalleRex.Base.Configuration;
using TalleRex.Base.OS;
using TalleRex.Providers.Base.Common;

namespace TalleRex.Base.Upgrade
{
    /// <summary>
    /// Version checks of the upgrade feature: this build's version, and the latest version of a
    /// package on the update feed (the NuGet v2 / Chocolatey feed the setting
    /// TalleRex:EnterpriseServer:UpdateFeedUrl names), asked through the server's outgoing proxy.
    /// </summary>
    public static class UpgradeHelper
    {
        // The enterprise server's own package on the feed, as the installer (043) names it.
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
            string feed = Settings.EnterpriseServer.UpdateFeedUrl;
            if (string.IsNullOrWhiteSpace(feed) || string.IsNullOrWhiteSpace(packageName))
                return null;

            var proxy = proxySettings?.GetWebProxy();
            using var handler = new HttpClientHandler { Proxy = proxy, UseProxy = proxy != null };
            using var client = new HttpClient(handler) { Timeout = TimeSpan.FromSeconds(30) };

            string url = feed.TrimEnd('/') + "/FindPackagesById()?id='" + Uri.EscapeDataString(packageName) + "'";
            string atom = client.GetStringAsync(url).GetAwaiter().GetResult();

            XNamespace d = "http://schemas.microsoft.com/ado/2007/08/dataservices";
            Version latest = XDocument.Parse(atom).Descendants(d + "Version")
                .Select(v => Version.TryParse(v.Value, out var parsed) ? parsed : null)
                .Where(v => v != null)
                .OrderByDescending(v => v)
                .FirstOrDefault();

            return latest == null ? null : Server.ToShortVersion(latest.ToString());
        }
    }
}

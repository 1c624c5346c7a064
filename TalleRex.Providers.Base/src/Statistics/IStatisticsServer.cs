// The statistics server contract that the server agent's "StatisticsServer" service (TalleRex.Providers.WebServices) casts its provider to;
// its members are the calls of TalleRex.Server's StatisticsServerController. The data classes carry the members that the
// enterprise server reads (TalleRex.EnterpriseServer.Code's MatomoImportLogsTask: SiteId, LogDirectory; Name/ServiceId from ServiceProviderItem).
using System;

namespace TalleRex.Providers.Statistics
{
    public interface IStatisticsServer
    {
        StatsServer[] GetServers();
        string GetSiteId(string siteName);
        string[] GetSites();
        StatsSite GetSite(string siteId);
        string AddSite(StatsSite site);
        void UpdateSite(StatsSite site);
        void DeleteSite(string siteId);
    }

    /// <summary>A statistics site, kept as a service item; SiteId is the statistics server's own id of it.</summary>
    [Serializable]
    public class StatsSite : TalleRex.Providers.Base.Common.ServiceProviderItem
    {
        public string SiteId { get; set; }

        public string LogDirectory { get; set; }
    }

    /// <summary>A server of a statistics service.</summary>
    [Serializable]
    public class StatsServer
    {
    }
}

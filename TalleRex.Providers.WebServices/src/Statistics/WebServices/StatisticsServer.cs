// The "StatisticsServer" service that TalleRex.Server's StatisticsServerController creates with `new StatisticsServer()`: the provider comes from the settings header
// (HostingServiceProviderWebService), each call logs its start and end and hands on to the provider.
using System;
using TalleRex.Core.Web;
using TalleRex.Providers.Statistics;
using TalleRex.Providers.Statistics.WebServices;
using System.Data.SqlClient;

namespace TalleRex.Providers.Statistics.WebServices
{
    public class StatisticsServer : TalleRex.Providers.HostingServiceProviderWebService
    {
        private TalleRex.Providers.Statistics.IStatisticsServer StatisticsServerProvider
        {
            get { return (TalleRex.Providers.Statistics.IStatisticsServer)Provider; }
        }

        public StatsServer[] GetServers()
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetServers", ProviderSettings.ProviderName);
                var result = StatisticsServerProvider.GetServers();
                TalleRex.Core.Log.WriteEnd("'{0}' GetServers", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetServers", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public string GetSiteId(string siteName)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetSiteId", ProviderSettings.ProviderName);
                var result = StatisticsServerProvider.GetSiteId(siteName);
                TalleRex.Core.Log.WriteEnd("'{0}' GetSiteId", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetSiteId", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public string[] GetSites()
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetSites", ProviderSettings.ProviderName);
                var result = StatisticsServerProvider.GetSites();
                TalleRex.Core.Log.WriteEnd("'{0}' GetSites", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetSites", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public StatsSite GetSite(string siteId)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetSite", ProviderSettings.ProviderName);
                var result = StatisticsServerProvider.GetSite(siteId);
                TalleRex.Core.Log.WriteEnd("'{0}' GetSite", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetSite", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public string AddSite(StatsSite site)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' AddSite", ProviderSettings.ProviderName);
                var result = StatisticsServerProvider.AddSite(site);
                TalleRex.Core.Log.WriteEnd("'{0}' AddSite", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' AddSite", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void UpdateSite(StatsSite site)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' UpdateSite", ProviderSettings.ProviderName);
                StatisticsServerProvider.UpdateSite(site);
                TalleRex.Core.Log.WriteEnd("'{0}' UpdateSite", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' UpdateSite", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void DeleteSite(string siteId)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' DeleteSite", ProviderSettings.ProviderName);
                StatisticsServerProvider.DeleteSite(siteId);
                TalleRex.Core.Log.WriteEnd("'{0}' DeleteSite", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' DeleteSite", ProviderSettings.ProviderName), ex);
                throw;
            }
        }
    }
}

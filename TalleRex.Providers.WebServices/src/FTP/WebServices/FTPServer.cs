// The "FTPServer" service that TalleRex.Server's FTPServerController creates with `new FTPServer()`: the provider comes from the settings header
// (HostingServiceProviderWebService), each call logs its start and end and hands on to the provider.
using System;
using TalleRex.Core.Web;
using TalleRex.Providers.FTP;
using TalleRex.Providers.Base.FTP;
using TalleRex.Providers;

namespace TalleRex.Providers.FTP.WebServices
{
    public class FTPServer : TalleRex.Providers.HostingServiceProviderWebService
    {
        private TalleRex.Providers.FTP.IFtpServer FTPServerProvider
        {
            get { return (TalleRex.Providers.FTP.IFtpServer)Provider; }
        }

        public void ChangeSiteState(String siteId, ServerState state)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' ChangeSiteState", ProviderSettings.ProviderName);
                FTPServerProvider.ChangeSiteState(siteId, state);
                TalleRex.Core.Log.WriteEnd("'{0}' ChangeSiteState", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' ChangeSiteState", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public ServerState GetSiteState(String siteId)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetSiteState", ProviderSettings.ProviderName);
                var result = FTPServerProvider.GetSiteState(siteId);
                TalleRex.Core.Log.WriteEnd("'{0}' GetSiteState", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetSiteState", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public Boolean SiteExists(String siteId)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' SiteExists", ProviderSettings.ProviderName);
                var result = FTPServerProvider.SiteExists(siteId);
                TalleRex.Core.Log.WriteEnd("'{0}' SiteExists", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' SiteExists", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public FtpSite[] GetSites()
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetSites", ProviderSettings.ProviderName);
                var result = FTPServerProvider.GetSites();
                TalleRex.Core.Log.WriteEnd("'{0}' GetSites", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetSites", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public FtpSite GetSite(String siteId)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetSite", ProviderSettings.ProviderName);
                var result = FTPServerProvider.GetSite(siteId);
                TalleRex.Core.Log.WriteEnd("'{0}' GetSite", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetSite", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public String CreateSite(FtpSite site)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' CreateSite", ProviderSettings.ProviderName);
                var result = FTPServerProvider.CreateSite(site);
                TalleRex.Core.Log.WriteEnd("'{0}' CreateSite", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' CreateSite", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void UpdateSite(FtpSite site)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' UpdateSite", ProviderSettings.ProviderName);
                FTPServerProvider.UpdateSite(site);
                TalleRex.Core.Log.WriteEnd("'{0}' UpdateSite", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' UpdateSite", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void DeleteSite(String siteId)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' DeleteSite", ProviderSettings.ProviderName);
                FTPServerProvider.DeleteSite(siteId);
                TalleRex.Core.Log.WriteEnd("'{0}' DeleteSite", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' DeleteSite", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public Boolean AccountExists(String accountName)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' AccountExists", ProviderSettings.ProviderName);
                var result = FTPServerProvider.AccountExists(accountName);
                TalleRex.Core.Log.WriteEnd("'{0}' AccountExists", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' AccountExists", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public FtpAccount[] GetAccounts()
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetAccounts", ProviderSettings.ProviderName);
                var result = FTPServerProvider.GetAccounts();
                TalleRex.Core.Log.WriteEnd("'{0}' GetAccounts", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetAccounts", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public FtpAccount GetAccount(String accountName)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetAccount", ProviderSettings.ProviderName);
                var result = FTPServerProvider.GetAccount(accountName);
                TalleRex.Core.Log.WriteEnd("'{0}' GetAccount", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetAccount", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void CreateAccount(FtpAccount account)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' CreateAccount", ProviderSettings.ProviderName);
                FTPServerProvider.CreateAccount(account);
                TalleRex.Core.Log.WriteEnd("'{0}' CreateAccount", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' CreateAccount", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void UpdateAccount(FtpAccount account)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' UpdateAccount", ProviderSettings.ProviderName);
                FTPServerProvider.UpdateAccount(account);
                TalleRex.Core.Log.WriteEnd("'{0}' UpdateAccount", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' UpdateAccount", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void DeleteAccount(String accountName)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' DeleteAccount", ProviderSettings.ProviderName);
                FTPServerProvider.DeleteAccount(accountName);
                TalleRex.Core.Log.WriteEnd("'{0}' DeleteAccount", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' DeleteAccount", ProviderSettings.ProviderName), ex);
                throw;
            }
        }
    }
}

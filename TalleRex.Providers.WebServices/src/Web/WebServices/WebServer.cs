// The "WebServer" service that TalleRex.Server's WebServerController creates with `new WebServer()`: the provider comes from the settings header
// (HostingServiceProviderWebService), each call logs its start and end and hands on to the provider.
using System;
using TalleRex.Core.Web;
using TalleRex.Core;
using TalleRex.Providers;
using TalleRex.Providers.ResultObjects;
using TalleRex.Providers.Common;
using System.Collections.Generic;
using TalleRex.Providers.Web;
using TalleRex.Providers.WebAppGallery;

namespace TalleRex.Providers.Web.WebServices
{
    public class WebServer : TalleRex.Providers.HostingServiceProviderWebService
    {
        private TalleRex.Providers.Web.IWebServer WebServerProvider
        {
            get { return (TalleRex.Providers.Web.IWebServer)Provider; }
        }

        public void Echo()
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' Echo", ProviderSettings.ProviderName);
                WebServerProvider.Echo();
                TalleRex.Core.Log.WriteEnd("'{0}' Echo", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' Echo", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void ChangeSiteState(string siteId, TalleRex.Providers.Base.FTP.ServerState state)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' ChangeSiteState", ProviderSettings.ProviderName);
                WebServerProvider.ChangeSiteState(siteId, state);
                TalleRex.Core.Log.WriteEnd("'{0}' ChangeSiteState", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' ChangeSiteState", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public TalleRex.Providers.Base.FTP.ServerState GetSiteState(string siteId)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetSiteState", ProviderSettings.ProviderName);
                var result = WebServerProvider.GetSiteState(siteId);
                TalleRex.Core.Log.WriteEnd("'{0}' GetSiteState", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetSiteState", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public string GetSiteId(string siteName)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetSiteId", ProviderSettings.ProviderName);
                var result = WebServerProvider.GetSiteId(siteName);
                TalleRex.Core.Log.WriteEnd("'{0}' GetSiteId", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetSiteId", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public string[] GetSitesAccounts(string[] siteIds)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetSitesAccounts", ProviderSettings.ProviderName);
                var result = WebServerProvider.GetSitesAccounts(siteIds);
                TalleRex.Core.Log.WriteEnd("'{0}' GetSitesAccounts", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetSitesAccounts", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public bool SiteExists(string siteId)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' SiteExists", ProviderSettings.ProviderName);
                var result = WebServerProvider.SiteExists(siteId);
                TalleRex.Core.Log.WriteEnd("'{0}' SiteExists", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' SiteExists", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public string[] GetSites()
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetSites", ProviderSettings.ProviderName);
                var result = WebServerProvider.GetSites();
                TalleRex.Core.Log.WriteEnd("'{0}' GetSites", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetSites", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public TalleRex.Providers.Web.WebSite GetSite(string siteId)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetSite", ProviderSettings.ProviderName);
                var result = WebServerProvider.GetSite(siteId);
                TalleRex.Core.Log.WriteEnd("'{0}' GetSite", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetSite", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public TalleRex.Providers.ServerBinding[] GetSiteBindings(string siteId)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetSiteBindings", ProviderSettings.ProviderName);
                var result = WebServerProvider.GetSiteBindings(siteId);
                TalleRex.Core.Log.WriteEnd("'{0}' GetSiteBindings", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetSiteBindings", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public string CreateSite(WebSite site)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' CreateSite", ProviderSettings.ProviderName);
                var result = WebServerProvider.CreateSite(site);
                TalleRex.Core.Log.WriteEnd("'{0}' CreateSite", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' CreateSite", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public string CloneSite(WebSite site)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' CloneSite", ProviderSettings.ProviderName);
                var result = WebServerProvider.CloneSite(site);
                TalleRex.Core.Log.WriteEnd("'{0}' CloneSite", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' CloneSite", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void CreateSiteDirectories(WebSite site)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' CreateSiteDirectories", ProviderSettings.ProviderName);
                WebServerProvider.CreateSiteDirectories(site);
                TalleRex.Core.Log.WriteEnd("'{0}' CreateSiteDirectories", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' CreateSiteDirectories", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void CopySiteDirectory(string source, string dest)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' CopySiteDirectory", ProviderSettings.ProviderName);
                WebServerProvider.CopySiteDirectory(source, dest);
                TalleRex.Core.Log.WriteEnd("'{0}' CopySiteDirectory", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' CopySiteDirectory", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void UpdateSite(WebSite site)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' UpdateSite", ProviderSettings.ProviderName);
                WebServerProvider.UpdateSite(site);
                TalleRex.Core.Log.WriteEnd("'{0}' UpdateSite", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' UpdateSite", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void UpdateSiteBindings(string siteId, TalleRex.Providers.ServerBinding[] bindings, bool emptyBindingsAllowed)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' UpdateSiteBindings", ProviderSettings.ProviderName);
                WebServerProvider.UpdateSiteBindings(siteId, bindings, emptyBindingsAllowed);
                TalleRex.Core.Log.WriteEnd("'{0}' UpdateSiteBindings", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' UpdateSiteBindings", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void DeleteSite(string siteId)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' DeleteSite", ProviderSettings.ProviderName);
                WebServerProvider.DeleteSite(siteId);
                TalleRex.Core.Log.WriteEnd("'{0}' DeleteSite", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' DeleteSite", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void ChangeAppPoolState(string siteId, AppPoolState state)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' ChangeAppPoolState", ProviderSettings.ProviderName);
                WebServerProvider.ChangeAppPoolState(siteId, state);
                TalleRex.Core.Log.WriteEnd("'{0}' ChangeAppPoolState", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' ChangeAppPoolState", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public AppPoolState GetAppPoolState(string siteId)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetAppPoolState", ProviderSettings.ProviderName);
                var result = WebServerProvider.GetAppPoolState(siteId);
                TalleRex.Core.Log.WriteEnd("'{0}' GetAppPoolState", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetAppPoolState", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void SetAppPoolCpuLimit(WebSite site)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' SetAppPoolCpuLimit", ProviderSettings.ProviderName);
                WebServerProvider.SetAppPoolCpuLimit(site);
                TalleRex.Core.Log.WriteEnd("'{0}' SetAppPoolCpuLimit", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' SetAppPoolCpuLimit", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public bool VirtualDirectoryExists(string siteId, string directory)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' VirtualDirectoryExists", ProviderSettings.ProviderName);
                var result = WebServerProvider.VirtualDirectoryExists(siteId, directory);
                TalleRex.Core.Log.WriteEnd("'{0}' VirtualDirectoryExists", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' VirtualDirectoryExists", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public WebVirtualDirectory[] GetVirtualDirectories(string siteId)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetVirtualDirectories", ProviderSettings.ProviderName);
                var result = WebServerProvider.GetVirtualDirectories(siteId);
                TalleRex.Core.Log.WriteEnd("'{0}' GetVirtualDirectories", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetVirtualDirectories", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public WebVirtualDirectory GetVirtualDirectory(string siteId, string directory)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetVirtualDirectory", ProviderSettings.ProviderName);
                var result = WebServerProvider.GetVirtualDirectory(siteId, directory);
                TalleRex.Core.Log.WriteEnd("'{0}' GetVirtualDirectory", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetVirtualDirectory", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void CreateVirtualDirectory(string siteId, TalleRex.Providers.Web.WebVirtualDirectory directory)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' CreateVirtualDirectory", ProviderSettings.ProviderName);
                WebServerProvider.CreateVirtualDirectory(siteId, directory);
                TalleRex.Core.Log.WriteEnd("'{0}' CreateVirtualDirectory", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' CreateVirtualDirectory", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void CreateEnterpriseStorageVirtualDirectory(string siteId, TalleRex.Providers.Web.WebVirtualDirectory directory)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' CreateEnterpriseStorageVirtualDirectory", ProviderSettings.ProviderName);
                WebServerProvider.CreateEnterpriseStorageVirtualDirectory(siteId, directory);
                TalleRex.Core.Log.WriteEnd("'{0}' CreateEnterpriseStorageVirtualDirectory", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' CreateEnterpriseStorageVirtualDirectory", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void UpdateVirtualDirectory(string siteId, TalleRex.Providers.Web.WebVirtualDirectory directory)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' UpdateVirtualDirectory", ProviderSettings.ProviderName);
                WebServerProvider.UpdateVirtualDirectory(siteId, directory);
                TalleRex.Core.Log.WriteEnd("'{0}' UpdateVirtualDirectory", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' UpdateVirtualDirectory", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void DeleteVirtualDirectory(string siteId, string directory)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' DeleteVirtualDirectory", ProviderSettings.ProviderName);
                WebServerProvider.DeleteVirtualDirectory(siteId, directory);
                TalleRex.Core.Log.WriteEnd("'{0}' DeleteVirtualDirectory", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' DeleteVirtualDirectory", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public bool IsFrontPageSystemInstalled()
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' IsFrontPageSystemInstalled", ProviderSettings.ProviderName);
                var result = WebServerProvider.IsFrontPageSystemInstalled();
                TalleRex.Core.Log.WriteEnd("'{0}' IsFrontPageSystemInstalled", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' IsFrontPageSystemInstalled", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public bool IsFrontPageInstalled(string siteId)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' IsFrontPageInstalled", ProviderSettings.ProviderName);
                var result = WebServerProvider.IsFrontPageInstalled(siteId);
                TalleRex.Core.Log.WriteEnd("'{0}' IsFrontPageInstalled", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' IsFrontPageInstalled", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public bool InstallFrontPage(string siteId, string username, string password)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' InstallFrontPage", ProviderSettings.ProviderName);
                var result = WebServerProvider.InstallFrontPage(siteId, username, password);
                TalleRex.Core.Log.WriteEnd("'{0}' InstallFrontPage", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' InstallFrontPage", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void UninstallFrontPage(string siteId, string username)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' UninstallFrontPage", ProviderSettings.ProviderName);
                WebServerProvider.UninstallFrontPage(siteId, username);
                TalleRex.Core.Log.WriteEnd("'{0}' UninstallFrontPage", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' UninstallFrontPage", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void ChangeFrontPagePassword(string username, string password)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' ChangeFrontPagePassword", ProviderSettings.ProviderName);
                WebServerProvider.ChangeFrontPagePassword(username, password);
                TalleRex.Core.Log.WriteEnd("'{0}' ChangeFrontPagePassword", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' ChangeFrontPagePassword", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public bool IsColdFusionSystemInstalled()
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' IsColdFusionSystemInstalled", ProviderSettings.ProviderName);
                var result = WebServerProvider.IsColdFusionSystemInstalled();
                TalleRex.Core.Log.WriteEnd("'{0}' IsColdFusionSystemInstalled", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' IsColdFusionSystemInstalled", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void GrantWebSiteAccessNTFS(string path, string siteId, TalleRex.Providers.Base.Common.NTFSPermission permission)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GrantWebSiteAccessNTFS", ProviderSettings.ProviderName);
                WebServerProvider.GrantWebSiteAccessNTFS(path, siteId, permission);
                TalleRex.Core.Log.WriteEnd("'{0}' GrantWebSiteAccessNTFS", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GrantWebSiteAccessNTFS", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void GrantWebSiteAccessUnix(string path, string siteId, TalleRex.Core.UnixPermission permission)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GrantWebSiteAccessUnix", ProviderSettings.ProviderName);
                WebServerProvider.GrantWebSiteAccessUnix(path, siteId, permission);
                TalleRex.Core.Log.WriteEnd("'{0}' GrantWebSiteAccessUnix", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GrantWebSiteAccessUnix", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void InstallSecuredFolders(string siteId)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' InstallSecuredFolders", ProviderSettings.ProviderName);
                WebServerProvider.InstallSecuredFolders(siteId);
                TalleRex.Core.Log.WriteEnd("'{0}' InstallSecuredFolders", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' InstallSecuredFolders", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void UninstallSecuredFolders(string siteId)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' UninstallSecuredFolders", ProviderSettings.ProviderName);
                WebServerProvider.UninstallSecuredFolders(siteId);
                TalleRex.Core.Log.WriteEnd("'{0}' UninstallSecuredFolders", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' UninstallSecuredFolders", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public System.Collections.Generic.List<WebFolder> GetFolders(string siteId)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetFolders", ProviderSettings.ProviderName);
                var result = WebServerProvider.GetFolders(siteId);
                TalleRex.Core.Log.WriteEnd("'{0}' GetFolders", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetFolders", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public WebFolder GetFolder(string siteId, string folderPath)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetFolder", ProviderSettings.ProviderName);
                var result = WebServerProvider.GetFolder(siteId, folderPath);
                TalleRex.Core.Log.WriteEnd("'{0}' GetFolder", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetFolder", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void UpdateFolder(string siteId, TalleRex.Providers.Web.WebFolder folder)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' UpdateFolder", ProviderSettings.ProviderName);
                WebServerProvider.UpdateFolder(siteId, folder);
                TalleRex.Core.Log.WriteEnd("'{0}' UpdateFolder", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' UpdateFolder", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void DeleteFolder(string siteId, string folderPath)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' DeleteFolder", ProviderSettings.ProviderName);
                WebServerProvider.DeleteFolder(siteId, folderPath);
                TalleRex.Core.Log.WriteEnd("'{0}' DeleteFolder", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' DeleteFolder", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public string RestoreSiteContentFolder(string siteId)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' RestoreSiteContentFolder", ProviderSettings.ProviderName);
                var result = WebServerProvider.RestoreSiteContentFolder(siteId);
                TalleRex.Core.Log.WriteEnd("'{0}' RestoreSiteContentFolder", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' RestoreSiteContentFolder", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public System.Collections.Generic.List<WebUser> GetUsers(string siteId)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetUsers", ProviderSettings.ProviderName);
                var result = WebServerProvider.GetUsers(siteId);
                TalleRex.Core.Log.WriteEnd("'{0}' GetUsers", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetUsers", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public WebUser GetUser(string siteId, string userName)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetUser", ProviderSettings.ProviderName);
                var result = WebServerProvider.GetUser(siteId, userName);
                TalleRex.Core.Log.WriteEnd("'{0}' GetUser", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetUser", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void UpdateUser(string siteId, TalleRex.Providers.Web.WebUser user)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' UpdateUser", ProviderSettings.ProviderName);
                WebServerProvider.UpdateUser(siteId, user);
                TalleRex.Core.Log.WriteEnd("'{0}' UpdateUser", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' UpdateUser", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void DeleteUser(string siteId, string userName)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' DeleteUser", ProviderSettings.ProviderName);
                WebServerProvider.DeleteUser(siteId, userName);
                TalleRex.Core.Log.WriteEnd("'{0}' DeleteUser", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' DeleteUser", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public System.Collections.Generic.List<WebGroup> GetGroups(string siteId)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetGroups", ProviderSettings.ProviderName);
                var result = WebServerProvider.GetGroups(siteId);
                TalleRex.Core.Log.WriteEnd("'{0}' GetGroups", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetGroups", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public WebGroup GetGroup(string siteId, string groupName)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetGroup", ProviderSettings.ProviderName);
                var result = WebServerProvider.GetGroup(siteId, groupName);
                TalleRex.Core.Log.WriteEnd("'{0}' GetGroup", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetGroup", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void UpdateGroup(string siteId, TalleRex.Providers.Web.WebGroup group)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' UpdateGroup", ProviderSettings.ProviderName);
                WebServerProvider.UpdateGroup(siteId, group);
                TalleRex.Core.Log.WriteEnd("'{0}' UpdateGroup", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' UpdateGroup", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void DeleteGroup(string siteId, string groupName)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' DeleteGroup", ProviderSettings.ProviderName);
                WebServerProvider.DeleteGroup(siteId, groupName);
                TalleRex.Core.Log.WriteEnd("'{0}' DeleteGroup", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' DeleteGroup", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public HeliconApeStatus GetHeliconApeStatus(string siteId)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetHeliconApeStatus", ProviderSettings.ProviderName);
                var result = WebServerProvider.GetHeliconApeStatus(siteId);
                TalleRex.Core.Log.WriteEnd("'{0}' GetHeliconApeStatus", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetHeliconApeStatus", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void InstallHeliconApe(string ServiceId)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' InstallHeliconApe", ProviderSettings.ProviderName);
                WebServerProvider.InstallHeliconApe(ServiceId);
                TalleRex.Core.Log.WriteEnd("'{0}' InstallHeliconApe", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' InstallHeliconApe", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void EnableHeliconApe(string siteId)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' EnableHeliconApe", ProviderSettings.ProviderName);
                WebServerProvider.EnableHeliconApe(siteId);
                TalleRex.Core.Log.WriteEnd("'{0}' EnableHeliconApe", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' EnableHeliconApe", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void DisableHeliconApe(string siteId)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' DisableHeliconApe", ProviderSettings.ProviderName);
                WebServerProvider.DisableHeliconApe(siteId);
                TalleRex.Core.Log.WriteEnd("'{0}' DisableHeliconApe", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' DisableHeliconApe", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public System.Collections.Generic.List<HtaccessFolder> GetHeliconApeFolders(string siteId)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetHeliconApeFolders", ProviderSettings.ProviderName);
                var result = WebServerProvider.GetHeliconApeFolders(siteId);
                TalleRex.Core.Log.WriteEnd("'{0}' GetHeliconApeFolders", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetHeliconApeFolders", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public HtaccessFolder GetHeliconApeHttpdFolder()
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetHeliconApeHttpdFolder", ProviderSettings.ProviderName);
                var result = WebServerProvider.GetHeliconApeHttpdFolder();
                TalleRex.Core.Log.WriteEnd("'{0}' GetHeliconApeHttpdFolder", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetHeliconApeHttpdFolder", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public HtaccessFolder GetHeliconApeFolder(string siteId, string folderPath)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetHeliconApeFolder", ProviderSettings.ProviderName);
                var result = WebServerProvider.GetHeliconApeFolder(siteId, folderPath);
                TalleRex.Core.Log.WriteEnd("'{0}' GetHeliconApeFolder", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetHeliconApeFolder", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void UpdateHeliconApeFolder(string siteId, TalleRex.Providers.Web.HtaccessFolder folder)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' UpdateHeliconApeFolder", ProviderSettings.ProviderName);
                WebServerProvider.UpdateHeliconApeFolder(siteId, folder);
                TalleRex.Core.Log.WriteEnd("'{0}' UpdateHeliconApeFolder", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' UpdateHeliconApeFolder", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void UpdateHeliconApeHttpdFolder(HtaccessFolder folder)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' UpdateHeliconApeHttpdFolder", ProviderSettings.ProviderName);
                WebServerProvider.UpdateHeliconApeHttpdFolder(folder);
                TalleRex.Core.Log.WriteEnd("'{0}' UpdateHeliconApeHttpdFolder", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' UpdateHeliconApeHttpdFolder", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void DeleteHeliconApeFolder(string siteId, string folderPath)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' DeleteHeliconApeFolder", ProviderSettings.ProviderName);
                WebServerProvider.DeleteHeliconApeFolder(siteId, folderPath);
                TalleRex.Core.Log.WriteEnd("'{0}' DeleteHeliconApeFolder", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' DeleteHeliconApeFolder", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public System.Collections.Generic.List<HtaccessUser> GetHeliconApeUsers(string siteId)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetHeliconApeUsers", ProviderSettings.ProviderName);
                var result = WebServerProvider.GetHeliconApeUsers(siteId);
                TalleRex.Core.Log.WriteEnd("'{0}' GetHeliconApeUsers", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetHeliconApeUsers", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public HtaccessUser GetHeliconApeUser(string siteId, string userName)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetHeliconApeUser", ProviderSettings.ProviderName);
                var result = WebServerProvider.GetHeliconApeUser(siteId, userName);
                TalleRex.Core.Log.WriteEnd("'{0}' GetHeliconApeUser", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetHeliconApeUser", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void UpdateHeliconApeUser(string siteId, TalleRex.Providers.Web.HtaccessUser user)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' UpdateHeliconApeUser", ProviderSettings.ProviderName);
                WebServerProvider.UpdateHeliconApeUser(siteId, user);
                TalleRex.Core.Log.WriteEnd("'{0}' UpdateHeliconApeUser", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' UpdateHeliconApeUser", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void DeleteHeliconApeUser(string siteId, string userName)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' DeleteHeliconApeUser", ProviderSettings.ProviderName);
                WebServerProvider.DeleteHeliconApeUser(siteId, userName);
                TalleRex.Core.Log.WriteEnd("'{0}' DeleteHeliconApeUser", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' DeleteHeliconApeUser", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public System.Collections.Generic.List<WebGroup> GetHeliconApeGroups(string siteId)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetHeliconApeGroups", ProviderSettings.ProviderName);
                var result = WebServerProvider.GetHeliconApeGroups(siteId);
                TalleRex.Core.Log.WriteEnd("'{0}' GetHeliconApeGroups", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetHeliconApeGroups", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public WebGroup GetHeliconApeGroup(string siteId, string groupName)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetHeliconApeGroup", ProviderSettings.ProviderName);
                var result = WebServerProvider.GetHeliconApeGroup(siteId, groupName);
                TalleRex.Core.Log.WriteEnd("'{0}' GetHeliconApeGroup", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetHeliconApeGroup", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void UpdateHeliconApeGroup(string siteId, TalleRex.Providers.Web.WebGroup group)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' UpdateHeliconApeGroup", ProviderSettings.ProviderName);
                WebServerProvider.UpdateHeliconApeGroup(siteId, group);
                TalleRex.Core.Log.WriteEnd("'{0}' UpdateHeliconApeGroup", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' UpdateHeliconApeGroup", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void GrantWebDeployPublishingAccess(string siteId, string accountName, string accountPassword)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GrantWebDeployPublishingAccess", ProviderSettings.ProviderName);
                WebServerProvider.GrantWebDeployPublishingAccess(siteId, accountName, accountPassword);
                TalleRex.Core.Log.WriteEnd("'{0}' GrantWebDeployPublishingAccess", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GrantWebDeployPublishingAccess", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void RevokeWebDeployPublishingAccess(string siteId, string accountName)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' RevokeWebDeployPublishingAccess", ProviderSettings.ProviderName);
                WebServerProvider.RevokeWebDeployPublishingAccess(siteId, accountName);
                TalleRex.Core.Log.WriteEnd("'{0}' RevokeWebDeployPublishingAccess", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' RevokeWebDeployPublishingAccess", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void DeleteHeliconApeGroup(string siteId, string groupName)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' DeleteHeliconApeGroup", ProviderSettings.ProviderName);
                WebServerProvider.DeleteHeliconApeGroup(siteId, groupName);
                TalleRex.Core.Log.WriteEnd("'{0}' DeleteHeliconApeGroup", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' DeleteHeliconApeGroup", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public TalleRex.Providers.Web.WebVirtualDirectory[] GetZooApplications(string siteId)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetZooApplications", ProviderSettings.ProviderName);
                var result = WebServerProvider.GetZooApplications(siteId);
                TalleRex.Core.Log.WriteEnd("'{0}' GetZooApplications", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetZooApplications", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public TalleRex.Providers.ResultObjects.StringResultObject SetZooEnvironmentVariable(string siteId, string appName, string envName, string envValue)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' SetZooEnvironmentVariable", ProviderSettings.ProviderName);
                var result = WebServerProvider.SetZooEnvironmentVariable(siteId, appName, envName, envValue);
                TalleRex.Core.Log.WriteEnd("'{0}' SetZooEnvironmentVariable", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' SetZooEnvironmentVariable", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public TalleRex.Providers.ResultObjects.StringResultObject SetZooConsoleEnabled(string siteId, string appName)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' SetZooConsoleEnabled", ProviderSettings.ProviderName);
                var result = WebServerProvider.SetZooConsoleEnabled(siteId, appName);
                TalleRex.Core.Log.WriteEnd("'{0}' SetZooConsoleEnabled", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' SetZooConsoleEnabled", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public TalleRex.Providers.ResultObjects.StringResultObject SetZooConsoleDisabled(string siteId, string appName)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' SetZooConsoleDisabled", ProviderSettings.ProviderName);
                var result = WebServerProvider.SetZooConsoleDisabled(siteId, appName);
                TalleRex.Core.Log.WriteEnd("'{0}' SetZooConsoleDisabled", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' SetZooConsoleDisabled", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public bool CheckLoadUserProfile()
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' CheckLoadUserProfile", ProviderSettings.ProviderName);
                var result = WebServerProvider.CheckLoadUserProfile();
                TalleRex.Core.Log.WriteEnd("'{0}' CheckLoadUserProfile", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' CheckLoadUserProfile", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void EnableLoadUserProfile()
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' EnableLoadUserProfile", ProviderSettings.ProviderName);
                WebServerProvider.EnableLoadUserProfile();
                TalleRex.Core.Log.WriteEnd("'{0}' EnableLoadUserProfile", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' EnableLoadUserProfile", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void InitFeeds(int UserId, string[] feeds)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' InitFeeds", ProviderSettings.ProviderName);
                WebServerProvider.InitFeeds(UserId, feeds);
                TalleRex.Core.Log.WriteEnd("'{0}' InitFeeds", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' InitFeeds", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void SetResourceLanguage(int UserId, string resourceLanguage)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' SetResourceLanguage", ProviderSettings.ProviderName);
                WebServerProvider.SetResourceLanguage(UserId, resourceLanguage);
                TalleRex.Core.Log.WriteEnd("'{0}' SetResourceLanguage", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' SetResourceLanguage", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public TalleRex.Providers.ResultObjects.GalleryLanguagesResult GetGalleryLanguages(int UserId)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetGalleryLanguages", ProviderSettings.ProviderName);
                var result = WebServerProvider.GetGalleryLanguages(UserId);
                TalleRex.Core.Log.WriteEnd("'{0}' GetGalleryLanguages", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetGalleryLanguages", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public TalleRex.Providers.ResultObjects.GalleryCategoriesResult GetGalleryCategories(int UserId)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetGalleryCategories", ProviderSettings.ProviderName);
                var result = WebServerProvider.GetGalleryCategories(UserId);
                TalleRex.Core.Log.WriteEnd("'{0}' GetGalleryCategories", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetGalleryCategories", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public TalleRex.Providers.ResultObjects.GalleryApplicationsResult GetGalleryApplications(int UserId, string categoryId)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetGalleryApplications", ProviderSettings.ProviderName);
                var result = WebServerProvider.GetGalleryApplications(UserId, categoryId);
                TalleRex.Core.Log.WriteEnd("'{0}' GetGalleryApplications", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetGalleryApplications", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public TalleRex.Providers.ResultObjects.GalleryApplicationsResult GetGalleryApplicationsFiltered(int UserId, string pattern)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetGalleryApplicationsFiltered", ProviderSettings.ProviderName);
                var result = WebServerProvider.GetGalleryApplicationsFiltered(UserId, pattern);
                TalleRex.Core.Log.WriteEnd("'{0}' GetGalleryApplicationsFiltered", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetGalleryApplicationsFiltered", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public bool IsMsDeployInstalled()
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' IsMsDeployInstalled", ProviderSettings.ProviderName);
                var result = WebServerProvider.IsMsDeployInstalled();
                TalleRex.Core.Log.WriteEnd("'{0}' IsMsDeployInstalled", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' IsMsDeployInstalled", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public TalleRex.Providers.ResultObjects.GalleryApplicationResult GetGalleryApplication(int UserId, string id)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetGalleryApplication", ProviderSettings.ProviderName);
                var result = WebServerProvider.GetGalleryApplication(UserId, id);
                TalleRex.Core.Log.WriteEnd("'{0}' GetGalleryApplication", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetGalleryApplication", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public TalleRex.Providers.WebAppGallery.GalleryWebAppStatus GetGalleryApplicationStatus(int UserId, string id)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetGalleryApplicationStatus", ProviderSettings.ProviderName);
                var result = WebServerProvider.GetGalleryApplicationStatus(UserId, id);
                TalleRex.Core.Log.WriteEnd("'{0}' GetGalleryApplicationStatus", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetGalleryApplicationStatus", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public TalleRex.Providers.WebAppGallery.GalleryWebAppStatus DownloadGalleryApplication(int UserId, string id)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' DownloadGalleryApplication", ProviderSettings.ProviderName);
                var result = WebServerProvider.DownloadGalleryApplication(UserId, id);
                TalleRex.Core.Log.WriteEnd("'{0}' DownloadGalleryApplication", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' DownloadGalleryApplication", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public TalleRex.Providers.ResultObjects.DeploymentParametersResult GetGalleryApplicationParameters(int UserId, string id)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetGalleryApplicationParameters", ProviderSettings.ProviderName);
                var result = WebServerProvider.GetGalleryApplicationParameters(UserId, id);
                TalleRex.Core.Log.WriteEnd("'{0}' GetGalleryApplicationParameters", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetGalleryApplicationParameters", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public TalleRex.Providers.ResultObjects.StringResultObject InstallGalleryApplication(int UserId, string id, System.Collections.Generic.List<TalleRex.Providers.WebAppGallery.DeploymentParameter> updatedValues, string languageId)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' InstallGalleryApplication", ProviderSettings.ProviderName);
                var result = WebServerProvider.InstallGalleryApplication(UserId, id, updatedValues, languageId);
                TalleRex.Core.Log.WriteEnd("'{0}' InstallGalleryApplication", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' InstallGalleryApplication", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public bool CheckWebManagementAccountExists(string accountName)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' CheckWebManagementAccountExists", ProviderSettings.ProviderName);
                var result = WebServerProvider.CheckWebManagementAccountExists(accountName);
                TalleRex.Core.Log.WriteEnd("'{0}' CheckWebManagementAccountExists", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' CheckWebManagementAccountExists", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public TalleRex.Providers.Common.ResultObject CheckWebManagementPasswordComplexity(string accountPassword)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' CheckWebManagementPasswordComplexity", ProviderSettings.ProviderName);
                var result = WebServerProvider.CheckWebManagementPasswordComplexity(accountPassword);
                TalleRex.Core.Log.WriteEnd("'{0}' CheckWebManagementPasswordComplexity", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' CheckWebManagementPasswordComplexity", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void GrantWebManagementAccess(string siteId, string accountName, string accountPassword)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GrantWebManagementAccess", ProviderSettings.ProviderName);
                WebServerProvider.GrantWebManagementAccess(siteId, accountName, accountPassword);
                TalleRex.Core.Log.WriteEnd("'{0}' GrantWebManagementAccess", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GrantWebManagementAccess", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void RevokeWebManagementAccess(string siteId, string accountName)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' RevokeWebManagementAccess", ProviderSettings.ProviderName);
                WebServerProvider.RevokeWebManagementAccess(siteId, accountName);
                TalleRex.Core.Log.WriteEnd("'{0}' RevokeWebManagementAccess", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' RevokeWebManagementAccess", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void ChangeWebManagementAccessPassword(string accountName, string accountPassword)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' ChangeWebManagementAccessPassword", ProviderSettings.ProviderName);
                WebServerProvider.ChangeWebManagementAccessPassword(accountName, accountPassword);
                TalleRex.Core.Log.WriteEnd("'{0}' ChangeWebManagementAccessPassword", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' ChangeWebManagementAccessPassword", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public TalleRex.Providers.Web.SSLCertificate GenerateCSR(SSLCertificate certificate)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GenerateCSR", ProviderSettings.ProviderName);
                var result = WebServerProvider.GenerateCSR(certificate);
                TalleRex.Core.Log.WriteEnd("'{0}' GenerateCSR", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GenerateCSR", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public TalleRex.Providers.Web.SSLCertificate GenerateRenewalCSR(SSLCertificate certificate)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GenerateRenewalCSR", ProviderSettings.ProviderName);
                var result = WebServerProvider.GenerateRenewalCSR(certificate);
                TalleRex.Core.Log.WriteEnd("'{0}' GenerateRenewalCSR", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GenerateRenewalCSR", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public TalleRex.Providers.Web.SSLCertificate GetCertificate(WebSite site)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetCertificate", ProviderSettings.ProviderName);
                var result = WebServerProvider.GetCertificate(site);
                TalleRex.Core.Log.WriteEnd("'{0}' GetCertificate", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetCertificate", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public TalleRex.Providers.Web.SSLCertificate InstallCertificate(TalleRex.Providers.Web.SSLCertificate certificate, TalleRex.Providers.Web.WebSite website)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' InstallCertificate", ProviderSettings.ProviderName);
                var result = WebServerProvider.InstallCertificate(certificate, website);
                TalleRex.Core.Log.WriteEnd("'{0}' InstallCertificate", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' InstallCertificate", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public TalleRex.Providers.Web.SSLCertificate InstallPFX(byte[] certificate, string password, TalleRex.Providers.Web.WebSite website)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' InstallPFX", ProviderSettings.ProviderName);
                var result = WebServerProvider.InstallPFX(certificate, password, website);
                TalleRex.Core.Log.WriteEnd("'{0}' InstallPFX", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' InstallPFX", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public byte[] ExportCertificate(string serialNumber, string password)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' ExportCertificate", ProviderSettings.ProviderName);
                var result = WebServerProvider.ExportCertificate(serialNumber, password);
                TalleRex.Core.Log.WriteEnd("'{0}' ExportCertificate", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' ExportCertificate", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public System.Collections.Generic.List<TalleRex.Providers.Web.SSLCertificate> GetServerCertificates()
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetServerCertificates", ProviderSettings.ProviderName);
                var result = WebServerProvider.GetServerCertificates();
                TalleRex.Core.Log.WriteEnd("'{0}' GetServerCertificates", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetServerCertificates", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public TalleRex.Providers.Common.ResultObject DeleteCertificate(TalleRex.Providers.Web.SSLCertificate certificate, TalleRex.Providers.Web.WebSite website)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' DeleteCertificate", ProviderSettings.ProviderName);
                var result = WebServerProvider.DeleteCertificate(certificate, website);
                TalleRex.Core.Log.WriteEnd("'{0}' DeleteCertificate", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' DeleteCertificate", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public TalleRex.Providers.Web.SSLCertificate ImportCertificate(WebSite website)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' ImportCertificate", ProviderSettings.ProviderName);
                var result = WebServerProvider.ImportCertificate(website);
                TalleRex.Core.Log.WriteEnd("'{0}' ImportCertificate", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' ImportCertificate", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public bool CheckCertificate(WebSite webSite)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' CheckCertificate", ProviderSettings.ProviderName);
                var result = WebServerProvider.CheckCertificate(webSite);
                TalleRex.Core.Log.WriteEnd("'{0}' CheckCertificate", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' CheckCertificate", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public TalleRex.Providers.ResultObjects.LetsEncryptResult InstallLetsEncryptCertificate(TalleRex.Providers.Web.WebSite webSite, string hostName, string[] SANs, string vaultProfile, string email)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' InstallLetsEncryptCertificate", ProviderSettings.ProviderName);
                var result = WebServerProvider.InstallLetsEncryptCertificate(webSite, hostName, SANs, vaultProfile, email);
                TalleRex.Core.Log.WriteEnd("'{0}' InstallLetsEncryptCertificate", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' InstallLetsEncryptCertificate", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public bool GetDirectoryBrowseEnabled(string siteId)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetDirectoryBrowseEnabled", ProviderSettings.ProviderName);
                var result = WebServerProvider.GetDirectoryBrowseEnabled(siteId);
                TalleRex.Core.Log.WriteEnd("'{0}' GetDirectoryBrowseEnabled", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetDirectoryBrowseEnabled", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void SetDirectoryBrowseEnabled(string siteId, bool enabled)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' SetDirectoryBrowseEnabled", ProviderSettings.ProviderName);
                WebServerProvider.SetDirectoryBrowseEnabled(siteId, enabled);
                TalleRex.Core.Log.WriteEnd("'{0}' SetDirectoryBrowseEnabled", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' SetDirectoryBrowseEnabled", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public bool IsClamDirectoryExists(string dir)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' IsClamDirectoryExists", ProviderSettings.ProviderName);
                var result = WebServerProvider.IsClamDirectoryExists(dir);
                TalleRex.Core.Log.WriteEnd("'{0}' IsClamDirectoryExists", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' IsClamDirectoryExists", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public string GetSignatureVer()
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetSignatureVer", ProviderSettings.ProviderName);
                var result = WebServerProvider.GetSignatureVer();
                TalleRex.Core.Log.WriteEnd("'{0}' GetSignatureVer", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetSignatureVer", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void UpdateSignature()
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' UpdateSignature", ProviderSettings.ProviderName);
                WebServerProvider.UpdateSignature();
                TalleRex.Core.Log.WriteEnd("'{0}' UpdateSignature", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' UpdateSignature", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public TalleRex.Providers.Web.ClamAVSettings GetClamAVSettings()
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetClamAVSettings", ProviderSettings.ProviderName);
                var result = WebServerProvider.GetClamAVSettings();
                TalleRex.Core.Log.WriteEnd("'{0}' GetClamAVSettings", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetClamAVSettings", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void SetClamAVSettings(ClamAVSettings settings)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' SetClamAVSettings", ProviderSettings.ProviderName);
                WebServerProvider.SetClamAVSettings(settings);
                TalleRex.Core.Log.WriteEnd("'{0}' SetClamAVSettings", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' SetClamAVSettings", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public TalleRex.Providers.Web.ClamScanResult ScanSite(string sitePath)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' ScanSite", ProviderSettings.ProviderName);
                var result = WebServerProvider.ScanSite(sitePath);
                TalleRex.Core.Log.WriteEnd("'{0}' ScanSite", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' ScanSite", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public bool IsUnixHost()
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' IsUnixHost", ProviderSettings.ProviderName);
                var result = WebServerProvider.IsUnixHost();
                TalleRex.Core.Log.WriteEnd("'{0}' IsUnixHost", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' IsUnixHost", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public bool IsWindowsHost()
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' IsWindowsHost", ProviderSettings.ProviderName);
                var result = WebServerProvider.IsWindowsHost();
                TalleRex.Core.Log.WriteEnd("'{0}' IsWindowsHost", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' IsWindowsHost", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public TalleRex.Core.Platforms HostPlatform()
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' HostPlatform", ProviderSettings.ProviderName);
                var result = WebServerProvider.HostPlatform();
                TalleRex.Core.Log.WriteEnd("'{0}' HostPlatform", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' HostPlatform", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public TalleRex.Core.HttpServers HostServer()
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' HostServer", ProviderSettings.ProviderName);
                var result = WebServerProvider.HostServer();
                TalleRex.Core.Log.WriteEnd("'{0}' HostServer", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' HostServer", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public System.Version HostVersion()
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' HostVersion", ProviderSettings.ProviderName);
                var result = WebServerProvider.HostVersion();
                TalleRex.Core.Log.WriteEnd("'{0}' HostVersion", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' HostVersion", ProviderSettings.ProviderName), ex);
                throw;
            }
        }
    }
}

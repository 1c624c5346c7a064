// The "EnterpriseStorage" service that TalleRex.Server's EnterpriseStorageController creates with `new EnterpriseStorage()`: the provider comes from the settings header
// (HostingServiceProviderWebService), each call logs its start and end and hands on to the provider.
using System;
using System.Xml.Serialization;
using TalleRex.Core;
using TalleRex.Core.Web;
using TalleRex.Providers.Web;

namespace TalleRex.Providers.EnterpriseStorage.WebServices
{
    public class EnterpriseStorage : TalleRex.Providers.HostingServiceProviderWebService
    {
        private TalleRex.Providers.EnterpriseStorage.IEnterpriseStorage EnterpriseStorageProvider
        {
            get { return (TalleRex.Providers.EnterpriseStorage.IEnterpriseStorage)Provider; }
        }

        public bool SetFolderWebDavRules(string organizationId, string folder, string storageDomain, WebDavFolderRule[] rules)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' SetFolderWebDavRules", ProviderSettings.ProviderName);
                var result = EnterpriseStorageProvider.SetFolderWebDavRules(organizationId, folder, storageDomain, rules);
                TalleRex.Core.Log.WriteEnd("'{0}' SetFolderWebDavRules", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' SetFolderWebDavRules", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public WebDavFolderRule[] GetFolderWebDavRules(string organizationId, string folder, string storageDomain)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetFolderWebDavRules", ProviderSettings.ProviderName);
                var result = EnterpriseStorageProvider.GetFolderWebDavRules(organizationId, folder, storageDomain);
                TalleRex.Core.Log.WriteEnd("'{0}' GetFolderWebDavRules", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetFolderWebDavRules", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public bool CheckFileServicesInstallation()
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' CheckFileServicesInstallation", ProviderSettings.ProviderName);
                var result = EnterpriseStorageProvider.CheckFileServicesInstallation();
                TalleRex.Core.Log.WriteEnd("'{0}' CheckFileServicesInstallation", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' CheckFileServicesInstallation", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void MoveFolder(string oldPath, string newPath)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' MoveFolder", ProviderSettings.ProviderName);
                EnterpriseStorageProvider.MoveFolder(oldPath, newPath);
                TalleRex.Core.Log.WriteEnd("'{0}' MoveFolder", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' MoveFolder", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public bool SiteExists(string siteId)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' SiteExists", ProviderSettings.ProviderName);
                var result = EnterpriseStorageProvider.SiteExists(siteId);
                TalleRex.Core.Log.WriteEnd("'{0}' SiteExists", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' SiteExists", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public bool VirtualDirectoryExists(string siteId, string directory)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' VirtualDirectoryExists", ProviderSettings.ProviderName);
                var result = EnterpriseStorageProvider.VirtualDirectoryExists(siteId, directory);
                TalleRex.Core.Log.WriteEnd("'{0}' VirtualDirectoryExists", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' VirtualDirectoryExists", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void DeleteVirtualDirectory(string siteId, string directory)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' DeleteVirtualDirectory", ProviderSettings.ProviderName);
                EnterpriseStorageProvider.DeleteVirtualDirectory(siteId, directory);
                TalleRex.Core.Log.WriteEnd("'{0}' DeleteVirtualDirectory", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' DeleteVirtualDirectory", ProviderSettings.ProviderName), ex);
                throw;
            }
        }
    }
}

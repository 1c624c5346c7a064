// The "HostedSharePointServer" service that TalleRex.Server's HostedSharePointServerController creates with `new HostedSharePointServer()`: the provider comes from the settings header
// (HostingServiceProviderWebService), each call logs its start and end and hands on to the provider.
using System;
using System.Xml.Serialization;
using TalleRex.Core.Web;
using TalleRex.Providers.SharePoint;

namespace TalleRex.Providers.HostedSolution.WebServices
{
    public class HostedSharePointServer : TalleRex.Providers.HostingServiceProviderWebService
    {
        private TalleRex.Providers.SharePoint.IHostedSharePointServer HostedSharePointServerProvider
        {
            get { return (TalleRex.Providers.SharePoint.IHostedSharePointServer)Provider; }
        }

        public int[] GetSupportedLanguages()
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetSupportedLanguages", ProviderSettings.ProviderName);
                var result = HostedSharePointServerProvider.GetSupportedLanguages();
                TalleRex.Core.Log.WriteEnd("'{0}' GetSupportedLanguages", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetSupportedLanguages", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public SharePointSiteCollection[] GetSiteCollections()
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetSiteCollections", ProviderSettings.ProviderName);
                var result = HostedSharePointServerProvider.GetSiteCollections();
                TalleRex.Core.Log.WriteEnd("'{0}' GetSiteCollections", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetSiteCollections", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public SharePointSiteCollection GetSiteCollection(string url)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetSiteCollection", ProviderSettings.ProviderName);
                var result = HostedSharePointServerProvider.GetSiteCollection(url);
                TalleRex.Core.Log.WriteEnd("'{0}' GetSiteCollection", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetSiteCollection", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void CreateSiteCollection(SharePointSiteCollection siteCollection)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' CreateSiteCollection", ProviderSettings.ProviderName);
                HostedSharePointServerProvider.CreateSiteCollection(siteCollection);
                TalleRex.Core.Log.WriteEnd("'{0}' CreateSiteCollection", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' CreateSiteCollection", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void UpdateQuotas(string url, long maxSize, long warningSize)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' UpdateQuotas", ProviderSettings.ProviderName);
                HostedSharePointServerProvider.UpdateQuotas(url, maxSize, warningSize);
                TalleRex.Core.Log.WriteEnd("'{0}' UpdateQuotas", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' UpdateQuotas", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public SharePointSiteDiskSpace[] CalculateSiteCollectionsDiskSpace(string[] urls)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' CalculateSiteCollectionsDiskSpace", ProviderSettings.ProviderName);
                var result = HostedSharePointServerProvider.CalculateSiteCollectionsDiskSpace(urls);
                TalleRex.Core.Log.WriteEnd("'{0}' CalculateSiteCollectionsDiskSpace", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' CalculateSiteCollectionsDiskSpace", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void DeleteSiteCollection(SharePointSiteCollection siteCollection)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' DeleteSiteCollection", ProviderSettings.ProviderName);
                HostedSharePointServerProvider.DeleteSiteCollection(siteCollection);
                TalleRex.Core.Log.WriteEnd("'{0}' DeleteSiteCollection", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' DeleteSiteCollection", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public string BackupSiteCollection(string url, string filename, bool zip)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' BackupSiteCollection", ProviderSettings.ProviderName);
                var result = HostedSharePointServerProvider.BackupSiteCollection(url, filename, zip);
                TalleRex.Core.Log.WriteEnd("'{0}' BackupSiteCollection", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' BackupSiteCollection", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void RestoreSiteCollection(SharePointSiteCollection siteCollection, string filename)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' RestoreSiteCollection", ProviderSettings.ProviderName);
                HostedSharePointServerProvider.RestoreSiteCollection(siteCollection, filename);
                TalleRex.Core.Log.WriteEnd("'{0}' RestoreSiteCollection", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' RestoreSiteCollection", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public byte[] GetTempFileBinaryChunk(string path, long offset, int length)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetTempFileBinaryChunk", ProviderSettings.ProviderName);
                var result = HostedSharePointServerProvider.GetTempFileBinaryChunk(path, offset, length);
                TalleRex.Core.Log.WriteEnd("'{0}' GetTempFileBinaryChunk", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetTempFileBinaryChunk", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public string AppendTempFileBinaryChunk(string fileName, string path, byte[] chunk)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' AppendTempFileBinaryChunk", ProviderSettings.ProviderName);
                var result = HostedSharePointServerProvider.AppendTempFileBinaryChunk(fileName, path, chunk);
                TalleRex.Core.Log.WriteEnd("'{0}' AppendTempFileBinaryChunk", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' AppendTempFileBinaryChunk", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public long GetSiteCollectionSize(string url)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetSiteCollectionSize", ProviderSettings.ProviderName);
                var result = HostedSharePointServerProvider.GetSiteCollectionSize(url);
                TalleRex.Core.Log.WriteEnd("'{0}' GetSiteCollectionSize", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetSiteCollectionSize", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void SetPeoplePickerOu(string site, string ou)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' SetPeoplePickerOu", ProviderSettings.ProviderName);
                HostedSharePointServerProvider.SetPeoplePickerOu(site, ou);
                TalleRex.Core.Log.WriteEnd("'{0}' SetPeoplePickerOu", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' SetPeoplePickerOu", ProviderSettings.ProviderName), ex);
                throw;
            }
        }
    }
}

// The "HostedSharePointServerEnt" service that TalleRex.Server's HostedSharePointServerEntController creates with `new HostedSharePointServerEnt()`: the provider comes from the settings header
// (HostingServiceProviderWebService), each call logs its start and end and hands on to the provider.
using System;
using System.Web.Services;
using System.Web.Services.Protocols;
using TalleRex.Providers.SharePoint;
using TalleRex.Core.Web;

namespace TalleRex.Providers.HostedSolution.WebServices
{
    public class HostedSharePointServerEnt : TalleRex.Providers.HostingServiceProviderWebService
    {
        private TalleRex.Providers.SharePoint.IHostedSharePointServerEnt HostedSharePointServerEntProvider
        {
            get { return (TalleRex.Providers.SharePoint.IHostedSharePointServerEnt)Provider; }
        }

        public Int32[] Enterprise_GetSupportedLanguages()
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' Enterprise_GetSupportedLanguages", ProviderSettings.ProviderName);
                var result = HostedSharePointServerEntProvider.Enterprise_GetSupportedLanguages();
                TalleRex.Core.Log.WriteEnd("'{0}' Enterprise_GetSupportedLanguages", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' Enterprise_GetSupportedLanguages", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public SharePointEnterpriseSiteCollection[] Enterprise_GetSiteCollections()
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' Enterprise_GetSiteCollections", ProviderSettings.ProviderName);
                var result = HostedSharePointServerEntProvider.Enterprise_GetSiteCollections();
                TalleRex.Core.Log.WriteEnd("'{0}' Enterprise_GetSiteCollections", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' Enterprise_GetSiteCollections", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public SharePointEnterpriseSiteCollection Enterprise_GetSiteCollection(String url)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' Enterprise_GetSiteCollection", ProviderSettings.ProviderName);
                var result = HostedSharePointServerEntProvider.Enterprise_GetSiteCollection(url);
                TalleRex.Core.Log.WriteEnd("'{0}' Enterprise_GetSiteCollection", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' Enterprise_GetSiteCollection", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void Enterprise_CreateSiteCollection(SharePointEnterpriseSiteCollection siteCollection)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' Enterprise_CreateSiteCollection", ProviderSettings.ProviderName);
                HostedSharePointServerEntProvider.Enterprise_CreateSiteCollection(siteCollection);
                TalleRex.Core.Log.WriteEnd("'{0}' Enterprise_CreateSiteCollection", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' Enterprise_CreateSiteCollection", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void Enterprise_UpdateQuotas(String url, Int64 maxSize, Int64 warningSize)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' Enterprise_UpdateQuotas", ProviderSettings.ProviderName);
                HostedSharePointServerEntProvider.Enterprise_UpdateQuotas(url, maxSize, warningSize);
                TalleRex.Core.Log.WriteEnd("'{0}' Enterprise_UpdateQuotas", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' Enterprise_UpdateQuotas", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public SharePointSiteDiskSpace[] Enterprise_CalculateSiteCollectionsDiskSpace(String[] urls)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' Enterprise_CalculateSiteCollectionsDiskSpace", ProviderSettings.ProviderName);
                var result = HostedSharePointServerEntProvider.Enterprise_CalculateSiteCollectionsDiskSpace(urls);
                TalleRex.Core.Log.WriteEnd("'{0}' Enterprise_CalculateSiteCollectionsDiskSpace", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' Enterprise_CalculateSiteCollectionsDiskSpace", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void Enterprise_DeleteSiteCollection(SharePointEnterpriseSiteCollection siteCollection)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' Enterprise_DeleteSiteCollection", ProviderSettings.ProviderName);
                HostedSharePointServerEntProvider.Enterprise_DeleteSiteCollection(siteCollection);
                TalleRex.Core.Log.WriteEnd("'{0}' Enterprise_DeleteSiteCollection", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' Enterprise_DeleteSiteCollection", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public String Enterprise_BackupSiteCollection(String url, String filename, Boolean zip)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' Enterprise_BackupSiteCollection", ProviderSettings.ProviderName);
                var result = HostedSharePointServerEntProvider.Enterprise_BackupSiteCollection(url, filename, zip);
                TalleRex.Core.Log.WriteEnd("'{0}' Enterprise_BackupSiteCollection", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' Enterprise_BackupSiteCollection", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void Enterprise_RestoreSiteCollection(SharePointEnterpriseSiteCollection siteCollection, String filename)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' Enterprise_RestoreSiteCollection", ProviderSettings.ProviderName);
                HostedSharePointServerEntProvider.Enterprise_RestoreSiteCollection(siteCollection, filename);
                TalleRex.Core.Log.WriteEnd("'{0}' Enterprise_RestoreSiteCollection", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' Enterprise_RestoreSiteCollection", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public byte[] Enterprise_GetTempFileBinaryChunk(String path, Int64 offset, Int32 length)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' Enterprise_GetTempFileBinaryChunk", ProviderSettings.ProviderName);
                var result = HostedSharePointServerEntProvider.Enterprise_GetTempFileBinaryChunk(path, offset, length);
                TalleRex.Core.Log.WriteEnd("'{0}' Enterprise_GetTempFileBinaryChunk", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' Enterprise_GetTempFileBinaryChunk", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public String Enterprise_AppendTempFileBinaryChunk(String fileName, String path, byte[] chunk)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' Enterprise_AppendTempFileBinaryChunk", ProviderSettings.ProviderName);
                var result = HostedSharePointServerEntProvider.Enterprise_AppendTempFileBinaryChunk(fileName, path, chunk);
                TalleRex.Core.Log.WriteEnd("'{0}' Enterprise_AppendTempFileBinaryChunk", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' Enterprise_AppendTempFileBinaryChunk", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public Int64 Enterprise_GetSiteCollectionSize(String url)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' Enterprise_GetSiteCollectionSize", ProviderSettings.ProviderName);
                var result = HostedSharePointServerEntProvider.Enterprise_GetSiteCollectionSize(url);
                TalleRex.Core.Log.WriteEnd("'{0}' Enterprise_GetSiteCollectionSize", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' Enterprise_GetSiteCollectionSize", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void Enterprise_SetPeoplePickerOu(String site, String ou)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' Enterprise_SetPeoplePickerOu", ProviderSettings.ProviderName);
                HostedSharePointServerEntProvider.Enterprise_SetPeoplePickerOu(site, ou);
                TalleRex.Core.Log.WriteEnd("'{0}' Enterprise_SetPeoplePickerOu", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' Enterprise_SetPeoplePickerOu", ProviderSettings.ProviderName), ex);
                throw;
            }
        }
    }
}

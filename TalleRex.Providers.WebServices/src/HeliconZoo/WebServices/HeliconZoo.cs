// The "HeliconZoo" service that TalleRex.Server's HeliconZooController creates with `new HeliconZoo()`: the provider comes from the settings header
// (HostingServiceProviderWebService), each call logs its start and end and hands on to the provider.
using System;
using TalleRex.Core.Web;
using TalleRex.Providers.HeliconZoo;

namespace TalleRex.Providers.HeliconZoo.WebServices
{
    public class HeliconZoo : TalleRex.Providers.HostingServiceProviderWebService
    {
        private TalleRex.Providers.HeliconZoo.IHeliconZooServer HeliconZooProvider
        {
            get { return (TalleRex.Providers.HeliconZoo.IHeliconZooServer)Provider; }
        }

        public HeliconZooEngine[] GetEngines()
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetEngines", ProviderSettings.ProviderName);
                var result = HeliconZooProvider.GetEngines();
                TalleRex.Core.Log.WriteEnd("'{0}' GetEngines", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetEngines", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void SetEngines(HeliconZooEngine[] userEngines)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' SetEngines", ProviderSettings.ProviderName);
                HeliconZooProvider.SetEngines(userEngines);
                TalleRex.Core.Log.WriteEnd("'{0}' SetEngines", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' SetEngines", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public Boolean IsEnginesEnabled()
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' IsEnginesEnabled", ProviderSettings.ProviderName);
                var result = HeliconZooProvider.IsEnginesEnabled();
                TalleRex.Core.Log.WriteEnd("'{0}' IsEnginesEnabled", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' IsEnginesEnabled", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void SwithEnginesEnabled(Boolean enabled)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' SwithEnginesEnabled", ProviderSettings.ProviderName);
                HeliconZooProvider.SwithEnginesEnabled(enabled);
                TalleRex.Core.Log.WriteEnd("'{0}' SwithEnginesEnabled", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' SwithEnginesEnabled", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public String[] GetEnabledEnginesForSite(String siteId)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetEnabledEnginesForSite", ProviderSettings.ProviderName);
                var result = HeliconZooProvider.GetEnabledEnginesForSite(siteId);
                TalleRex.Core.Log.WriteEnd("'{0}' GetEnabledEnginesForSite", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetEnabledEnginesForSite", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void SetEnabledEnginesForSite(String siteId, String[] engineNames)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' SetEnabledEnginesForSite", ProviderSettings.ProviderName);
                HeliconZooProvider.SetEnabledEnginesForSite(siteId, engineNames);
                TalleRex.Core.Log.WriteEnd("'{0}' SetEnabledEnginesForSite", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' SetEnabledEnginesForSite", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public Boolean IsWebCosoleEnabled()
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' IsWebCosoleEnabled", ProviderSettings.ProviderName);
                var result = HeliconZooProvider.IsWebCosoleEnabled();
                TalleRex.Core.Log.WriteEnd("'{0}' IsWebCosoleEnabled", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' IsWebCosoleEnabled", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void SetWebCosoleEnabled(Boolean enabled)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' SetWebCosoleEnabled", ProviderSettings.ProviderName);
                HeliconZooProvider.SetWebCosoleEnabled(enabled);
                TalleRex.Core.Log.WriteEnd("'{0}' SetWebCosoleEnabled", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' SetWebCosoleEnabled", ProviderSettings.ProviderName), ex);
                throw;
            }
        }
    }
}

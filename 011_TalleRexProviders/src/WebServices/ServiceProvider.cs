// The "ServiceProvider" service that 044's ServiceProviderController creates with `new ServiceProvider()`; no folder of the first commit
// holds it. Written in the pattern of 011's services: the provider comes from the settings header
// (HostingServiceProviderWebService), each call logs its start and end and hands on to the provider.
using System;
using TalleRex.Providers;
using TalleRex.Core;
using TalleRex.Core.Web;

namespace TalleRex.Providers.WebServices
{
    public class ServiceProvider : TalleRex.Providers.HostingServiceProviderWebService
    {
        private TalleRex.Providers.IHostingServiceProvider ServiceProviderProvider
        {
            get { return (TalleRex.Providers.IHostingServiceProvider)Provider; }
        }

        public string[] Install()
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' Install", ProviderSettings.ProviderName);
                var result = ServiceProviderProvider.Install();
                TalleRex.Core.Log.WriteEnd("'{0}' Install", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' Install", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public SettingPair[] GetProviderDefaultSettings()
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetProviderDefaultSettings", ProviderSettings.ProviderName);
                var result = ServiceProviderProvider.GetProviderDefaultSettings();
                TalleRex.Core.Log.WriteEnd("'{0}' GetProviderDefaultSettings", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetProviderDefaultSettings", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void Uninstall()
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' Uninstall", ProviderSettings.ProviderName);
                ServiceProviderProvider.Uninstall();
                TalleRex.Core.Log.WriteEnd("'{0}' Uninstall", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' Uninstall", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public bool IsInstalled()
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' IsInstalled", ProviderSettings.ProviderName);
                var result = ServiceProviderProvider.IsInstalled();
                TalleRex.Core.Log.WriteEnd("'{0}' IsInstalled", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' IsInstalled", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void ChangeServiceItemsState(SoapServiceProviderItem[] items, bool enabled)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' ChangeServiceItemsState", ProviderSettings.ProviderName);
                ServiceProviderProvider.ChangeServiceItemsState(items, enabled);
                TalleRex.Core.Log.WriteEnd("'{0}' ChangeServiceItemsState", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' ChangeServiceItemsState", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void DeleteServiceItems(SoapServiceProviderItem[] items)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' DeleteServiceItems", ProviderSettings.ProviderName);
                ServiceProviderProvider.DeleteServiceItems(items);
                TalleRex.Core.Log.WriteEnd("'{0}' DeleteServiceItems", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' DeleteServiceItems", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public ServiceProviderItemDiskSpace[] GetServiceItemsDiskSpace(SoapServiceProviderItem[] items)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetServiceItemsDiskSpace", ProviderSettings.ProviderName);
                var result = ServiceProviderProvider.GetServiceItemsDiskSpace(items);
                TalleRex.Core.Log.WriteEnd("'{0}' GetServiceItemsDiskSpace", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetServiceItemsDiskSpace", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public ServiceProviderItemBandwidth[] GetServiceItemsBandwidth(SoapServiceProviderItem[] items, DateTime since)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetServiceItemsBandwidth", ProviderSettings.ProviderName);
                var result = ServiceProviderProvider.GetServiceItemsBandwidth(items, since);
                TalleRex.Core.Log.WriteEnd("'{0}' GetServiceItemsBandwidth", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetServiceItemsBandwidth", ProviderSettings.ProviderName), ex);
                throw;
            }
        }
    }
}

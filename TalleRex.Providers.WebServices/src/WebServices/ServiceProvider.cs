// The "ServiceProvider" service that TalleRex.Server's ServiceProviderController creates with `new ServiceProvider()`: the provider comes from the settings header
// (HostingServiceProviderWebService), each call logs its start and end and hands on to the provider.
using System;
using System.Linq;
using TalleRex.Core.Common.Providers.Base.OS;
using TalleRex.Providers;
using TalleRex.Core;
using TalleRex.Core.Web;

namespace TalleRex.Providers.WebServices
{
    public class ServiceProvider : TalleRex.Providers.HostingServiceProviderWebService
    {
        private TalleRex.Providers.IHostingServiceProvider ServiceProviderProvider
        {
            get { return Provider; }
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

        /// <summary>The provider libraries installed on this server: the TalleRex.Providers assemblies of its bin folder.</summary>
        public InstalledProvider[] AllInstalled()
        {
            var bin = Paths.Map("~/bin");
            if (!System.IO.Directory.Exists(bin))
                return new InstalledProvider[0];
            return System.IO.Directory.GetFiles(bin, "TalleRex.Providers*.dll")
                .Select(file => System.Reflection.AssemblyName.GetAssemblyName(file))
                .Select(name => new InstalledProvider { Name = name.Name, Version = name.Version?.ToString() })
                .OrderBy(provider => provider.Name)
                .ToArray();
        }

        /// <summary>The version of the server program, when it was built and which program it is.</summary>
        public TalleRexVersion CurrentVersion()
        {
            var assembly = typeof(ServiceProvider).Assembly;
            return new TalleRexVersion
            {
                Version = assembly.GetName().Version,
                BuildDate = System.IO.File.GetLastWriteTimeUtc(assembly.Location),
                ServerType = TalleRex.Core.Server.Type
            };
        }

        /// <summary>
        /// The latest release on the installer's package feed. The installer layer (the Chocolatey package feed and its
        /// installer classes, TalleRex.Core's left-out TalleRexInstaller) is in no folder.
        /// </summary>
        public TalleRexVersion LatestVersion(ServerTypes servers)
        {
            throw new NotSupportedException("No installer package feed is configured on this server.");
        }

        /// <summary>Upgrades the server from the installer's package feed; see LatestVersion.</summary>
        public void UpgradeServer(ServerTypes servers)
        {
            throw new NotSupportedException("No installer package feed is configured on this server.");
        }

        /// <summary>The log of the last installation on this server (App_Data/Install.log); empty when there was none.</summary>
        public string GetInstallationLog()
        {
            var log = Paths.Map("~/App_Data/Install.log");
            return System.IO.File.Exists(log) ? System.IO.File.ReadAllText(log) : "";
        }
    }
}

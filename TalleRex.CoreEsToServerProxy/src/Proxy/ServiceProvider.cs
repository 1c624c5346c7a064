using TalleRex.Core.Common;
using TalleRex.Core.Common.Extensions;
using TalleRex.Core.Common.Providers.Base.OS;
using TalleRex.CoreEsToServerProxy.Proxy.Base;
using TalleRex.Base.BaseProxy.Base.Models;
using System;

namespace TalleRex.CoreEsToServerProxy.Proxy
{
    /// <summary>
    /// Typed client for provider endpoints on a remote agent. Each method blocks on the HTTP call
    /// and throws a plain Exception with the server's error text whenever IsSuccess is false.
    /// </summary>
    public class ServiceProvider : ServiceProxy
    {

        /// <exception cref="Exception">Method TalleRex.CoreEsToServerProxy.Proxy.Install returned a message with error: Error</exception>
        public string[] Install()
        {
            // Takes no arguments; the returned strings come back as the server sent them, and may
            // be null even when the call succeeds.
            ApiResponse<string[]> apiResponse = AsyncHelpers.RunSync(() => SendGetRequestAsync<string[]>(EnviromentHelper.Install));
            if (!apiResponse.IsSuccess)
                throw new Exception(apiResponse.Error);

            return apiResponse.Data;
        }

        /// <exception cref="Exception">Method TalleRex.CoreEsToServerProxy.Proxy.GetProviderDefaultSettings returned a message with error: Error</exception>
        public SettingPair[] GetProviderDefaultSettings()
        {
            // Data is passed through without a null check, so callers should be ready for a null
            // or empty array.
            ApiResponse<SettingPair[]> apiResponse = AsyncHelpers.RunSync(() => SendGetRequestAsync<SettingPair[]>(EnviromentHelper.GetProviderDefaultSettings));
            if (!apiResponse.IsSuccess)
                throw new Exception(apiResponse.Error);

            return apiResponse.Data;
        }

        /// <exception cref="Exception">Method TalleRex.CoreEsToServerProxy.Proxy.Uninstall returned a message with error: Error</exception>
        public void Uninstall()
        {
            ApiResponse apiResponse = AsyncHelpers.RunSync(() => SendGetRequestAsync(EnviromentHelper.Uninstall));
            if (!apiResponse.IsSuccess)
                throw new Exception(apiResponse.Error);

        }

        /// <exception cref="Exception">Method TalleRex.CoreEsToServerProxy.Proxy.IsInstalled returned a message with error: Error</exception>
        public bool IsInstalled()
        {
            // The installed flag arrives as a string and is only converted to bool after the
            // success check.
            ApiResponse<string> apiResponse = AsyncHelpers.RunSync(() => SendGetRequestAsync<string>(EnviromentHelper.ServProvIsInstalled));
            if (!apiResponse.IsSuccess)
                throw new Exception(apiResponse.Error);

            // A success with null Data reaches ToBool unchecked, and the result then depends on
            // how that extension treats null.
            return apiResponse.Data.ToBool();
        }

        /// <exception cref="Exception">Method TalleRex.CoreEsToServerProxy.Proxy.ChangeServiceItemsState returned a message with error: Error</exception>
        public void ChangeServiceItemsState(SoapServiceProviderItem[] items, bool enabled)
        {
            // Items and the enabled flag are wrapped in one object, so the JSON names "items" and
            // "enabled" must match what the endpoint binds.
            ApiResponse apiResponse = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.ChangeServiceItemsState, new { items, enabled }));
            if (!apiResponse.IsSuccess)
                throw new Exception(apiResponse.Error);

        }

        /// <exception cref="Exception">Method TalleRex.CoreEsToServerProxy.Proxy.DeleteServiceItems returned a message with error: Error</exception>
        public void DeleteServiceItems(SoapServiceProviderItem[] items)
        {
            // The array itself is the body, unlike ChangeServiceItemsState; an empty array is
            // still posted.
            ApiResponse apiResponse = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.DeleteServiceItems, items));
            if (!apiResponse.IsSuccess)
                throw new Exception(apiResponse.Error);

        }

        /// <exception cref="Exception">Method TalleRex.CoreEsToServerProxy.Proxy.GetServiceItemsDiskSpace returned a message with error: Error</exception>
        public ServiceProviderItemDiskSpace[] GetServiceItemsDiskSpace(SoapServiceProviderItem[] items)
        {
            // The items array is the whole body; the response array is returned without checking
            // that its length matches items.
            ApiResponse<ServiceProviderItemDiskSpace[]> apiResponse = AsyncHelpers.RunSync(() => SendPostRequestAsync<ServiceProviderItemDiskSpace[], SoapServiceProviderItem[]>(EnviromentHelper.GetServiceItemsDiskSpace, items));
            if (!apiResponse.IsSuccess)
                throw new Exception(apiResponse.Error);

            return apiResponse.Data;
        }

        /// <exception cref="Exception">Method TalleRex.CoreEsToServerProxy.Proxy.GetServiceItemsBandwidth returned a message with error: Error</exception>
        public ServiceProviderItemBandwidth[] GetServiceItemsBandwidth(SoapServiceProviderItem[] items, DateTime since)
        {
            // The body is typed as object because it is anonymous, and since is serialized in
            // Newtonsoft.Json's default DateTime format.
            ApiResponse<ServiceProviderItemBandwidth[]> apiResponse = AsyncHelpers.RunSync(() => SendPostRequestAsync<ServiceProviderItemBandwidth[], object>(EnviromentHelper.GetServiceItemsBandwidth, new { items, since }));
            if (!apiResponse.IsSuccess)
                throw new Exception(apiResponse.Error);

            return apiResponse.Data;
        }

        /// <exception cref="Exception">Method TalleRex.CoreEsToServerProxy.Proxy.AllInstalled returned a message with error: Error</exception>
        public InstalledProvider[] AllInstalled()
        {
            ApiResponse<InstalledProvider[]> apiResponse = AsyncHelpers.RunSync(() => SendGetRequestAsync<InstalledProvider[]>(EnviromentHelper.AllInstalled));
            if (!apiResponse.IsSuccess)
                throw new Exception(apiResponse.Error);

            return apiResponse.Data;
        }

        /// <exception cref="Exception">Method TalleRex.CoreEsToServerProxy.Proxy.CurrentVersion returned a message with error: Error</exception>
        public TalleRexVersion CurrentVersion()
        {
            ApiResponse<TalleRexVersion> apiResponse = AsyncHelpers.RunSync(() => SendGetRequestAsync<TalleRexVersion>(EnviromentHelper.CurrentVersion));
            if (!apiResponse.IsSuccess)
                throw new Exception(apiResponse.Error);

            return apiResponse.Data;
        }

        /// <exception cref="Exception">Method TalleRex.CoreEsToServerProxy.Proxy.LatestVersion returned a message with error: Error</exception>
        public TalleRexVersion LatestVersion(ServerTypes servers = ServerTypes.None)
        {
            // With the default ServerTypes.None, that value is still passed to
            // EnviromentHelper.LatestVersion, which builds the address from it.
            ApiResponse<TalleRexVersion> apiResponse = AsyncHelpers.RunSync(() => SendGetRequestAsync<TalleRexVersion>(EnviromentHelper.LatestVersion(servers)));
            if (!apiResponse.IsSuccess)
                throw new Exception(apiResponse.Error);

            return apiResponse.Data;
        }

        /// <exception cref="Exception">Method TalleRex.CoreEsToServerProxy.Proxy.UpgradeServer returned a message with error: Error</exception>
        public void UpgradeServer(ServerTypes servers = ServerTypes.None)
        {
            // The upgrade is started with a GET; the method returns once the server reports
            // success, and reports nothing beyond that.
            ApiResponse apiResponse = AsyncHelpers.RunSync(() => SendGetRequestAsync(EnviromentHelper.UpgradeServer(servers)));
            if (!apiResponse.IsSuccess)
                throw new Exception(apiResponse.Error);

        }


        /// <exception cref="Exception">Method TalleRex.CoreEsToServerProxy.Proxy.GetInstallationLog returned a message with error: Error</exception>
        public string GetInstallationLog()
        {
            // Returns the log text as received; a success with no body gives null.
            ApiResponse<string> apiResponse = AsyncHelpers.RunSync(() => SendGetRequestAsync<string>(EnviromentHelper.GetInstallationLog));
            if (!apiResponse.IsSuccess)
                throw new Exception(apiResponse.Error);

            return apiResponse.Data;
        }



    }

}

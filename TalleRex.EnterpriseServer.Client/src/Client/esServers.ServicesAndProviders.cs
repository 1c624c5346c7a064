/*
 * Wraps remote "esServers" endpoints for services, service settings, providers and resource
 * groups, each exposed as a blocking method and an Async twin that post to the same relative path.
 * Every method builds the address with EnviromentHelper.GetUri, posts its arguments through the
 * inherited SendPostRequestAsync, and gets back a response carrying IsSuccess and Data. A failed
 * response is turned into an exception by GetException and thrown, so a caller only ever receives
 * Data from a successful reply. No method here stores state of its own, and no call depends on an
 * earlier call on the same instance.
 */
using System;
using System.Data;
using System.Threading.Tasks;
using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Base.Models;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Base.Servers;
using TalleRex.Providers.Base.Common;

namespace TalleRex.EnterpriseServer.Client
{
    public partial class esServers : ServiceProxy
    {
        /// <summary>
        /// Sends both arguments as properties of one anonymous object, unlike the single-argument
        /// calls below that post the bare value. The property names serverId and groupName are
        /// taken from the parameter names, so renaming a parameter renames the property handed to
        /// SendPostRequestAsync.
        /// </summary>
        public ServiceInfo[] GetServicesByServerIdGroupName(int serverId, string groupName)
        {
            // RunSync is given a lambda that produces the request task and returns the finished
            // response. The method uses that response right away, so the calling thread waits here
            // until the request completes.
            var response =
                AsyncHelpers.RunSync(() =>
                    SendPostRequestAsync<ServiceInfo[], object>(EnviromentHelper.GetUri("esServers/GetServicesByServerIdGroupName"),
                        new { serverId, groupName }));

            // IsSuccess is checked before Data is read, so the return below is reached only for a
            // successful response.
            if (!response.IsSuccess)
            {
                // The exception comes from the failed response itself. Because of this throw, the
                // method either returns Data or throws, and never returns a partial result.
                throw response.GetException();
            }

            // Data is passed through as received. It is not checked for null or emptiness, so a
            // successful reply with an empty or null array reaches the caller unchanged.
            return response.Data;
        }
        /// <summary>
        /// Async twin of the method above, with the same endpoint string and payload shape. It is
        /// awaited instead of run through RunSync, so the caller's thread is not blocked. When an
        /// endpoint is renamed, both strings must change together.
        /// </summary>
        public async Task<ServiceInfo[]> GetServicesByServerIdGroupNameAsync(int serverId, string groupName)
        {
            var response = await SendPostRequestAsync<ServiceInfo[], object>(EnviromentHelper.GetUri("esServers/GetServicesByServerIdGroupName"), new { serverId, groupName });

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }
        /// <summary>
        /// Posts the group id as a bare integer rather than as a named property. The reply is
        /// requested as a System.Data DataSet, an in-memory set of tables, instead of typed
        /// ServiceInfo objects.
        /// </summary>
        public DataSet GetRawServicesByGroupId(int groupId)
        {
            // Blocking path: the lambda is run through RunSync, as in the other synchronous
            // methods.
            var response =
                AsyncHelpers.RunSync(() =>
                    SendPostRequestAsync<DataSet, object>(EnviromentHelper.GetUri("esServers/GetRawServicesByGroupId"),
                        groupId));

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }
        /// <summary>
        /// Async twin of GetRawServicesByGroupId, posting to the same path with the same
        /// bare-integer body.
        /// </summary>
        public async Task<DataSet> GetRawServicesByGroupIdAsync(int groupId)
        {
            var response = await SendPostRequestAsync<DataSet, object>(EnviromentHelper.GetUri("esServers/GetRawServicesByGroupId"), groupId);

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }
        /// <summary>
        /// Same DataSet request as the group-id variant, but keyed by name and sent to a different
        /// path. A null groupName is posted as is, because nothing here checks it.
        /// </summary>
        public DataSet GetRawServicesByGroupName(string groupName)
        {
            var response =
                AsyncHelpers.RunSync(() =>
                    SendPostRequestAsync<DataSet, object>(EnviromentHelper.GetUri("esServers/GetRawServicesByGroupName"),
                        groupName));

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }
        /// <summary>
        /// Awaited form of GetRawServicesByGroupName, using the identical path and body.
        /// </summary>
        public async Task<DataSet> GetRawServicesByGroupNameAsync(string groupName)
        {
            var response = await SendPostRequestAsync<DataSet, object>(EnviromentHelper.GetUri("esServers/GetRawServicesByGroupName"), groupName);

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }
        /// <summary>
        /// Typed counterpart of GetRawServicesByGroupName. It takes the same single name argument,
        /// but the response is requested as a ServiceInfo array instead of a DataSet.
        /// </summary>
        public ServiceInfo[] GetServicesByGroupName(string groupName)
        {
            var response =
                AsyncHelpers.RunSync(() =>
                    SendPostRequestAsync<ServiceInfo[], object>(EnviromentHelper.GetUri("esServers/GetServicesByGroupName"),
                        groupName));

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }
        /// <summary>
        /// Async twin of GetServicesByGroupName.
        /// </summary>
        public async Task<ServiceInfo[]> GetServicesByGroupNameAsync(string groupName)
        {
            var response = await SendPostRequestAsync<ServiceInfo[], object>(EnviromentHelper.GetUri("esServers/GetServicesByGroupName"), groupName);

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }
        /// <summary>
        /// A failed request throws instead of returning false, so a false result here always comes
        /// from the Data of a successful reply.
        /// </summary>
        public bool CheckServiceExists(string groupName)
        {
            var response =
                AsyncHelpers.RunSync(() =>
                    SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esServers/CheckServiceExists"),
                        groupName));

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }
        /// <summary>
        /// Awaited form of CheckServiceExists, with the same rule: a failure throws rather than
        /// returning false.
        /// </summary>
        public async Task<bool> CheckServiceExistsAsync(string groupName)
        {
            var response = await SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esServers/CheckServiceExists"), groupName);

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }
        /// <summary>
        /// Fetches a single ServiceInfo by id, posted as a bare integer.
        /// </summary>
        public ServiceInfo GetServiceInfo(int serviceId)
        {
            var response =
                AsyncHelpers.RunSync(() =>
                    SendPostRequestAsync<ServiceInfo, object>(EnviromentHelper.GetUri("esServers/GetServiceInfo"),
                        serviceId));

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }
        /// <summary>
        /// Async twin of GetServiceInfo.
        /// </summary>
        public async Task<ServiceInfo> GetServiceInfoAsync(int serviceId)
        {
            var response = await SendPostRequestAsync<ServiceInfo, object>(EnviromentHelper.GetUri("esServers/GetServiceInfo"), serviceId);

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }
        /// <summary>
        /// Posts the whole ServiceInfo object as the request body and returns the int found in
        /// Data. This client gives that int no meaning of its own, so callers must interpret it.
        /// </summary>
        public int AddService(ServiceInfo service)
        {
            var response =
                AsyncHelpers.RunSync(() =>
                    SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esServers/AddService"),
                        service));

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }
        /// <summary>
        /// Async twin of AddService.
        /// </summary>
        public async Task<int> AddServiceAsync(ServiceInfo service)
        {
            var response = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esServers/AddService"), service);

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }
        /// <summary>
        /// Same body and return shape as AddService, differing only in the endpoint path. Mixing up
        /// the two strings would send an update as an add, or the reverse.
        /// </summary>
        public int UpdateService(ServiceInfo service)
        {
            var response =
                AsyncHelpers.RunSync(() =>
                    SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esServers/UpdateService"),
                        service));

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }
        /// <summary>
        /// Async twin of UpdateService.
        /// </summary>
        public async Task<int> UpdateServiceAsync(ServiceInfo service)
        {
            var response = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esServers/UpdateService"), service);

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }
        /// <summary>
        /// Sends only the id as a bare integer and returns the int from Data, just as AddService
        /// and UpdateService do.
        /// </summary>
        public int DeleteService(int serviceId)
        {
            var response =
                AsyncHelpers.RunSync(() =>
                    SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esServers/DeleteService"),
                        serviceId));

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }
        /// <summary>
        /// Async twin of DeleteService.
        /// </summary>
        public async Task<int> DeleteServiceAsync(int serviceId)
        {
            var response = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esServers/DeleteService"), serviceId);

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }
        /// <summary>
        /// Settings come back as a KeyValue array, while UpdateServiceSettings sends them up as
        /// plain strings.
        /// </summary>
        public KeyValue[] GetServiceSettings(int serviceId)
        {
            var response =
                AsyncHelpers.RunSync(() =>
                    SendPostRequestAsync<KeyValue[], object>(EnviromentHelper.GetUri("esServers/GetServiceSettings"),
                        serviceId));

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }
        /// <summary>
        /// Async twin of GetServiceSettings.
        /// </summary>
        public async Task<KeyValue[]> GetServiceSettingsAsync(int serviceId)
        {
            var response = await SendPostRequestAsync<KeyValue[], object>(EnviromentHelper.GetUri("esServers/GetServiceSettings"), serviceId);

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }
        /// <summary>
        /// Sends settings as a string array next to serviceId inside one anonymous object. Any
        /// conversion between this string form and the KeyValue pairs that GetServiceSettings
        /// returns happens outside this method.
        /// </summary>
        public int UpdateServiceSettings(int serviceId, string[] settings)
        {
            // The anonymous object is created inside the lambda, so its properties capture the
            // argument values when RunSync runs the request.
            var response =
                AsyncHelpers.RunSync(() =>
                    SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esServers/UpdateServiceSettings"),
                        new { serviceId, settings }));

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }
        /// <summary>
        /// Async twin of UpdateServiceSettings, posting the same two-property body.
        /// </summary>
        public async Task<int> UpdateServiceSettingsAsync(int serviceId, string[] settings)
        {
            var response = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esServers/UpdateServiceSettings"), new { serviceId, settings });

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }
        /// <summary>
        /// Posts the id as a bare integer and returns whatever string array the server puts in
        /// Data, which may be empty or null.
        /// </summary>
        public string[] InstallService(int serviceId)
        {
            var response =
                AsyncHelpers.RunSync(() =>
                    SendPostRequestAsync<string[], object>(EnviromentHelper.GetUri("esServers/InstallService"),
                        serviceId));

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }
        /// <summary>
        /// Async twin of InstallService.
        /// </summary>
        public async Task<string[]> InstallServiceAsync(int serviceId)
        {
            var response = await SendPostRequestAsync<string[], object>(EnviromentHelper.GetUri("esServers/InstallService"), serviceId);

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }
        /// <summary>
        /// The argument is named providerId but is posted as a bare value with no property name.
        /// The reply is a single QuotaInfo.
        /// </summary>
        public QuotaInfo GetProviderServiceQuota(int providerId)
        {
            var response =
                AsyncHelpers.RunSync(() =>
                    SendPostRequestAsync<QuotaInfo, object>(EnviromentHelper.GetUri("esServers/GetProviderServiceQuota"),
                        providerId));

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }
        /// <summary>
        /// Async twin of GetProviderServiceQuota.
        /// </summary>
        public async Task<QuotaInfo> GetProviderServiceQuotaAsync(int providerId)
        {
            var response = await SendPostRequestAsync<QuotaInfo, object>(EnviromentHelper.GetUri("esServers/GetProviderServiceQuota"), providerId);

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }
        /// <summary>
        /// Same request shape as GetServiceSettings, a bare service id returning KeyValue pairs,
        /// sent to a different path.
        /// </summary>
        public KeyValue[] GetAppPoolSettings(int serviceId)
        {
            var response =
                AsyncHelpers.RunSync(() =>
                    SendPostRequestAsync<KeyValue[], object>(EnviromentHelper.GetUri("esServers/GetAppPoolSettings"),
                        serviceId));

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }
        /// <summary>
        /// Async twin of GetAppPoolSettings.
        /// </summary>
        public async Task<KeyValue[]> GetAppPoolSettingsAsync(int serviceId)
        {
            var response = await SendPostRequestAsync<KeyValue[], object>(EnviromentHelper.GetUri("esServers/GetAppPoolSettings"), serviceId);

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }
        /// <summary>
        /// Filters by group id, posted bare, and returns ProviderInfo entries.
        /// </summary>
        public ProviderInfo[] GetInstalledProviders(int groupId)
        {
            var response =
                AsyncHelpers.RunSync(() =>
                    SendPostRequestAsync<ProviderInfo[], object>(EnviromentHelper.GetUri("esServers/GetInstalledProviders"),
                        groupId));

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }
        /// <summary>
        /// Async twin of GetInstalledProviders.
        /// </summary>
        public async Task<ProviderInfo[]> GetInstalledProvidersAsync(int groupId)
        {
            var response = await SendPostRequestAsync<ProviderInfo[], object>(EnviromentHelper.GetUri("esServers/GetInstalledProviders"), groupId);

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }
        /// <summary>
        /// The only call here that takes no arguments.
        /// </summary>
        public ResourceGroupInfo[] GetResourceGroups()
        {
            // An empty anonymous object is still posted as the body, which keeps this request in
            // the same POST form as every other call.
            var response =
                AsyncHelpers.RunSync(() =>
                    SendPostRequestAsync<ResourceGroupInfo[], object>(EnviromentHelper.GetUri("esServers/GetResourceGroups"), new { }));

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }
        /// <summary>
        /// Async twin of GetResourceGroups.
        /// </summary>
        public async Task<ResourceGroupInfo[]> GetResourceGroupsAsync()
        {
            // Posts the same empty body as the blocking version.
            var response = await SendPostRequestAsync<ResourceGroupInfo[], object>(EnviromentHelper.GetUri("esServers/GetResourceGroups"), new { });

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }
        /// <summary>
        /// Single-group lookup by id, posted as a bare integer, returning one ResourceGroupInfo.
        /// </summary>
        public ResourceGroupInfo GetResourceGroup(int groupId)
        {
            var response =
                AsyncHelpers.RunSync(() =>
                    SendPostRequestAsync<ResourceGroupInfo, object>(EnviromentHelper.GetUri("esServers/GetResourceGroup"),
                        groupId));

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }
        /// <summary>
        /// Async twin of GetResourceGroup.
        /// </summary>
        public async Task<ResourceGroupInfo> GetResourceGroupAsync(int groupId)
        {
            var response = await SendPostRequestAsync<ResourceGroupInfo, object>(EnviromentHelper.GetUri("esServers/GetResourceGroup"), groupId);

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }
        /// <summary>
        /// Single-provider lookup by id, posted as a bare integer. It shares its id parameter name
        /// with GetProviderServiceQuota but targets a different path.
        /// </summary>
        public ProviderInfo GetProvider(int providerId)
        {
            var response =
                AsyncHelpers.RunSync(() =>
                    SendPostRequestAsync<ProviderInfo, object>(EnviromentHelper.GetUri("esServers/GetProvider"),
                        providerId));

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }
        /// <summary>
        /// Async twin of GetProvider, the last of the paired calls. It follows the same
        /// check-then-return rule as every method above.
        /// </summary>
        public async Task<ProviderInfo> GetProviderAsync(int providerId)
        {
            var response = await SendPostRequestAsync<ProviderInfo, object>(EnviromentHelper.GetUri("esServers/GetProvider"), providerId);

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }
    }
}

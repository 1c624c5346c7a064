/*
 * Exposes server operations of the esWindowsAgent proxy as pairs of blocking and awaitable
 * methods: a log analytics check, Veeam O365 job lookups, OS servicing catalog changes and device
 * grid queries. Each method builds a route under esWindowsAgent/ with EnviromentHelper.GetUri,
 * posts a body through the inherited SendPostRequestAsync and gets back a result wrapper. A failed
 * wrapper is turned into an exception through GetException, and a successful one yields its Data.
 * The blocking variants run the same request through AsyncHelpers.RunSync, so each pair shares one
 * route and one body shape and must be edited together.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Base.WindowsAgent.VeeamO365;

namespace TalleRex.EnterpriseServer.Client
{
    public partial class esWindowsAgent : TalleRex.Base.BaseProxy.Base.ServiceProxy
    {

        /// <summary>
        /// Blocking variant. The operation takes no input, so an empty object is posted as the
        /// body, and AsyncHelpers.RunSync makes the caller wait for the wrapper before it is
        /// checked.
        /// </summary>
        public bool IsLogAnalyticsPolicyEnabled()
        {
            var rc = AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esWindowsAgent/IsLogAnalyticsPolicyEnabled"), new object(), true));

            // A failed call never reaches the return of Data. The exception built by the wrapper
            // is thrown instead, so callers get an exception rather than reading Data from a
            // failed wrapper.
            if (!rc.IsSuccess)
            {
                throw rc.GetException();
            }

            return rc.Data;
        }

        /// <summary>
        /// Awaitable twin of the method above. It posts the same route and empty body without
        /// blocking the caller, and the same failure rule applies.
        /// </summary>
        public async Task<bool> IsLogAnalyticsPolicyEnabledAsync()
        {
            var rc = await SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esWindowsAgent/IsLogAnalyticsPolicyEnabled"), new object(), true);

            if (!rc.IsSuccess)
            {
                throw rc.GetException();
            }

            return rc.Data;
        }

        public VeeamO365JobSession GetVeeamO365JobSession(int id)
        {
            // The id is posted as the whole body, not wrapped in an object, so the server receives
            // a bare integer.
            var rc = AsyncHelpers.RunSync(() => SendPostRequestAsync<VeeamO365JobSession, object>(EnviromentHelper.GetUri("esWindowsAgent/GetVeeamO365JobSession"), id, true));

            if (!rc.IsSuccess)
            {
                throw rc.GetException();
            }

            return rc.Data;
        }

        public async Task<VeeamO365JobSession> GetVeeamO365JobSessionAsync(int id)
        {
            // Same route and bare-integer body as the blocking session lookup, awaited instead of
            // run through RunSync.
            var rc = await SendPostRequestAsync<VeeamO365JobSession, object>(EnviromentHelper.GetUri("esWindowsAgent/GetVeeamO365JobSession"), id, true);

            if (!rc.IsSuccess)
            {
                throw rc.GetException();
            }

            return rc.Data;
        }

        public VeeamO365Job GetVeeamO365Job(int id)
        {
            // Uses the same bare-integer body as the session lookup, but on its own route and with
            // the reply typed as VeeamO365Job.
            var rc = AsyncHelpers.RunSync(() => SendPostRequestAsync<VeeamO365Job, object>(EnviromentHelper.GetUri("esWindowsAgent/GetVeeamO365Job"), id, true));

            if (!rc.IsSuccess)
            {
                throw rc.GetException();
            }

            return rc.Data;
        }

        public async Task<VeeamO365Job> GetVeeamO365JobAsync(int id)
        {
            var rc = await SendPostRequestAsync<VeeamO365Job, object>(EnviromentHelper.GetUri("esWindowsAgent/GetVeeamO365Job"), id, true);

            if (!rc.IsSuccess)
            {
                throw rc.GetException();
            }

            return rc.Data;
        }

        public OsServicingCatalog GetOsServicingCatalog()
        {
            // This call also takes no input, so, like the log analytics check, it posts an empty
            // object as the body.
            var rc = AsyncHelpers.RunSync(() => SendPostRequestAsync<OsServicingCatalog, object>(EnviromentHelper.GetUri("esWindowsAgent/GetOsServicingCatalog"), new object(), true));

            if (!rc.IsSuccess)
            {
                throw rc.GetException();
            }

            return rc.Data;
        }

        public async Task<OsServicingCatalog> GetOsServicingCatalogAsync()
        {
            var rc = await SendPostRequestAsync<OsServicingCatalog, object>(EnviromentHelper.GetUri("esWindowsAgent/GetOsServicingCatalog"), new object(), true);

            if (!rc.IsSuccess)
            {
                throw rc.GetException();
            }

            return rc.Data;
        }

        public OsServicingRefreshResult SetOsServicingFamily(OsServicingFamilyUpdate update)
        {
            // The update object is posted as the body unchanged. The reply is an
            // OsServicingRefreshResult, the same type the delete call returns.
            var rc = AsyncHelpers.RunSync(() => SendPostRequestAsync<OsServicingRefreshResult, object>(EnviromentHelper.GetUri("esWindowsAgent/SetOsServicingFamily"), update, true));

            if (!rc.IsSuccess)
            {
                throw rc.GetException();
            }

            return rc.Data;
        }

        public async Task<OsServicingRefreshResult> SetOsServicingFamilyAsync(OsServicingFamilyUpdate update)
        {
            var rc = await SendPostRequestAsync<OsServicingRefreshResult, object>(EnviromentHelper.GetUri("esWindowsAgent/SetOsServicingFamily"), update, true);

            if (!rc.IsSuccess)
            {
                throw rc.GetException();
            }

            return rc.Data;
        }

        public OsServicingRefreshResult DeleteOsServicingFamily(string osName, int major)
        {
            // The two parameters are bundled into an anonymous object whose member names come from
            // the parameter names. Renaming osName or major therefore changes the member names in
            // the posted body. For example, osName "Windows" with major 10 is sent as one object
            // with an osName member and a major member.
            var rc = AsyncHelpers.RunSync(() => SendPostRequestAsync<OsServicingRefreshResult, object>(EnviromentHelper.GetUri("esWindowsAgent/DeleteOsServicingFamily"), new { osName, major }, true));

            if (!rc.IsSuccess)
            {
                throw rc.GetException();
            }

            return rc.Data;
        }

        public async Task<OsServicingRefreshResult> DeleteOsServicingFamilyAsync(string osName, int major)
        {
            // Builds the same anonymous body as the blocking delete, so both must change together
            // if the parameters are renamed.
            var rc = await SendPostRequestAsync<OsServicingRefreshResult, object>(EnviromentHelper.GetUri("esWindowsAgent/DeleteOsServicingFamily"), new { osName, major }, true);

            if (!rc.IsSuccess)
            {
                throw rc.GetException();
            }

            return rc.Data;
        }

        public bool IsDeviceOperationSystemMeetSla(int deviceId)
        {
            // The device id is posted as a bare integer body, as in the Veeam lookups, and the
            // boolean reply is returned as it stands.
            var rc = AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esWindowsAgent/IsDeviceOperationSystemMeetSla"), deviceId, true));

            if (!rc.IsSuccess)
            {
                throw rc.GetException();
            }

            return rc.Data;
        }

        public async Task<bool> IsDeviceOperationSystemMeetSlaAsync(int deviceId)
        {
            var rc = await SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esWindowsAgent/IsDeviceOperationSystemMeetSla"), deviceId, true);

            if (!rc.IsSuccess)
            {
                throw rc.GetException();
            }

            return rc.Data;
        }

        public Dictionary<DeviceFilterStatus, int> GetDeviceGridStatusFilters(DevicesFilter filter)
        {
            // The filter is posted as the body, and the reply is read as a dictionary keyed by
            // DeviceFilterStatus with integer values.
            var rc = AsyncHelpers.RunSync(() => SendPostRequestAsync<Dictionary<DeviceFilterStatus, int>, object>(EnviromentHelper.GetUri("esWindowsAgent/GetDeviceGridStatusFilters"), filter, true));

            if (!rc.IsSuccess)
            {
                throw rc.GetException();
            }

            return rc.Data;
        }

        public async Task<Dictionary<DeviceFilterStatus, int>> GetDeviceGridStatusFiltersAsync(DevicesFilter filter)
        {
            var rc = await SendPostRequestAsync<Dictionary<DeviceFilterStatus, int>, object>(EnviromentHelper.GetUri("esWindowsAgent/GetDeviceGridStatusFilters"), filter, true);

            if (!rc.IsSuccess)
            {
                throw rc.GetException();
            }

            return rc.Data;
        }

        public Dictionary<DevicePropertyFilter, Dictionary<string, int>> GetDeviceGridPropertyFilters(DevicesFilter filter)
        {
            // The reply nests two levels: each DevicePropertyFilter key maps to its own dictionary
            // of string keys and integer values.
            var rc = AsyncHelpers.RunSync(() => SendPostRequestAsync<Dictionary<DevicePropertyFilter, Dictionary<string, int>>, object>(EnviromentHelper.GetUri("esWindowsAgent/GetDeviceGridPropertyFilters"), filter, true));

            if (!rc.IsSuccess)
            {
                throw rc.GetException();
            }

            return rc.Data;
        }

        public async Task<Dictionary<DevicePropertyFilter, Dictionary<string, int>>> GetDeviceGridPropertyFiltersAsync(DevicesFilter filter)
        {
            var rc = await SendPostRequestAsync<Dictionary<DevicePropertyFilter, Dictionary<string, int>>, object>(EnviromentHelper.GetUri("esWindowsAgent/GetDeviceGridPropertyFilters"), filter, true);

            if (!rc.IsSuccess)
            {
                throw rc.GetException();
            }

            return rc.Data;
        }

        public DeviceFacets GetDeviceFacets(DevicesFilter filter, string[] facets)
        {
            // The filter and the facet names are sent together in one anonymous body whose member
            // names, filter and facets, follow the parameter names.
            var rc = AsyncHelpers.RunSync(() => SendPostRequestAsync<DeviceFacets, object>(EnviromentHelper.GetUri("esWindowsAgent/GetDeviceFacets"), new { filter, facets }, true));

            if (!rc.IsSuccess)
            {
                throw rc.GetException();
            }

            return rc.Data;
        }

        public async Task<DeviceFacets> GetDeviceFacetsAsync(DevicesFilter filter, string[] facets)
        {
            var rc = await SendPostRequestAsync<DeviceFacets, object>(EnviromentHelper.GetUri("esWindowsAgent/GetDeviceFacets"), new { filter, facets }, true);

            if (!rc.IsSuccess)
            {
                throw rc.GetException();
            }

            return rc.Data;
        }

        public DevicesPaged GetDevicesPagedByFilter(DevicesFilterPaged filter)
        {
            // Takes the paged filter type. The same DevicesFilterPaged body is also used by the
            // summary and projection queries below, each on its own route.
            var rc = AsyncHelpers.RunSync(() => SendPostRequestAsync<DevicesPaged, object>(EnviromentHelper.GetUri("esWindowsAgent/GetDevicesPagedByFilter"), filter, true));

            if (!rc.IsSuccess)
            {
                throw rc.GetException();
            }

            return rc.Data;
        }

        public async Task<DevicesPaged> GetDevicesPagedByFilterAsync(DevicesFilterPaged filter)
        {
            var rc = await SendPostRequestAsync<DevicesPaged, object>(EnviromentHelper.GetUri("esWindowsAgent/GetDevicesPagedByFilter"), filter, true);

            if (!rc.IsSuccess)
            {
                throw rc.GetException();
            }

            return rc.Data;
        }

        public DeviceSummariesPaged GetDeviceSummariesByFilter(DevicesFilterPaged filter)
        {
            // Sends the same body as the paged device query, but the reply is typed as
            // DeviceSummariesPaged.
            var rc = AsyncHelpers.RunSync(() => SendPostRequestAsync<DeviceSummariesPaged, object>(EnviromentHelper.GetUri("esWindowsAgent/GetDeviceSummariesByFilter"), filter, true));

            if (!rc.IsSuccess)
            {
                throw rc.GetException();
            }

            return rc.Data;
        }

        public async Task<DeviceSummariesPaged> GetDeviceSummariesByFilterAsync(DevicesFilterPaged filter)
        {
            var rc = await SendPostRequestAsync<DeviceSummariesPaged, object>(EnviromentHelper.GetUri("esWindowsAgent/GetDeviceSummariesByFilter"), filter, true);

            if (!rc.IsSuccess)
            {
                throw rc.GetException();
            }

            return rc.Data;
        }

        public DeviceSummary[] GetDeviceSummariesByIds(int[] deviceIds)
        {
            // The id array is posted directly as the body. An empty or null array is passed on as
            // it is, and nothing here checks it before sending.
            var rc = AsyncHelpers.RunSync(() => SendPostRequestAsync<DeviceSummary[], object>(EnviromentHelper.GetUri("esWindowsAgent/GetDeviceSummariesByIds"), deviceIds, true));

            if (!rc.IsSuccess)
            {
                throw rc.GetException();
            }

            return rc.Data;
        }

        public async Task<DeviceSummary[]> GetDeviceSummariesByIdsAsync(int[] deviceIds)
        {
            var rc = await SendPostRequestAsync<DeviceSummary[], object>(EnviromentHelper.GetUri("esWindowsAgent/GetDeviceSummariesByIds"), deviceIds, true);

            if (!rc.IsSuccess)
            {
                throw rc.GetException();
            }

            return rc.Data;
        }

        public DeviceProjectionsPaged GetDeviceProjectionsByFilter(DevicesFilterPaged filter, string[] fields)
        {
            // Combines the paged filter with a field list in an anonymous body, in the same way
            // the facet query combines its filter with facet names.
            var rc = AsyncHelpers.RunSync(() => SendPostRequestAsync<DeviceProjectionsPaged, object>(EnviromentHelper.GetUri("esWindowsAgent/GetDeviceProjectionsByFilter"), new { filter, fields }, true));

            if (!rc.IsSuccess)
            {
                throw rc.GetException();
            }

            return rc.Data;
        }

        public async Task<DeviceProjectionsPaged> GetDeviceProjectionsByFilterAsync(DevicesFilterPaged filter, string[] fields)
        {
            // Mirrors the blocking projection call. Its anonymous body must keep the same member
            // names, filter and fields.
            var rc = await SendPostRequestAsync<DeviceProjectionsPaged, object>(EnviromentHelper.GetUri("esWindowsAgent/GetDeviceProjectionsByFilter"), new { filter, fields }, true);

            if (!rc.IsSuccess)
            {
                throw rc.GetException();
            }

            return rc.Data;
        }

    }
}

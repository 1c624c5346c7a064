/*
 * Exposes server-provider and IP address operations of a remote service as pairs of blocking and
 * awaitable methods on a partial proxy class. Each method builds a URI from a fixed relative path
 * through EnviromentHelper.GetUri and posts its arguments with the inherited SendPostRequestAsync.
 * It then either throws the exception the response supplies or returns the response's Data.
 * Blocking variants wrap the same request in AsyncHelpers.RunSync, so each pair sends an identical
 * path and body. The methods use no fields and need no call order, and they forward arguments
 * without checking them.
 */
using System.Threading.Tasks;
using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.Base.Core.Web;
using TalleRex.Providers.Base.ResultObjects;

namespace TalleRex.EnterpriseServer.Client;

public partial class esServers : ServiceProxy
{
    // GetProviders
    public Base.Servers.ProviderInfo[] GetProviders()
    {
        // The empty anonymous object still gives the post a body, just one with no members; the
        // typed array is read from response.Data only after the success check below.
        var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<Base.Servers.ProviderInfo[], object>(
            EnviromentHelper.GetUri("esServers/GetProviders"),
            new { }));
        // A failed response raises the exception it carries instead of returning null or an empty
        // array, so Data from an unsuccessful call never reaches the caller.
        if (!response.IsSuccess) throw response.GetException();
        return response.Data;
    }

    /// <summary>
    /// Awaitable twin of GetProviders with the same path and empty body, so a change to either path
    /// string must be mirrored in the other.
    /// </summary>
    public async Task<Base.Servers.ProviderInfo[]> GetProvidersAsync()
    {
        // The await replaces the RunSync wrapper; the success check and the return of Data are the
        // same as in the blocking version.
        var response = await SendPostRequestAsync<Base.Servers.ProviderInfo[], object>(EnviromentHelper.GetUri("esServers/GetProviders"), new { });
        if (!response.IsSuccess) throw response.GetException();
        return response.Data;
    }

    // GetProvidersByGroupId
    public Base.Servers.ProviderInfo[] GetProvidersByGroupId(int groupId)
    {
        // Unlike most calls here, the group id is posted as a bare integer, not as a member of an
        // anonymous object.
        var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<Base.Servers.ProviderInfo[], object>(
            EnviromentHelper.GetUri("esServers/GetProvidersByGroupId"), groupId));
        // The same throw-or-return rule applies, so an empty array in Data is returned as a valid
        // answer rather than treated as a failure.
        if (!response.IsSuccess) throw response.GetException();
        return response.Data;
    }

    public async Task<Base.Servers.ProviderInfo[]> GetProvidersByGroupIdAsync(int groupId)
    {
        // Same bare-integer body as the blocking version; wrapping it in new { groupId } would
        // change the shape of what is sent.
        var response = await SendPostRequestAsync<Base.Servers.ProviderInfo[], object>(EnviromentHelper.GetUri("esServers/GetProvidersByGroupId"), groupId);
        if (!response.IsSuccess) throw response.GetException();
        return response.Data;
    }

    // GetPackageServiceProvider
    public Base.Servers.ProviderInfo GetPackageServiceProvider(int packageId, string groupName)
    {
        // new { packageId, groupName } takes its member names from the parameter names, so
        // renaming either parameter also renames the member posted. A null groupName is passed
        // along unchanged.
        var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<Base.Servers.ProviderInfo, object>(
            EnviromentHelper.GetUri("esServers/GetPackageServiceProvider"),
            new { packageId, groupName }));
        if (!response.IsSuccess) throw response.GetException();
        return response.Data;
    }

    public async Task<Base.Servers.ProviderInfo> GetPackageServiceProviderAsync(int packageId, string groupName)
    {
        // Returns a single ProviderInfo rather than an array, with a body that matches the
        // blocking version member for member.
        var response = await SendPostRequestAsync<Base.Servers.ProviderInfo, object>(EnviromentHelper.GetUri("esServers/GetPackageServiceProvider"), new { packageId, groupName });
        if (!response.IsSuccess) throw response.GetException();
        return response.Data;
    }

    // IsInstalled
    public BoolResult IsInstalled(int serverId, int providerId)
    {
        // response.IsSuccess only decides whether to throw; the BoolResult in Data is returned
        // without its contents being inspected.
        var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<BoolResult, object>(
            EnviromentHelper.GetUri("esServers/IsInstalled"),
            new { serverId, providerId }));
        if (!response.IsSuccess) throw response.GetException();
        return response.Data;
    }

    public async Task<BoolResult> IsInstalledAsync(int serverId, int providerId)
    {
        // Same two-member body as IsInstalled, so serverId and providerId keep their names in both
        // methods.
        var response = await SendPostRequestAsync<BoolResult, object>(EnviromentHelper.GetUri("esServers/IsInstalled"), new { serverId, providerId });
        if (!response.IsSuccess) throw response.GetException();
        return response.Data;
    }

    // GetServerVersion
    public string GetServerVersion(int serverId)
    {
        // The server id is posted as a bare integer, and the version comes back as the string Data
        // holds, with no parsing.
        var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(
            EnviromentHelper.GetUri("esServers/GetServerVersion"), serverId));
        if (!response.IsSuccess) throw response.GetException();
        return response.Data;
    }

    public async Task<string> GetServerVersionAsync(int serverId)
    {
        var response = await SendPostRequestAsync<string, object>(EnviromentHelper.GetUri("esServers/GetServerVersion"), serverId);
        if (!response.IsSuccess) throw response.GetException();
        return response.Data;
    }

    // GetServerConnectionInfo
    public ServerConnectionInfoInstance GetServerConnectionInfo(int serverId)
    {
        // Returns the connection details for one server as a ServerConnectionInfoInstance, again
        // posting only the integer id.
        var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ServerConnectionInfoInstance, object>(
            EnviromentHelper.GetUri("esServers/GetServerConnectionInfo"), serverId));
        if (!response.IsSuccess) throw response.GetException();
        return response.Data;
    }

    public async Task<ServerConnectionInfoInstance> GetServerConnectionInfoAsync(int serverId)
    {
        var response = await SendPostRequestAsync<ServerConnectionInfoInstance, object>(EnviromentHelper.GetUri("esServers/GetServerConnectionInfo"), serverId);
        if (!response.IsSuccess) throw response.GetException();
        return response.Data;
    }

    // ResetCache
    public void ResetCache()
    {
        // Uses the non-generic overload because no result is read; the caller sees only a normal
        // return or the thrown exception.
        var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(
            EnviromentHelper.GetUri("esServers/ResetCache"), new { }));
        if (!response.IsSuccess) throw response.GetException();
    }

    public async Task ResetCacheAsync()
    {
        // Same empty body as ResetCache; the returned task completes only after the success check
        // has passed.
        var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esServers/ResetCache"), new { });
        if (!response.IsSuccess) throw response.GetException();
    }

    // GetIPAddresses
    public Base.Servers.IPAddressInfo[] GetIPAddresses(Base.Servers.IPAddressPool pool, int serverId)
    {
        // The pool value and serverId travel together in one anonymous object, so their parameter
        // names are also the member names sent.
        var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<Base.Servers.IPAddressInfo[], object>(
            EnviromentHelper.GetUri("esServers/GetIPAddresses"),
            new { pool, serverId }));
        if (!response.IsSuccess) throw response.GetException();
        return response.Data;
    }

    public async Task<Base.Servers.IPAddressInfo[]> GetIPAddressesAsync(Base.Servers.IPAddressPool pool, int serverId)
    {
        var response = await SendPostRequestAsync<Base.Servers.IPAddressInfo[], object>(EnviromentHelper.GetUri("esServers/GetIPAddresses"), new { pool, serverId });
        if (!response.IsSuccess) throw response.GetException();
        return response.Data;
    }

    // GetIPAddressesCountByUserId
    public int GetIPAddressesCountByUserId(int userId)
    {
        // Returns the raw int from Data; because failure throws first, a returned 0 is a count
        // from the service and not a failure default.
        var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(
            EnviromentHelper.GetUri("esServers/GetIPAddressesCountByUserId"), userId));
        if (!response.IsSuccess) throw response.GetException();
        return response.Data;
    }

    public async Task<int> GetIPAddressesCountByUserIdAsync(int userId)
    {
        var response = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esServers/GetIPAddressesCountByUserId"), userId);
        if (!response.IsSuccess) throw response.GetException();
        return response.Data;
    }

    // GetIPAddressesPaged
    public Base.Servers.IPAddressesPaged GetIPAddressesPaged(Base.Servers.IPAddressPool pool, int serverId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
    {
        // Filter, sort and paging values are forwarded untouched. For example, startRow 20 with
        // maximumRows 10 is sent as those two numbers with no range check or adjustment here.
        var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<Base.Servers.IPAddressesPaged, object>(
            EnviromentHelper.GetUri("esServers/GetIPAddressesPaged"),
            new { pool, serverId, filterColumn, filterValue, sortColumn, startRow, maximumRows }));
        if (!response.IsSuccess) throw response.GetException();
        return response.Data;
    }

    /// <summary>
    /// The seven arguments become seven members of the posted object, with the same names as in the
    /// blocking version.
    /// </summary>
    public async Task<Base.Servers.IPAddressesPaged> GetIPAddressesPagedAsync(Base.Servers.IPAddressPool pool, int serverId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
    {
        var response = await SendPostRequestAsync<Base.Servers.IPAddressesPaged, object>(EnviromentHelper.GetUri("esServers/GetIPAddressesPaged"), new { pool, serverId, filterColumn, filterValue, sortColumn, startRow, maximumRows });
        if (!response.IsSuccess) throw response.GetException();
        return response.Data;
    }

    // AddIPAddress
    public IntResult AddIPAddress(Base.Servers.IPAddressPool pool, int serverId, string externalIP, string internalIP, string subnetMask, string defaultGateway, string comments)
    {
        // The outcome comes back as an IntResult. The address, mask and gateway strings are sent
        // as given, with nothing parsed or validated first.
        var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<IntResult, object>(
            EnviromentHelper.GetUri("esServers/AddIPAddress"),
            new { pool, serverId, externalIP, internalIP, subnetMask, defaultGateway, comments }));
        if (!response.IsSuccess) throw response.GetException();
        return response.Data;
    }

    public async Task<IntResult> AddIPAddressAsync(Base.Servers.IPAddressPool pool, int serverId, string externalIP, string internalIP, string subnetMask, string defaultGateway, string comments)
    {
        var response = await SendPostRequestAsync<IntResult, object>(EnviromentHelper.GetUri("esServers/AddIPAddress"), new { pool, serverId, externalIP, internalIP, subnetMask, defaultGateway, comments });
        if (!response.IsSuccess) throw response.GetException();
        return response.Data;
    }

    // GetIPAddress
    public Base.Servers.IPAddressInfo GetIPAddress(int addressId)
    {
        // Looks up one address by its id, posted as a bare integer like the other single-id
        // lookups in this class.
        var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<Base.Servers.IPAddressInfo, object>(
            EnviromentHelper.GetUri("esServers/GetIPAddress"), addressId));
        if (!response.IsSuccess) throw response.GetException();
        return response.Data;
    }

    public async Task<Base.Servers.IPAddressInfo> GetIPAddressAsync(int addressId)
    {
        var response = await SendPostRequestAsync<Base.Servers.IPAddressInfo, object>(EnviromentHelper.GetUri("esServers/GetIPAddress"), addressId);
        if (!response.IsSuccess) throw response.GetException();
        return response.Data;
    }

    // AddIPAddressesRange
    public ResultObject AddIPAddressesRange(Base.Servers.IPAddressPool pool, int serverId, string externalIP, string endIP, string internalIP, string subnetMask, string defaultGateway, string comments)
    {
        // externalIP and endIP mark the two ends of the range. The client sends both as given and
        // computes no addresses between them.
        var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ResultObject, object>(
            EnviromentHelper.GetUri("esServers/AddIPAddressesRange"),
            new { pool, serverId, externalIP, endIP, internalIP, subnetMask, defaultGateway, comments }));
        if (!response.IsSuccess) throw response.GetException();
        return response.Data;
    }

    public async Task<ResultObject> AddIPAddressesRangeAsync(Base.Servers.IPAddressPool pool, int serverId, string externalIP, string endIP, string internalIP, string subnetMask, string defaultGateway, string comments)
    {
        var response = await SendPostRequestAsync<ResultObject, object>(EnviromentHelper.GetUri("esServers/AddIPAddressesRange"), new { pool, serverId, externalIP, endIP, internalIP, subnetMask, defaultGateway, comments });
        if (!response.IsSuccess) throw response.GetException();
        return response.Data;
    }

    // AddCustomerIPAddressesRange
    public int[] AddCustomerIPAddressesRange(int packageId, int orgId, Base.Servers.IPAddressPool pool, int serverId, string externalIP, string endIP, string internalIP, string subnetMask, string defaultGateway, string comments)
    {
        // Same range fields as AddIPAddressesRange plus packageId and orgId. The result is a plain
        // int array taken from Data, with no wrapping result object.
        var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int[], object>(
            EnviromentHelper.GetUri("esServers/AddCustomerIPAddressesRange"),
            new { packageId, orgId, pool, serverId, externalIP, endIP, internalIP, subnetMask, defaultGateway, comments }));
        if (!response.IsSuccess) throw response.GetException();
        return response.Data;
    }

    public async Task<int[]> AddCustomerIPAddressesRangeAsync(int packageId, int orgId, Base.Servers.IPAddressPool pool, int serverId, string externalIP, string endIP, string internalIP, string subnetMask, string defaultGateway, string comments)
    {
        var response = await SendPostRequestAsync<int[], object>(EnviromentHelper.GetUri("esServers/AddCustomerIPAddressesRange"), new { packageId, orgId, pool, serverId, externalIP, endIP, internalIP, subnetMask, defaultGateway, comments });
        if (!response.IsSuccess) throw response.GetException();
        return response.Data;
    }

    // AddLocationIPAddresses
    public int[] AddLocationIPAddresses(int packageId, int orgId, int locationId, string startIP, string endIP, string natIP, string subnetMask, string defaultGateway, string comments)
    {
        // The member names differ from the other range calls: startIP and natIP are sent where
        // those calls send externalIP and internalIP, and locationId is sent where they send pool
        // and serverId.
        var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int[], object>(
            EnviromentHelper.GetUri("esServers/AddLocationIPAddresses"),
            new { packageId, orgId, locationId, startIP, endIP, natIP, subnetMask, defaultGateway, comments }));
        if (!response.IsSuccess) throw response.GetException();
        return response.Data;
    }

    public async Task<int[]> AddLocationIPAddressesAsync(int packageId, int orgId, int locationId, string startIP, string endIP, string natIP, string subnetMask, string defaultGateway, string comments)
    {
        var response = await SendPostRequestAsync<int[], object>(EnviromentHelper.GetUri("esServers/AddLocationIPAddresses"), new { packageId, orgId, locationId, startIP, endIP, natIP, subnetMask, defaultGateway, comments });
        if (!response.IsSuccess) throw response.GetException();
        return response.Data;
    }

    // UpdateLocationIPAddress
    public ResultObject UpdateLocationIPAddress(int packageId, int orgId, int addressId, string externalIP, string natIP, string subnetMask, string defaultGateway, string comments)
    {
        // Updates one address chosen by addressId. It sends externalIP where
        // AddLocationIPAddresses sends startIP, so the two bodies differ in shape.
        var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ResultObject, object>(
            EnviromentHelper.GetUri("esServers/UpdateLocationIPAddress"),
            new { packageId, orgId, addressId, externalIP, natIP, subnetMask, defaultGateway, comments }));
        if (!response.IsSuccess) throw response.GetException();
        return response.Data;
    }

    public async Task<ResultObject> UpdateLocationIPAddressAsync(int packageId, int orgId, int addressId, string externalIP, string natIP, string subnetMask, string defaultGateway, string comments)
    {
        // Awaitable form of UpdateLocationIPAddress with the same eight members; the ResultObject
        // is returned without its own status being checked.
        var response = await SendPostRequestAsync<ResultObject, object>(EnviromentHelper.GetUri("esServers/UpdateLocationIPAddress"), new { packageId, orgId, addressId, externalIP, natIP, subnetMask, defaultGateway, comments });
        if (!response.IsSuccess) throw response.GetException();
        return response.Data;
    }
}

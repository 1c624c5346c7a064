/*
 * Sends bot-related queries to enterprise server endpoints under "esBotService/" and returns their
 * typed results, in a blocking and an awaitable form for most operations. Every method passes a
 * fixed relative path to EnviromentHelper.GetUri and posts a payload through the inherited
 * SendPostRequestAsync, always with true as the last argument. It then checks the response's
 * IsSuccess flag and either throws the exception from GetException or returns Data unchanged. The
 * methods keep no state of their own, so calls are independent and need no set order. The blocking
 * versions wrap the same request in AsyncHelpers.RunSync and hold the calling thread until the
 * response arrives.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TalleRex.Base.BaseProxy.Base.Models;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.EnterpriseServer.Base.Bot;
using TalleRex.EnterpriseServer.Base.Bot.CynedexAuth;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.WindowsAgent;

namespace TalleRex.EnterpriseServer.Client;

public partial class esBotService : TalleRex.Base.BaseProxy.Base.ServiceProxy
{
    /// <summary>
    /// The email string itself is posted as the request body, not wrapped in an object; the object
    /// type argument only types the payload parameter, so any value can be passed here.
    /// </summary>
    public UserPermissions GetUserPermissions(string email)
    {
        // RunSync runs the lambda's task and blocks until it completes, so this method returns
        // only after the server responds or the request fails.
        var res = AsyncHelpers.RunSync(() =>
            SendPostRequestAsync<UserPermissions, object>(EnviromentHelper.GetUri("esBotService/GetUserPermissions"), email, true));

        // A failed response is turned into an exception instead of returning a default value, so
        // callers never receive Data from an unsuccessful call.
        if (!res.IsSuccess)
            throw res.GetException();
        // Data is handed back as received, with no null check or copy, so a successful response
        // with an empty body reaches the caller as whatever the deserialized value is.
        return res.Data;
    }

    /// <summary>
    /// Awaitable counterpart of GetUserPermissions: same endpoint string and payload. If the route
    /// changes, both methods need the same edit because each builds its own URI.
    /// </summary>
    public async Task<UserPermissions> GetUserPermissionsAsync(string email)
    {
        var res = await SendPostRequestAsync<UserPermissions, object>(
            EnviromentHelper.GetUri("esBotService/GetUserPermissions"), email, true);
        if (!res.IsSuccess)
            throw res.GetException();
        return res.Data;
    }

    /// <summary>
    /// Takes no input and posts new { }, an object with no properties, rather than null, so a body
    /// is always sent.
    /// </summary>
    public string Test()
    {
        var res = AsyncHelpers.RunSync(() =>
            SendPostRequestAsync<string, object>(EnviromentHelper.GetUri("esBotService/Test"), new { }, true));

        if (!res.IsSuccess)
            throw res.GetException();
        return res.Data;
    }

    /// <summary>
    /// Same request as Test without blocking; failures surface as the exception thrown when the
    /// returned task is awaited.
    /// </summary>
    public async Task<string> TestAsync()
    {
        var res = await SendPostRequestAsync<string, object>(
            EnviromentHelper.GetUri("esBotService/Test"), new { }, true);
        if (!res.IsSuccess)
            throw res.GetException();
        return res.Data;
    }

    /// <summary>
    /// Each element of the returned array is a string-to-string dictionary whose keys are whatever
    /// the server sends; this client does not check or normalize them.
    /// </summary>
    public Dictionary<string, string>[] GetUserByEmail(string email)
    {
        var res = AsyncHelpers.RunSync(() =>
            SendPostRequestAsync<Dictionary<string, string>[], object>(
                EnviromentHelper.GetUri("esBotService/GetUserByEmail"), email, true));

        if (!res.IsSuccess)
            throw res.GetException();
        return res.Data;
    }

    public async Task<Dictionary<string, string>[]> GetUserByEmailAsync(string email)
    {
        var res = await SendPostRequestAsync<Dictionary<string, string>[], object>(
            EnviromentHelper.GetUri("esBotService/GetUserByEmail"), email, true);
        if (!res.IsSuccess)
            throw res.GetException();
        return res.Data;
    }

    /// <summary>
    /// Posts the bare email string like the other email lookups, but deserializes the response into
    /// UserReportModel.
    /// </summary>
    public UserReportModel GetUserDetailedDataByEmail(string email)
    {
        var res = AsyncHelpers.RunSync(() =>
            SendPostRequestAsync<UserReportModel, object>(EnviromentHelper.GetUri("esBotService/GetUserDetailedDataByEmail"), email, true));

        if (!res.IsSuccess)
            throw res.GetException();
        return res.Data;
    }

    public async Task<UserReportModel> GetUserDetailedDataByEmailAsync(string email)
    {
        var res = await SendPostRequestAsync<UserReportModel, object>(
            EnviromentHelper.GetUri("esBotService/GetUserDetailedDataByEmail"), email, true);
        if (!res.IsSuccess)
            throw res.GetException();
        return res.Data;
    }

    /// <summary>
    /// Not the same call as GetUserByEmailLite below: the endpoint path and result type differ
    /// (BotUserLite here, BotUserByEmailLite there), even though the names are close.
    /// </summary>
    public BotUserLite GetUserLiteByEmail(string email)
    {
        var res = AsyncHelpers.RunSync(() =>
            SendPostRequestAsync<BotUserLite, object>(EnviromentHelper.GetUri("esBotService/GetUserLiteByEmail"), email, true));

        if (!res.IsSuccess)
            throw res.GetException();
        return res.Data;
    }

    public async Task<BotUserLite> GetUserLiteByEmailAsync(string email)
    {
        var res = await SendPostRequestAsync<BotUserLite, object>(
            EnviromentHelper.GetUri("esBotService/GetUserLiteByEmail"), email, true);
        if (!res.IsSuccess)
            throw res.GetException();
        return res.Data;
    }

    /// <summary>
    /// Returns BotUserByEmailLite from its own endpoint; see GetUserLiteByEmail for the similarly
    /// named call.
    /// </summary>
    public BotUserByEmailLite GetUserByEmailLite(string email)
    {
        var res = AsyncHelpers.RunSync(() =>
            SendPostRequestAsync<BotUserByEmailLite, object>(EnviromentHelper.GetUri("esBotService/GetUserByEmailLite"), email, true));

        if (!res.IsSuccess)
            throw res.GetException();
        return res.Data;
    }

    public async Task<BotUserByEmailLite> GetUserByEmailLiteAsync(string email)
    {
        var res = await SendPostRequestAsync<BotUserByEmailLite, object>(
            EnviromentHelper.GetUri("esBotService/GetUserByEmailLite"), email, true);
        if (!res.IsSuccess)
            throw res.GetException();
        return res.Data;
    }

    /// <summary>
    /// The aadId string is sent unchanged with no format check, so a malformed value is rejected,
    /// if at all, only on the server side.
    /// </summary>
    public BotUserLite GetUserDataLiteByAadId(string aadId)
    {
        var res = AsyncHelpers.RunSync(() =>
            SendPostRequestAsync<BotUserLite, object>(EnviromentHelper.GetUri("esBotService/GetUserDataLiteByAadId"), aadId, true));

        if (!res.IsSuccess)
            throw res.GetException();
        return res.Data;
    }

    public async Task<BotUserLite> GetUserDataLiteByAadIdAsync(string aadId)
    {
        var res = await SendPostRequestAsync<BotUserLite, object>(
            EnviromentHelper.GetUri("esBotService/GetUserDataLiteByAadId"), aadId, true);
        if (!res.IsSuccess)
            throw res.GetException();
        return res.Data;
    }

    /// <summary>
    /// ServiceLevel is deserialized straight from Data; on failure nothing is returned because
    /// GetException's result is thrown first.
    /// </summary>
    public ServiceLevel GetUserServiceLevelByEmail(string email)
    {
        var res = AsyncHelpers.RunSync(() =>
            SendPostRequestAsync<ServiceLevel, object>(EnviromentHelper.GetUri("esBotService/GetUserServiceLevelByEmail"), email, true));

        if (!res.IsSuccess)
            throw res.GetException();
        return res.Data;
    }

    public async Task<ServiceLevel> GetUserServiceLevelByEmailAsync(string email)
    {
        var res = await SendPostRequestAsync<ServiceLevel, object>(
            EnviromentHelper.GetUri("esBotService/GetUserServiceLevelByEmail"), email, true);
        if (!res.IsSuccess)
            throw res.GetException();
        return res.Data;
    }

    /// <summary>
    /// The payload is an anonymous object whose property names come from the parameter names
    /// azureAdId and username, so renaming these parameters also renames the fields in the posted
    /// object.
    /// </summary>
    public DeviceUserInfo GetDeviceUser(System.Guid azureAdId, string username)
    {
        var res = AsyncHelpers.RunSync(() =>
            SendPostRequestAsync<DeviceUserInfo, object>(EnviromentHelper.GetUri("esBotService/GetDeviceUser"), new { azureAdId, username }, true));

        if (!res.IsSuccess)
            throw res.GetException();
        return res.Data;
    }

    /// <summary>
    /// Awaitable form of GetDeviceUser, built from the same anonymous object, so its parameter
    /// names must stay in step with the blocking version.
    /// </summary>
    public async Task<DeviceUserInfo> GetDeviceUserAsync(System.Guid azureAdId, string username)
    {
        var res = await SendPostRequestAsync<DeviceUserInfo, object>(
            EnviromentHelper.GetUri("esBotService/GetDeviceUser"), new { azureAdId, username }, true);
        if (!res.IsSuccess)
            throw res.GetException();
        return res.Data;
    }

    /// <summary>
    /// companyIdentifier defaults to null but is always a property of the anonymous object, so the
    /// payload carries it even when the caller omits it.
    /// </summary>
    public bool IsUserVip(string email, string orgName, string companyIdentifier = null)
    {
        var res = AsyncHelpers.RunSync(() =>
            SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esBotService/IsUserVip"), new { email, orgName, companyIdentifier }, true));

        if (!res.IsSuccess)
            throw res.GetException();
        // Because failures throw above, a false result here always comes from a successful
        // response, never from a failed call.
        return res.Data;
    }

    public async Task<bool> IsUserVipAsync(string email, string orgName, string companyIdentifier = null)
    {
        var res = await SendPostRequestAsync<bool, object>(
            EnviromentHelper.GetUri("esBotService/IsUserVip"), new { email, orgName, companyIdentifier }, true);
        if (!res.IsSuccess)
            throw res.GetException();
        return res.Data;
    }

    /// <summary>
    /// Posts the bare email string and returns the server's DeviceInfo array as received.
    /// </summary>
    public DeviceInfo[] GetUserDevices(string email)
    {
        var res = AsyncHelpers.RunSync(() =>
            SendPostRequestAsync<DeviceInfo[], object>(EnviromentHelper.GetUri("esBotService/GetUserDevices"), email, true));

        if (!res.IsSuccess)
            throw res.GetException();
        return res.Data;
    }

    public async Task<DeviceInfo[]> GetUserDevicesAsync(string email)
    {
        var res = await SendPostRequestAsync<DeviceInfo[], object>(
            EnviromentHelper.GetUri("esBotService/GetUserDevices"), email, true);
        if (!res.IsSuccess)
            throw res.GetException();
        return res.Data;
    }

    /// <summary>
    /// The whole int array is the body; an empty array is still posted, and this client does not
    /// remove duplicates before sending.
    /// </summary>
    public BotUserLite[] GetUsersInfoByUserIds(int[] userIds)
    {
        var res = AsyncHelpers.RunSync(() =>
            SendPostRequestAsync<BotUserLite[], object>(EnviromentHelper.GetUri("esBotService/GetUsersInfoByUserIds"), userIds, true));

        if (!res.IsSuccess)
            throw res.GetException();
        return res.Data;
    }

    public async Task<BotUserLite[]> GetUsersInfoByUserIdsAsync(int[] userIds)
    {
        var res = await SendPostRequestAsync<BotUserLite[], object>(
            EnviromentHelper.GetUri("esBotService/GetUsersInfoByUserIds"), userIds, true);
        if (!res.IsSuccess)
            throw res.GetException();
        return res.Data;
    }

    /// <summary>
    /// Returns the server's string for the given aadId. A successful response can still carry a
    /// null or empty string, and that is passed back as is.
    /// </summary>
    public string LookupEmailFromAadId(string aadId)
    {
        var res = AsyncHelpers.RunSync(() =>
            SendPostRequestAsync<string, object>(EnviromentHelper.GetUri("esBotService/LookupEmailFromAadId"), aadId, true));

        if (!res.IsSuccess)
            throw res.GetException();
        return res.Data;
    }

    public async Task<string> LookupEmailFromAadIdAsync(string aadId)
    {
        var res = await SendPostRequestAsync<string, object>(
            EnviromentHelper.GetUri("esBotService/LookupEmailFromAadId"), aadId, true);
        if (!res.IsSuccess)
            throw res.GetException();
        return res.Data;
    }

    /// <summary>
    /// Same shape as LookupEmailFromAadId but posts an account name to a different endpoint.
    /// </summary>
    public string LookupEmailFromAccountName(string accountName)
    {
        var res = AsyncHelpers.RunSync(() =>
            SendPostRequestAsync<string, object>(EnviromentHelper.GetUri("esBotService/LookupEmailFromAccountName"), accountName, true));

        if (!res.IsSuccess)
            throw res.GetException();
        return res.Data;
    }

    public async Task<string> LookupEmailFromAccountNameAsync(string accountName)
    {
        var res = await SendPostRequestAsync<string, object>(
            EnviromentHelper.GetUri("esBotService/LookupEmailFromAccountName"), accountName, true);
        if (!res.IsSuccess)
            throw res.GetException();
        return res.Data;
    }

    /// <summary>
    /// Sends orgItemId and accountName together as one anonymous object, unlike
    /// LookupEmailFromAccountName, which posts the bare string; the property names again follow the
    /// parameter names.
    /// </summary>
    public string LookupEmailFromAccountNameByOrg(int orgItemId, string accountName)
    {
        var res = AsyncHelpers.RunSync(() =>
            SendPostRequestAsync<string, object>(EnviromentHelper.GetUri("esBotService/LookupEmailFromAccountNameByOrg"), new { orgItemId, accountName }, true));

        if (!res.IsSuccess)
            throw res.GetException();
        return res.Data;
    }

    public async Task<string> LookupEmailFromAccountNameByOrgAsync(int orgItemId, string accountName)
    {
        var res = await SendPostRequestAsync<string, object>(
            EnviromentHelper.GetUri("esBotService/LookupEmailFromAccountNameByOrg"), new { orgItemId, accountName }, true);
        if (!res.IsSuccess)
            throw res.GetException();
        return res.Data;
    }

    /// <summary>
    /// Posts only the email string and returns the SyncAadUserToCynedexModel that the server
    /// reports.
    /// </summary>
    public SyncAadUserToCynedexModel SyncAadUserToCynedex(string email)
    {
        var res = AsyncHelpers.RunSync(() =>
            SendPostRequestAsync<SyncAadUserToCynedexModel, object>(EnviromentHelper.GetUri("esBotService/SyncAadUserToCynedex"), email, true));

        if (!res.IsSuccess)
            throw res.GetException();
        return res.Data;
    }

    public async Task<SyncAadUserToCynedexModel> SyncAadUserToCynedexAsync(string email)
    {
        var res = await SendPostRequestAsync<SyncAadUserToCynedexModel, object>(
            EnviromentHelper.GetUri("esBotService/SyncAadUserToCynedex"), email, true);
        if (!res.IsSuccess)
            throw res.GetException();
        return res.Data;
    }

    /// <summary>
    /// The returned array comes from the server and is not compared with the input here, so callers
    /// should not assume that its order or its subset relation to members is checked on the client.
    /// </summary>
    public string[] FilterCheckedInMembers(string[] members)
    {
        var res = AsyncHelpers.RunSync(() =>
            SendPostRequestAsync<string[], object>(EnviromentHelper.GetUri("esBotService/FilterCheckedInMembers"), members, true));

        if (!res.IsSuccess)
            throw res.GetException();
        return res.Data;
    }

    public async Task<string[]> FilterCheckedInMembersAsync(string[] members)
    {
        var res = await SendPostRequestAsync<string[], object>(
            EnviromentHelper.GetUri("esBotService/FilterCheckedInMembers"), members, true);
        if (!res.IsSuccess)
            throw res.GetException();
        return res.Data;
    }

    /// <summary>
    /// Takes no input. Like Test, it posts an empty anonymous object and blocks the calling thread
    /// through RunSync until the array arrives or an exception is thrown.
    /// </summary>
    public CustomerOrganizationInfo[] GetCustomersWithOrganizations()
    {
        var res = AsyncHelpers.RunSync(() =>
            SendPostRequestAsync<CustomerOrganizationInfo[], object>(EnviromentHelper.GetUri("esBotService/GetCustomersWithOrganizations"), new { }, true));

        if (!res.IsSuccess)
            throw res.GetException();
        return res.Data;
    }
}

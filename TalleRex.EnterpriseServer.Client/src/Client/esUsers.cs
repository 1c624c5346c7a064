using System.Threading.Tasks;
using TalleRex.Base.BaseProxy.Base;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.Base.BaseProxy.Helpers;

namespace TalleRex.EnterpriseServer.Client
{
    /// <summary>
    /// Every operation here comes as a pair: a blocking form and an awaitable form. Both forms post
    /// to the same "esUsers/&lt;Name&gt;" route with the same body shape. They check IsSuccess the
    /// same way and throw response.GetException() on failure, so callers never see Data from a
    /// failed call. When adding or renaming an operation, change both forms together, or the two
    /// will drift onto different routes or payloads.
    /// </summary>
    public partial class esUsers : ServiceProxy
    {
    /// <summary>
/// Performs HasAccessToUser operation (Synchronous)
/// </summary>
/// <param name="userId">The userId parameter</param>
/// <returns>Bool representing the operation result</returns>
public bool HasAccessToUser(int userId)
{
    // RunSync blocks the calling thread until the posted request completes. The blocking forms
    // pass no third argument, while every awaitable form passes true. Keep that split when adding
    // a pair, because the two forms are not otherwise interchangeable here.
    var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esUsers/HasAccessToUser"), userId));
    // A false result from the server returns normally, while a failed call throws. So for this
    // check, false means the call succeeded and answered no; it never stands for a failed request.
    if (!response.IsSuccess)
    {
        throw response.GetException();
    }
    return response.Data;
}
        
  /// <summary>
/// Performs HasAccessToUser operation
/// </summary>
/// <param name="userId">The userId parameter</param>
/// <returns>Bool representing the operation result</returns>
public async Task<bool> HasAccessToUserAsync(int userId)
{
    // The userId goes out as a bare value, not as a named field. Wrapping it in new { userId }
    // would change the body the server receives.
    var response = await SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esUsers/HasAccessToUser"), userId, true);
    if (!response.IsSuccess)
    {
        throw response.GetException();
    }
    return response.Data;
}
    /// <summary>
/// Performs GetUserById operation (Synchronous)
/// </summary>
/// <param name="userId">The userId parameter</param>
/// <returns>UserInfo representing the operation result</returns>
public UserInfo GetUserById(int userId)
{
    // The id is posted as a bare integer body, the same shape used by the other single-id lookups
    // in this class.
    var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<UserInfo, object>(EnviromentHelper.GetUri("esUsers/GetUserById"), userId));
    if (!response.IsSuccess)
    {
        throw response.GetException();
    }
    // On success, Data is handed back unchecked. If the server succeeds with no user, the caller
    // can receive null rather than an exception.
    return response.Data;
}
        
  /// <summary>
/// Performs GetUserById operation
/// </summary>
/// <param name="userId">The userId parameter</param>
/// <returns>UserInfo representing the operation result</returns>
public async Task<UserInfo> GetUserByIdAsync(int userId)
{
    var response = await SendPostRequestAsync<UserInfo, object>(EnviromentHelper.GetUri("esUsers/GetUserById"), userId, true);
    if (!response.IsSuccess)
    {
        throw response.GetException();
    }
    return response.Data;
}
    /// <summary>
/// Performs GetTinyUser operation (Synchronous)
/// </summary>
/// <param name="userId">The userId parameter</param>
/// <returns>TinyUser representing the operation result</returns>
public TinyUser GetTinyUser(int userId)
{
    var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<TinyUser, object>(EnviromentHelper.GetUri("esUsers/GetTinyUser"), userId));
    if (!response.IsSuccess)
    {
        throw response.GetException();
    }
    return response.Data;
}
        
  /// <summary>
/// Performs GetTinyUser operation
/// </summary>
/// <param name="userId">The userId parameter</param>
/// <returns>TinyUser representing the operation result</returns>
public async Task<TinyUser> GetTinyUserAsync(int userId)
{
    var response = await SendPostRequestAsync<TinyUser, object>(EnviromentHelper.GetUri("esUsers/GetTinyUser"), userId, true);
    if (!response.IsSuccess)
    {
        throw response.GetException();
    }
    return response.Data;
}
    /// <summary>
/// Performs GetUserRoleById operation (Synchronous)
/// </summary>
/// <param name="userId">The userId parameter</param>
/// <returns>UserRole? representing the operation result</returns>
public UserRole? GetUserRoleById(int userId)
{
    // The response type is nullable. A successful call can still return null, so callers must
    // handle the no-role case separately from a thrown error.
    var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<UserRole?, object>(EnviromentHelper.GetUri("esUsers/GetUserRoleById"), userId));
    if (!response.IsSuccess)
    {
        throw response.GetException();
    }
    return response.Data;
}
        
  /// <summary>
/// Performs GetUserRoleById operation
/// </summary>
/// <param name="userId">The userId parameter</param>
/// <returns>UserRole? representing the operation result</returns>
public async Task<UserRole?> GetUserRoleByIdAsync(int userId)
{
    var response = await SendPostRequestAsync<UserRole?, object>(EnviromentHelper.GetUri("esUsers/GetUserRoleById"), userId, true);
    if (!response.IsSuccess)
    {
        throw response.GetException();
    }
    return response.Data;
}
    /// <summary>
/// Performs GetUserCompany operation (Synchronous)
/// </summary>
/// <param name="userId">The userId parameter</param>
/// <returns>String representing the operation result</returns>
public string GetUserCompany(int userId)
{
    // The company comes back as a string. A successful call may still yield null or an empty
    // value, and nothing here substitutes a default.
    var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(EnviromentHelper.GetUri("esUsers/GetUserCompany"), userId));
    if (!response.IsSuccess)
    {
        throw response.GetException();
    }
    return response.Data;
}
        
  /// <summary>
/// Performs GetUserCompany operation
/// </summary>
/// <param name="userId">The userId parameter</param>
/// <returns>String representing the operation result</returns>
public async Task<string> GetUserCompanyAsync(int userId)
{
    var response = await SendPostRequestAsync<string, object>(EnviromentHelper.GetUri("esUsers/GetUserCompany"), userId, true);
    if (!response.IsSuccess)
    {
        throw response.GetException();
    }
    return response.Data;
}
    /// <summary>
/// Performs GetUserImage operation (Synchronous)
/// </summary>
/// <param name="userId">The userId parameter</param>
/// <returns>String representing the operation result</returns>
public string GetUserImage(int userId)
{
    // The image is returned as whatever string the server sends. This method does no decoding or
    // validation of it.
    var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(EnviromentHelper.GetUri("esUsers/GetUserImage"), userId));
    if (!response.IsSuccess)
    {
        throw response.GetException();
    }
    return response.Data;
}
        
  /// <summary>
/// Performs GetUserImage operation
/// </summary>
/// <param name="userId">The userId parameter</param>
/// <returns>String representing the operation result</returns>
public async Task<string> GetUserImageAsync(int userId)
{
    var response = await SendPostRequestAsync<string, object>(EnviromentHelper.GetUri("esUsers/GetUserImage"), userId, true);
    if (!response.IsSuccess)
    {
        throw response.GetException();
    }
    return response.Data;
}
    /// <summary>
/// Performs GetCurrentUserImage operation (Synchronous)
/// </summary>
/// <returns>String representing the operation result</returns>
public string GetCurrentUserImage()
{
    // Operations without parameters still post a body: an empty anonymous object. The server then
    // works out which user is meant from the request context rather than from any id.
    var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(EnviromentHelper.GetUri("esUsers/GetCurrentUserImage"), new { }));
    if (!response.IsSuccess)
    {
        throw response.GetException();
    }
    return response.Data;
}
        
  /// <summary>
/// Performs GetCurrentUserImage operation
/// </summary>
/// <returns>String representing the operation result</returns>
public async Task<string> GetCurrentUserImageAsync()
{
    var response = await SendPostRequestAsync<string, object>(EnviromentHelper.GetUri("esUsers/GetCurrentUserImage"), new { }, true);
    if (!response.IsSuccess)
    {
        throw response.GetException();
    }
    return response.Data;
}
    /// <summary>
/// Performs GetUserPeerById operation (Synchronous)
/// </summary>
/// <param name="userId">The userId parameter</param>
/// <returns>UserInfo representing the operation result</returns>
public UserInfo GetUserPeerById(int userId)
{
    var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<UserInfo, object>(EnviromentHelper.GetUri("esUsers/GetUserPeerById"), userId));
    if (!response.IsSuccess)
    {
        throw response.GetException();
    }
    return response.Data;
}
        
  /// <summary>
/// Performs GetUserPeerById operation
/// </summary>
/// <param name="userId">The userId parameter</param>
/// <returns>UserInfo representing the operation result</returns>
public async Task<UserInfo> GetUserPeerByIdAsync(int userId)
{
    var response = await SendPostRequestAsync<UserInfo, object>(EnviromentHelper.GetUri("esUsers/GetUserPeerById"), userId, true);
    if (!response.IsSuccess)
    {
        throw response.GetException();
    }
    return response.Data;
}
    /// <summary>
/// Performs GetCurrentLoggedPeer operation (Synchronous)
/// </summary>
/// <returns>UserInfo representing the operation result</returns>
public UserInfo GetCurrentLoggedPeer()
{
    // This method takes no id. The peer returned is whichever one the server associates with the
    // current session, so the result depends on who is logged in when it runs.
    var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<UserInfo, object>(EnviromentHelper.GetUri("esUsers/GetCurrentLoggedPeer"), new { }));
    if (!response.IsSuccess)
    {
        throw response.GetException();
    }
    return response.Data;
}
        
  /// <summary>
/// Performs GetCurrentLoggedPeer operation
/// </summary>
/// <returns>UserInfo representing the operation result</returns>
public async Task<UserInfo> GetCurrentLoggedPeerAsync()
{
    var response = await SendPostRequestAsync<UserInfo, object>(EnviromentHelper.GetUri("esUsers/GetCurrentLoggedPeer"), new { }, true);
    if (!response.IsSuccess)
    {
        throw response.GetException();
    }
    return response.Data;
}
    /// <summary>
/// Performs GetCurrentUserBrandingPolicy operation (Synchronous)
/// </summary>
/// <returns>UserSettings representing the operation result</returns>
public UserSettings GetCurrentUserBrandingPolicy()
{
    // The branding policy is resolved for the current session's user, not for a passed id. Use
    // GetPeerPolicy to ask about a specific user.
    var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<UserSettings, object>(EnviromentHelper.GetUri("esUsers/GetCurrentUserBrandingPolicy"), new { }));
    if (!response.IsSuccess)
    {
        throw response.GetException();
    }
    return response.Data;
}
        
  /// <summary>
/// Performs GetCurrentUserBrandingPolicy operation
/// </summary>
/// <returns>UserSettings representing the operation result</returns>
public async Task<UserSettings> GetCurrentUserBrandingPolicyAsync()
{
    var response = await SendPostRequestAsync<UserSettings, object>(EnviromentHelper.GetUri("esUsers/GetCurrentUserBrandingPolicy"), new { }, true);
    if (!response.IsSuccess)
    {
        throw response.GetException();
    }
    return response.Data;
}
    /// <summary>
/// Performs GetPeerPolicy operation (Synchronous)
/// </summary>
/// <param name="userId">The userId parameter</param>
/// <returns>UserSettings representing the operation result</returns>
public UserSettings GetPeerPolicy(int userId)
{
    // The result is the same UserSettings type as the branding call, but this route is looked up
    // by the given userId.
    var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<UserSettings, object>(EnviromentHelper.GetUri("esUsers/GetPeerPolicy"), userId));
    if (!response.IsSuccess)
    {
        throw response.GetException();
    }
    return response.Data;
}
        
  /// <summary>
/// Performs GetPeerPolicy operation
/// </summary>
/// <param name="userId">The userId parameter</param>
/// <returns>UserSettings representing the operation result</returns>
public async Task<UserSettings> GetPeerPolicyAsync(int userId)
{
    var response = await SendPostRequestAsync<UserSettings, object>(EnviromentHelper.GetUri("esUsers/GetPeerPolicy"), userId, true);
    if (!response.IsSuccess)
    {
        throw response.GetException();
    }
    return response.Data;
}
    /// <summary>
/// Performs IsPolicyEnabled operation (Synchronous)
/// </summary>
/// <param name="userId">The userId parameter</param>
/// <param name="policyName">The policyName parameter</param>
/// <param name="policyEnabledName">The policyEnabledName parameter</param>
/// <returns>Bool representing the operation result</returns>
public bool IsPolicyEnabled(int userId, string policyName, string policyEnabledName)
{
    // Parameters travel as one anonymous object. Its property names become the field names in the
    // body, so renaming userId, policyName or policyEnabledName here changes what the server
    // reads. The two string names are sent as given, with no check for null or empty.
    var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esUsers/IsPolicyEnabled"), new { userId = userId, policyName = policyName, policyEnabledName = policyEnabledName }));
    if (!response.IsSuccess)
    {
        throw response.GetException();
    }
    return response.Data;
}
        
  /// <summary>
/// Performs IsPolicyEnabled operation
/// </summary>
/// <param name="userId">The userId parameter</param>
/// <param name="policyName">The policyName parameter</param>
/// <param name="policyEnabledName">The policyEnabledName parameter</param>
/// <returns>Bool representing the operation result</returns>
public async Task<bool> IsPolicyEnabledAsync(int userId, string policyName, string policyEnabledName)
{
    // This must match the blocking form's field names exactly; only the trailing true differs.
    var response = await SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esUsers/IsPolicyEnabled"), new { userId = userId, policyName = policyName, policyEnabledName = policyEnabledName }, true);
    if (!response.IsSuccess)
    {
        throw response.GetException();
    }
    return response.Data;
}
    /// <summary>
/// Performs GetCurrentLoggedEffectiveUser operation (Synchronous)
/// </summary>
/// <returns>UserInfo representing the operation result</returns>
public UserInfo GetCurrentLoggedEffectiveUser()
{
    // As with the other "current" lookups, the answer depends on the calling session and not on
    // any argument.
    var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<UserInfo, object>(EnviromentHelper.GetUri("esUsers/GetCurrentLoggedEffectiveUser"), new { }));
    if (!response.IsSuccess)
    {
        throw response.GetException();
    }
    return response.Data;
}
        
  /// <summary>
/// Performs GetCurrentLoggedEffectiveUser operation
/// </summary>
/// <returns>UserInfo representing the operation result</returns>
public async Task<UserInfo> GetCurrentLoggedEffectiveUserAsync()
{
    var response = await SendPostRequestAsync<UserInfo, object>(EnviromentHelper.GetUri("esUsers/GetCurrentLoggedEffectiveUser"), new { }, true);
    if (!response.IsSuccess)
    {
        throw response.GetException();
    }
    return response.Data;
}
    /// <summary>
/// Performs GetUserByUsername operation (Synchronous)
/// </summary>
/// <param name="username">The username parameter</param>
/// <returns>UserInfo representing the operation result</returns>
public UserInfo GetUserByUsername(string username)
{
    // The username is posted as a bare string body, unwrapped and unvalidated. Any null or empty
    // name goes through to the server unchanged.
    var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<UserInfo, object>(EnviromentHelper.GetUri("esUsers/GetUserByUsername"), username));
    if (!response.IsSuccess)
    {
        throw response.GetException();
    }
    return response.Data;
}
        
  /// <summary>
/// Performs GetUserByUsername operation
/// </summary>
/// <param name="username">The username parameter</param>
/// <returns>UserInfo representing the operation result</returns>
public async Task<UserInfo> GetUserByUsernameAsync(string username)
{
    var response = await SendPostRequestAsync<UserInfo, object>(EnviromentHelper.GetUri("esUsers/GetUserByUsername"), username, true);
    if (!response.IsSuccess)
    {
        throw response.GetException();
    }
    return response.Data;
}
    /// <summary>
/// Performs GetUsers operation (Synchronous)
/// </summary>
/// <param name="ownerId">The ownerId parameter</param>
/// <param name="recursive">The recursive parameter</param>
/// <param name="includeChildCustomers">The includeChildCustomers parameter</param>
/// <returns>UserInfo[] representing the operation result</returns>
public UserInfo[] GetUsers(int ownerId, bool recursive, bool includeChildCustomers)
{
    // The field names ownerId, recursive and includeChildCustomers are part of the request. The
    // two flags are sent exactly as passed, and any combination is allowed here.
    var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<UserInfo[], object>(EnviromentHelper.GetUri("esUsers/GetUsers"), new { ownerId = ownerId, recursive = recursive, includeChildCustomers = includeChildCustomers }));
    if (!response.IsSuccess)
    {
        throw response.GetException();
    }
    // On success, the array is returned as received. An owner with no users may come back as an
    // empty array or as null, depending on the server, so callers should tolerate both.
    return response.Data;
}
        
  /// <summary>
/// Performs GetUsers operation
/// </summary>
/// <param name="ownerId">The ownerId parameter</param>
/// <param name="recursive">The recursive parameter</param>
/// <param name="includeChildCustomers">The includeChildCustomers parameter</param>
/// <returns>UserInfo[] representing the operation result</returns>
public async Task<UserInfo[]> GetUsersAsync(int ownerId, bool recursive, bool includeChildCustomers)
{
    var response = await SendPostRequestAsync<UserInfo[], object>(EnviromentHelper.GetUri("esUsers/GetUsers"), new { ownerId = ownerId, recursive = recursive, includeChildCustomers = includeChildCustomers }, true);
    if (!response.IsSuccess)
    {
        throw response.GetException();
    }
    return response.Data;
}
    /// <summary>
/// Performs GetUsersWithPeers operation (Synchronous)
/// </summary>
/// <param name="ownerId">The ownerId parameter</param>
/// <param name="recursive">The recursive parameter</param>
/// <param name="includePeers">The includePeers parameter</param>
/// <returns>UserInfo[] representing the operation result</returns>
public UserInfo[] GetUsersWithPeers(int ownerId, bool recursive, bool includePeers)
{
    // This route uses the same object shape as GetUsers but carries includePeers in place of
    // includeChildCustomers. Mixing up the two field names would make the server see a missing
    // flag.
    var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<UserInfo[], object>(EnviromentHelper.GetUri("esUsers/GetUsersWithPeers"), new { ownerId = ownerId, recursive = recursive, includePeers = includePeers }));
    if (!response.IsSuccess)
    {
        throw response.GetException();
    }
    return response.Data;
}
        
  /// <summary>
/// Performs GetUsersWithPeers operation
/// </summary>
/// <param name="ownerId">The ownerId parameter</param>
/// <param name="recursive">The recursive parameter</param>
/// <param name="includePeers">The includePeers parameter</param>
/// <returns>UserInfo[] representing the operation result</returns>
public async Task<UserInfo[]> GetUsersWithPeersAsync(int ownerId, bool recursive, bool includePeers)
{
    var response = await SendPostRequestAsync<UserInfo[], object>(EnviromentHelper.GetUri("esUsers/GetUsersWithPeers"), new { ownerId = ownerId, recursive = recursive, includePeers = includePeers }, true);
    if (!response.IsSuccess)
    {
        throw response.GetException();
    }
    return response.Data;
}
    /// <summary>
/// Performs GetUsersCount operation (Synchronous)
/// </summary>
/// <param name="userId">The userId parameter</param>
/// <param name="userRole">The userRole parameter</param>
/// <returns>Int32 representing the operation result</returns>
public int GetUsersCount(int userId, UserRole userRole)
{
    // The role is sent as a field of the anonymous object next to userId. It must stay named
    // userRole for the server to pick it up.
    var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esUsers/GetUsersCount"), new { userId = userId, userRole = userRole }));
    if (!response.IsSuccess)
    {
        throw response.GetException();
    }
    // The count is returned as the server reports it, with no range check here.
    return response.Data;
}
        
  /// <summary>
/// Performs GetUsersCount operation
/// </summary>
/// <param name="userId">The userId parameter</param>
/// <param name="userRole">The userRole parameter</param>
/// <returns>Int32 representing the operation result</returns>
public async Task<int> GetUsersCountAsync(int userId, UserRole userRole)
{
    var response = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esUsers/GetUsersCount"), new { userId = userId, userRole = userRole }, true);
    if (!response.IsSuccess)
    {
        throw response.GetException();
    }
    return response.Data;
}
    /// <summary>
/// Performs GetPeersCount operation (Synchronous)
/// </summary>
/// <param name="userId">The userId parameter</param>
/// <returns>Int32 representing the operation result</returns>
public int GetPeersCount(int userId)
{
    // The userId is posted bare, like the other single-id calls. A successful result of zero means
    // no peers, not a failure.
    var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esUsers/GetPeersCount"), userId));
    if (!response.IsSuccess)
    {
        throw response.GetException();
    }
    return response.Data;
}
        
  /// <summary>
/// Performs GetPeersCount operation
/// </summary>
/// <param name="userId">The userId parameter</param>
/// <returns>Int32 representing the operation result</returns>
public async Task<int> GetPeersCountAsync(int userId)
{
    var response = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esUsers/GetPeersCount"), userId, true);
    if (!response.IsSuccess)
    {
        throw response.GetException();
    }
    return response.Data;
}
    }
}

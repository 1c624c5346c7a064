/*
 * Client-side calls that forward an organization's Microsoft Online user operations to enterprise
 * server endpoints over HTTP POST. These cover authenticator and verification checks, sync
 * toggling, account recreation, passwords, license lookup and deletion, attribute updates and
 * thumbnail photos. In most pairs the async method sends its arguments to a path under
 * "esMicrosoftOnlineServices/" resolved by EnviromentHelper.GetUri. It throws the exception built
 * from a failed result, or else returns that result's Data. The synchronous twin blocks on the
 * async method through AsyncHelpers.RunSync, and the last method posts directly with no async
 * counterpart.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Base.Models;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.ResultObjects;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;

namespace TalleRex.EnterpriseServer.Client;
public partial class esMicrosoftOnlineServices : ServiceProxy
{
    
    /// <summary>
    /// Blocks the calling thread through AsyncHelpers.RunSync until
    /// CheckGetUserAuthenticatorMethodAsync finishes, so callers get a plain bool.
    /// </summary>
    public bool CheckGetUserAuthenticatorMethod(int orgItemId, int accountId)
    {
        return AsyncHelpers.RunSync(() => CheckGetUserAuthenticatorMethodAsync(orgItemId, accountId));
    }

    public async Task<bool> CheckGetUserAuthenticatorMethodAsync(int orgItemId, int accountId)
    {
        // The anonymous object takes its property names from the variables, so renaming orgItemId
        // or accountId here also renames the fields carried in the request body.
        var result = await SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/CheckGetUserAuthenticatorMethod"),  new { orgItemId, accountId }, true);
        // A failed request is raised as an exception rather than returned, so a false from this
        // method means the request succeeded and its Data was false.
        if (!result.IsSuccess)
            throw result.GetException();

        return result.Data;
    }
    public UserVerificationInfo LastVerificationSecondsAgo(int orgItemId, int accountId)
    {
        return AsyncHelpers.RunSync(() => LastVerificationSecondsAgoAsync(orgItemId, accountId));
    }

    public async Task<UserVerificationInfo> LastVerificationSecondsAgoAsync(int orgItemId, int accountId)
    {
        // Same request shape as the authenticator check, sent to a different endpoint, and the
        // body is read back as a UserVerificationInfo.
        var result = await SendPostRequestAsync<UserVerificationInfo, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/LastVerificationSecondsAgo"),  new { orgItemId, accountId }, true);
        if (!result.IsSuccess)
            throw result.GetException();

        return result.Data;
    }
    public Dictionary<int, UserVerificationInfo> LastVerificationSecondsAgoBatch(int orgItemId, int[] accountIds)
    {
        return AsyncHelpers.RunSync(() => LastVerificationSecondsAgoBatchAsync(orgItemId, accountIds));
    }

    public async Task<Dictionary<int, UserVerificationInfo>> LastVerificationSecondsAgoBatchAsync(int orgItemId, int[] accountIds)
    {
        // One request carries the whole accountIds array instead of one call to
        // LastVerificationSecondsAgoAsync per account; the dictionary is returned as received,
        // with no per-key checks here.
        var result = await SendPostRequestAsync<Dictionary<int, UserVerificationInfo>, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/LastVerificationSecondsAgoBatch"),  new { orgItemId, accountIds }, true);
        if (!result.IsSuccess)
            throw result.GetException();

        return result.Data;
    }
    
    public IntResult SetUserSynchronizationWithO365(int itemId, int accountId, bool syncStatus)
    {
        return AsyncHelpers.RunSync(() => SetUserSynchronizationWithO365Async(itemId, accountId, syncStatus));
    }

    public async Task<IntResult> SetUserSynchronizationWithO365Async(int itemId, int accountId, bool syncStatus)
    {
        // The organization travels under the property name itemId here, unlike orgItemId in the
        // verification calls above, because the anonymous object is built from this method's
        // parameter names.
        var result = await SendPostRequestAsync<IntResult, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/SetUserSynchronizationWithO365"),  new { itemId, accountId, syncStatus }, true);
        if (!result.IsSuccess)
            throw result.GetException();

        // Only result.IsSuccess is checked; whatever the returned IntResult itself holds is passed
        // back to the caller unexamined.
        return result.Data;
    }
    
    public IntResult RecreateO365Account(int itemId, int accountId)
    {
        return AsyncHelpers.RunSync(() => RecreateO365AccountAsync(itemId, accountId));
    }

    public async Task<IntResult> RecreateO365AccountAsync(int itemId, int accountId)
    {
        // Sends only the two ids; nothing else about the account is supplied from this side.
        var result = await SendPostRequestAsync<IntResult, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/RecreateO365Account"),  new { itemId, accountId }, true);
        if (!result.IsSuccess)
            throw result.GetException();

        return result.Data;
    }
    
    public ResultObject SetO365UserPassword(int itemId, int accountId, string password)
    {
        return AsyncHelpers.RunSync(() => SetO365UserPasswordAsync(itemId, accountId, password));
    }

    public async Task<ResultObject> SetO365UserPasswordAsync(int itemId, int accountId, string password)
    {
        // The password is placed in the request body exactly as given, with no checks or changes
        // on this side.
        var result = await SendPostRequestAsync<ResultObject, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/SetO365UserPassword"),  new { itemId, accountId, password }, true);
        if (!result.IsSuccess)
            throw result.GetException();

        return result.Data;
    }
    
    public int RunSyncUsersWithO365Task(int itemId, int[] accountIds, bool syncStatus)
    {
        return AsyncHelpers.RunSync(() => RunSyncUsersWithO365TaskAsync(itemId, accountIds, syncStatus));
    }

    public async Task<int> RunSyncUsersWithO365TaskAsync(int itemId, int[] accountIds, bool syncStatus)
    {
        // The whole accountIds array and one syncStatus flag go out in a single request, and the
        // server's int reply is returned as is.
        var result = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/RunSyncUsersWithO365Task"),  new { itemId, accountIds, syncStatus }, true);
        if (!result.IsSuccess)
            throw result.GetException();

        return result.Data;
    }

    public O365UserLicense[] GetUserO365Licenses(int itemId, int accountId, bool useExtraData, bool withFullOfferPath)
    {
        return AsyncHelpers.RunSync(() => GetUserO365LicensesAsync(itemId, accountId, useExtraData, withFullOfferPath));
    }

    public async Task<O365UserLicense[]> GetUserO365LicensesAsync(int itemId, int accountId, bool useExtraData, bool withFullOfferPath)
    {
        // Both flags are passed through unchanged as fields named useExtraData and
        // withFullOfferPath, next to the two ids.
        var result = await SendPostRequestAsync<O365UserLicense[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetUserO365Licenses"),  new { itemId, accountId, useExtraData, withFullOfferPath }, true);
        if (!result.IsSuccess)
            throw result.GetException();

        return result.Data;
    }

    public Dictionary<int, O365UserLicense[]> GetUsersO365Licenses(int itemId, int[] accountIds, bool withFullOfferPath)
    {
        return AsyncHelpers.RunSync(() => GetUsersO365LicensesAsync(itemId, accountIds, withFullOfferPath));
    }

    public async Task<Dictionary<int, O365UserLicense[]>> GetUsersO365LicensesAsync(int itemId, int[] accountIds, bool withFullOfferPath)
    {
        // Unlike GetUserO365LicensesAsync, this batch form sends no useExtraData flag, only
        // withFullOfferPath.
        var result = await SendPostRequestAsync<Dictionary<int, O365UserLicense[]>, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetUsersO365Licenses"),  new { itemId, accountIds, withFullOfferPath }, true);
        if (!result.IsSuccess)
            throw result.GetException();

        return result.Data;
    }
    
    public O365ResourceGroup[] GetOrgUsersO365ResourceGroups(int itemId)
    {
        return AsyncHelpers.RunSync(() => GetOrgUsersO365ResourceGroupsAsync(itemId));
    }

    public async Task<O365ResourceGroup[]> GetOrgUsersO365ResourceGroupsAsync(int itemId)
    {
        // itemId is posted as a bare value rather than inside an anonymous object, so the body
        // carries the number itself and no named field.
        var result = await SendPostRequestAsync<O365ResourceGroup[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetOrgUsersO365ResourceGroups"), itemId, true);
        if (!result.IsSuccess)
            throw result.GetException();

        return result.Data;
    }
    
    public ResultObject DeleteUserO365License(int itemId, int licenseId)
    {
        return AsyncHelpers.RunSync(() => DeleteUserO365LicenseAsync(itemId, licenseId));
    }

    public async Task<ResultObject> DeleteUserO365LicenseAsync(int itemId, int licenseId)
    {
        // licenseId is sent with itemId; the account that holds the license is not part of the
        // request.
        var result = await SendPostRequestAsync<ResultObject, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/DeleteUserO365License"),  new { itemId, licenseId }, true);
        if (!result.IsSuccess)
            throw result.GetException();

        return result.Data;
    }
    
    public ResultObject DeleteUserO365ExternalLicense(int itemId, int licenseId)
    {
        return AsyncHelpers.RunSync(() => DeleteUserO365ExternalLicenseAsync(itemId, licenseId));
    }

    public async Task<ResultObject> DeleteUserO365ExternalLicenseAsync(int itemId, int licenseId)
    {
        // Takes the same parameters as DeleteUserO365LicenseAsync but posts to a separate
        // endpoint, so calling the wrong one of the two targets the other operation.
        var result = await SendPostRequestAsync<ResultObject, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/DeleteUserO365ExternalLicense"),  new { itemId, licenseId }, true);
        if (!result.IsSuccess)
            throw result.GetException();

        return result.Data;
    }
    
    public ResultObject UpdateO365UserAttributes(OrganizationUser orgUser, int itemId, int accountId, string managerAccountName)
    {
        return AsyncHelpers.RunSync(() => UpdateO365UserAttributesAsync(orgUser, itemId, accountId, managerAccountName));
    }

    public async Task<ResultObject> UpdateO365UserAttributesAsync(OrganizationUser orgUser, int itemId, int accountId, string managerAccountName)
    {
        // The whole orgUser object travels in the body together with the ids and the manager
        // account name, each under its parameter name.
        var result = await SendPostRequestAsync<ResultObject, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/UpdateO365UserAttributes"),  new { orgUser, itemId, accountId, managerAccountName }, true);
        if (!result.IsSuccess)
            throw result.GetException();

        return result.Data;
    }
    
    public O365UserLicense GetUserO365LicenseById(int licenseId)
    {
        return AsyncHelpers.RunSync(() => GetUserO365LicenseByIdAsync(licenseId));
    }

    public async Task<O365UserLicense> GetUserO365LicenseByIdAsync(int licenseId)
    {
        // As with the resource groups call, licenseId is posted as a bare value with no wrapping
        // object or field name.
        var result = await SendPostRequestAsync<O365UserLicense, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetUserO365LicenseById"), licenseId, true);
        if (!result.IsSuccess)
            throw result.GetException();

        return result.Data;
    }
    
    public ResultObject UpdateUserThumbnailPhoto(int itemId, int accountId, byte[] photo)
    {
        // Has no async counterpart: SendPostRequestAsync is run directly inside
        // AsyncHelpers.RunSync, and the same IsSuccess check then follows on the blocked result.
        var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<ResultObject, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/UpdateUserThumbnailPhoto"),  new { itemId, accountId, photo }, true));
        if (!result.IsSuccess)
            throw result.GetException();

        return result.Data;
    }
}

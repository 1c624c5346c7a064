/*
 * Wraps endpoints under the esOrganizations path of the enterprise server as typed client calls
 * for two-factor codes, credential checks, account searches, additional groups and support service
 * levels. Each method builds its address with EnviromentHelper.GetUri and posts a body through the
 * inherited SendPostRequestAsync. It then either returns response.Data or throws the exception
 * produced by response.GetException. Most operations come in pairs: the async form awaits the
 * request, while the blocking form passes the same request to AsyncHelpers.RunSync and uses the
 * finished response directly. The methods shown here read and write no fields, so they can be
 * called in any order.
 */
using System;

using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Base.Models;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.ResultObjects;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Client;

public partial class esOrganizations : ServiceProxy
{
    // TS: GetTwoFactorRequiredDefault
    public async Task<string> GetTwoFactorRequiredDefaultAsync()
    {
        // The generic arguments give the type Data is read as (string) and the body type (object).
        // An empty anonymous object is posted because the method has no parameters to send.
        ApiResponse<string> response = await SendPostRequestAsync<string, object>(
            EnviromentHelper.GetUri("esOrganizations/GetTwoFactorRequiredDefault"),
            new
            {});
        // A failed response never returns Data. The caller gets the exception built from the
        // response instead, so any handling belongs around this call.
        if (response.IsSuccess) return response.Data;
        throw response.GetException();
    }

    // TS: SendTwoFactorCode
    public void SendTwoFactorCode(string login, string code)
    {
        // The non-generic SendPostRequestAsync overload is used because no result is read and only
        // the success flag matters. The anonymous object's member names come from the parameter
        // names, so renaming login or code changes the field names that are posted.
        var response = AsyncHelpers.RunSync(() =>
            SendPostRequestAsync(
                EnviromentHelper.GetUri("esOrganizations/SendTwoFactorCode"), new
                {
                    login,
                    code
                }));
        // Nothing is returned on success, so a failure shows up only as the thrown exception.
        if (!response.IsSuccess) throw response.GetException();
    }

    /// <summary>
    /// Sends the same request as SendTwoFactorCode but awaits it, so the calling thread is not held
    /// while it runs. Both methods must stay in step if the path or the body changes.
    /// </summary>
    public async Task SendTwoFactorCodeAsync(string login, string code)
    {
        var response = await SendPostRequestAsync(
            EnviromentHelper.GetUri("esOrganizations/SendTwoFactorCode"), new
            {
                login, code
            });
        if (!response.IsSuccess) throw response.GetException();
    }

    // TS: ValidateCredentials
    public bool ValidateCredentials(string login, string password, int? orgItemId)
    {
        // Posts login, password and orgItemId as three named members. A null orgItemId is still a
        // member of the anonymous object, and how it is written is left to the serializer.
        var response = AsyncHelpers.RunSync(() =>
            SendPostRequestAsync<bool, object>(
                EnviromentHelper.GetUri("esOrganizations/ValidateCredentials"), new
                {
                    login,
                    password,
                    orgItemId
                }));
        // The bool comes straight from Data. A false result is a successful answer of false, which
        // is different from a failed request, because a failed request throws.
        if (response.IsSuccess) return response.Data;
        throw response.GetException();
    }

    /// <summary>
    /// Async twin of ValidateCredentials, with the same path and body shape.
    /// </summary>
    public async Task<bool> ValidateCredentialsAsync(string login, string password, int? orgItemId)
    {
        var response = await SendPostRequestAsync<bool, object>(
            EnviromentHelper.GetUri("esOrganizations/ValidateCredentials"), new
            {
                login,
                password,
                orgItemId
            });
        if (response.IsSuccess) return response.Data;
        throw response.GetException();
    }

    
    // TS: ValidateCredentialsWithExceptions
    public bool ValidateCredentialsWithExceptions(string login, string password, int? orgItemId)
    {
        // Differs from ValidateCredentials only in the path it posts to. The body and the result
        // handling are the same, so any difference in behaviour lies behind that endpoint.
        var response = AsyncHelpers.RunSync(() =>
            SendPostRequestAsync<bool, object>(
                EnviromentHelper.GetUri("esOrganizations/ValidateCredentialsWithExceptions"), new
                {
                    login,
                    password,
                    orgItemId
                }));
        if (response.IsSuccess) return response.Data;
        throw response.GetException();
    }

    /// <summary>
    /// Async twin of ValidateCredentialsWithExceptions, with the same body and return handling.
    /// </summary>
    public async Task<bool> ValidateCredentialsWithExceptionsAsync(string login, string password, int? orgItemId)
    {
        var response = await SendPostRequestAsync<bool, object>(
            EnviromentHelper.GetUri("esOrganizations/ValidateCredentialsWithExceptions"), new
            {
                login,
                password,
                orgItemId
            });
        if (response.IsSuccess) return response.Data;
        throw response.GetException();
    }

    
    // TS: GetUserOrgItemId
    public int? GetUserOrgItemId(string login)
    {
        // The login string is posted as the whole body, not wrapped in an object with a login
        // member, so the endpoint receives a bare value.
        var response = AsyncHelpers.RunSync(() =>
            SendPostRequestAsync<int?, object>(
                EnviromentHelper.GetUri("esOrganizations/GetUserOrgItemId"), login));
        // The int? result type lets Data be null, so callers must handle a null org item id even
        // on a successful response.
        if (response.IsSuccess) return response.Data;
        throw response.GetException();
    }

    /// <summary>
    /// Async form of GetUserOrgItemId, posting the same bare login value.
    /// </summary>
    public async Task<int?> GetUserOrgItemIdAsync(string login)
    {
        var response = await SendPostRequestAsync<int?, object>(
            EnviromentHelper.GetUri("esOrganizations/GetUserOrgItemId"), login);
        if (response.IsSuccess) return response.Data;
        throw response.GetException();
    }

    // TS: GetOrganizationDomainByDomain
    public OrganizationDomainName GetOrganizationDomainByDomain(string login)
    {
        // Also posts the bare string as the body. The parameter is named login but is sent as-is
        // to the domain lookup path.
        var response = AsyncHelpers.RunSync(() =>
            SendPostRequestAsync<OrganizationDomainName, object>(
                EnviromentHelper.GetUri("esOrganizations/GetOrganizationDomainByDomain"), login));
        if (response.IsSuccess) return response.Data;
        throw response.GetException();
    }

    /// <summary>
    /// Async form; a null Data is returned unchanged, since nothing here checks it.
    /// </summary>
    public async Task<OrganizationDomainName> GetOrganizationDomainByDomainAsync(string login)
    {
        var response = await SendPostRequestAsync<OrganizationDomainName, object>(
            EnviromentHelper.GetUri("esOrganizations/GetOrganizationDomainByDomain"), login);
        if (response.IsSuccess) return response.Data;
        throw response.GetException();
    }

    // TS: SearchOrganizationAccounts
    public ExchangeAccount[] SearchOrganizationAccounts(int itemId, string filterColumn, 
                string filterValue, string sortColumn, bool includeOnlySecurityGroups)
    {
        // The five search arguments travel as named members of one object. For example, itemId 5,
        // filterColumn "Name", filterValue "a", sortColumn "Name" and includeOnlySecurityGroups
        // false become five fields with exactly those names and values.
        var response = AsyncHelpers.RunSync(() =>
            SendPostRequestAsync<ExchangeAccount[], object>(
                EnviromentHelper.GetUri("esOrganizations/SearchOrganizationAccounts"), new
                {
                    itemId,
                    filterColumn,
                    filterValue,
                    sortColumn,
                    includeOnlySecurityGroups
                }));
        if (response.IsSuccess) return response.Data;
        throw response.GetException();
    }

    /// <summary>
    /// Async form of SearchOrganizationAccounts. The returned array is whatever Data holds, passed
    /// back with no further processing here.
    /// </summary>
    public async Task<ExchangeAccount[]> SearchOrganizationAccountsAsync(int itemId, string filterColumn, 
                string filterValue, string sortColumn, bool includeOnlySecurityGroups)
    {
        var response = await SendPostRequestAsync<ExchangeAccount[], object>(
            EnviromentHelper.GetUri("esOrganizations/SearchOrganizationAccounts"), new
            {
                itemId,
                filterColumn,
                filterValue,
                sortColumn,
                includeOnlySecurityGroups
            });
        if (response.IsSuccess) return response.Data;
        throw response.GetException();
    }

    // TS: SearchOrganizationAccountsWithFoldersPermissions
    public ExchangeAccount[] SearchOrganizationAccountsWithFoldersPermissions(int itemId, string filterColumn, 
                string filterValue, string sortColumn, bool includeOnlySecurityGroups)
    {
        // Sends the same five-member body as SearchOrganizationAccounts to a separate path; only
        // the endpoint differs.
        var response = AsyncHelpers.RunSync(() =>
            SendPostRequestAsync<ExchangeAccount[], object>(
                EnviromentHelper.GetUri("esOrganizations/SearchOrganizationAccountsWithFoldersPermissions"), new
                {
                    itemId,
                    filterColumn,
                    filterValue,
                    sortColumn,
                    includeOnlySecurityGroups
                }));
        if (response.IsSuccess) return response.Data;
        throw response.GetException();
    }

    /// <summary>
    /// Async form, with the same five-member body.
    /// </summary>
    public async Task<ExchangeAccount[]> SearchOrganizationAccountsWithFoldersPermissionsAsync(int itemId, string filterColumn, 
                string filterValue, string sortColumn, bool includeOnlySecurityGroups)
    {
        var response = await SendPostRequestAsync<ExchangeAccount[], object>(
            EnviromentHelper.GetUri("esOrganizations/SearchOrganizationAccountsWithFoldersPermissions"), new
            {
                itemId,
                filterColumn,
                filterValue,
                sortColumn,
                includeOnlySecurityGroups
            });
        if (response.IsSuccess) return response.Data;
        throw response.GetException();
    }

    // TS: GenerateSecurityGroupReport
    public byte[] GenerateSecurityGroupReport(int itemId)
    {
        // The int itemId is posted as the bare body. The report comes back as raw bytes in Data
        // and is not decoded here.
        var response = AsyncHelpers.RunSync(() =>
            SendPostRequestAsync<byte[], object>(
                EnviromentHelper.GetUri("esOrganizations/GenerateSecurityGroupReport"), itemId));
        if (response.IsSuccess) return response.Data;
        throw response.GetException();
    }

    /// <summary>
    /// Async form; the byte array is returned as received.
    /// </summary>
    public async Task<byte[]> GenerateSecurityGroupReportAsync(int itemId)
    {
        var response = await SendPostRequestAsync<byte[], object>(
            EnviromentHelper.GetUri("esOrganizations/GenerateSecurityGroupReport"), itemId);
        if (response.IsSuccess) return response.Data;
        throw response.GetException();
    }

    
    // TS: GetAdditionalGroups
    public AdditionalGroup[] GetAdditionalGroups(int userId)
    {
        // Posts userId as a bare value and reads the groups back as an array.
        var response = AsyncHelpers.RunSync(() =>
            SendPostRequestAsync<AdditionalGroup[], object>(
                EnviromentHelper.GetUri("esOrganizations/GetAdditionalGroups"), userId));
        if (response.IsSuccess) return response.Data;
        throw response.GetException();
    }

    /// <summary>
    /// Async form of GetAdditionalGroups.
    /// </summary>
    public async Task<AdditionalGroup[]> GetAdditionalGroupsAsync(int userId)
    {
        var response = await SendPostRequestAsync<AdditionalGroup[], object>(
            EnviromentHelper.GetUri("esOrganizations/GetAdditionalGroups"), userId);
        if (response.IsSuccess) return response.Data;
        throw response.GetException();
    }
    
    // TS: UpdateAdditionalGroup
    public void UpdateAdditionalGroup(int groupId, string groupName)
    {
        // Uses the non-generic overload because no data comes back. groupId and groupName go as
        // named members, so renaming either parameter renames the posted field.
        var response = AsyncHelpers.RunSync(() =>
            SendPostRequestAsync(
                EnviromentHelper.GetUri("esOrganizations/UpdateAdditionalGroup"),
                new
                {
                    groupId,
                    groupName
                }));
        if (!response.IsSuccess) throw response.GetException();
    }

    /// <summary>
    /// Async form; a failure throws and a success returns nothing.
    /// </summary>
    public async Task UpdateAdditionalGroupAsync(int groupId, string groupName)
    {
        var response = await SendPostRequestAsync(
            EnviromentHelper.GetUri("esOrganizations/UpdateAdditionalGroup"),
            new
            {
                groupId,
                groupName
            }
            );
        if (!response.IsSuccess) throw response.GetException();
    }
    
    // TS: DeleteAdditionalGroup
    public void DeleteAdditionalGroup(int groupId)
    {
        // The group id is posted as the bare body, with no wrapper object.
        var response = AsyncHelpers.RunSync(() =>
            SendPostRequestAsync(
                EnviromentHelper.GetUri("esOrganizations/DeleteAdditionalGroup"), groupId));
        if (!response.IsSuccess) throw response.GetException();
    }

    /// <summary>
    /// Async form of DeleteAdditionalGroup.
    /// </summary>
    public async Task DeleteAdditionalGroupAsync(int groupId)
    {
        var response = await SendPostRequestAsync(
            EnviromentHelper.GetUri("esOrganizations/DeleteAdditionalGroup"), groupId);
        if (!response.IsSuccess) throw response.GetException();
    }
    
    // TS: AddAdditionalGroup
    public int AddAdditionalGroup(int userId, string groupName)
    {
        // The int read from Data becomes the method's result. On failure no int is produced and
        // the exception is thrown instead.
        var response = AsyncHelpers.RunSync(() =>
            SendPostRequestAsync<int, object>(
                EnviromentHelper.GetUri("esOrganizations/AddAdditionalGroup"), new
                {
                    userId,
                    groupName
                }));
        if (response.IsSuccess) return response.Data;
        throw response.GetException();
    }

    /// <summary>
    /// Async form, with the same userId and groupName body.
    /// </summary>
    public async Task<int> AddAdditionalGroupAsync(int userId, string groupName)
    {
        var response = await SendPostRequestAsync<int, object>(
            EnviromentHelper.GetUri("esOrganizations/AddAdditionalGroup"), new
            {
                userId,
                groupName
            });
        if (response.IsSuccess) return response.Data;
        throw response.GetException();
    }
    
    // TS: GetSupportServiceLevels
    public ServiceLevel[] GetSupportServiceLevels()
    {
        // Posts an empty anonymous object because there are no parameters, matching
        // GetTwoFactorRequiredDefaultAsync.
        var response = AsyncHelpers.RunSync(() =>
            SendPostRequestAsync<ServiceLevel[], object>(
                EnviromentHelper.GetUri("esOrganizations/GetSupportServiceLevels"),
                new
                {}));
        if (response.IsSuccess) return response.Data;
        throw response.GetException();
    }

    /// <summary>
    /// Async form of GetSupportServiceLevels.
    /// </summary>
    public async Task<ServiceLevel[]> GetSupportServiceLevelsAsync()
    {
        var response = await SendPostRequestAsync<ServiceLevel[], object>( 
            EnviromentHelper.GetUri("esOrganizations/GetSupportServiceLevels"),
            new
            {});
        if (response.IsSuccess) return response.Data;
        throw response.GetException();
    }

    // TS: UpdateSupportServiceLevel
    public void UpdateSupportServiceLevel(ServiceLevel serviceLevel)
    {
        // The whole ServiceLevel object is posted as the body, so its own serialized members make
        // up the request rather than a wrapper.
        var response = AsyncHelpers.RunSync(() =>
            SendPostRequestAsync(
                EnviromentHelper.GetUri("esOrganizations/UpdateSupportServiceLevel"), serviceLevel));
        if (!response.IsSuccess) throw response.GetException();
    }

    /// <summary>
    /// Async form; nothing is read back on success.
    /// </summary>
    public async Task UpdateSupportServiceLevelAsync(ServiceLevel serviceLevel)
    {
        var response = await SendPostRequestAsync(
            EnviromentHelper.GetUri("esOrganizations/UpdateSupportServiceLevel"), serviceLevel);
        if (!response.IsSuccess) throw response.GetException();
    }

    // TS: DeleteSupportServiceLevel
    public ResultObject DeleteSupportServiceLevel(int levelId)
    {
        // The ResultObject in Data is returned without being inspected. A successful request can
        // therefore still carry an outcome that the caller needs to check.
        var response = AsyncHelpers.RunSync(() =>
            SendPostRequestAsync<ResultObject, object>(
                EnviromentHelper.GetUri("esOrganizations/DeleteSupportServiceLevel"), levelId));
        if (response.IsSuccess) return response.Data;
        throw response.GetException();
    }

    /// <summary>
    /// Async form, returning the same uninspected ResultObject.
    /// </summary>
    public async Task<ResultObject> DeleteSupportServiceLevelAsync(int levelId)
    {
        var response = await SendPostRequestAsync<ResultObject, object>(
            EnviromentHelper.GetUri("esOrganizations/DeleteSupportServiceLevel"), levelId);
        if (response.IsSuccess) return response.Data;
        throw response.GetException();
    }

    // TS: AddSupportServiceLevel
    public int AddSupportServiceLevel(ServiceLevel serviceLevel)
    {
        // Posts the ServiceLevel itself and returns the int read from Data.
        var response = AsyncHelpers.RunSync(() =>
            SendPostRequestAsync<int, object>(
                EnviromentHelper.GetUri("esOrganizations/AddSupportServiceLevel"), serviceLevel));
        if (response.IsSuccess) return response.Data;
        throw response.GetException();
    }

    /// <summary>
    /// Async form of AddSupportServiceLevel.
    /// </summary>
    public async Task<int> AddSupportServiceLevelAsync(ServiceLevel serviceLevel)
    {
        var response = await SendPostRequestAsync<int, object>(
            EnviromentHelper.GetUri("esOrganizations/AddSupportServiceLevel"), serviceLevel);
        if (response.IsSuccess) return response.Data;
        throw response.GetException();
    }

    // TS: GetSupportServiceLevel
    public ServiceLevel GetSupportServiceLevel(int levelID)
    {
        // The levelID parameter is posted as the bare body.
        var response = AsyncHelpers.RunSync(() =>
            SendPostRequestAsync<ServiceLevel, object>(
                EnviromentHelper.GetUri("esOrganizations/GetSupportServiceLevel"), levelID));
        if (response.IsSuccess) return response.Data;
        throw response.GetException();
    }

    /// <summary>
    /// Async form; a null Data passes through unchanged.
    /// </summary>
    public async Task<ServiceLevel> GetSupportServiceLevelAsync(int levelID)
    {
        var response = await SendPostRequestAsync<ServiceLevel, object>(
            EnviromentHelper.GetUri("esOrganizations/GetSupportServiceLevel"), levelID);
        if (response.IsSuccess) return response.Data;
        throw response.GetException();
    }
    
    // TS: CheckIsServiceLevelRequired
    public bool CheckIsServiceLevelRequired(int itemId)
    {
        // Posts itemId as a bare value and returns the bool from Data. False is a successful
        // answer, not a failure.
        var response = AsyncHelpers.RunSync(() =>
            SendPostRequestAsync<bool, object>(
                EnviromentHelper.GetUri("esOrganizations/CheckIsServiceLevelRequired"), itemId));
        if (response.IsSuccess) return response.Data;
        throw response.GetException();
    }

    /// <summary>
    /// Async form of CheckIsServiceLevelRequired.
    /// </summary>
    public async Task<bool> CheckIsServiceLevelRequiredAsync(int itemId)
    {
        var response = await SendPostRequestAsync<bool, object>(
            EnviromentHelper.GetUri("esOrganizations/CheckIsServiceLevelRequired"), itemId);
        if (response.IsSuccess) return response.Data;
        throw response.GetException();
    }
}

/*
 * Wraps the server's Microsoft Online Services endpoints for consent approval requests and
 * application groups as typed client calls. Every operation comes in a blocking form and an async
 * form that post the same payload to the same relative path built by EnviromentHelper.GetUri, so
 * the two must be kept in step when either changes. Each call gets a result wrapper from
 * SendPostRequestAsync. A failed result becomes an exception via GetException; otherwise the
 * method returns the wrapper's Data or nothing. No state is kept in this part of the class, and
 * each method is one independent request.
 */
using System;
using System.Threading.Tasks;
using TalleRex.Base.BaseProxy.Base.Models;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices;

namespace TalleRex.EnterpriseServer.Client;

public partial class esMicrosoftOnlineServices : TalleRex.Base.BaseProxy.Base.ServiceProxy
{
    // ------------------------------------------------------------------
    // Consent approval
    // ------------------------------------------------------------------

    public PagedData<AzureAppConsentApprovalRequestInfo> GetPendingConsentApprovalsPaged(int pageSize, int pageIndex, string searchColumn, string searchInput, string orderBy)
    {
        // The request body is an anonymous object built with projection initializers, so each
        // member takes the name of its parameter. Renaming pageSize here changes the member name
        // handed to SendPostRequestAsync. Paging, search column, search text and ordering are
        // passed through unchecked, so a value such as a negative pageIndex is forwarded as given.
        // The synchronous variant routes the same asynchronous call through AsyncHelpers.RunSync.
        var ret = AsyncHelpers.RunSync(() => SendPostRequestAsync<PagedData<AzureAppConsentApprovalRequestInfo>>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetPendingConsentApprovalsPaged"),
            new { pageSize, pageIndex, searchColumn, searchInput, orderBy }));
        // Failure is signalled only through IsSuccess. Callers never see the wrapper, so a failed
        // request surfaces as the exception from GetException rather than as a null or default
        // result.
        if (!ret.IsSuccess)
        {
            throw ret.GetException();
        }

        // Only reached on success; Data is returned as received, with no null check.
        return ret.Data;
    }

    /// <summary>
    /// Async twin of the method above. It awaits the request directly instead of going through
    /// RunSync, with the same path, payload and error handling.
    /// </summary>
    public async Task<PagedData<AzureAppConsentApprovalRequestInfo>> GetPendingConsentApprovalsPagedAsync(int pageSize, int pageIndex, string searchColumn, string searchInput, string orderBy)
    {
        var ret = await SendPostRequestAsync<PagedData<AzureAppConsentApprovalRequestInfo>>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetPendingConsentApprovalsPaged"),
            new { pageSize, pageIndex, searchColumn, searchInput, orderBy });
        if (!ret.IsSuccess)
        {
            throw ret.GetException();
        }

        return ret.Data;
    }

    public AzureAppConsentApprovalRequestInfo GetConsentApproval(int id)
    {
        // Unlike the paged calls, the id is sent as a bare int rather than wrapped in an object.
        // Payload shape therefore differs between endpoints and must match what each one expects.
        var ret = AsyncHelpers.RunSync(() => SendPostRequestAsync<AzureAppConsentApprovalRequestInfo>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetConsentApproval"), id));
        if (!ret.IsSuccess)
        {
            throw ret.GetException();
        }

        return ret.Data;
    }

    public async Task<AzureAppConsentApprovalRequestInfo> GetConsentApprovalAsync(int id)
    {
        var ret = await SendPostRequestAsync<AzureAppConsentApprovalRequestInfo>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetConsentApproval"), id);
        if (!ret.IsSuccess)
        {
            throw ret.GetException();
        }

        return ret.Data;
    }

    /// <summary>
    /// Asks the server whether the given user may decide the given consent request. The answer is
    /// whatever boolean Data holds after a successful call; a failed call throws instead of
    /// returning false.
    /// </summary>
    public bool CanApproveConsent(int requestId, int userId)
    {
        // Two members, requestId and userId, named after the parameters.
        var ret = AsyncHelpers.RunSync(() => SendPostRequestAsync<bool>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/CanApproveConsent"), new
        {
            requestId,
            userId
        }));
        if (!ret.IsSuccess)
        {
            throw ret.GetException();
        }

        return ret.Data;
    }

    public async Task<bool> CanApproveConsentAsync(int requestId, int userId)
    {
        var ret = await SendPostRequestAsync<bool>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/CanApproveConsent"), new
        {
            requestId,
            userId
        });
        if (!ret.IsSuccess)
        {
            throw ret.GetException();
        }

        return ret.Data;
    }

    /// <summary>
    /// Records an approval by decidingUserId with a free-text comment, which is passed as given,
    /// including null. Nothing is returned, so the only sign that the server refused is the
    /// exception thrown on failure.
    /// </summary>
    public void ApproveConsent(int requestId, int decidingUserId, string comment)
    {
        var ret = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esMicrosoftOnlineServices/ApproveConsent"),
            new { requestId, decidingUserId, comment }));
        if (!ret.IsSuccess)
        {
            throw ret.GetException();
        }
    }

    public async Task ApproveConsentAsync(int requestId, int decidingUserId, string comment)
    {
        var ret = await SendPostRequestAsync(EnviromentHelper.GetUri("esMicrosoftOnlineServices/ApproveConsent"),
            new { requestId, decidingUserId, comment });
        if (!ret.IsSuccess)
        {
            throw ret.GetException();
        }
    }

    /// <summary>
    /// Mirror of ApproveConsent that differs only in the path. Both send the same three-member
    /// payload, so a change to one body should be checked against the other.
    /// </summary>
    public void DenyConsent(int requestId, int decidingUserId, string comment)
    {
        var ret = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esMicrosoftOnlineServices/DenyConsent"),
            new { requestId, decidingUserId, comment }));
        if (!ret.IsSuccess)
        {
            throw ret.GetException();
        }
    }

    public async Task DenyConsentAsync(int requestId, int decidingUserId, string comment)
    {
        var ret = await SendPostRequestAsync(EnviromentHelper.GetUri("esMicrosoftOnlineServices/DenyConsent"),
            new { requestId, decidingUserId, comment });
        if (!ret.IsSuccess)
        {
            throw ret.GetException();
        }
    }

    // ------------------------------------------------------------------
    // Application groups
    // ------------------------------------------------------------------

    public PagedData<AzureApplicationGroupInfo> GetApplicationGroupsPaged(int pageSize, int pageIndex, string searchColumn, string searchInput, string orderBy)
    {
        // Same paging parameters and payload shape as the consent listing, posted to the
        // application group path and typed as PagedData of AzureApplicationGroupInfo.
        var ret = AsyncHelpers.RunSync(() => SendPostRequestAsync<PagedData<AzureApplicationGroupInfo>>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetApplicationGroupsPaged"),
            new { pageSize, pageIndex, searchColumn, searchInput, orderBy }));
        if (!ret.IsSuccess)
        {
            throw ret.GetException();
        }

        return ret.Data;
    }

    public async Task<PagedData<AzureApplicationGroupInfo>> GetApplicationGroupsPagedAsync(int pageSize, int pageIndex, string searchColumn, string searchInput, string orderBy)
    {
        var ret = await SendPostRequestAsync<PagedData<AzureApplicationGroupInfo>>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetApplicationGroupsPaged"),
            new { pageSize, pageIndex, searchColumn, searchInput, orderBy });
        if (!ret.IsSuccess)
        {
            throw ret.GetException();
        }

        return ret.Data;
    }

    public AzureApplicationGroupInfo GetApplicationGroup(int id)
    {
        // A single group is fetched by id, sent as a bare int like GetConsentApproval.
        var ret = AsyncHelpers.RunSync(() => SendPostRequestAsync<AzureApplicationGroupInfo>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetApplicationGroup"), id));
        if (!ret.IsSuccess)
        {
            throw ret.GetException();
        }

        return ret.Data;
    }

    public async Task<AzureApplicationGroupInfo> GetApplicationGroupAsync(int id)
    {
        var ret = await SendPostRequestAsync<AzureApplicationGroupInfo>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetApplicationGroup"), id);
        if (!ret.IsSuccess)
        {
            throw ret.GetException();
        }

        return ret.Data;
    }

    /// <summary>
    /// Returns the int held in Data after creation. A failed create throws, so callers never
    /// receive a default 0 from a failed request. applicationIds defaults to null and is then sent
    /// as a null member rather than omitted.
    /// </summary>
    public int CreateApplicationGroup(AzureApplicationGroupInfo info, int[] applicationIds = null)
    {
        var ret = AsyncHelpers.RunSync(() => SendPostRequestAsync<int>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/CreateApplicationGroup"),
            new { info, applicationIds }));
        if (!ret.IsSuccess)
        {
            throw ret.GetException();
        }

        return ret.Data;
    }

    public async Task<int> CreateApplicationGroupAsync(AzureApplicationGroupInfo info, int[] applicationIds = null)
    {
        var ret = await SendPostRequestAsync<int>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/CreateApplicationGroup"),
            new { info, applicationIds });
        if (!ret.IsSuccess)
        {
            throw ret.GetException();
        }

        return ret.Data;
    }

    /// <summary>
    /// Takes the same payload as CreateApplicationGroup but returns nothing. An omitted
    /// applicationIds is still sent as a null member.
    /// </summary>
    public void UpdateApplicationGroup(AzureApplicationGroupInfo info, int[] applicationIds = null)
    {
        var ret = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esMicrosoftOnlineServices/UpdateApplicationGroup"),
            new { info, applicationIds }));
        if (!ret.IsSuccess)
        {
            throw ret.GetException();
        }
    }

    public async Task UpdateApplicationGroupAsync(AzureApplicationGroupInfo info, int[] applicationIds = null)
    {
        var ret = await SendPostRequestAsync(EnviromentHelper.GetUri("esMicrosoftOnlineServices/UpdateApplicationGroup"),
            new { info, applicationIds });
        if (!ret.IsSuccess)
        {
            throw ret.GetException();
        }
    }

    /// <summary>
    /// Delete also sends the id as a bare int. Success carries no data, so only the IsSuccess check
    /// matters.
    /// </summary>
    public void DeleteApplicationGroup(int id)
    {
        var ret = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esMicrosoftOnlineServices/DeleteApplicationGroup"), id));
        if (!ret.IsSuccess)
        {
            throw ret.GetException();
        }
    }

    public async Task DeleteApplicationGroupAsync(int id)
    {
        var ret = await SendPostRequestAsync(EnviromentHelper.GetUri("esMicrosoftOnlineServices/DeleteApplicationGroup"), id);
        if (!ret.IsSuccess)
        {
            throw ret.GetException();
        }
    }

    /// <summary>
    /// excludeGroupId is nullable and travels as null when no group is given; excludeApplicationIds
    /// likewise defaults to null. filter is an extra string beside the usual paging and search
    /// values, and all eight values go into one anonymous object.
    /// </summary>
    public PagedData<AzureApplicationCatalogInfo> GetApplicationCatalogPaged(int? excludeGroupId, int pageSize, int pageIndex, string searchColumn, string searchInput, string orderBy, string filter, int[] excludeApplicationIds = null)
    {
        // Member names follow the parameter list. For example, a call with excludeGroupId null,
        // pageSize 20 and pageIndex 0 sends excludeGroupId as null alongside pageSize 20 and
        // pageIndex 0.
        var ret = AsyncHelpers.RunSync(() => SendPostRequestAsync<PagedData<AzureApplicationCatalogInfo>>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetApplicationCatalogPaged"),
            new { excludeGroupId, pageSize, pageIndex, searchColumn, searchInput, orderBy, filter, excludeApplicationIds }));
        if (!ret.IsSuccess)
        {
            throw ret.GetException();
        }

        return ret.Data;
    }

    public async Task<PagedData<AzureApplicationCatalogInfo>> GetApplicationCatalogPagedAsync(int? excludeGroupId, int pageSize, int pageIndex, string searchColumn, string searchInput, string orderBy, string filter, int[] excludeApplicationIds = null)
    {
        var ret = await SendPostRequestAsync<PagedData<AzureApplicationCatalogInfo>>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetApplicationCatalogPaged"),
            new { excludeGroupId, pageSize, pageIndex, searchColumn, searchInput, orderBy, filter, excludeApplicationIds });
        if (!ret.IsSuccess)
        {
            throw ret.GetException();
        }

        return ret.Data;
    }

    /// <summary>
    /// riskLevel is a plain int with no range check here, so any value is forwarded to the server.
    /// </summary>
    public void SetApplicationRiskLevel(int applicationId, int riskLevel)
    {
        var ret = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esMicrosoftOnlineServices/SetApplicationRiskLevel"),
            new { applicationId, riskLevel }));
        if (!ret.IsSuccess)
        {
            throw ret.GetException();
        }
    }

    public async Task SetApplicationRiskLevelAsync(int applicationId, int riskLevel)
    {
        var ret = await SendPostRequestAsync(EnviromentHelper.GetUri("esMicrosoftOnlineServices/SetApplicationRiskLevel"),
            new { applicationId, riskLevel });
        if (!ret.IsSuccess)
        {
            throw ret.GetException();
        }
    }

    /// <summary>
    /// applicationId is sent as a bare int, and the resulting AzureApplicationCustomerInfo array is
    /// returned as received.
    /// </summary>
    public AzureApplicationCustomerInfo[] GetApplicationCustomers(int applicationId)
    {
        var ret = AsyncHelpers.RunSync(() => SendPostRequestAsync<AzureApplicationCustomerInfo[]>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetApplicationCustomers"), applicationId));
        if (!ret.IsSuccess)
        {
            throw ret.GetException();
        }

        return ret.Data;
    }

    public async Task<AzureApplicationCustomerInfo[]> GetApplicationCustomersAsync(int applicationId)
    {
        var ret = await SendPostRequestAsync<AzureApplicationCustomerInfo[]>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetApplicationCustomers"), applicationId);
        if (!ret.IsSuccess)
        {
            throw ret.GetException();
        }

        return ret.Data;
    }

    public AzureApplicationGroupInfo[] GetAllApplicationGroups()
    {
        // No arguments are needed, but an empty anonymous object is still posted as the body,
        // unlike the id-only calls.
        var ret = AsyncHelpers.RunSync(() => SendPostRequestAsync<AzureApplicationGroupInfo[]>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetAllApplicationGroups"), new { }));
        if (!ret.IsSuccess)
        {
            throw ret.GetException();
        }

        return ret.Data;
    }

    public async Task<AzureApplicationGroupInfo[]> GetAllApplicationGroupsAsync()
    {
        var ret = await SendPostRequestAsync<AzureApplicationGroupInfo[]>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetAllApplicationGroups"), new { });
        if (!ret.IsSuccess)
        {
            throw ret.GetException();
        }

        return ret.Data;
    }

    /// <summary>
    /// Sends the application id and the full groupIds array in one request. A null or empty array
    /// is forwarded unchanged.
    /// </summary>
    public void SetApplicationGroups(int applicationId, int[] groupIds)
    {
        var ret = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esMicrosoftOnlineServices/SetApplicationGroups"),
            new { applicationId, groupIds }));
        if (!ret.IsSuccess)
        {
            throw ret.GetException();
        }
    }

    /// <summary>
    /// Async twin of SetApplicationGroups, with the same path and two-member payload.
    /// </summary>
    public async Task SetApplicationGroupsAsync(int applicationId, int[] groupIds)
    {
        var ret = await SendPostRequestAsync(EnviromentHelper.GetUri("esMicrosoftOnlineServices/SetApplicationGroups"),
            new { applicationId, groupIds });
        if (!ret.IsSuccess)
        {
            throw ret.GetException();
        }
    }
}

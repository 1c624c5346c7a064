/*
 * Exposes server-side email-signature and account-location operations as client calls, each
 * sending one HTTP POST to an "esOrganizations/..." route built by EnviromentHelper.GetUri. Most
 * operations come as a pair. The async form awaits SendPostRequestAsync, and the blocking form
 * runs the same call through AsyncHelpers.RunSync and waits for it to finish. Both forms check
 * IsSuccess on the response and throw the exception it carries, so callers see failures as
 * exceptions rather than status flags. The methods keep no state between calls, and every request
 * body is built only from the arguments.
 */
using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Base.Models;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.Providers.Base.HostedSolution;

namespace TalleRex.EnterpriseServer.Client;

public partial class esOrganizations : ServiceProxy
{
    #region Methods
    /// <summary>
    /// Returns the location id that the server reports for one account of the given item, sending
    /// both ids as members of one anonymous object.
    /// </summary>
    public int GetExchangeAccountLocationId(int itemId, int accountId)
    {
        // The first generic argument is the expected result type and the second is the body type.
        // The anonymous object's member names are taken from the parameter names, so renaming a
        // parameter also renames the member that is sent.
        var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esOrganizations/GetExchangeAccountLocationId"),
            new
            {
                itemId,
                accountId,
            }));
        // A failed response becomes an exception here, so response.Data is read only after the
        // server reported success.
        if (!response.IsSuccess)
            throw response.GetException();

        // Data is returned exactly as received, with no null or range check in this client.
        return response.Data;
    }

    /// <summary>
    /// Uses the same route and body as the blocking version. Awaiting the request leaves the
    /// calling thread free while it runs.
    /// </summary>
    public async Task<int> GetExchangeAccountLocationIdAsync(int itemId, int accountId)
    {
        var response = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esOrganizations/GetExchangeAccountLocationId"),
            new
            {
                itemId,
                accountId,
            });
        if (!response.IsSuccess)
            throw response.GetException();

        return response.Data;
    }

    /// <summary>
    /// Sends all account ids in a single request together with the target location and the creator
    /// id. The reply is only checked for success, so no per-account result reaches the caller.
    /// </summary>
    public void SetLocationForMultipleAccountsBackground(int itemId, int[] accountsIds, int locationId, int createdBy)
    {
        // The non-generic SendPostRequestAsync overload serves routes that return no data, but the
        // response is still checked through IsSuccess.
        var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esOrganizations/SetLocationForMultipleAccountsBackground"),
            new
            {
                itemId,
                accountsIds,
                locationId,
                createdBy,
            }));
        if (!response.IsSuccess)
            throw response.GetException();
    }

    /// <summary>
    /// Async form of the call above, with the same four-member body.
    /// </summary>
    public async Task SetLocationForMultipleAccountsBackgroundAsync(int itemId, int[] accountsIds, int locationId, int createdBy)
    {
        var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esOrganizations/SetLocationForMultipleAccountsBackground"),
           new
           {
               itemId,
               accountsIds,
               locationId,
               createdBy,
           });
        if (!response.IsSuccess)
            throw response.GetException();
    }

    /// <summary>
    /// Unlike the wrapped bodies above, the item id is posted as a bare value, so the request body
    /// is a single number rather than an object.
    /// </summary>
    public EmailSignature[] GetOrganizationEmailSignatures(int itemId)
    {
        // The result is an array of EmailSignature, and an empty or null array is passed through
        // without a check.
        var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<EmailSignature[], object>(EnviromentHelper.GetUri("esOrganizations/GetOrganizationEmailSignatures"),
            itemId));
        if (!response.IsSuccess)
            throw response.GetException();

        return response.Data;
    }

    public async Task<EmailSignature[]> GetOrganizationEmailSignaturesAsync(int itemId)
    {
        var response = await SendPostRequestAsync<EmailSignature[], object>(EnviromentHelper.GetUri("esOrganizations/GetOrganizationEmailSignatures"),
            itemId);
        if (!response.IsSuccess)
            throw response.GetException();

        return response.Data;
    }

    /// <summary>
    /// Wraps both ids in one object, unlike the organization-level call that posts itemId alone, so
    /// the two routes expect different body shapes.
    /// </summary>
    public EmailSignature[] GetPersonalEmailSignatures(int itemId, int accountId)
    {
        var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<EmailSignature[], object>(EnviromentHelper.GetUri("esOrganizations/GetPersonalEmailSignatures"),
            new
            {
                itemId,
                accountId,
            }));
        if (!response.IsSuccess)
            throw response.GetException();

        return response.Data;
    }

    public async Task<EmailSignature[]> GetPersonalEmailSignaturesAsync(int itemId, int accountId)
    {
        var response = await SendPostRequestAsync<EmailSignature[], object>(EnviromentHelper.GetUri("esOrganizations/GetPersonalEmailSignatures"),
            new
            {
                itemId,
                accountId,
            });
        if (!response.IsSuccess)
            throw response.GetException();

        return response.Data;
    }

    /// <summary>
    /// Posts the signature id as a bare value and returns the single signature from the response
    /// data, unchecked for null.
    /// </summary>
    public EmailSignature GetEmailSignatureById(int id)
    {
        var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<EmailSignature, object>(EnviromentHelper.GetUri("esOrganizations/GetEmailSignatureById"),
            id));
        if (!response.IsSuccess)
            throw response.GetException();

        return response.Data;
    }

    public async Task<EmailSignature> GetEmailSignatureByIdAsync(int id)
    {
        var response = await SendPostRequestAsync<EmailSignature, object>(EnviromentHelper.GetUri("esOrganizations/GetEmailSignatureById"),
            id);
        if (!response.IsSuccess)
            throw response.GetException();

        return response.Data;
    }

    /// <summary>
    /// Bundles the filter, search, ordering and paging arguments into one object. Because accountId
    /// is nullable, a null value is sent as a member rather than left out by this code. pageSize
    /// and pageIndex are forwarded without bounds checks, so a pageSize of 20 and pageIndex of 2
    /// arrive as exactly 20 and 2.
    /// </summary>
    public PagedData<EmailSignature> GetEmailSignaturesPaged(int orgItemId, int? accountId, bool includeOrganization, int pageSize, int pageIndex, string searchInput, string searchField, string orderBy)
    {
        var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<PagedData<EmailSignature>, object>(EnviromentHelper.GetUri("esOrganizations/GetEmailSignaturesPaged"),
            new
            {
                orgItemId,
                accountId,
                includeOrganization,
                pageSize,
                pageIndex,
                searchInput,
                searchField,
                orderBy,
            }));
        if (!response.IsSuccess)
            throw response.GetException();

        return response.Data;
    }

    /// <summary>
    /// Sends the same eight members as the blocking paged query, so a new filter must be added to
    /// both bodies.
    /// </summary>
    public async Task<PagedData<EmailSignature>> GetEmailSignaturesPagedAsync(int orgItemId, int? accountId, bool includeOrganization, int pageSize, int pageIndex, string searchInput, string searchField, string orderBy)
    {
        var response = await SendPostRequestAsync<PagedData<EmailSignature>, object>(EnviromentHelper.GetUri("esOrganizations/GetEmailSignaturesPaged"),
            new
            {
                orgItemId,
                accountId,
                includeOrganization,
                pageSize,
                pageIndex,
                searchInput,
                searchField,
                orderBy,
            });
        if (!response.IsSuccess)
            throw response.GetException();

        return response.Data;
    }

    /// <summary>
    /// Posts the whole signature object as the body. This overload reads no data back, so nothing
    /// the server assigns on insert returns to the caller.
    /// </summary>
    public void AddEmailSignature(EmailSignature signature)
    {
        var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esOrganizations/AddEmailSignature"),
            signature));
        if (!response.IsSuccess)
            throw response.GetException();
    }

    public async Task AddEmailSignatureAsync(EmailSignature signature)
    {
        var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esOrganizations/AddEmailSignature"),
           signature);
        if (!response.IsSuccess)
            throw response.GetException();
    }

    /// <summary>
    /// Uses the same body shape as the add call but posts to the update route.
    /// </summary>
    public void UpdateEmailSignature(EmailSignature signature)
    {
        var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esOrganizations/UpdateEmailSignature"),
            signature));
        if (!response.IsSuccess)
            throw response.GetException();
    }

    public async Task UpdateEmailSignatureAsync(EmailSignature signature)
    {
        var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esOrganizations/UpdateEmailSignature"),
           signature);
        if (!response.IsSuccess)
            throw response.GetException();
    }

    /// <summary>
    /// The signature id and the item id travel together in one object.
    /// </summary>
    public void DeleteEmailSignature(int signatureId, int itemId)
    {
        var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esOrganizations/DeleteEmailSignature"),
        new
        {
            signatureId,
            itemId,
        }));
        if (!response.IsSuccess)
            throw response.GetException();
    }

    /// <summary>
    /// Async form of the delete, sending the same two members.
    /// </summary>
    public async Task DeleteEmailSignatureAsync(int signatureId, int itemId)
    {
        var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esOrganizations/DeleteEmailSignature"),
           new
           {
               signatureId,
               itemId,
           });
        if (!response.IsSuccess)
            throw response.GetException();
    }

    /// <summary>
    /// Posts only the item id as a bare value, and the reply is checked solely for success.
    /// </summary>
    public void UpdateOrganizationUsersSignatures(int itemId)
    {
        var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esOrganizations/UpdateOrganizationUsersSignatures"),
            itemId));
        if (!response.IsSuccess)
            throw response.GetException();
    }

    public async Task UpdateOrganizationUsersSignaturesAsync(int itemId)
    {
        var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esOrganizations/UpdateOrganizationUsersSignatures"),
            itemId);
        if (!response.IsSuccess)
            throw response.GetException();
    }

    /// <summary>
    /// The parameters run accountId then itemId, the reverse of most calls here, so callers must
    /// pass the account id first.
    /// </summary>
    public void UpdateExchangeAccountEmailSignature(int accountId, int itemId)
    {
        var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esOrganizations/UpdateExchangeAccountEmailSignature"),
            new
            {
                accountId,
                itemId,
            }));
        if (!response.IsSuccess)
            throw response.GetException();
    }

    /// <summary>
    /// Async form with the same parameter order and body as the blocking call.
    /// </summary>
    public async Task UpdateExchangeAccountEmailSignatureAsync(int accountId, int itemId)
    {
        var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esOrganizations/UpdateExchangeAccountEmailSignature"),
           new
           {
               accountId,
               itemId,
           });
        if (!response.IsSuccess)
            throw response.GetException();
    }

    /// <summary>
    /// Sends the item id together with an OrganizationPasswordSettings object under the member name
    /// settings.
    /// </summary>
    public void SpaceExchangeServerEmailSignatureManagement(int itemId, OrganizationPasswordSettings settings)
    {
        var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esOrganizations/SpaceExchangeServerEmailSignatureManagement"),
            new
            {
                itemId,
                settings,
            }));
        if (!response.IsSuccess)
            throw response.GetException();
    }

    public async Task SpaceExchangeServerEmailSignatureManagementAsync(int itemId, OrganizationPasswordSettings settings)
    {
        var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esOrganizations/SpaceExchangeServerEmailSignatureManagement"),
           new
           {
               itemId,
               settings,
           });
        if (!response.IsSuccess)
            throw response.GetException();
    }

    /// <summary>
    /// The boolean is forwarded untouched beside the item id and the settings object.
    /// </summary>
    public void UpdateOrganizationEmailSignatureSettings(int itemId, EmailSignatureSettings settings, bool updateAccountsWithoutSignatures)
    {
        var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esOrganizations/UpdateOrganizationEmailSignatureSettings"),
            new
            {
                itemId,
                settings,
                updateAccountsWithoutSignatures,
            }));
        if (!response.IsSuccess)
            throw response.GetException();
    }

    public async Task UpdateOrganizationEmailSignatureSettingsAsync(int itemId, EmailSignatureSettings settings, bool updateAccountsWithoutSignatures)
    {
        var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esOrganizations/UpdateOrganizationEmailSignatureSettings"),
           new
           {
               itemId,
               settings,
               updateAccountsWithoutSignatures,
           });
        if (!response.IsSuccess)
            throw response.GetException();
    }

    /// <summary>
    /// Reads back the same EmailSignatureSettings type that the update call above writes, posting
    /// the item id as a bare value.
    /// </summary>
    public EmailSignatureSettings GetOrganizationEmailSignatureSettings(int itemId)
    {
        var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<EmailSignatureSettings, object>(EnviromentHelper.GetUri("esOrganizations/GetOrganizationEmailSignatureSettings"),
            itemId));
        if (!response.IsSuccess)
            throw response.GetException();

        return response.Data;
    }

    public async Task<EmailSignatureSettings> GetOrganizationEmailSignatureSettingsAsync(int itemId)
    {
        var response = await SendPostRequestAsync<EmailSignatureSettings, object>(EnviromentHelper.GetUri("esOrganizations/GetOrganizationEmailSignatureSettings"),
            itemId);
        if (!response.IsSuccess)
            throw response.GetException();

        return response.Data;
    }

    /// <summary>
    /// The personal flag travels in the same object as the two ids, so one route receives all three
    /// values.
    /// </summary>
    public EmailSignature[] GetEmailSignaturesByAccountId(int itemId, int accountId, bool personal)
    {
        var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<EmailSignature[], object>(EnviromentHelper.GetUri("esOrganizations/GetEmailSignaturesByAccountId"),
            new
            {
                itemId,
                accountId,
                personal,
            }));
        if (!response.IsSuccess)
            throw response.GetException();

        return response.Data;
    }

    public async Task<EmailSignature[]> GetEmailSignaturesByAccountIdAsync(int itemId, int accountId, bool personal)
    {
        var response = await SendPostRequestAsync<EmailSignature[], object>(EnviromentHelper.GetUri("esOrganizations/GetEmailSignaturesByAccountId"),
            new
            {
                itemId,
                accountId,
                personal,
            });
        if (!response.IsSuccess)
            throw response.GetException();

        return response.Data;
    }

    /// <summary>
    /// The item parameter here is orgItemId, so the body member carries that name instead of
    /// itemId.
    /// </summary>
    public EmailSignature[] GetAllEmailSignaturesByAccountId(int orgItemId, int accountId)
    {
        var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<EmailSignature[], object>(EnviromentHelper.GetUri("esOrganizations/GetAllEmailSignaturesByAccountId"),
            new
            {
                orgItemId,
                accountId,
            }));
        if (!response.IsSuccess)
            throw response.GetException();

        return response.Data;
    }

    public async Task<EmailSignature[]> GetAllEmailSignaturesByAccountIdAsync(int orgItemId, int accountId)
    {
        var response = await SendPostRequestAsync<EmailSignature[], object>(EnviromentHelper.GetUri("esOrganizations/GetAllEmailSignaturesByAccountId"),
            new
            {
                orgItemId,
                accountId,
            });
        if (!response.IsSuccess)
            throw response.GetException();

        return response.Data;
    }

    /// <summary>
    /// Takes the same search and paging arguments as the signature query but has no accountId or
    /// includeOrganization, and pages EmailSignatureGroup results instead.
    /// </summary>
    public PagedData<EmailSignatureGroup> GetSignatureGroupsPaged(int orgItemId, int pageSize, int pageIndex, string searchInput, string searchField, string orderBy)
    {
        var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<PagedData<EmailSignatureGroup>, object>(EnviromentHelper.GetUri("esOrganizations/GetSignatureGroupsPaged"),
            new
            {
                orgItemId,
                pageSize,
                pageIndex,
                searchInput,
                searchField,
                orderBy,
            }));
        if (!response.IsSuccess)
            throw response.GetException();

        return response.Data;
    }

    /// <summary>
    /// Async form with the same six-member body.
    /// </summary>
    public async Task<PagedData<EmailSignatureGroup>> GetSignatureGroupsPagedAsync(int orgItemId, int pageSize, int pageIndex, string searchInput, string searchField, string orderBy)
    {
        var response = await SendPostRequestAsync<PagedData<EmailSignatureGroup>, object>(EnviromentHelper.GetUri("esOrganizations/GetSignatureGroupsPaged"),
            new
            {
                orgItemId,
                pageSize,
                pageIndex,
                searchInput,
                searchField,
                orderBy,
            });
        if (!response.IsSuccess)
            throw response.GetException();

        return response.Data;
    }

    /// <summary>
    /// Blocking lookup of a single group, posting the group id as a bare value.
    /// </summary>
    public EmailSignatureGroup GetSignatureGroup(int groupId)
    {
        var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<EmailSignatureGroup, object>(EnviromentHelper.GetUri("esOrganizations/GetSignatureGroup"),
            groupId));
        if (!response.IsSuccess)
            throw response.GetException();

        // Returns the group as received, without a null check.
        return response.Data;
    }
    #endregion
}

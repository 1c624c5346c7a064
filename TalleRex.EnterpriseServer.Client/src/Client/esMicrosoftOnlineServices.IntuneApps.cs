using System.Threading.Tasks;
using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Base.Models;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.EnterpriseServer.Base.Intune;

#pragma warning disable CA1822

namespace TalleRex.EnterpriseServer.Client;

/// <summary>
/// Proxy for the Microsoft Online Services operations of the enterprise server.
/// </summary>
public partial class esMicrosoftOnlineServices : ServiceProxy
{
    #region Intune

    /// <summary>
    /// Sync Intune Devices Template Settings.
    /// </summary>
    /// <param name="orgItemId">organization identifier.</param>
    /// <param name="templateId">template identifier.</param>
    public void SyncIntuneDevicesTemplateSettings(int orgItemId, int templateId)
    {
        // RunSync blocks the calling thread until the async request completes. Use the async
        // overload from code that already runs asynchronously.
        var result = AsyncHelpers.RunSync<ApiResponse>(() =>
            SendPostRequestAsync(EnviromentHelper.GetUri("esMicrosoftOnlineServices/SyncIntuneDevicesTemplateSettings"), new
            {
                orgItemId,
                templateId
            })
        );

        // On success there is nothing to return. Any other outcome is turned into an exception, so
        // callers cannot ignore a failed sync.
        if (result.IsSuccess) return;
        throw result.GetException();
    }

    /// <summary>
    /// Sync Intune Devices Template Settings.
    /// </summary>
    /// <param name="orgItemId">organization identifier.</param>
    /// <param name="templateId">template identifier.</param>
    public async Task SyncIntuneDevicesTemplateSettingsAsync(int orgItemId, int templateId)
    {
        // This sends the same route and field names as the blocking overload. A change to one must
        // be made to both.
        var result = await SendPostRequestAsync(EnviromentHelper.GetUri("esMicrosoftOnlineServices/SyncIntuneDevicesTemplateSettings"), new
        {
            orgItemId,
            templateId
        });

        if (result.IsSuccess) return;
        throw result.GetException();
    }

    /// <summary>
    /// Sync Intune Compliance Template Settings.
    /// </summary>
    /// <param name="orgItemId">organization identifier.</param>
    /// <param name="templateId">template identifier.</param>
    public void SyncIntuneComplianceTemplateSettings(int orgItemId, int templateId)
    {
        // This blocks on the async request in the same way as the device template sync, with the
        // same two named fields.
        var result = AsyncHelpers.RunSync<ApiResponse>(() =>
            SendPostRequestAsync(EnviromentHelper.GetUri("esMicrosoftOnlineServices/SyncIntuneComplianceTemplateSettings"), new
            {
                orgItemId,
                templateId
            })
        );

        if (result.IsSuccess) return;
        throw result.GetException();
    }

    /// <summary>
    /// Sync Intune Compliance Template Settings.
    /// </summary>
    /// <param name="orgItemId">organization identifier.</param>
    /// <param name="templateId">template identifier.</param>
    public async Task SyncIntuneComplianceTemplateSettingsAsync(int orgItemId, int templateId)
    {
        // The route and payload must stay identical to the blocking compliance sync.
        var result = await SendPostRequestAsync(EnviromentHelper.GetUri("esMicrosoftOnlineServices/SyncIntuneComplianceTemplateSettings"), new
        {
            orgItemId,
            templateId
        });

        if (result.IsSuccess) return;
        throw result.GetException();
    }

    /// <summary>
    /// Returns an application by its identifier.
    /// </summary>
    /// <param name="orgItemId">organization identifier.</param>
    /// <param name="id">intune application identifier.</param>
    /// <returns></returns>
    public IntuneApp GetIntuneApp(int? orgItemId, int id)
    {
        // orgItemId is nullable and is sent as a null field when absent. id is always sent.
        var result = AsyncHelpers.RunSync<ApiResponse<IntuneApp>>(() =>
            SendPostRequestAsync<IntuneApp, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetIntuneApp"), new
            {
                orgItemId,
                id
            })
        );

        // Data is returned only after the success check, so a failed call never yields a default
        // IntuneApp.
        if (result.IsSuccess) return result.Data;
        throw result.GetException();
    }

    /// <summary>
    /// Returns an application by its identifier.
    /// </summary>
    /// <param name="orgItemId">organization identifier.</param>
    /// <param name="id">intune application identifier.</param>
    /// <returns></returns>
    public async Task<IntuneApp> GetIntuneAppAsync(int? orgItemId, int id)
    {
        // This uses the same route and field names as the blocking GetIntuneApp.
        var result = await SendPostRequestAsync<IntuneApp, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetIntuneApp"), new
        {
            orgItemId,
            id
        });

        if (result.IsSuccess) return result.Data;
        throw result.GetException();
    }

    /// <summary>
    /// Returns a list of applications.
    /// </summary>
    /// <param name="orgItemId">organization identifier or null if all organization applications should be returned.</param>
    /// <returns></returns>
    public IntuneApp[] GetIntuneApps(int? orgItemId)
    {
        // The body here is the bare nullable id, not an object with an orgItemId field, so a null
        // id is sent as a null body. The server endpoint must bind the raw value. Wrapping it in
        // an anonymous object would change the JSON shape and break that binding.
        var result = AsyncHelpers.RunSync<ApiResponse<IntuneApp[]>>(() =>
            SendPostRequestAsync<IntuneApp[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetIntuneApps"), orgItemId)
        );

        // A failed call throws here, so callers do not have to tell a null result from an error.
        if (result.IsSuccess) return result.Data;
        throw result.GetException();
    }

    /// <summary>
    /// Returns a list of applications.
    /// </summary>
    /// <param name="orgItemId">organization identifier or null if all organization applications should be returned.</param>
    /// <returns></returns>
    public async Task<IntuneApp[]> GetIntuneAppsAsync(int? orgItemId)
    {
        // This must keep the same bare-value body as the blocking GetIntuneApps. Both overloads
        // hit one route, so their payloads cannot drift apart.
        var result = await SendPostRequestAsync<IntuneApp[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetIntuneApps"), orgItemId);

        if (result.IsSuccess) return result.Data;
        throw result.GetException();
    }

    /// <summary>
    /// Creates a new Intune application and returns its identifier.
    /// </summary>
    /// <param name="intuneApp">Intune application details.</param>
    /// <returns>Newyly created application identifier.</returns>
    public int CreateIntuneApp(IntuneApp intuneApp)
    {
        // The whole IntuneApp is serialized as the body. Any property renamed on that type changes
        // what the server receives.
        var result = AsyncHelpers.RunSync<ApiResponse<int>>(() =>
            SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/CreateIntuneApp"), intuneApp)
        );

        // The new identifier is returned only on success. On failure the default zero is never
        // handed back.
        if (result.IsSuccess) return result.Data;
        throw result.GetException();
    }

    /// <summary>
    /// Creates a new Intune application and returns its identifier.
    /// </summary>
    /// <param name="intuneApp">Intune application details.</param>
    /// <returns>Newyly created application identifier.</returns>
    public async Task<int> CreateIntuneAppAsync(IntuneApp intuneApp)
    {
        // This posts the same serialized IntuneApp as the blocking overload. The returned integer
        // is only read after the success check.
        var result = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/CreateIntuneApp"), intuneApp);

        if (result.IsSuccess) return result.Data;
        throw result.GetException();
    }

    /// <summary>
    /// Updates an Intune Application.
    /// </summary>
    /// <param name="intuneApp">Intune application details.</param>
    public void UpdateIntuneApp(IntuneApp intuneApp)
    {
        // The full IntuneApp is the body, so the server sees every property of the object passed
        // in, not just the changed ones.
        var result = AsyncHelpers.RunSync<ApiResponse>(() =>
            SendPostRequestAsync(EnviromentHelper.GetUri("esMicrosoftOnlineServices/UpdateIntuneApp"), intuneApp)
        );

        if (result.IsSuccess) return;
        throw result.GetException();
    }

    /// <summary>
    /// Updates an Intune Application.
    /// </summary>
    /// <param name="intuneApp">Intune application details.</param>
    public async Task UpdateIntuneAppAsync(IntuneApp intuneApp)
    {
        // This sends the same serialized IntuneApp as the blocking update. Keep the two in step.
        var result = await SendPostRequestAsync(EnviromentHelper.GetUri("esMicrosoftOnlineServices/UpdateIntuneApp"), intuneApp);

        if (result.IsSuccess) return;
        throw result.GetException();
    }

    /// <summary>
    /// Deletes an Intune application.
    /// </summary>
    /// <param name="orgItemId">organization identifier.</param>
    /// <param name="id">intune application identifier.</param>
    public void DeleteIntuneApp(int? orgItemId, int id)
    {
        // orgItemId may be null and is still sent as a named field alongside id.
        var result = AsyncHelpers.RunSync<ApiResponse>(() =>
            SendPostRequestAsync(EnviromentHelper.GetUri("esMicrosoftOnlineServices/DeleteIntuneApp"), new
            {
                orgItemId,
                id
            })
        );

        if (result.IsSuccess) return;
        throw result.GetException();
    }

    /// <summary>
    /// Deletes an Intune application.
    /// </summary>
    /// <param name="orgItemId">organization identifier.</param>
    /// <param name="id">intune application identifier.</param>
    public async Task DeleteIntuneAppAsync(int? orgItemId, int id)
    {
        // This sends the same payload shape as the blocking delete. Both must target one route.
        var result = await SendPostRequestAsync(EnviromentHelper.GetUri("esMicrosoftOnlineServices/DeleteIntuneApp"), new
        {
            orgItemId,
            id
        });

        if (result.IsSuccess) return;
        throw result.GetException();
    }

    /// <summary>
    /// Detaches an Intune application.
    /// </summary>
    /// <param name="orgItemId">organization identifier.</param>
    /// <param name="id">intune application identifier.</param>
    public void DetachIntuneApp(int? orgItemId, int id)
    {
        // The payload shape matches DeleteIntuneApp, but the route differs. Keep the route strings
        // distinct when editing.
        var result = AsyncHelpers.RunSync<ApiResponse>(() =>
            SendPostRequestAsync(EnviromentHelper.GetUri("esMicrosoftOnlineServices/DetachIntuneApp"), new
            {
                orgItemId,
                id
            })
        );

        if (result.IsSuccess) return;
        throw result.GetException();
    }

    /// <summary>
    /// Detaches an Intune application.
    /// </summary>
    /// <param name="orgItemId">organization identifier.</param>
    /// <param name="id">intune application identifier.</param>
    public async Task DetachIntuneAppAsync(int? orgItemId, int id)
    {
        // This uses the same route and fields as the blocking detach.
        var result = await SendPostRequestAsync(EnviromentHelper.GetUri("esMicrosoftOnlineServices/DetachIntuneApp"), new
        {
            orgItemId,
            id
        });

        if (result.IsSuccess) return;
        throw result.GetException();
    }

    /// <summary>
    /// Sync all Intune applications with external ones.
    /// </summary>
    /// <param name="orgItemId">organization identifier.</param>
    /// <param name="skipNotChangedApps">skip apps which are not changed.</param>
    public void SyncIntuneApps(int? orgItemId, bool skipNotChangedApps)
    {
        // skipNotChangedApps is sent as a named boolean field. A null orgItemId is sent as a null
        // field.
        var result = AsyncHelpers.RunSync<ApiResponse>(() =>
            SendPostRequestAsync(EnviromentHelper.GetUri("esMicrosoftOnlineServices/SyncIntuneApps"), new
            {
                orgItemId,
                skipNotChangedApps
            })
        );

        if (result.IsSuccess) return;
        throw result.GetException();
    }

    /// <summary>
    /// Sync all Intune applications with external ones.
    /// </summary>
    /// <param name="orgItemId">organization identifier.</param>
    /// <param name="skipNotChangedApps">skip apps which are not changed.</param>
    public async Task SyncIntuneAppsAsync(int? orgItemId, bool skipNotChangedApps)
    {
        // This sends the same two named fields as the blocking sync.
        var result = await SendPostRequestAsync(EnviromentHelper.GetUri("esMicrosoftOnlineServices/SyncIntuneApps"), new
        {
            orgItemId,
            skipNotChangedApps
        });

        if (result.IsSuccess) return;
        throw result.GetException();
    }

    /// <summary>
    /// Reconciles the Intune application memberships of an account.
    /// </summary>
    /// <param name="accountId">account identifier.</param>
    public void ReconcileAccountIntuneAppMemberships(int accountId)
    {
        // The account id is posted as a bare integer body rather than a named field. Keep this
        // shape, since the route expects the raw value.
        var result = AsyncHelpers.RunSync<ApiResponse>(() =>
            SendPostRequestAsync(EnviromentHelper.GetUri("esMicrosoftOnlineServices/ReconcileAccountIntuneAppMemberships"), accountId)
        );

        if (result.IsSuccess) return;
        throw result.GetException();
    }

    /// <summary>
    /// Reconciles the Intune application memberships of an account.
    /// </summary>
    /// <param name="accountId">account identifier.</param>
    public async Task ReconcileAccountIntuneAppMembershipsAsync(int accountId)
    {
        // This sends the same bare integer body as the blocking overload. Changing one without the
        // other would make the two calls behave differently against the same route.
        var result = await SendPostRequestAsync(EnviromentHelper.GetUri("esMicrosoftOnlineServices/ReconcileAccountIntuneAppMemberships"), accountId);

        if (result.IsSuccess) return;
        throw result.GetException();
    }

    /// <summary>
    /// Reconciles the account memberships of an Intune application.
    /// </summary>
    /// <param name="intuneAppId">intune application identifier.</param>
    public void ReconcileIntuneAppAccountMemberships(int intuneAppId)
    {
        // The application id is posted as a raw integer body. Unlike the membership-status
        // queries, no organization id goes with it.
        var result = AsyncHelpers.RunSync<ApiResponse>(() =>
            SendPostRequestAsync(EnviromentHelper.GetUri("esMicrosoftOnlineServices/ReconcileIntuneAppAccountMemberships"), intuneAppId)
        );

        if (result.IsSuccess) return;
        throw result.GetException();
    }

    /// <summary>
    /// Reconciles the account memberships of an Intune application.
    /// </summary>
    /// <param name="intuneAppId">intune application identifier.</param>
    public async Task ReconcileIntuneAppAccountMembershipsAsync(int intuneAppId)
    {
        var result = await SendPostRequestAsync(EnviromentHelper.GetUri("esMicrosoftOnlineServices/ReconcileIntuneAppAccountMemberships"), intuneAppId);

        if (result.IsSuccess) return;
        throw result.GetException();
    }

    /// <summary>
    /// Returns a list of Intune applications for selected account with membership statuses.
    /// </summary>
    /// <param name="accountId">account identifier.</param>
    /// <returns></returns>
    public IntuneAppMembershipStatus[] GetAccountIntuneAppMembershipStatuses(int accountId)
    {
        // The account id goes as a bare body value. A failed response throws instead of returning
        // an empty array, so callers never see partial results.
        var result = AsyncHelpers.RunSync<ApiResponse<IntuneAppMembershipStatus[]>>(() =>
            SendPostRequestAsync<IntuneAppMembershipStatus[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetAccountIntuneAppMembershipStatuses"), accountId)
        );

        if (result.IsSuccess) return result.Data;
        throw result.GetException();
    }

    /// <summary>
    /// Returns a list of Intune applications for selected account with membership statuses.
    /// </summary>
    /// <param name="accountId">account identifier.</param>
    /// <returns></returns>
    public async Task<IntuneAppMembershipStatus[]> GetAccountIntuneAppMembershipStatusesAsync(int accountId)
    {
        // This uses the same bare-value body as the blocking overload.
        var result = await SendPostRequestAsync<IntuneAppMembershipStatus[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetAccountIntuneAppMembershipStatuses"), accountId);

        if (result.IsSuccess) return result.Data;
        throw result.GetException();
    }

    /// <summary>
    /// Returns a list of accounts for selected Intune app with membership statuses.
    /// </summary>
    /// <param name="orgItemId">organization identifier or null if all organization applications should be returned.</param>
    /// <param name="intuneAppId">intune application identifier.</param>
    /// <returns></returns>
    public IntuneAppMembershipStatus[] GetIntuneAppAccountMembershipStatuses(int? orgItemId, int intuneAppId)
    {
        // The anonymous object's property names become the request field names. Renaming orgItemId
        // or intuneAppId here changes the wire contract, not just local code.
        var result = AsyncHelpers.RunSync<ApiResponse<IntuneAppMembershipStatus[]>>(() =>
            SendPostRequestAsync<IntuneAppMembershipStatus[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetIntuneAppAccountMembershipStatuses"), new
            {
                orgItemId,
                intuneAppId
            })
        );

        if (result.IsSuccess) return result.Data;
        throw result.GetException();
    }

    /// <summary>
    /// Returns a list of accounts for selected Intune app with membership statuses.
    /// </summary>
    /// <param name="orgItemId">organization identifier or null if all organization applications should be returned.</param>
    /// <param name="intuneAppId">intune application identifier.</param>
    /// <returns></returns>
    public async Task<IntuneAppMembershipStatus[]> GetIntuneAppAccountMembershipStatusesAsync(int? orgItemId, int intuneAppId)
    {
        // The field names must match the blocking overload exactly.
        var result = await SendPostRequestAsync<IntuneAppMembershipStatus[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetIntuneAppAccountMembershipStatuses"), new
        {
            orgItemId,
            intuneAppId
        });

        if (result.IsSuccess) return result.Data;
        throw result.GetException();
    }

    /// <summary>
    /// Reconciles the Intune application memberships of a policy profile.
    /// </summary>
    /// <param name="profileId">policy profile identifier.</param>
    public void ReconcilePolicyIntuneAppMemberships(int profileId)
    {
        // The profile id is posted as a bare integer body, the same shape as the account-based
        // reconcile call.
        var result = AsyncHelpers.RunSync<ApiResponse>(() =>
            SendPostRequestAsync(EnviromentHelper.GetUri("esMicrosoftOnlineServices/ReconcilePolicyIntuneAppMemberships"), profileId)
        );

        if (result.IsSuccess) return;
        throw result.GetException();
    }

    /// <summary>
    /// Reconciles the Intune application memberships of a policy profile.
    /// </summary>
    /// <param name="profileId">policy profile identifier.</param>
    public async Task ReconcilePolicyIntuneAppMembershipsAsync(int profileId)
    {
        // This sends the same bare integer body as the blocking overload.
        var result = await SendPostRequestAsync(EnviromentHelper.GetUri("esMicrosoftOnlineServices/ReconcilePolicyIntuneAppMemberships"), profileId);

        if (result.IsSuccess) return;
        throw result.GetException();
    }

    /// <summary>
    /// Reconciles the policy profile memberships of an Intune application.
    /// </summary>
    /// <param name="intuneAppId">intune application identifier.</param>
    public void ReconcileIntuneAppPolicyMemberships(int intuneAppId)
    {
        // The application id is posted as a bare integer body. This call must keep the same shape
        // as its async twin.
        var result = AsyncHelpers.RunSync<ApiResponse>(() =>
            SendPostRequestAsync(EnviromentHelper.GetUri("esMicrosoftOnlineServices/ReconcileIntuneAppPolicyMemberships"), intuneAppId)
        );

        if (result.IsSuccess) return;
        throw result.GetException();
    }

    /// <summary>
    /// Reconciles the policy profile memberships of an Intune application.
    /// </summary>
    /// <param name="intuneAppId">intune application identifier.</param>
    public async Task ReconcileIntuneAppPolicyMembershipsAsync(int intuneAppId)
    {
        // This sends the same raw integer body as the blocking overload.
        var result = await SendPostRequestAsync(EnviromentHelper.GetUri("esMicrosoftOnlineServices/ReconcileIntuneAppPolicyMemberships"), intuneAppId);

        if (result.IsSuccess) return;
        throw result.GetException();
    }

    /// <summary>
    /// Returns a list of Intune applications for selected policy with membership statuses.
    /// </summary>
    /// <param name="profileId">profile identifier.</param>
    /// <returns></returns>
    public IntuneAppMembershipStatus[] GetPolicyIntuneAppMembershipStatuses(int profileId)
    {
        // The profile id is sent as a raw body value. A failure surfaces as an exception rather
        // than as a null array.
        var result = AsyncHelpers.RunSync<ApiResponse<IntuneAppMembershipStatus[]>>(() =>
            SendPostRequestAsync<IntuneAppMembershipStatus[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetPolicyIntuneAppMembershipStatuses"), profileId)
        );

        if (result.IsSuccess) return result.Data;
        throw result.GetException();
    }

    /// <summary>
    /// Returns a list of Intune applications for selected policy with membership statuses.
    /// </summary>
    /// <param name="profileId">profile identifier.</param>
    /// <returns></returns>
    public async Task<IntuneAppMembershipStatus[]> GetPolicyIntuneAppMembershipStatusesAsync(int profileId)
    {
        // This uses the same bare profile id body as the blocking overload.
        var result = await SendPostRequestAsync<IntuneAppMembershipStatus[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetPolicyIntuneAppMembershipStatuses"), profileId);

        if (result.IsSuccess) return result.Data;
        throw result.GetException();
    }

    /// <summary>
    /// Returns a list of policy profiles for selected Intune app with membership statuses.
    /// </summary>
    /// <param name="orgItemId">organization identifier or null if all organization applications should be returned.</param>
    /// <param name="intuneAppId">intune application identifier.</param>
    /// <returns></returns>
    public IntuneAppMembershipStatus[] GetIntuneAppPolicyMembershipStatuses(int? orgItemId, int intuneAppId)
    {
        // The field names orgItemId and intuneAppId must match what the server binds. A null
        // orgItemId is sent as a null field, not left out.
        var result = AsyncHelpers.RunSync<ApiResponse<IntuneAppMembershipStatus[]>>(() =>
            SendPostRequestAsync<IntuneAppMembershipStatus[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetIntuneAppPolicyMembershipStatuses"), new
            {
                orgItemId,
                intuneAppId
            })
        );

        if (result.IsSuccess) return result.Data;
        throw result.GetException();
    }

    /// <summary>
    /// Returns a list of policy profiles for selected Intune app with membership statuses.
    /// </summary>
    /// <param name="orgItemId">organization identifier or null if all organization applications should be returned.</param>
    /// <param name="intuneAppId">intune application identifier.</param>
    /// <returns></returns>
    public async Task<IntuneAppMembershipStatus[]> GetIntuneAppPolicyMembershipStatusesAsync(int? orgItemId, int intuneAppId)
    {
        // The field names must match the blocking overload.
        var result = await SendPostRequestAsync<IntuneAppMembershipStatus[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetIntuneAppPolicyMembershipStatuses"), new
        {
            orgItemId,
            intuneAppId
        });

        if (result.IsSuccess) return result.Data;
        throw result.GetException();
    }

    /// <summary>
    /// Indicates whether the Intune Application logo is enabled.
    /// </summary>
    public bool IsIntuneAppLogoEnabled()
    {
        // An empty object is posted because the call needs no arguments. Dropping the body could
        // change how the endpoint binds the request.
        var result = AsyncHelpers.RunSync<ApiResponse<bool>>(() =>
            SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/IsIntuneAppLogoEnabled"), new { })
        );

        if (result.IsSuccess) return result.Data;
        throw result.GetException();
    }

    /// <summary>
    /// Indicates whether the Intune Application logo is enabled.
    /// </summary>
    public async Task<bool> IsIntuneAppLogoEnabledAsync()
    {
        // This posts the same empty object as the blocking overload, so both paths reach the
        // endpoint in one form.
        var result = await SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/IsIntuneAppLogoEnabled"), new { });

        if (result.IsSuccess) return result.Data;
        throw result.GetException();
    }

    /// <summary>
    /// Sets an Intune Application logo.
    /// </summary>
    /// <param name="orgItemId">organization identifier.</param>
    /// <param name="intuneAppId">intune application id.</param>
    /// <param name="logo">logo bytes.</param>
    /// <returns>Internal logo file name.</returns>
    public string SetIntuneAppLogo(int orgItemId, int intuneAppId, byte[] logo)
    {
        // The logo bytes travel inside the JSON body together with both ids. Large images
        // therefore inflate the request, and the returned name is whatever the server chose.
        var result = AsyncHelpers.RunSync<ApiResponse<string>>(() =>
            SendPostRequestAsync<string, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/SetIntuneAppLogo"), new
            {
                orgItemId,
                intuneAppId,
                logo
            })
        );

        // The server-chosen logo name is returned only after the success check.
        if (result.IsSuccess) return result.Data;
        throw result.GetException();
    }

    /// <summary>
    /// Sets an Intune Application logo.
    /// </summary>
    /// <param name="orgItemId">organization identifier.</param>
    /// <param name="intuneAppId">intune application id.</param>
    /// <param name="logo">logo bytes.</param>
    /// <returns>Internal logo file name.</returns>
    public async Task<string> SetIntuneAppLogoAsync(int orgItemId, int intuneAppId, byte[] logo)
    {
        // This sends the same three named fields, bytes included, as the blocking overload.
        var result = await SendPostRequestAsync<string, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/SetIntuneAppLogo"), new
        {
            orgItemId,
            intuneAppId,
            logo
        });

        if (result.IsSuccess) return result.Data;
        throw result.GetException();
    }

    /// <summary>
    /// Returns an Intune Application logo.
    /// </summary>
    /// <param name="intuneAppId">intune application id.</param>
    /// <returns>Logo buffer.</returns>
    public byte[] GetIntuneAppLogo(int intuneAppId)
    {
        // The application id is the bare body. No organization id is sent, unlike
        // SetIntuneAppLogo, so lookup relies on the application id alone.
        var result = AsyncHelpers.RunSync<ApiResponse<byte[]>>(() =>
            SendPostRequestAsync<byte[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetIntuneAppLogo"), intuneAppId)
        );

        // The logo buffer is returned only on success. Otherwise the failure is raised as an
        // exception.
        if (result.IsSuccess) return result.Data;
        throw result.GetException();
    }

    #endregion
}

/*
 * Exposes per-organization reads and a few writes against a tenant's online services by resolving
 * a service and its organization settings from an item id through the lazily held utilities. Most
 * methods return null, or do nothing, when the service, the settings or the tenant id is missing.
 * The async methods await an already completed task and then call the service synchronously. Error
 * results from the service are mostly logged as warnings and turned into null. The last two
 * methods write to the database: one reconciles vulnerability links for one recommendation, the
 * other syncs each Defender device in parallel, with one context per worker.
 */
using System.Linq;
using System.Net;
using Microsoft.AspNetCore.Http;
using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using TalleRex.Providers.Base.MicrosoftOnlineServices.MicrosoftThreatProtectionApi;
using TalleRex.Providers.Base.MicrosoftOnlineServices.WindowsDefenderATP;
using NodaTime.Text;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;

public partial class MicrosoftOnlineServicesController : IMicrosoftOnlineServicesController
{
    #region Tenant

    /// <summary>
    /// The null-conditional call returns null when no service is resolved. The tenant id is not
    /// checked here, so the service receives the settings exactly as resolved.
    /// </summary>
    public async Task<TenantModel> GetTenantById(int itemId)
    {
        // Awaiting a completed task only gives the method its async shape; everything after it
        // runs synchronously on the caller's thread.
        await Task.CompletedTask;
        return _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var organizationSettings, itemId)?.GetTenantById(organizationSettings);
    }

    public async Task<TenantVerifiedDomainModel> GetTenantDomainById(int itemId, string domainName)
    {
        await Task.CompletedTask;
        return _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var organizationSettings, itemId)?.GetTenantVerifiedDomainById(organizationSettings, domainName);
    }

    /// <summary>
    /// Synchronous counterpart of the tenant reads; excludeEmptyLicenses is forwarded unchanged to
    /// the service.
    /// </summary>
    public List<TenantLicenseModel> GetAllTenantLicenses(int itemId, bool excludeEmptyLicenses = false)
    {
        return _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var organizationSettings, itemId)?.GetAllTenantLicenses(organizationSettings, excludeEmptyLicenses);
    }
        

    #endregion


    #region IntuneApplePushNotificationCertificate

    /// <summary>
    /// Yields null unless the service, the settings and the tenant id are all present; only then is
    /// the service asked for the certificate.
    /// </summary>
    public async Task<IntuneApplePushNotificationCertificate> GetIntuneApplePushNotificationCertificate(int itemId)
    {
        await Task.CompletedTask;
        IntuneApplePushNotificationCertificate result = null;

        var svc = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var organizationSettings, itemId);
        if (svc != null && organizationSettings != null)
        {
            if (organizationSettings.TenantId != null)
            {
                result = svc.GetIntuneApplePushNotificationCertificate(organizationSettings);
            }
        }

        return result;
    }

    #endregion


    #region UserSettingsModel

    /// <summary>
    /// Same guard chain as the certificate read: a missing service, settings or tenant id gives
    /// null without any service call.
    /// </summary>
    public async Task<UserSettingsModel> GetUserSettingsModel(int itemId)
    {
        await Task.CompletedTask;
        UserSettingsModel result = null;

        var svc = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var organizationSettings, itemId);
        if (svc != null && organizationSettings != null)
        {
            if (organizationSettings.TenantId != null)
            {
                result = svc.GetUserSettingsModel(organizationSettings);
            }
        }

        return result;
    }

    #endregion


    #region AuthorizationPolicy

    public async Task<AuthorizationPolicy> GetAuthorizationPolicy(int itemId)
    {
        await Task.CompletedTask;
        AuthorizationPolicy result = null;

        var svc = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var organizationSettings, itemId);
        if (svc != null && organizationSettings != null)
        {
            if (organizationSettings.TenantId != null)
            {
                result = svc.GetAuthorizationPolicy(organizationSettings);
            }
        }

        return result;
    }

    /// <summary>
    /// When any precondition is missing, the update is skipped without logging or an exception, so
    /// the caller gets no signal that nothing was sent.
    /// </summary>
    public void UpdateAuthorizationPolicyUserConsent(int itemId, AuthorizationPolicyUserConsent userConsent)
    {
        var svc = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var organizationSettings, itemId);
        if (svc != null && organizationSettings != null)
        {
            if (organizationSettings.TenantId != null)
            {
                svc.UpdateAuthorizationPolicyUserConsent(organizationSettings, userConsent);
            }
        }
    }

    #endregion


    #region LoginTenantBrandings

    /// <summary>
    /// Reads the default login branding under the same three-way guard and returns null when it
    /// fails.
    /// </summary>
    public async Task<LoginTenantBrandings> GetLoginTenantBrandingsDefault(int itemId)
    {
        await Task.CompletedTask;
        LoginTenantBrandings result = null;

        var svc = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var organizationSettings, itemId);
        if (svc != null && organizationSettings != null)
        {
            if (organizationSettings.TenantId != null)
            {
                result = svc.GetLoginTenantBrandingsDefault(organizationSettings);
            }
        }

        return result;
    }
    #endregion


    #region GetMfaExpandedTenantModel

    public async Task<MfaExpandedTenantModel> GetMfaExpandedTenantModel(int itemId)
    {
        await Task.CompletedTask;
        MfaExpandedTenantModel result = null;

        var svc = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var organizationSettings, itemId);
        if (svc != null && organizationSettings != null)
        {
            if (organizationSettings.TenantId != null)
            {
                var data = svc.GetMfaExpandedTenantModel(organizationSettings);
                // An error result is never returned to the caller; it is reduced to a warning and
                // a null result.
                if (data.HasErrors)
                {
                    // The status code is cast to int so the log shows the number, for example 403,
                    // instead of the enum name.
                    _taskManager.WriteWarning($"Error on execute api call: '{data.ApiUrl}' for Organization Id:'{itemId}'. " +
                                              $"Status Code: '{(int)data.ErrorStatusCode}'. " +
                                              $"Error Content: '{data.ErrorResponseContent}'.");
                    return result;
                }

                result = data;
            }
        }

        return result;
    }

    #endregion

    #region SecureScores

    /// <summary>
    /// The top value is passed through to the service unchanged, including null.
    /// </summary>
    public async Task<List<SecureScoreModel>> GetSecureScores(int itemId, int? top = null)
    {
        await Task.CompletedTask;
        List<SecureScoreModel> result = null;

        var svc = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var organizationSettings, itemId);
        if (svc != null && organizationSettings != null)
        {
            // The provisioning check runs before any API call. If the tenant id is set but the
            // tenant application is not provisioned, an informational line (not a warning) is
            // written and null is returned.
            if (organizationSettings.TenantId != null && !IsTenantApplicationProvisioned(organizationSettings, itemId))
            {
                _taskManager.Write($"Tenant application is not provisioned yet for Organization Id:'{itemId}'; secure scores skipped.");
                return result;
            }
        }

        // Reached when provisioning is confirmed, or when the tenant id is null, in which case the
        // inner check falls through and null is returned.
        if (svc != null && organizationSettings != null)
        {
            if (organizationSettings.TenantId != null)
            {
                var data = svc.GetSecureScores(organizationSettings, top);
                if (data.HasErrors)
                {
                    _taskManager.WriteWarning($"Error on execute api call: '{data.ApiUrl}' for Organization Id:'{itemId}'. " +
                                              $"Status Code: '{(int)data.ErrorStatusCode}'. " +
                                              $"Error Content: '{data.ErrorResponseContent}'.");
                    return result;
                }

                // Only the list inside the wrapper is returned; the wrapper's error details are
                // dropped once HasErrors is false.
                result = data.SecureScores;
            }
        }

        return result;
    }

    #endregion

    #region GetMicrosoftDefenderUnresolvedIncidentsCount

    public async Task<MicrosoftDefenderIncidentsCountModel> GetMicrosoftDefenderUnresolvedIncidentsCount(int itemId)
    {
        await Task.CompletedTask;
        MicrosoftDefenderIncidentsCountModel result = null;

        var svc = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var organizationSettings, itemId);
        if (svc != null && organizationSettings != null)
        {
            // Same provisioning gate as the secure scores read, so unprovisioned tenants skip the
            // incident count entirely.
            if (organizationSettings.TenantId != null && !IsTenantApplicationProvisioned(organizationSettings, itemId))
            {
                _taskManager.Write($"Tenant application is not provisioned yet for Organization Id:'{itemId}'; Microsoft Defender incidents skipped.");
                return result;
            }
        }

        if (svc != null && organizationSettings != null)
        {
            if (organizationSettings.TenantId != null)
            {
                var data = svc.GetMicrosoftDefenderUnresolvedIncidentsCount(organizationSettings);
                // A null result from the service is treated as "no data" and returns null without
                // logging.
                if (data == null)
                {
                    return result;
                }

                if (data.HasErrors)
                {
                    // A 403 whose content the helper classifies as a license error counts as an
                    // expected missing license. It is logged as information and returns null,
                    // while any other error is logged as a warning.
                    if (data.ErrorStatusCode == HttpStatusCode.Forbidden
                        && IsAzureSecurityApiLicenseError(data.ErrorResponseContent))
                    {
                        _taskManager.Write($"License for Microsoft Defender Incidents doesn't exist. Org id:'{itemId}'.");
                        return result;
                    }
                    
                    _taskManager.WriteWarning($"Error on execute api call: '{data.ApiUrl}' for Organization Id:'{itemId}'. " +
                                              $"Status Code: '{(int)data.ErrorStatusCode}'. " +
                                              $"Error Content: '{data.ErrorResponseContent}'.");
                    return result;
                }
                result = data;
            }
        }

        return result;
    }

    #endregion

    #region GetMicrosoftDefenderIncidentById

    public async Task<MicrosoftDefenderIncident> GetMicrosoftDefenderIncidentById(int itemId, long incidentId)
    {
        await Task.CompletedTask;
        MicrosoftDefenderIncident result = null;
        var svc = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var organizationSettings, itemId);
        // The null-conditional access folds the settings null check and the tenant id check into
        // one guard.
        if (svc == null || organizationSettings?.TenantId == null)
        {
            return result;
        }

        MicrosoftDefenderIncident data = svc.GetMicrosoftDefenderIncidentById(organizationSettings, incidentId);
        if (data.HasErrors)
        {
            // Not found is expected and returns null. Every other error throws, so callers must be
            // ready for an exception here, unlike the other reads in this class.
            if (data.ErrorStatusCode == HttpStatusCode.NotFound)
            {
                _taskManager.Write($"Incident with id {incidentId} not found. Org id:'{itemId}'.");
                return result;
            }

            throw new Exception($"Error on execute api call: '{data.ApiUrl}' for Organization Id:'{itemId}'. " +
                                      $"Status Code: '{(int)data.ErrorStatusCode}'. " +
                                      $"Error Content: '{data.ErrorResponseContent}'.");
        }

        result = data;
        return result;
    }

    #endregion

    #region GetWindowsDefenderRecommendations

    public async Task<List<WindowsDefenderRecommendation>> GetWindowsDefenderRecommendations(int itemId,
        WindowsDefenderRecommendationStatusEnum? status = null)
    {
        await Task.CompletedTask;
        List<WindowsDefenderRecommendation> result = null;

        var svc = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var organizationSettings, itemId);
        // Same guard chain; the status filter is forwarded as given, and null passes through
        // unchanged.
        if (svc != null && organizationSettings != null)
        {
            if (organizationSettings.TenantId != null)
            {
                var data = svc.GetWindowsDefenderRecommendations(organizationSettings, status);

                if (data == null)
                {
                    return result;
                }

                if (data.HasErrors)
                {
                    _taskManager.WriteWarning($"Error on execute api call: '{data.ApiUrl}' for Organization Id:'{itemId}'. " +
                                              $"Status Code: '{(int)data.ErrorStatusCode}'. " +
                                              $"Error Content: '{data.ErrorResponseContent}'.");
                    return result;
                }

                // Returns only the recommendations list from the wrapper; null data and error
                // results both return null.
                result = data.Recommendations;
            }
        }

        return result;
    }
    #endregion
    
    #region RefreshAzureDefenderRecommendationVulnerabilities

    public async Task RefreshAzureDefenderRecommendationVulnerabilities(int orgItemId, string recId)
    {
        await Task.CompletedTask;

        var svc = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var organizationSettings, orgItemId);
        // Only a missing service throws; the settings are passed to the service as resolved,
        // without a tenant id check.
        if (svc == null)
        {
            throw new Exception($"Can't find mediator for org Id: {orgItemId}");
        }
            
        var vulnerabilities = svc.GetWindowsDefenderRecommendationVulnerabilities(organizationSettings, recId);

        using var context = _dbContextFactory.Create();
        // The links are loaded without tracking. RemoveRange later attaches the untracked entities
        // in the Deleted state, so they are still removed on SaveChanges.
        var links = context.AzureDefenderRecommendationVulnerabilities.AsNoTracking()
            .Where(x => x.OrgItemId == orgItemId && x.RecommendationId == recId).ToArray();

        // Both id sets ignore case, so ids that differ only in letter case count as the same
        // vulnerability.
        var existingIds = links.Select(x => x.VulnerabilityId).ToHashSet(StringComparer.OrdinalIgnoreCase);
        var resultIds = vulnerabilities.Select(x => x.Id).ToHashSet(StringComparer.OrdinalIgnoreCase);
            
        // Links whose vulnerability is no longer returned by the API are dropped. Example:
        // existing links {A, B} and API result {B, C} give removal of A and addition of C.
        var linksToRemove = links.Where(x => !resultIds.Contains(x.VulnerabilityId)).ToArray();
        _taskManager.Write($"[{orgItemId}] '{recId}': {links.Length} linked vulnerabilities, {linksToRemove.Length} to remove");
        context.RemoveRange(linksToRemove);

        // New vulnerabilities are those without an existing link, de-duplicated
        // case-insensitively, keeping the first occurrence of each id.
        var vulnerabilitiesToSync = vulnerabilities.Where(x => !existingIds.Contains(x.Id))
            .GroupBy(x => x.Id, StringComparer.OrdinalIgnoreCase)
            .Select(g => g.First())
            .ToArray();
        // The catalog gets the factory method, so it works through contexts of its own, and it
        // runs before this context's SaveChanges.
        _catalog.Save(_dbContextFactory.Create, vulnerabilitiesToSync);

        context.AddRange(vulnerabilitiesToSync.Select(x => new AzureDefenderRecommendationVulnerabilitiesEntity
        {
            OrgItemId = orgItemId,
            RecommendationId = recId,
            VulnerabilityId = x.Id
        }));
        _taskManager.Write($"[{orgItemId}] '{recId}': {vulnerabilitiesToSync.Length} vulnerabilities to link");
        
        // This query is tracked, so setting the flag on each unresolved machine recommendation for
        // this organization and recommendation is persisted by the SaveChanges below.
        foreach (var item in context.AzureDefenderMachineRecommendation.Where(x =>
                     x.ResolvedAt == null && x.AzureDefenderMachine.OrgItemId == orgItemId &&
                     !x.IsVulnerabilitiesLinked && x.RecommendationId == recId).ToArray())
        {
            item.IsVulnerabilitiesLinked = true;
        }

        // One SaveChanges commits the link removals, the new links and the linked flags together.
        context.SaveChanges();
    }

    #endregion
    
    #region SyncMicrosoftDefender

    public async Task SyncMicrosoftDefender(int orgItemId)
    {
        await Task.CompletedTask;

        var svc = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var organizationSettings, orgItemId);
        if (svc is null)
        {
            throw new Exception($"Can't find mediator for org Id: {orgItemId}");
        }

        // A fetch failure is rethrown with the organization id in the message and the original
        // exception kept as the inner exception.
        List<DefenderDevicePackage> list;
        try
        {
            list = svc.GetDefenderDevices(organizationSettings);
        }
        catch (Exception ex)
        {
            throw new Exception($"Error while fetching defender devices for organization {orgItemId}", ex);
        }

        using var context = _dbContextFactory.Create();
        // Existing machines of the organization are loaded once, with their id, device object id
        // and the names of the query types already run. The result is projected into a list of
        // tuples that every worker receives.
        var devicesDic = context.AzureDefenderMachine.Where(x => x.OrgItemId == orgItemId)
            .Select(x => new { x.Id, x.AzureDeviceObjectId, QueryPerformedForTypes = x.AzureDefenderQueriesMachine.Select(q => q.QueryType.Name).ToArray() })
            .ToList()
            .Select(x => (x.Id, x.AzureDeviceObjectId, x.QueryPerformedForTypes))
            .ToList();


        _taskManager.Write($"Microsoft Defender - creating with '{Environment.ProcessorCount}' threads. Defender devices count '{list.Count}'.");

        // Parallelism is capped at the processor count. Each device gets its own context because a
        // DbContext cannot be shared across threads.
        Parallel.ForEach(list, new ParallelOptions { MaxDegreeOfParallelism = Environment.ProcessorCount }, item =>
        {
            using (var context = _dbContextFactory.Create())
            {
                // Allows commands on this per-device context up to 300 seconds.
                context.Database.SetCommandTimeout(300);
                // The machine is synced first because the vulnerability and recommendation steps
                // work on the machine entity it returns.
                var machine = SyncAzureDefenderMachine(orgItemId, context, devicesDic, item);
                SyncAzyreDefenderVulnerabilities(context, machine, item);
                SyncAzureDefenderRecommendations(context, machine, item);
                // Each device saves on its own, so devices that finished stay committed even if
                // another worker throws; Parallel.ForEach then surfaces the failures as an
                // AggregateException.
                context.SaveChanges();
            }
        });

        // Parallel.ForEach blocks until all workers finish, so this line is written only after
        // every device has been processed.
        _taskManager.Write($"Microsoft Defender - done for organization {orgItemId}");
    }

    #endregion
}

using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.Base.Defer;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Base.PBX;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Documentation.Passwords;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Servers;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Teams;
using TalleRex.EnterpriseServer.Code.Common;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Text;

namespace TalleRex.EnterpriseServer.Code.PBX;

public class RenvedorPbxServerController : IRenvedorPbxServerController
{
    private readonly ApiEnviromentHelper _apiEnviromentHelper;
    private readonly Defer<IServerController> _serverController;
    private readonly Defer<IPackageController> _packageController;
    private readonly Defer<IOrganizationController> _organizationController;
    private readonly IDataProvider _dataProvider;
    private readonly Defer<IMicrosoftOnlineServicesController> _microsoftOnlineServicesController;
    private readonly Defer<IPasswordsController> _passwordsController;

    // Display name of the Entra app when the tenant has no code.
    private const string DefaultTeamsAppDisplayName = "RenvedorPBX";

    // Standard PSTN gateway settings the compliance checks expect.
    private const int    SopPstnGatewayPort                = 5067;
    private const bool   SopPstnGatewayForwardPai          = false;
    private const bool   SopPstnGatewayForwardCallHistory  = false;
    private const int    SopPstnGatewayMaxConcurrentSessions = 25;
    private const string SopPstnUsageUnrestricted          = "Unrestricted";

    // Default per-tenant identities: the lower-cased tenant code plus SbcDomainSuffix for the
    // PSTN gateway FQDN, and plus VoicePolicyIdentitySuffix for the voice route and the
    // voice routing policy.
    private const string SbcDomainSuffix = ".sbc.sytera.net";
    private const string VoicePolicyIdentitySuffix = "Sytera";

    public RenvedorPbxServerController(ApiEnviromentHelper apiEnviromentHelper, Defer<IServerController> serverController, Defer<IPackageController> packageController, Defer<IOrganizationController> organizationController, IDataProvider dataProvider, Defer<IMicrosoftOnlineServicesController> microsoftOnlineServicesController, Defer<IPasswordsController> passwordsController)
    {
        _apiEnviromentHelper = apiEnviromentHelper;
        _serverController = serverController;
        _packageController = packageController;
        _organizationController = organizationController;
        _dataProvider = dataProvider;
        _microsoftOnlineServicesController = microsoftOnlineServicesController;
        _passwordsController = passwordsController;
    }

    private RenvedorPbxProxy GetProvider(int packageId)
    {
        int serviceId = _packageController.Value.GetPackageServiceId(packageId, "PBX");
        var proxy = new RenvedorPbxProxy();
        ServiceProviderHelper.Init(_apiEnviromentHelper, _serverController.Value, proxy, serviceId);
        return proxy;
    }

    private RenvedorPbxProxy GetProviderByServiceId(int serviceId)
    {
        var proxy = new RenvedorPbxProxy();
        ServiceProviderHelper.Init(_apiEnviromentHelper, _serverController.Value, proxy, serviceId);
        return proxy;
    }

    private int GetServiceId(int packageId) =>
        _packageController.Value.GetPackageServiceId(packageId, "PBX");

    /// <summary>
    /// Copies only the state and limits that Renvedor owns. Code, name and extension range stay as
    /// they are in the DB.
    /// </summary>
    private static void ApplyRenvedorInfoToTenant(RenvedorTenantInfo info, PbxTenant tenant)
    {
        tenant.IsDisabled                = info.IsDisabled;
        tenant.MaxExtensions             = info.MaxExtensions;
        tenant.MaxChannels               = info.MaxChannels;
        tenant.MaxInboundChannels        = info.MaxInboundChannels;
        tenant.MaxOutboundChannels       = info.MaxOutboundChannels;
        tenant.MaxAnyChannels            = info.MaxAnyChannels;
        tenant.MaxVirtualExtensions      = info.MaxVirtualExtensions;
        tenant.MaxExternalAgents         = info.MaxExternalAgents;
        tenant.MaxFaxChannels            = info.MaxFaxChannels;
        tenant.MaxIvrs                   = info.MaxIvrs;
        tenant.MaxHunts                  = info.MaxHunts;
        tenant.MaxConferences            = info.MaxConferences;
        tenant.MaxQueues                 = info.MaxQueues;
        tenant.MaxDisas                  = info.MaxDisas;
        tenant.MaxVoicemails             = info.MaxVoicemails;
        tenant.MaxCampaigns              = info.MaxCampaigns;
        tenant.MaxDids                   = info.MaxDids;
        tenant.MaxMediaFiles             = info.MaxMediaFiles;
        tenant.MaxConditions             = info.MaxConditions;
        tenant.MaxPagings                = info.MaxPagings;
        tenant.MaxFlows                  = info.MaxFlows;
        tenant.MaxCustoms                = info.MaxCustoms;
        tenant.MaxFeatures               = info.MaxFeatures;
        tenant.MaxShortNumbers           = info.MaxShortNumbers;
        tenant.MaxCallerIdBlacklist      = info.MaxCallerIdBlacklist;
        tenant.MaxAgiScripts             = info.MaxAgiScripts;
        tenant.MaxConduits               = info.MaxConduits;
        tenant.MaxPhonebooks             = info.MaxPhonebooks;
        tenant.MaxProvisioning           = info.MaxProvisioning;
        tenant.AlertEmail                = info.AlertEmail;
        tenant.Note                      = info.Note;
        tenant.ExpirationDate            = info.ExpirationDate;
    }

    /// <summary>
    /// A missing RenvedorObjectId becomes 0. UpdatePbxTenant passes the id as its own argument and
    /// only calls this after checking that the id exists.
    /// </summary>
    private static RenvedorTenantInfo ToRenvedorInfo(PbxTenant tenant) => new RenvedorTenantInfo
    {
        RenvedorObjectId        = tenant.RenvedorObjectId ?? default,
        TenantCode           = tenant.TenantCode,
        TenantName           = tenant.TenantName,
        ExtensionStart       = tenant.ExtensionStart,
        ExtensionEnd         = tenant.ExtensionEnd,
        IsDisabled           = tenant.IsDisabled,
        MaxExtensions        = tenant.MaxExtensions,
        MaxChannels          = tenant.MaxChannels,
        MaxInboundChannels   = tenant.MaxInboundChannels,
        MaxOutboundChannels  = tenant.MaxOutboundChannels,
        MaxAnyChannels       = tenant.MaxAnyChannels,
        MaxVirtualExtensions = tenant.MaxVirtualExtensions,
        MaxExternalAgents    = tenant.MaxExternalAgents,
        MaxFaxChannels       = tenant.MaxFaxChannels,
        MaxIvrs              = tenant.MaxIvrs,
        MaxHunts             = tenant.MaxHunts,
        MaxConferences       = tenant.MaxConferences,
        MaxQueues            = tenant.MaxQueues,
        MaxDisas             = tenant.MaxDisas,
        MaxVoicemails        = tenant.MaxVoicemails,
        MaxCampaigns         = tenant.MaxCampaigns,
        MaxDids              = tenant.MaxDids,
        MaxMediaFiles        = tenant.MaxMediaFiles,
        MaxConditions        = tenant.MaxConditions,
        MaxPagings           = tenant.MaxPagings,
        MaxFlows             = tenant.MaxFlows,
        MaxCustoms           = tenant.MaxCustoms,
        MaxFeatures          = tenant.MaxFeatures,
        MaxShortNumbers      = tenant.MaxShortNumbers,
        MaxCallerIdBlacklist = tenant.MaxCallerIdBlacklist,
        MaxAgiScripts        = tenant.MaxAgiScripts,
        MaxConduits          = tenant.MaxConduits,
        MaxPhonebooks        = tenant.MaxPhonebooks,
        MaxProvisioning      = tenant.MaxProvisioning,
        AlertEmail           = tenant.AlertEmail,
        Note                 = tenant.Note,
        ExpirationDate       = tenant.ExpirationDate,
    };

    public bool TestRenvedorPbxConnection(int serviceId, string serverUrl, string apiKey, bool useExistingApiKey = false)
    {
        if (useExistingApiKey)
        {
            StringDictionary settings = _serverController.Value.GetServiceSettingsNoOverlay(serviceId);
            string existingUrl = settings?["ServerUrl"] ?? string.Empty;
            // If the URL differs, the stored key doesn't apply — test with an empty key so
            // the failure is loud, not silent.
            if (!string.Equals(existingUrl, serverUrl ?? string.Empty, StringComparison.OrdinalIgnoreCase))
                apiKey = string.Empty;
            else
                apiKey = settings?["apikey"] ?? string.Empty;
        }
        RenvedorPbxProxy proxy = GetProviderByServiceId(serviceId);
        return proxy.TestConnectionWithCredentials(serverUrl, apiKey);
    }

    public List<PbxTenant> GetPbxTenants(int packageId)
    {
        var tenants = _dataProvider.GetPbxTenantsFromDb(packageId);
        if (tenants.Count > 0)
        {
            // One org lookup serves all tenants. Tenants whose org is outside the package keep a
            // null OrgName.
            var orgNameById = _organizationController.Value.GetOrganizations(packageId, false)
                .ToDictionary(o => o.Id, o => o.Name);
            foreach (var t in tenants)
            {
                if (t.OrgItemId.HasValue && orgNameById.TryGetValue(t.OrgItemId.Value, out var name))
                    t.OrgName = name;
            }
        }
        return tenants;
    }

    public PbxTenant GetPbxTenant(int packageId, int tenantId)
    {
        PbxTenant tenant = _dataProvider.GetPbxTenantFromDb(packageId, tenantId);
        if (tenant == null)
            return null;

        // Limits shown for a linked tenant are fetched live from Renvedor, so this throws if Renvedor is
        // unreachable.
        if (tenant.RenvedorObjectId.HasValue)
            ApplyRenvedorInfoToTenant(GetProvider(packageId).GetTenant(tenant.RenvedorObjectId.Value), tenant);

        if (tenant.OrgItemId.HasValue)
        {
            var org = _organizationController.Value
                .GetOrganizations(packageId, false)
                .FirstOrDefault(o => o.Id == tenant.OrgItemId.Value);
            if (org != null)
                tenant.OrgName = org.Name;
        }

        return tenant;
    }

    public List<PbxTenant> GetImportablePbxTenants(int packageId)
    {
        int serviceId = GetServiceId(packageId);
        RenvedorTenantInfo[] renvedorTenants = GetProviderByServiceId(serviceId).GetTenants();
        // Codes already linked to any package on the same service are hidden, compared regardless
        // of case.
        var takenCodes = new HashSet<string>(
            _dataProvider.GetPbxTenantCodesByServiceId(serviceId),
            StringComparer.OrdinalIgnoreCase);

        return renvedorTenants
            .Where(t => !takenCodes.Contains(t.TenantCode))
            .Select(t => new PbxTenant
            {
                RenvedorObjectId      = t.RenvedorObjectId,
                TenantCode         = t.TenantCode,
                TenantName         = t.TenantName,
                ExtensionStart     = t.ExtensionStart,
                ExtensionEnd       = t.ExtensionEnd,
                IsDisabled         = t.IsDisabled,
                IsImportCandidate  = true,
            })
            .ToList();
    }

    private void RequireOrgInPackage(int packageId, int? orgItemId)
    {
        if (!orgItemId.HasValue)
            return;
        var ownsOrg = _organizationController.Value
            .GetOrganizations(packageId, false)
            .Any(o => o.Id == orgItemId.Value);
        if (!ownsOrg)
            throw new UnauthorizedAccessException("Access to the organization is denied.");
    }

    /// <summary>
    /// Steps run in order: org ownership, tenant quota, caps, Renvedor create, DB insert, org link. If
    /// the DB insert fails, the Renvedor tenant already exists with no DB row.
    /// </summary>
    public int AddPbxTenant(int packageId, PbxTenant tenant)
    {
        RequireOrgInPackage(packageId, tenant.OrgItemId);
        EnsureTenantQuota(packageId);
        ApplyQuotaCaps(packageId, tenant);
        int serviceId = GetServiceId(packageId);
        int renvedorObjectId = GetProviderByServiceId(serviceId).CreateTenant(
            tenant.TenantCode, tenant.TenantName, tenant.ExtensionStart, tenant.ExtensionEnd);
        tenant.RenvedorObjectId = renvedorObjectId;
        int tenantId = _dataProvider.InsertPbxTenant(packageId, serviceId, tenant);
        if (tenant.OrgItemId.HasValue)
            _dataProvider.UpsertPbxOrgLink(tenantId, tenant.OrgItemId);
        return tenantId;
    }

    public void UpdatePbxTenant(int packageId, PbxTenant tenant)
    {
        // The org check and the caps come before the lookup, so a rejected request never reaches
        // Renvedor or the DB.
        RequireOrgInPackage(packageId, tenant.OrgItemId);
        ApplyQuotaCaps(packageId, tenant);
        PbxTenant existing = _dataProvider.GetPbxTenantFromDb(packageId, tenant.Id)
            ?? throw new InvalidOperationException($"PBX tenant {tenant.Id} not found in package {packageId}.");

        if (!existing.RenvedorObjectId.HasValue)
            throw new InvalidOperationException($"PBX tenant {tenant.Id} has no RenvedorObjectId — cannot update provider.");

        GetProvider(packageId).UpdateTenant(existing.RenvedorObjectId.Value, ToRenvedorInfo(tenant));

        // The provider id is taken from the stored row, so a caller cannot repoint the tenant to
        // another Renvedor object.
        tenant.RenvedorObjectId = existing.RenvedorObjectId;
        _dataProvider.UpdatePbxTenantInDb(tenant.Id, tenant);
        // This runs even when OrgItemId is null, unlike AddPbxTenant, so an update can clear the
        // org link.
        _dataProvider.UpsertPbxOrgLink(tenant.Id, tenant.OrgItemId);
    }

    public void DeletePbxTenant(int packageId, int tenantId)
    {
        PbxTenant tenant = _dataProvider.GetPbxTenantFromDb(packageId, tenantId)
            ?? throw new InvalidOperationException($"PBX tenant {tenantId} not found in package {packageId}.");

        // A tenant that was never created in Renvedor is only removed from the DB. If the Renvedor
        // delete throws, the DB row is kept.
        if (tenant.RenvedorObjectId.HasValue)
            GetProvider(packageId).DeleteTenant(tenant.RenvedorObjectId.Value);

        _dataProvider.DeletePbxTenantFromDb(tenantId);
    }

    /// <summary>
    /// Takes quota like AddPbxTenant but sets no org link and applies no caps. The tenant keeps the
    /// limits it already has in Renvedor.
    /// </summary>
    public void ImportPbxTenant(int packageId, string tenantCode)
    {
        EnsureTenantQuota(packageId);
        int serviceId = GetServiceId(packageId);
        HashSet<string> takenCodes = new HashSet<string>(
            _dataProvider.GetPbxTenantCodesByServiceId(serviceId),
            StringComparer.OrdinalIgnoreCase);
        // Codes are unique per service regardless of case, so "ABC" and "abc" collide.
        if (takenCodes.Contains(tenantCode))
            throw new InvalidOperationException(
                $"Tenant with code '{tenantCode}' is already linked to a hosting space.");

        RenvedorPbxProxy proxy = GetProviderByServiceId(serviceId);
        RenvedorTenantInfo renvedorTenant = proxy.GetTenants()
            .FirstOrDefault(t => string.Equals(t.TenantCode, tenantCode, StringComparison.OrdinalIgnoreCase))
            ?? throw new InvalidOperationException($"Tenant with code '{tenantCode}' not found in Renvedor PBX.");

        var tenant = new PbxTenant
        {
            TenantCode     = renvedorTenant.TenantCode,
            TenantName     = renvedorTenant.TenantName,
            ExtensionStart = renvedorTenant.ExtensionStart,
            ExtensionEnd   = renvedorTenant.ExtensionEnd,
            RenvedorObjectId  = renvedorTenant.RenvedorObjectId,
        };

        _dataProvider.InsertPbxTenant(packageId, serviceId, tenant);
    }

    public List<PbxAvailableOrg> GetAvailableOrgsForTenant(int packageId, int? excludeTenantId)
    {
        var allOrgs = _organizationController.Value.GetOrganizations(packageId, false);
        // The excluded tenant's own org stays selectable, so editing a tenant can keep its current
        // org.
        var takenIds = _dataProvider.GetLinkedPbxOrgItemIds(packageId, excludeTenantId);
        return allOrgs
            .Where(o => !takenIds.Contains(o.Id))
            .Select(o => new PbxAvailableOrg { OrgItemId = o.Id, Name = o.Name })
            .ToList();
    }

    private void EnsureTenantQuota(int packageId)
    {
        QuotaValueInfo quota = _packageController.Value.GetPackageQuota(packageId, "PBX.Tenants");
        if (quota.QuotaExhausted)
            throw new InvalidOperationException($"The PBX tenants quota of package {packageId} is exhausted ({quota.QuotaUsedValue} of {quota.QuotaAllocatedValue} used).");
    }

    /// <summary>
    /// Every per-tenant limit is clamped to the package's own quota before anything is sent to
    /// Renvedor or stored. Each quota key below must exist in the package context.
    /// </summary>
    private void ApplyQuotaCaps(int packageId, PbxTenant tenant)
    {
        PackageContext package = _packageController.Value.GetPackageContext(packageId, false);
        tenant.MaxExtensions        = Cap(tenant.MaxExtensions,        package.Quotas["PBX.MaxExtensions"]);
        tenant.MaxChannels          = Cap(tenant.MaxChannels,          package.Quotas["PBX.MaxChannels"]);
        tenant.MaxInboundChannels   = Cap(tenant.MaxInboundChannels,   package.Quotas["PBX.MaxInboundChannels"]);
        tenant.MaxOutboundChannels  = Cap(tenant.MaxOutboundChannels,  package.Quotas["PBX.MaxOutboundChannels"]);
        tenant.MaxAnyChannels       = Cap(tenant.MaxAnyChannels,       package.Quotas["PBX.MaxAnyChannels"]);
        tenant.MaxVirtualExtensions = Cap(tenant.MaxVirtualExtensions, package.Quotas["PBX.MaxVirtualExtensions"]);
        tenant.MaxExternalAgents    = Cap(tenant.MaxExternalAgents,    package.Quotas["PBX.MaxExternalAgents"]);
        tenant.MaxFaxChannels       = Cap(tenant.MaxFaxChannels,       package.Quotas["PBX.MaxFaxChannels"]);
        tenant.MaxIvrs              = Cap(tenant.MaxIvrs,              package.Quotas["PBX.MaxIvrs"]);
        tenant.MaxHunts             = Cap(tenant.MaxHunts,             package.Quotas["PBX.MaxHunts"]);
        tenant.MaxConferences       = Cap(tenant.MaxConferences,       package.Quotas["PBX.MaxConferences"]);
        tenant.MaxQueues            = Cap(tenant.MaxQueues,            package.Quotas["PBX.MaxQueues"]);
        tenant.MaxDisas             = Cap(tenant.MaxDisas,             package.Quotas["PBX.MaxDisas"]);
        tenant.MaxVoicemails        = Cap(tenant.MaxVoicemails,        package.Quotas["PBX.MaxVoicemails"]);
        tenant.MaxCampaigns         = Cap(tenant.MaxCampaigns,         package.Quotas["PBX.MaxCampaigns"]);
        tenant.MaxDids              = Cap(tenant.MaxDids,              package.Quotas["PBX.MaxDids"]);
        tenant.MaxMediaFiles        = Cap(tenant.MaxMediaFiles,        package.Quotas["PBX.MaxMediaFiles"]);
        tenant.MaxConditions        = Cap(tenant.MaxConditions,        package.Quotas["PBX.MaxConditions"]);
        tenant.MaxPagings           = Cap(tenant.MaxPagings,           package.Quotas["PBX.MaxPagings"]);
        tenant.MaxFlows             = Cap(tenant.MaxFlows,             package.Quotas["PBX.MaxFlows"]);
        tenant.MaxCustoms           = Cap(tenant.MaxCustoms,           package.Quotas["PBX.MaxCustoms"]);
        tenant.MaxFeatures          = Cap(tenant.MaxFeatures,          package.Quotas["PBX.MaxFeatures"]);
        tenant.MaxShortNumbers      = Cap(tenant.MaxShortNumbers,      package.Quotas["PBX.MaxShortNumbers"]);
        tenant.MaxCallerIdBlacklist = Cap(tenant.MaxCallerIdBlacklist, package.Quotas["PBX.MaxCallerIdBlacklist"]);
        tenant.MaxAgiScripts        = Cap(tenant.MaxAgiScripts,        package.Quotas["PBX.MaxAgiScripts"]);
        tenant.MaxConduits          = Cap(tenant.MaxConduits,          package.Quotas["PBX.MaxConduits"]);
        tenant.MaxPhonebooks        = Cap(tenant.MaxPhonebooks,        package.Quotas["PBX.MaxPhonebooks"]);
        tenant.MaxProvisioning      = Cap(tenant.MaxProvisioning,      package.Quotas["PBX.MaxProvisioning"]);
    }

    /// <summary>
    /// Clamps a requested limit to the package quota, where -1 means unlimited on either side. For
    /// example, quota 50 with request -1 gives 50, with request 80 gives 50, and with request 30
    /// gives 30; quota -1 with request 80 gives 80.
    /// </summary>
    private static int Cap(int value, QuotaValueInfo quota)
    {
        // -1 means unlimited; the requested value passes through untouched.
        int max = quota.QuotaAllocatedValue;
        if (max == -1)
            return value;
        // -1 requested (unlimited) on a finite quota is also capped to the quota.
        return (value == -1 || value > max) ? max : value;
    }

    public PbxTeamsAppInfo GetTeamsApp(int packageId, int pbxTenantId)
    {
        var (tenant, orgItemId) = ResolveLinkedOrg(packageId, pbxTenantId);
        if (tenant == null || !orgItemId.HasValue)
            return null;

        var linked = _dataProvider.GetPbxTenantTeamsApp(pbxTenantId);
        if (linked == null)
            return null;

        // Best-effort refresh of live state from Entra. If anything fails, we still return
        // the cached row with whatever is in it — the controller side stays serviceable.
        try
        {
            var live = _microsoftOnlineServicesController.Value.GetTeamsPresenceApp(orgItemId.Value, linked.ApplicationClientId);
            if (live != null)
            {
                linked.DisplayName      = string.IsNullOrEmpty(live.DisplayName) ? linked.DisplayName : live.DisplayName;
                linked.SecretExpirationUtc = live.SecretExpirationUtc ?? linked.SecretExpirationUtc;
                // Here not compliant with no listed permissions becomes Unknown, whereas BuildInfo
                // maps the same case to AppMissing.
                linked.ComplianceStatus = live.IsCompliant
                    ? PbxTeamsAppComplianceStatus.Compliant
                    : (live.MissingPermissions.Count > 0
                        ? PbxTeamsAppComplianceStatus.MissingPermissions
                        : PbxTeamsAppComplianceStatus.Unknown);
                // MissingPermissions.Count on the line above is read before this null check, so a
                // null list from live would already have thrown into the catch.
                linked.MissingPermissions = live.MissingPermissions ?? new List<string>();
            }
            else
            {
                linked.ComplianceStatus = PbxTeamsAppComplianceStatus.AppMissing;
                linked.MissingPermissions = new List<string> { "App not found in Entra" };
            }
        }
        catch
        {
            linked.ComplianceStatus = PbxTeamsAppComplianceStatus.AppMissing;
            linked.MissingPermissions = new List<string> { "Could not reach Microsoft Graph" };
        }

        return linked;
    }

    public PbxTeamsAppInfo CreateTeamsApp(int packageId, int pbxTenantId)
    {
        var (tenant, orgItemId) = ResolveLinkedOrg(packageId, pbxTenantId);
        RequireLinkedOrg(tenant, orgItemId);

        var displayName = BuildDisplayName(tenant);

        var info = _microsoftOnlineServicesController.Value.CreateTeamsPresenceApp(orgItemId.Value, displayName);
        if (info == null || string.IsNullOrEmpty(info.ApplicationClientId))
            throw new InvalidOperationException("Failed to create the Teams Presence app in Entra.");

        _dataProvider.UpsertPbxTenantTeamsApp(
            pbxTenantId,
            info.AzureTenantId,
            info.ApplicationClientId,
            info.DisplayName,
            info.SecretExpirationUtc);

        // Stash the client secret in Documentation.Passwords alongside the link.
        if (!string.IsNullOrEmpty(info.ClientSecret))
            _passwordsController.Value.SaveApplicationSecret(orgItemId.Value, info.ApplicationClientId, info.ClientSecret);

        // Push fresh credentials to Renvedor so the PBX can complete Teams authentication.
        PushCredentialsToRenvedor(packageId, tenant, info.ApplicationClientId, info.ClientSecret);

        return BuildInfo(pbxTenantId, info);
    }

    public PbxTeamsAppInfo LinkExistingTeamsApp(int packageId, int pbxTenantId, string clientId, string clientSecret)
    {
        var (tenant, orgItemId) = ResolveLinkedOrg(packageId, pbxTenantId);
        RequireLinkedOrg(tenant, orgItemId);

        if (string.IsNullOrWhiteSpace(clientId))
            throw new ArgumentException("Client ID is required.", nameof(clientId));
        if (string.IsNullOrWhiteSpace(clientSecret))
            throw new ArgumentException("Client secret is required.", nameof(clientSecret));

        var info = _microsoftOnlineServicesController.Value.ValidateTeamsPresenceApp(orgItemId.Value, clientId, clientSecret);
        var linkInfo = BuildInfo(pbxTenantId, info);

        // Only persist when the app is compliant. Non-compliant attempts are surfaced back
        // to the operator with the missing-permission list — we do NOT silently accept an
        // app that can't actually function.
        if (linkInfo.ComplianceStatus == PbxTeamsAppComplianceStatus.Compliant)
        {
            _dataProvider.UpsertPbxTenantTeamsApp(
                pbxTenantId,
                info.AzureTenantId,
                info.ApplicationClientId,
                info.DisplayName,
                info.SecretExpirationUtc);

            // Vault the supplied secret too — operator typed it for this app, so it's the
            // freshest copy and worth persisting alongside the link.
            _passwordsController.Value.SaveApplicationSecret(orgItemId.Value, info.ApplicationClientId, clientSecret);

            // Push to Renvedor, as in CreateTeamsApp.
            PushCredentialsToRenvedor(packageId, tenant, info.ApplicationClientId, clientSecret);
        }

        return linkInfo;
    }

    public void UnlinkTeamsApp(int packageId, int pbxTenantId)
    {
        var (tenant, orgItemId) = ResolveLinkedOrg(packageId, pbxTenantId);
        if (tenant == null)
            throw new InvalidOperationException("PBX tenant not found.");
        // orgItemId null is allowed for unlink: tenant might lose its org link before
        // unlink is invoked (operators clean up in either order). The DB delete still
        // proceeds; only the vault purge is skipped because we can't scope it.

        var removed = _dataProvider.DeletePbxTenantTeamsApp(pbxTenantId);
        // Null means there was no stored link, so there is nothing to purge in the vault or in
        // Renvedor.
        if (!removed.HasValue)
            return;

        if (orgItemId.HasValue)
        {
            // Overwrite any vaulted secret with an empty string. Best-effort.
            try
            {
                // An empty string overwrites the stored secret. The vault call takes no delete, so
                // this is how the secret is purged.
                _passwordsController.Value.SaveApplicationSecret(orgItemId.Value, removed.Value.ApplicationClientId, string.Empty);
            }
            catch
            {
                // Vault purge failure must not undo the DB unlink.
            }
        }

        // Clear the revoked credentials on the Renvedor side.
        if (tenant != null && !string.IsNullOrEmpty(tenant.TenantCode))
        {
            try
            {
                // Clearing is keyed by tenant code. A tenant without a code is skipped above, just
                // as PushCredentialsToRenvedor skips it.
                GetProvider(packageId).ClearTeamsCredentials(tenant.TenantCode);
            }
            catch
            {
                // Renvedor-side wipe failure must not undo the local unlink.
            }
        }
    }

    public PbxTeamsAppInfo RotateTeamsApp(int packageId, int pbxTenantId)
    {
        var (tenant, orgItemId) = ResolveLinkedOrg(packageId, pbxTenantId);
        RequireLinkedOrg(tenant, orgItemId);

        var linked = _dataProvider.GetPbxTenantTeamsApp(pbxTenantId)
            ?? throw new InvalidOperationException("This PBX tenant has no linked Teams app — link or create one before rotating the secret.");

        var info = _microsoftOnlineServicesController.Value.RotateTeamsPresenceAppSecret(orgItemId.Value, linked.ApplicationClientId);
        if (info == null || string.IsNullOrEmpty(info.ClientSecret))
            throw new InvalidOperationException("Secret rotation failed — Entra returned no new credential.");

        // PRIMARY DELIVERY FIRST: push to Renvedor before any local persistence. If this fails,
        // the new secret is orphaned in Entra (the old one is still live until the operator
        // retries) but nothing in our DB / vault has changed — clean failure surface that
        // doesn't lose track of which credential is authoritative.
        try
        {
            PushCredentialsToRenvedor(packageId, tenant, info.ApplicationClientId, info.ClientSecret);
        }
        catch (Exception ex)
        {
            // Until this succeeds nothing local has changed. The error tells the operator that the
            // prior secret is still live in Entra.
            throw new InvalidOperationException(
                "New secret minted in Entra, but push to Renvedor failed. The previous secret is still valid in Entra — re-run rotation or apply the new secret manually.",
                ex);
        }

        // Renvedor accepted the new secret — persist as the new authoritative vault entry.
        _passwordsController.Value.SaveApplicationSecret(orgItemId.Value, info.ApplicationClientId, info.ClientSecret);

        _dataProvider.UpsertPbxTenantTeamsApp(
            pbxTenantId,
            info.AzureTenantId,
            info.ApplicationClientId,
            string.IsNullOrEmpty(info.DisplayName) ? linked.DisplayName : info.DisplayName,
            info.SecretExpirationUtc);

        // Revoke superseded passwords AFTER the new ones are confirmed working (Renvedor accepted
        // them, vault updated, DB updated).
        if (info.PriorKeyIds != null && info.PriorKeyIds.Count > 0)
        {
            try
            {
                _microsoftOnlineServicesController.Value.DeleteTeamsPresenceAppPasswords(
                    orgItemId.Value, info.ApplicationClientId, info.PriorKeyIds.ToArray());
            }
            catch
            {
                // Cleanup of orphan App Secrets shouldn't undo the successful rotation — operator
                // can revoke them manually from Entra UI if the API call dead-ends.
            }
        }

        // Compliance here comes from the rotation result. BuildInfo maps not compliant with no
        // missing permissions to AppMissing.
        return BuildInfo(pbxTenantId, new TeamsPresenceAppInfo
        {
            AzureTenantId      = info.AzureTenantId,
            ApplicationClientId = info.ApplicationClientId,
            DisplayName        = string.IsNullOrEmpty(info.DisplayName) ? linked.DisplayName : info.DisplayName,
            SecretExpirationUtc = info.SecretExpirationUtc,
            IsCompliant        = info.IsCompliant,
            MissingPermissions = info.MissingPermissions ?? new List<string>(),
        });
    }

    // Lookup helper for the Teams app endpoints: loads the tenant scoped to the package
    // together with its linked organization id.
    private (PbxTenant tenant, int? orgItemId) ResolveLinkedOrg(int packageId, int pbxTenantId)
    {
        PbxTenant tenant = _dataProvider.GetPbxTenantFromDb(packageId, pbxTenantId);
        return (tenant, tenant?.OrgItemId);
    }

    private static void RequireLinkedOrg(PbxTenant tenant, int? orgItemId)
    {
        if (tenant == null)
            throw new InvalidOperationException("PBX tenant not found.");
        if (!orgItemId.HasValue)
            throw new InvalidOperationException("This PBX tenant must be linked to an Organization before a Teams app can be created or linked.");
    }

    // RenvedorPBX-{TenantCode} when a code is set, otherwise the constant default.
    private static string BuildDisplayName(PbxTenant tenant)
    {
        var code = (tenant.TenantCode ?? string.Empty).Trim();
        // The code is trimmed. For example, " ab1 " gives "RenvedorPBX-ab1", and a blank code gives
        // the default name.
        return string.IsNullOrEmpty(code) ? DefaultTeamsAppDisplayName : $"RenvedorPBX-{code}";
    }

    private void PushCredentialsToRenvedor(int packageId, PbxTenant tenant, string applicationClientId, string clientSecret)
    {
        // A tenant with no code has no Renvedor key, so the push is silently skipped and no error is
        // raised.
        if (string.IsNullOrEmpty(tenant.TenantCode))
            return;
        GetProvider(packageId).PushTeamsCredentials(tenant.TenantCode, applicationClientId, clientSecret ?? string.Empty);
    }

    private static PbxTeamsAppInfo BuildInfo(int pbxTenantId, TeamsPresenceAppInfo source)
    {
        var status = source.IsCompliant
            ? PbxTeamsAppComplianceStatus.Compliant
            : ((source.MissingPermissions != null && source.MissingPermissions.Count > 0)
                ? PbxTeamsAppComplianceStatus.MissingPermissions
                : PbxTeamsAppComplianceStatus.AppMissing);

        return new PbxTeamsAppInfo
        {
            PbxTenantId         = pbxTenantId,
            AzureTenantId       = source.AzureTenantId,
            ApplicationClientId = source.ApplicationClientId ?? string.Empty,
            DisplayName         = source.DisplayName,
            SecretExpirationUtc = source.SecretExpirationUtc,
            ComplianceStatus    = status,
            MissingPermissions  = source.MissingPermissions ?? new List<string>(),
        };
    }

    public bool IsOrgLinkedToPbxTenant(int packageId, int orgItemId)
    {
        var linked = _dataProvider.GetLinkedPbxOrgItemIds(packageId, null);
        return linked.Contains(orgItemId);
    }

    public List<PbxUserExtension> GetUserExtensions(int packageId, int accountId)
    {
        // Returns the mappings hydrated with display data (extension number/name, teams flag)
        // fetched live from Renvedor. Mappings whose extension no longer exists in Renvedor are skipped.
        var (tenant, _) = ResolveTenantForAccount(packageId, accountId);
        if (tenant == null)
            return new List<PbxUserExtension>();
        IList<RenvedorExtensionInfo> rows;
        try
        {
            rows = GetProvider(packageId).GetExtensions(tenant.TenantCode) ?? Array.Empty<RenvedorExtensionInfo>();
        }
        catch (Exception ex)
        {
            // Surface the failure to logs instead of silently rendering an empty panel.
            TalleRex.Base.Log.Log.WriteError($"RenvedorPbxServerController.GetUserExtensions: live Renvedor call failed for tenant={tenant.TenantCode} (packageId={packageId}, accountId={accountId})", ex);
            // Last-resort path: return mapping rows without any Renvedor display fields rather than
            // throwing. The rows still prove the link exists; admins can see the drift and revoke.
            return _dataProvider.GetUserExtensionsForAccount(accountId)
                .Where(r => r.PbxTenantId == tenant.Id)
                .ToList();
        }
        // Grouping keeps the first row per id, so duplicate ids from Renvedor cannot break the
        // dictionary.
        var renvedorById = rows
            .GroupBy(e => e.RenvedorExtensionId)
            .ToDictionary(g => g.Key, g => g.First());
        // Renvedor may not contain extensions that used to be linked (extension was deleted on
        // the Renvedor side, or migration drift). Skip those mapping rows defensively.
        var mappings = _dataProvider.GetUserExtensionsForAccount(accountId)
            .Where(r => r.PbxTenantId == tenant.Id);
        var enriched = new List<PbxUserExtension>();
        foreach (var row in mappings)
        {
            if (!renvedorById.TryGetValue(row.RenvedorExtensionId, out var ext))
                continue; // mapping is stale (extension deleted in Renvedor) — skip silently
            row.ExtensionNumber = ext.ExtensionNumber;
            row.ExtensionName   = ext.ExtensionName;
            row.IsTeamsAuth     = ext.IsTeamsAuth;
            // Surface DID + External CallerID on the link list so admins see at-a-glance
            // whether a Teams extension is fully configured (OutboundNumber set, etc.).
            row.OutboundNumber   = ext.OutboundNumber;
            row.ExternalCallerId = ext.ExternalCallerId;
            enriched.Add(row);
        }
        return enriched;
    }

    public List<RenvedorExtensionInfo> GetAvailableExtensionsForUser(int packageId, int orgItemId)
    {
        var tenant = ResolveTenantForOrg(packageId, orgItemId);
        if (tenant == null)
            return new List<RenvedorExtensionInfo>();
        var exts = GetProvider(packageId).GetExtensions(tenant.TenantCode) ?? Array.Empty<RenvedorExtensionInfo>();
        var takenIds = new HashSet<int>(
            _dataProvider.GetUserExtensionsForTenant(tenant.Id).Select(r => r.RenvedorExtensionId));
        return exts.Where(e => !takenIds.Contains(e.RenvedorExtensionId)).ToList();
    }

    public PbxUserExtension LinkUserExtension(int packageId, int accountId, int orgItemId, int renvedorExtensionId)
    {
        // Look up the user once — we need the display name for the standard extension Name.
        var account = orgItemId > 0 ? _organizationController.Value.GetAccount(orgItemId, accountId, false) : null;
        if (account == null)
            throw new UnauthorizedAccessException("The account does not belong to the organization.");

        var tenant = ResolveTenantForOrg(packageId, orgItemId)
            ?? throw new InvalidOperationException("No PBX tenant is linked to this user's organization.");
        var proxy = GetProvider(packageId);
        var exts = proxy.GetExtensions(tenant.TenantCode) ?? Array.Empty<RenvedorExtensionInfo>();
        var target = exts.FirstOrDefault(e => e.RenvedorExtensionId == renvedorExtensionId)
            ?? throw new InvalidOperationException($"Extension {renvedorExtensionId} no longer exists in Renvedor.");

        EnforceTeamsCardinality(tenant.Id, accountId, target, exts);

        // The link is inserted before the name and DID comment are pushed. Push failures are only
        // logged, so the link stays even if Renvedor keeps its old labels.
        _dataProvider.InsertPbxUserExtension(tenant.Id, accountId, renvedorExtensionId);

        // Always rewrite Name and DID Comment to the standard format on every link.
        // Failure here doesn't roll back the link — admin can retry Save.
        var standardName    = BuildStandardExtensionName(tenant.TenantName, account, target.IsTeamsAuth);
        var standardComment = BuildStandardDidComment(account);
        PushStandardExtensionName(proxy, tenant.TenantCode, renvedorExtensionId, standardName);
        TryPushDidCommentForExtension(proxy, tenant.TenantCode, target, standardComment);

        return new PbxUserExtension
        {
            PbxTenantId       = tenant.Id,
            AccountId         = accountId,
            RenvedorExtensionId  = renvedorExtensionId,
            ExtensionNumber   = target.ExtensionNumber,
            ExtensionName     = target.ExtensionName,
            IsTeamsAuth       = target.IsTeamsAuth,
            CreatedDateUtc    = DateTime.UtcNow,
        };
    }

    public void UnlinkUserExtension(int packageId, int accountId, int renvedorExtensionId)
    {
        // Only links in this package's tenants are removed, so an account id can't reach mappings
        // in another package.
        var packageTenantIds = new HashSet<int>(_dataProvider.GetPbxTenantsFromDb(packageId).Select(t => t.Id));
        foreach (var row in _dataProvider.GetUserExtensionsForAccount(accountId)
                     .Where(r => r.RenvedorExtensionId == renvedorExtensionId && packageTenantIds.Contains(r.PbxTenantId))
                     .ToList())
            _dataProvider.DeletePbxUserExtension(row.PbxTenantId, accountId, renvedorExtensionId);
    }

    public PbxTenantExtensionStats GetTenantExtensionStats(int packageId, int tenantId)
    {
        var stats = new PbxTenantExtensionStats();
        var tenant = ResolveTenantById(packageId, tenantId);
        if (tenant == null)
            return stats;
        IList<RenvedorExtensionInfo> renvedorExts = Array.Empty<RenvedorExtensionInfo>();
        bool renvedorOk = false;
        try
        {
            renvedorExts = GetProvider(packageId).GetExtensions(tenant.TenantCode) ?? Array.Empty<RenvedorExtensionInfo>();
            renvedorOk = true;
        }
        catch (Exception ex)
        {
            TalleRex.Base.Log.Log.WriteError($"RenvedorPbxServerController.GetTenantExtensionStats: live Renvedor call failed for tenant={tenant.TenantCode} (packageId={packageId}, tenantId={tenantId})", ex);
        }

        var (orgUsers, usersOk) = TryGetOrgUsersForTenant(tenant);
        PruneOrphanedExtensionLinks(tenant, renvedorExts, orgUsers, renvedorOk, usersOk);

        var linked = _dataProvider.GetUserExtensionsForTenant(tenant.Id);
        stats.LinkedCount = linked.Count;
        stats.LivePbxReachable = renvedorOk;
        // When Renvedor is unreachable, only LinkedCount is set. The unlinked and misconfigured
        // counts stay at zero and LivePbxReachable tells the UI why.
        if (!renvedorOk)
            return stats;

        var linkedIds = new HashSet<int>(linked.Select(r => r.RenvedorExtensionId));
        var unlinked = renvedorExts.Where(e => !linkedIds.Contains(e.RenvedorExtensionId)).ToList();
        stats.UnlinkedCount = unlinked.Count;

        var unlinkedTeams = unlinked.Where(e => e.IsTeamsAuth).ToList();
        // Matchable counts need the user list. If it could not be read, the count stays 0 instead
        // of showing misleading partial numbers.
        if (unlinkedTeams.Count > 0 && usersOk)
        {
            var byAzureId = BuildAzureIdLookup(orgUsers);
            stats.UnlinkedMatchableCount = unlinkedTeams.Count(e =>
                !string.IsNullOrEmpty(e.TeamsUserAzureObjectId)
                && byAzureId.ContainsKey(e.TeamsUserAzureObjectId));
        }

        try
        {
            // This issues a second set of Renvedor calls and a second prune. A failure here leaves
            // MisconfiguredCount at 0 instead of failing the stats.
            stats.MisconfiguredCount = GetMisconfiguredExtensions(packageId, tenantId).Count;
        }
        catch (Exception ex)
        {
            TalleRex.Base.Log.Log.WriteError($"RenvedorPbxServerController.GetTenantExtensionStats: GetMisconfiguredExtensions failed for tenant={tenant.TenantCode} (packageId={packageId}, tenantId={tenantId})", ex);
        }

        return stats;
    }

    public List<PbxLinkedExtension> GetLinkedExtensions(int packageId, int tenantId)
    {
        // Returns every PbxUserExtensions mapping for this tenant, hydrated with display data
        // from Renvedor (number/name/teams) and the linked user's DisplayName + UPN. Mapping rows
        // whose extension no longer exists in Renvedor are filtered out — the existing admin list
        // also skips them silently, so reports and the UI stay in lockstep.
        var result = new List<PbxLinkedExtension>();
        var tenant = ResolveTenantById(packageId, tenantId);
        if (tenant == null)
            return result;
        IList<RenvedorExtensionInfo> renvedorExts = Array.Empty<RenvedorExtensionInfo>();
        bool renvedorOk = false;
        try
        {
            renvedorExts = GetProvider(packageId).GetExtensions(tenant.TenantCode) ?? Array.Empty<RenvedorExtensionInfo>();
            renvedorOk = true;
        }
        catch (Exception ex)
        {
            TalleRex.Base.Log.Log.WriteError($"RenvedorPbxServerController.GetLinkedExtensions: live Renvedor call failed for tenant={tenant.TenantCode} (packageId={packageId}, tenantId={tenantId})", ex);
        }

        var (orgUsers, usersOk) = TryGetOrgUsersForTenant(tenant);
        PruneOrphanedExtensionLinks(tenant, renvedorExts, orgUsers, renvedorOk, usersOk);

        var mappings = _dataProvider.GetUserExtensionsForTenant(tenant.Id);
        // Checked after the prune, so links that were just removed never show up.
        if (mappings.Count == 0)
            return result;
        var byRenvedorId = renvedorExts.ToDictionary(e => e.RenvedorExtensionId, e => e);
        var userById = orgUsers.ToDictionary(u => u.AccountId, u => u);
        foreach (var row in mappings)
        {
            if (!byRenvedorId.TryGetValue(row.RenvedorExtensionId, out var ext))
                continue;
            userById.TryGetValue(row.AccountId, out var user);
            result.Add(new PbxLinkedExtension
            {
                Id                    = row.Id,
                PbxTenantId           = row.PbxTenantId,
                AccountId             = row.AccountId,
                RenvedorExtensionId      = row.RenvedorExtensionId,
                ExtensionNumber       = ext.ExtensionNumber,
                ExtensionName         = ext.ExtensionName,
                IsTeamsAuth           = ext.IsTeamsAuth,
                LinkedDisplayName     = user?.DisplayName ?? string.Empty,
                LinkedUserPrincipalName = user?.UserPrincipalName ?? string.Empty,
            });
        }
        return result;
    }

    public List<PbxUnlinkedExtension> GetUnlinkedExtensions(int packageId, int tenantId)
    {
        var result = new List<PbxUnlinkedExtension>();
        var tenant = ResolveTenantById(packageId, tenantId);
        if (tenant == null)
            return result;
        IList<RenvedorExtensionInfo> renvedorExts;
        bool renvedorOk;
        try
        {
            renvedorExts = GetProvider(packageId).GetExtensions(tenant.TenantCode) ?? Array.Empty<RenvedorExtensionInfo>();
            renvedorOk = true;
        }
        catch (Exception ex)
        {
            TalleRex.Base.Log.Log.WriteError($"RenvedorPbxServerController.GetUnlinkedExtensions: live Renvedor call failed for tenant={tenant.TenantCode} (packageId={packageId}, tenantId={tenantId})", ex);
            // Unlike the other reports, this returns empty on a Renvedor failure, because an unlinked
            // list cannot be built without the live extensions.
            return result;
        }

        var (orgUsers, usersOk) = TryGetOrgUsersForTenant(tenant);
        PruneOrphanedExtensionLinks(tenant, renvedorExts, orgUsers, renvedorOk, usersOk);

        var linkedIds = new HashSet<int>(_dataProvider.GetUserExtensionsForTenant(tenant.Id).Select(r => r.RenvedorExtensionId));
        var unlinked = renvedorExts.Where(e => !linkedIds.Contains(e.RenvedorExtensionId)).ToList();
        if (unlinked.Count == 0)
            return result;

        var byAzureId = BuildAzureIdLookup(orgUsers);
        foreach (var ext in unlinked)
        {
            var row = new PbxUnlinkedExtension
            {
                RenvedorExtensionId       = ext.RenvedorExtensionId,
                ExtensionNumber        = ext.ExtensionNumber ?? string.Empty,
                ExtensionName          = ext.ExtensionName ?? string.Empty,
                IsTeamsAuth            = ext.IsTeamsAuth,
                TeamsUserAzureObjectId = ext.TeamsUserAzureObjectId ?? string.Empty,
            };
            // Only Teams extensions with an Entra object id are matched to a user, comparing ids
            // regardless of case.
            if (ext.IsTeamsAuth
                && !string.IsNullOrEmpty(ext.TeamsUserAzureObjectId)
                && byAzureId.TryGetValue(ext.TeamsUserAzureObjectId, out var match))
            {
                row.MatchedAccountId          = match.AccountId;
                row.MatchedDisplayName        = match.DisplayName ?? string.Empty;
                row.MatchedUserPrincipalName  = match.UserPrincipalName ?? string.Empty;
            }
            result.Add(row);
        }
        return result;
    }

    public PbxBulkLinkResult BulkLinkExtensions(int packageId, int tenantId, PbxExtensionLinkRequest[] requests)
    {
        var result = new PbxBulkLinkResult();
        if (requests == null || requests.Length == 0)
            return result;
        var tenant = ResolveTenantById(packageId, tenantId) ?? throw new InvalidOperationException($"PBX tenant {tenantId} not found.");
        var proxy = GetProvider(packageId);
        var tenantExts = proxy.GetExtensions(tenant.TenantCode) ?? Array.Empty<RenvedorExtensionInfo>();
        // ToDictionary throws if Renvedor ever returns the same extension id twice. GetUserExtensions
        // groups by id first to avoid this.
        var extById = tenantExts.ToDictionary(e => e.RenvedorExtensionId, e => e);
        var accounts = GetOrgUsersForTenant(tenant);
        var accountById = accounts.ToDictionary(a => a.AccountId, a => a);

        // Repeats of the same extension id are ignored after the first, so one request can't
        // produce two links or two failures for it.
        var seenExt = new HashSet<int>();
        foreach (var req in requests)
        {
            if (req == null)
                continue;
            int extId = req.RenvedorExtensionId;
            if (!seenExt.Add(extId))
                continue;
            try
            {
                if (!extById.TryGetValue(extId, out var ext))
                {
                    AddFailure(result, extId, $"Extension {extId} no longer exists in Renvedor.");
                    continue;
                }
                if (req.AccountId <= 0)
                {
                    AddFailure(result, extId, $"No user selected for extension {ext.ExtensionNumber}.");
                    continue;
                }
                if (!accountById.TryGetValue(req.AccountId, out var account))
                {
                    AddFailure(result, extId, $"User {req.AccountId} is not in the linked organization.");
                    continue;
                }
                // Each request runs in its own try, so one failure is recorded and the rest
                // continue. SuccessCount plus Failures covers every distinct non-null request.
                EnforceTeamsCardinality(tenant.Id, account.AccountId, ext, tenantExts);
                _dataProvider.InsertPbxUserExtension(tenant.Id, account.AccountId, extId);
                var standardName    = BuildStandardExtensionName(tenant.TenantName, account, ext.IsTeamsAuth);
                var standardComment = BuildStandardDidComment(account);
                PushStandardExtensionName(proxy, tenant.TenantCode, extId, standardName);
                TryPushDidCommentForExtension(proxy, tenant.TenantCode, ext, standardComment);
                result.SuccessCount++;
            }
            catch (Exception ex)
            {
                AddFailure(result, extId, ex.Message);
            }
        }
        return result;
    }

    public PbxBulkDeleteResult BulkDeleteExtensions(int packageId, int tenantId, int[] renvedorExtensionIds)
    {
        var result = new PbxBulkDeleteResult();
        if (renvedorExtensionIds == null || renvedorExtensionIds.Length == 0)
            return result;
        var tenant = ResolveTenantById(packageId, tenantId) ?? throw new InvalidOperationException($"PBX tenant {tenantId} not found.");
        var proxy = GetProvider(packageId);

        var renvedorLookup = _dataProvider.GetUserExtensionsForTenant(tenant.Id)
            .ToDictionary(r => r.RenvedorExtensionId, r => r);
        foreach (int extId in renvedorExtensionIds.Distinct())
        {
            try
            {
                // The extension is deleted in Renvedor first. The local link removal is best-effort,
                // so a failure there still counts as success and can leave a link that the next
                // read prunes.
                proxy.DeleteExtension(tenant.TenantCode, extId);
                if (renvedorLookup.TryGetValue(extId, out var link))
                {
                    try { _dataProvider.DeletePbxUserExtension(tenant.Id, link.AccountId, extId); } catch { }
                }
                result.SuccessCount++;
            }
            catch (Exception ex)
            {
                result.Failures.Add(new PbxBulkDeleteFailure { RenvedorExtensionId = extId, Reason = ex.Message });
            }
        }
        return result;
    }

    public PbxBulkUnlinkResult BulkUnlinkExtensions(int packageId, int tenantId, int[] renvedorExtensionIds)
    {
        var result = new PbxBulkUnlinkResult();
        if (renvedorExtensionIds == null || renvedorExtensionIds.Length == 0)
            return result;
        var tenant = ResolveTenantById(packageId, tenantId) ?? throw new InvalidOperationException($"PBX tenant {tenantId} not found.");

        var renvedorLookup = _dataProvider.GetUserExtensionsForTenant(tenant.Id)
            .ToDictionary(r => r.RenvedorExtensionId, r => r);
        foreach (int extId in renvedorExtensionIds.Distinct())
        {
            try
            {
                // Ids with no link count as successes, so unlinking is idempotent.
                if (!renvedorLookup.TryGetValue(extId, out var link))
                {
                    result.SuccessCount++;
                    continue;
                }
                _dataProvider.DeletePbxUserExtension(tenant.Id, link.AccountId, extId);
                result.SuccessCount++;
            }
            catch (Exception ex)
            {
                result.Failures.Add(new PbxBulkUnlinkFailure { RenvedorExtensionId = extId, Reason = ex.Message });
            }
        }
        return result;
    }

    private (PbxTenant tenant, int? orgItemId) ResolveTenantForAccount(int packageId, int accountId)
    {
        // Find which org this user belongs to, then which PBX tenant is bound to that org.
        var account = _organizationController.Value.GetAccountById(accountId);
        if (account == null)
            return (null, null);
        var tenant = ResolveTenantForOrg(packageId, account.ItemId);
        return (tenant, tenant?.OrgItemId);
    }

    private PbxTenant ResolveTenantForOrg(int packageId, int orgItemId)
    {
        // At most one tenant per org is expected, and the first match wins if more exist.
        return _dataProvider.GetPbxTenantsFromDb(packageId)
            .FirstOrDefault(t => t.OrgItemId == orgItemId);
    }

    private PbxTenant ResolveTenantById(int packageId, int tenantId)
    {
        return _dataProvider.GetPbxTenantsFromDb(packageId).FirstOrDefault(t => t.Id == tenantId);
    }

    private List<OrganizationUser> GetOrgUsersForTenant(PbxTenant tenant)
    {
        if (tenant == null || !tenant.OrgItemId.HasValue)
            return new List<OrganizationUser>();
        return _organizationController.Value.GetOrganizationUsers(tenant.OrgItemId.Value);
    }

    // Safe wrapper used by the read-only feature reports so a failing org-user lookup can't
    // fail the whole report. usersOk=false signals "the org-user lookup was unavailable —
    // don't trust the list as authoritative" to any downstream prune, so we never strip valid
    // mappings just because we couldn't fetch users.
    private (List<OrganizationUser> users, bool usersOk) TryGetOrgUsersForTenant(PbxTenant tenant)
    {
        // With no linked org the user list is empty and usersOk is false. The prune then treats
        // the user side as unknown instead of as "no users", which would delete every link.
        if (tenant == null || !tenant.OrgItemId.HasValue)
            return (new List<OrganizationUser>(), false);
        try
        {
            return (_organizationController.Value.GetOrganizationUsers(tenant.OrgItemId.Value), true);
        }
        catch
        {
            return (new List<OrganizationUser>(), false);
        }
    }

    /// <summary>
    /// Deletes mapping rows whose extension is gone from Renvedor or whose account is no longer among
    /// the org users. Each side is only consulted when its fetch succeeded, so a failed read never
    /// counts as "missing".
    /// </summary>
    private void PruneOrphanedExtensionLinks(PbxTenant tenant,
                                             IList<RenvedorExtensionInfo> renvedorExts,
                                             List<OrganizationUser> users,
                                             bool renvedorOk,
                                             bool usersOk)
    {
        if (tenant == null)
            return;
        // Skip the prune if we couldn't read either side — otherwise the cleanup
        // would delete every link because every RenvedorExtensionId/AccountId lookup misses.
        if (!renvedorOk && !usersOk)
            return;
        var links = _dataProvider.GetUserExtensionsForTenant(tenant.Id);
        if (links.Count == 0)
            return;
        HashSet<int> renvedorIds = renvedorOk
            ? new HashSet<int>(renvedorExts.Select(e => e.RenvedorExtensionId))
            : null;
        HashSet<int> accountIds = usersOk
            ? new HashSet<int>(users.Select(u => u.AccountId))
            : null;
        int pruned = 0;
        foreach (var link in links)
        {
            // A null set means that side could not be read. The row is then judged on the other
            // side alone and is never dropped for this reason.
            bool missingFromRenvedor = renvedorIds != null && !renvedorIds.Contains(link.RenvedorExtensionId);
            bool missingFromUsers = accountIds != null && !accountIds.Contains(link.AccountId);
            // A row is kept only when neither readable side reports it missing. For example, with
            // Renvedor ids {5, 7} and Renvedor readable but users unreadable, a link to extension 9 is
            // deleted and a link to extension 5 is kept.
            if (!missingFromRenvedor && !missingFromUsers)
                continue;
            try
            {
                // A failed delete is swallowed, so the caller's read never fails because of
                // cleanup. The row stays and will be retried on the next read.
                _dataProvider.DeletePbxUserExtension(link.PbxTenantId, link.AccountId, link.RenvedorExtensionId);
                pruned++;
            }
            catch
            {
                // Best-effort prune — never fail the caller's read because cleanup couldn't write.
            }
        }
        if (pruned > 0)
        {
            try { TalleRex.Base.Log.Log.WriteInfo($"PBX: pruned {pruned} orphan PbxUserExtensions row(s) for tenant {tenant.TenantCode} (renvedorOk={renvedorOk}, usersOk={usersOk})."); } catch { }
        }
    }

    public List<PbxUserPicker> GetTenantOrgUsers(int packageId, int tenantId)
    {
        var tenant = ResolveTenantById(packageId, tenantId);
        if (tenant == null)
            return new List<PbxUserPicker>();
        return GetOrgUsersForTenant(tenant)
            .Select(u => new PbxUserPicker
            {
                AccountId         = u.AccountId,
                DisplayName       = u.DisplayName ?? string.Empty,
                UserPrincipalName = u.UserPrincipalName ?? string.Empty,
            })
            .OrderBy(u => u.DisplayName, StringComparer.OrdinalIgnoreCase)
            .ToList();
    }

    private static Dictionary<string, OrganizationUser> BuildAzureIdLookup(IEnumerable<OrganizationUser> users)
    {
        var dict = new Dictionary<string, OrganizationUser>(StringComparer.OrdinalIgnoreCase);
        foreach (var u in users)
        {
            if (string.IsNullOrWhiteSpace(u.AzureObjectId))
                continue;
            // On duplicate object ids the first user wins, so the match stays stable.
            if (!dict.ContainsKey(u.AzureObjectId))
                dict[u.AzureObjectId] = u;
        }
        return dict;
    }

    /// <summary>
    /// A user may hold at most one Teams-auth extension per tenant. Standard extensions are not
    /// limited.
    /// </summary>
    private void EnforceTeamsCardinality(int pbxTenantId, int accountId, RenvedorExtensionInfo target, IList<RenvedorExtensionInfo> tenantExts)
    {
        if (!target.IsTeamsAuth)
            return;
        bool alreadyHasTeams = _dataProvider.GetUserExtensionsForAccount(accountId)
            .Where(r => r.PbxTenantId == pbxTenantId)
            .Any(row =>
            {
                // The Teams flag of an existing link is read from the live Renvedor list. A link to
                // an extension no longer in Renvedor doesn't count.
                var existing = tenantExts.FirstOrDefault(e => e.RenvedorExtensionId == row.RenvedorExtensionId);
                return existing != null && existing.IsTeamsAuth;
            });
        if (alreadyHasTeams)
            throw new InvalidOperationException("This user already has a Teams extension linked. Unlink it before linking a new Teams extension.");
    }

    // Standard display rules — applied on every link:
    //   Teams:    "MSTEAMS: {tenant name} - {Firstname} {Lastname} ({UserPrincipalName})"
    //   Standard: "{Firstname} {Lastname}"
    private static string BuildStandardExtensionName(string tenantName, OrganizationUser account, bool isTeams)
    {
        string person = BuildPersonName(account);
        if (!isTeams)
            return person;
        string upn    = (account.UserPrincipalName ?? string.Empty).Trim();
        string tenant = (tenantName ?? string.Empty).Trim();
        return string.IsNullOrEmpty(upn)
            ? $"MSTEAMS: {tenant} - {person}"
            : $"MSTEAMS: {tenant} - {person} ({upn})";
    }

    // DID Comment: "{Firstname} {Lastname}". The DID Comment IS the human label in the
    // PBX UI — there's no separate free-text field on a DID.
    private static string BuildStandardDidComment(OrganizationUser account)
    {
        // Falls back to DisplayName when firstname and lastname are both empty; never to the UPN.
        string first = (account.FirstName ?? string.Empty).Trim();
        string last  = (account.LastName ?? string.Empty).Trim();
        // Unlike the extension name, this never falls back to the UPN or "Unknown". A blank result
        // makes the DID push skip.
        if (first.Length == 0 && last.Length == 0)
            return (account.DisplayName ?? string.Empty).Trim();
        return (first + " " + last).Trim();
    }

    private static string BuildPersonName(OrganizationUser account)
    {
        string first = (account.FirstName ?? string.Empty).Trim();
        string last  = (account.LastName ?? string.Empty).Trim();
        string full  = first.Length > 0 || last.Length > 0
            ? (first + " " + last).Trim()
            : (account.DisplayName ?? string.Empty).Trim();
        // Fallback chain: first and last name, then DisplayName, then the UPN, then "Unknown", so
        // an extension is never given an empty name.
        if (string.IsNullOrEmpty(full))
            full = (account.UserPrincipalName ?? string.Empty).Trim();
        if (string.IsNullOrEmpty(full))
            full = "Unknown";
        return full;
    }

    private void PushStandardExtensionName(RenvedorPbxProxy proxy, string tenantCode, int renvedorExtensionId, string standardName)
    {
        try { proxy.UpdateExtensionName(tenantCode, renvedorExtensionId, standardName); }
        catch (Exception ex) { try { TalleRex.Base.Log.Log.WriteError($"RenvedorPbxServerController.PushStandardExtensionName failed for tenant={tenantCode} ext={renvedorExtensionId}", ex); } catch { } }
    }

    private static void AddFailure(PbxBulkLinkResult result, int extId, string reason)
    {
        result.Failures.Add(new PbxBulkLinkFailure { RenvedorExtensionId = extId, Reason = reason });
    }

    public List<PbxMisconfiguredExtension> GetMisconfiguredExtensions(int packageId, int tenantId)
    {
        var result = new List<PbxMisconfiguredExtension>();
        var tenant = ResolveTenantById(packageId, tenantId);
        if (tenant == null)
            return result;

        IList<RenvedorExtensionInfo> renvedorExts;
        IList<RenvedorDidInfo> renvedorDids;
        bool renvedorOk;
        RenvedorPbxProxy proxy = GetProvider(packageId);
        try
        {
            renvedorExts = proxy.GetExtensions(tenant.TenantCode) ?? Array.Empty<RenvedorExtensionInfo>();
            renvedorDids = proxy.GetDids(tenant.TenantCode) ?? Array.Empty<RenvedorDidInfo>();
            renvedorOk = true;
        }
        catch
        {
            // A failure on extensions or DIDs returns an empty list, so callers can't tell it
            // apart from "no issues".
            return result;
        }

        var (orgUsers, usersOk) = TryGetOrgUsersForTenant(tenant);
        // The prune runs before the links are reloaded, so the report only lists rows that
        // survived it.
        PruneOrphanedExtensionLinks(tenant, renvedorExts, orgUsers, renvedorOk, usersOk);

        var links = _dataProvider.GetUserExtensionsForTenant(tenant.Id);
        if (links.Count == 0)
            return result;

        var byRenvedorId = renvedorExts.ToDictionary(e => e.RenvedorExtensionId, e => e);
        var didsByNumber = NormalizeDidLookup(renvedorDids);
        var accountsById = orgUsers.ToDictionary(a => a.AccountId, a => a);

        foreach (var row in links)
        {
            if (!byRenvedorId.TryGetValue(row.RenvedorExtensionId, out var ext))
                continue;

            var issues = new List<PbxMisconfigurationIssue>();

            // Teams: OutboundNumber == AuthenticationCallerId is mandatory for SBC validation.
            if (ext.IsTeamsAuth)
            {
                // Only digits are compared, so "+1 (555) 010-0000" and "15550100000" count as
                // equal. If either side is empty, no mismatch is raised.
                string oubN = NormalizePhone(ext.OutboundNumber);
                string authN = NormalizePhone(ext.AuthenticationCallerId);
                if (!string.IsNullOrEmpty(oubN) && !string.IsNullOrEmpty(authN) && oubN != authN)
                    issues.Add(new PbxMisconfigurationIssue
                    {
                        IssueType = PbxMisconfigurationIssueType.OutboundCallerIdMismatch,
                        Description = $"Outbound Number ({ext.OutboundNumber}) does not match Authentication CallerID ({ext.AuthenticationCallerId}). Microsoft Teams Direct Routing requires both to be equal.",
                    });
            }

            // Outbound Number set + no matching DID at all in renvedor → inbound calls can't route.
            // Matching falls back to the last 10 and last 7 digits so an extension stored with
            // country-code / leading-1 formatting matches the same DID stored without.
            if (!string.IsNullOrEmpty(ext.OutboundNumber)
                && NormalizePhone(ext.OutboundNumber) != NormalizePhone(ext.ExtensionNumber))
            {
                var match = FindMatchingDid(didsByNumber, ext.OutboundNumber);
                if (match == null)
                    issues.Add(new PbxMisconfigurationIssue
                    {
                        IssueType = PbxMisconfigurationIssueType.DidNotInTenant,
                        Description = $"No DID with number {ext.OutboundNumber} exists in this Renvedor tenant.",
                    });
                else if (ext.IsTeamsAuth)
                {
                    // For Teams SBC, the DID must route TO an EXT destination pointing at
                    // this extension. Only checked when the DID has destinations to inspect.
                    RenvedorDidDestination[] destinations = null;
                    // If the destination fetch fails or returns none, nothing is flagged. Only a
                    // non-empty list with no EXT entry for this extension counts as misrouted.
                    try { destinations = proxy.GetDidDestinations(tenant.TenantCode, match.DidId); } catch { }
                    bool misrouted = destinations != null
                        && destinations.Length != 0
                        && !destinations.Any(d => string.Equals(d.Type, "EXT", StringComparison.OrdinalIgnoreCase)
                                               && d.TargetId == ext.RenvedorExtensionId);
                    if (misrouted)
                        issues.Add(new PbxMisconfigurationIssue
                        {
                            IssueType = PbxMisconfigurationIssueType.DidNotRoutedHere,
                            Description = $"DID {ext.OutboundNumber} exists but does not route inbound calls to extension {ext.ExtensionNumber}.",
                        });
                }
            }

            if (issues.Count == 0)
                continue;

            accountsById.TryGetValue(row.AccountId, out var owningUser);
            result.Add(new PbxMisconfiguredExtension
            {
                RenvedorExtensionId             = ext.RenvedorExtensionId,
                ExtensionNumber              = ext.ExtensionNumber,
                ExtensionName                = ext.ExtensionName,
                IsTeamsAuth                  = ext.IsTeamsAuth,
                OutboundNumber               = ext.OutboundNumber,
                AuthenticationCallerId       = ext.AuthenticationCallerId,
                ExternalCallerId             = ext.ExternalCallerId,
                LinkedDisplayName            = owningUser?.DisplayName ?? string.Empty,
                Issues                       = issues,
            });
        }
        return result;
    }

    // Keeps digits only.
    private static string NormalizePhone(string raw)
    {
        if (string.IsNullOrEmpty(raw))
            return string.Empty;
        var digits = new StringBuilder(raw.Length);
        foreach (char ch in raw)
        {
            if (ch >= '0' && ch <= '9')
                digits.Append(ch);
        }
        return digits.ToString();
    }

    private static Dictionary<string, RenvedorDidInfo> NormalizeDidLookup(IEnumerable<RenvedorDidInfo> dids)
    {
        var dict = new Dictionary<string, RenvedorDidInfo>();
        foreach (var did in dids)
        {
            string key = NormalizePhone(did.Number);
            // DIDs with no digits are skipped, and on duplicate digit keys the first DID wins.
            if (!string.IsNullOrEmpty(key) && !dict.ContainsKey(key))
                dict[key] = did;
        }
        return dict;
    }

    // Exact digit match first, then the last 10 and the last 7 digits.
    private static RenvedorDidInfo FindMatchingDid(Dictionary<string, RenvedorDidInfo> didsByNumber, string outboundNumber)
    {
        string digits = NormalizePhone(outboundNumber);
        if (string.IsNullOrEmpty(digits))
            return null;
        if (didsByNumber.TryGetValue(digits, out var exact))
            return exact;
        // Longer tails are tried first. For example, "15550100000" has no exact entry, and its
        // last 10 digits "5550100000" then match a DID stored without the leading 1.
        foreach (int tail in new[] { 10, 7 })
        {
            // The 7-digit fallback can match DIDs with different area codes that share the same
            // last seven digits; the first one stored for that tail wins.
            if (digits.Length >= tail
                && didsByNumber.TryGetValue(digits.Substring(digits.Length - tail), out var match))
                return match;
        }
        return null;
    }

    private void TryPushDidCommentForExtension(RenvedorPbxProxy proxy, string tenantCode, RenvedorExtensionInfo ext, string standardComment)
    {
        // Extensions with no outbound number, or users with no usable name, leave the DID comment
        // untouched.
        if (string.IsNullOrEmpty(ext?.OutboundNumber))
            return;
        if (string.IsNullOrWhiteSpace(standardComment))
            return;
        try
        {
            var dids = proxy.GetDids(tenantCode) ?? Array.Empty<RenvedorDidInfo>();
            var did = FindMatchingDid(NormalizeDidLookup(dids), ext.OutboundNumber);
            // A non-positive DidId is treated as not found.
            if (did == null || did.DidId <= 0)
                return;
            proxy.UpdateDidComment(tenantCode, did.DidId, standardComment);
        }
        catch (Exception ex)
        {
            try { TalleRex.Base.Log.Log.WriteError($"RenvedorPbxServerController.TryPushDidCommentForExtension failed for tenant={tenantCode} ext={ext?.RenvedorExtensionId}", ex); } catch { }
        }
    }

    // ---- Voice & PSTN compliance status ----

    public PbxTenantVoicePoliciesStatus GetTenantVoicePoliciesStatus(int packageId, int tenantId)
    {
        var result = new PbxTenantVoicePoliciesStatus();
        var (tenant, orgItemId) = ResolveLinkedOrg(packageId, tenantId);
        if (tenant == null || !orgItemId.HasValue)
        {
            result.TenantHasOrg = false;
            return result;
        }
        result.TenantHasOrg = true;

        var link = _dataProvider.GetPbxTenantVoicePolicies(tenant.Id);
        var (expectedGw, expectedVrRaw, expectedVrpRaw) = ResolveExpectedIdentities(tenant, link);

        var snapshot = _microsoftOnlineServicesController.Value.GetTeamsTenantVoicePolicySnapshot(orgItemId.Value);
        result.Reachable    = snapshot.Reachable;
        result.ErrorMessage = snapshot.ErrorMessage;

        result.PstnGateway      = CompareGateway(snapshot, expectedGw);
        result.PstnUsage        = ComparePstnUsage(snapshot);
        result.VoiceRoute       = CompareVoiceRoute(snapshot, expectedVrRaw, expectedGw);
        result.VoiceRoutingPolicy = CompareVoiceRoutingPolicy(snapshot, expectedVrpRaw);
        // Linked flag tells the UI whether the identity came from a stored link. When false
        // the card is rendering the conventional default identity.
        result.PstnGateway.IsLinked        = !string.IsNullOrWhiteSpace(link?.PstnGatewayIdentity);
        result.VoiceRoute.IsLinked         = !string.IsNullOrWhiteSpace(link?.VoiceRouteIdentity);
        result.VoiceRoutingPolicy.IsLinked = !string.IsNullOrWhiteSpace(link?.VoiceRoutingPolicyIdentity);

        // If the snapshot itself failed (org's missing perms), surface every card as Unknown
        // rather than letting "missing" masquerade as "actually missing".
        if (!snapshot.Reachable)
        {
            foreach (var card in new[] { result.PstnGateway, result.PstnUsage, result.VoiceRoute, result.VoiceRoutingPolicy })
                card.Status = PbxVoicePolicyStatus.Unreachable;
        }

        return result;
    }

    public List<PbxVoicePolicyPicker> ListTenantPstnGateways(int packageId, int tenantId)
    {
        // With no linked org, the snapshot is empty and each picker returns an empty list without
        // calling Teams.
        var snapshot = LoadSnapshotOrEmpty(packageId, tenantId);
        return snapshot.Gateways
            .Select(g => new PbxVoicePolicyPicker
            {
                Identity = g.Identity,
                Summary  = $"{g.Identity} — port {g.SipSignalingPort}, {(g.Enabled ? "enabled" : "disabled")}, max sessions {g.MaxConcurrentSessions}",
            })
            .OrderBy(p => p.Identity, StringComparer.OrdinalIgnoreCase)
            .ToList();
    }

    public List<PbxVoicePolicyPicker> ListTenantVoiceRoutes(int packageId, int tenantId)
    {
        var snapshot = LoadSnapshotOrEmpty(packageId, tenantId);
        return snapshot.VoiceRoutes
            .Select(r => new PbxVoicePolicyPicker
            {
                Identity = r.Identity,
                Summary  = $"{r.Identity} — pattern '{r.NumberPattern}', priority {r.Priority}, "
                         + $"gateways [{string.Join(",", r.OnlinePstnGatewayList)}], "
                         + $"usages [{string.Join(",", r.OnlinePstnUsages)}]",
            })
            .OrderBy(p => p.Identity, StringComparer.OrdinalIgnoreCase)
            .ToList();
    }

    public List<PbxVoicePolicyPicker> ListTenantVoiceRoutingPolicies(int packageId, int tenantId)
    {
        var snapshot = LoadSnapshotOrEmpty(packageId, tenantId);
        return snapshot.VoiceRoutingPolicies
            .Select(p => new PbxVoicePolicyPicker
            {
                Identity = p.Identity,
                Summary  = p.Identity + " — usages [" + string.Join(",", p.OnlinePstnUsages) + "]",
            })
            .OrderBy(p => p.Identity, StringComparer.OrdinalIgnoreCase)
            .ToList();
    }

    public PbxTenantVoicePoliciesStatus CreatePstnGateway(int packageId, int tenantId)
    {
        var (tenant, orgItemId) = ResolveLinkedOrg(packageId, tenantId);
        RequireLinkedOrg(tenant, orgItemId);
        var link = _dataProvider.GetPbxTenantVoicePolicies(tenant.Id);
        var (gw, _, _) = ResolveExpectedIdentities(tenant, link);
        // Each create uses the resolved identity, stored or default, and then returns the status
        // freshly re-read from Teams.
        _microsoftOnlineServicesController.Value.CreateTeamsPstnGateway(orgItemId.Value, gw);
        return GetTenantVoicePoliciesStatus(packageId, tenantId);
    }

    public PbxTenantVoicePoliciesStatus EnsurePstnUsage(int packageId, int tenantId)
    {
        var (tenant, orgItemId) = ResolveLinkedOrg(packageId, tenantId);
        RequireLinkedOrg(tenant, orgItemId);
        _microsoftOnlineServicesController.Value.EnsureTeamsPstnUsageUnrestricted(orgItemId.Value);
        return GetTenantVoicePoliciesStatus(packageId, tenantId);
    }

    public PbxTenantVoicePoliciesStatus CreateVoiceRoute(int packageId, int tenantId)
    {
        var (tenant, orgItemId) = ResolveLinkedOrg(packageId, tenantId);
        RequireLinkedOrg(tenant, orgItemId);
        var link = _dataProvider.GetPbxTenantVoicePolicies(tenant.Id);
        var (gw, vr, _) = ResolveExpectedIdentities(tenant, link);
        // The route is given the extension digit width, so its pattern follows the tenant's
        // numbering.
        _microsoftOnlineServicesController.Value.CreateTeamsVoiceRoute(orgItemId.Value, vr, gw, MinExtensionDigits(tenant));
        return GetTenantVoicePoliciesStatus(packageId, tenantId);
    }

    public PbxTenantVoicePoliciesStatus CreateVoiceRoutingPolicy(int packageId, int tenantId)
    {
        var (tenant, orgItemId) = ResolveLinkedOrg(packageId, tenantId);
        RequireLinkedOrg(tenant, orgItemId);
        var link = _dataProvider.GetPbxTenantVoicePolicies(tenant.Id);
        var (_, _, vrp) = ResolveExpectedIdentities(tenant, link);
        _microsoftOnlineServicesController.Value.CreateTeamsVoiceRoutingPolicy(orgItemId.Value, vrp);
        return GetTenantVoicePoliciesStatus(packageId, tenantId);
    }

    public PbxTenantVoicePoliciesStatus LinkExistingVoicePolicies(int packageId, int tenantId,
                                                                 string pstnGatewayIdentity,
                                                                 string voiceRouteIdentity,
                                                                 string voiceRoutingPolicyIdentity)
    {
        // Linking identities needs no org, only the tenant. The status returned for a tenant
        // without an org only reports TenantHasOrg as false.
        var (tenant, _) = ResolveLinkedOrg(packageId, tenantId);
        if (tenant == null)
            throw new InvalidOperationException("PBX tenant not found.");
        var existing = _dataProvider.GetPbxTenantVoicePolicies(tenant.Id);
        // A null argument keeps the stored identity, while an empty or whitespace argument clears
        // it (stored as null), which reverts to the default identity.
        string gw  = pstnGatewayIdentity        ?? existing?.PstnGatewayIdentity        ?? string.Empty;
        string vr  = voiceRouteIdentity         ?? existing?.VoiceRouteIdentity         ?? string.Empty;
        string vrp = voiceRoutingPolicyIdentity ?? existing?.VoiceRoutingPolicyIdentity ?? string.Empty;
        _dataProvider.UpsertPbxTenantVoicePolicies(tenant.Id, Empty2Null(gw), Empty2Null(vr), Empty2Null(vrp));
        return GetTenantVoicePoliciesStatus(packageId, tenantId);
    }

    // Pulls a snapshot but tolerates "tenant has no link" — the picker then returns an empty list.
    private TeamsTenantVoicePolicySnapshot LoadSnapshotOrEmpty(int packageId, int tenantId)
    {
        var (_, orgItemId) = ResolveLinkedOrg(packageId, tenantId);
        if (!orgItemId.HasValue)
            return new TeamsTenantVoicePolicySnapshot();
        return _microsoftOnlineServicesController.Value.GetTeamsTenantVoicePolicySnapshot(orgItemId.Value);
    }

    private static string Empty2Null(string s) => string.IsNullOrWhiteSpace(s) ? null : s;

    private static (string gw, string vr, string vrp) ResolveExpectedIdentities(PbxTenant tenant, PbxTenantVoicePoliciesLink link)
    {
        // Defaults derive from the lower-cased code. For example, code "Acme" gives gateway
        // "acme.sbc.sytera.net", and route and policy "acmeSytera". Stored identities override
        // each one separately.
        string code = (tenant.TenantCode ?? string.Empty).ToLowerInvariant();
        string gw  = !string.IsNullOrWhiteSpace(link?.PstnGatewayIdentity)         ? link.PstnGatewayIdentity         : code + SbcDomainSuffix;
        string vr  = !string.IsNullOrWhiteSpace(link?.VoiceRouteIdentity)          ? link.VoiceRouteIdentity          : code + VoicePolicyIdentitySuffix;
        string vrp = !string.IsNullOrWhiteSpace(link?.VoiceRoutingPolicyIdentity)  ? link.VoiceRoutingPolicyIdentity  : code + VoicePolicyIdentitySuffix;
        return (gw, vr, vrp);
    }

    private static int MinExtensionDigits(PbxTenant tenant)
    {
        // The digit width of tenant.ExtensionStart is the extension width; fall back to 4
        // when it is not set.
        return tenant.ExtensionStart > 0 ? tenant.ExtensionStart.ToString().Length : 4;
    }

    private static PbxVoicePolicyCheck CompareGateway(TeamsTenantVoicePolicySnapshot snapshot, string expectedIdentity)
    {
        var check = new PbxVoicePolicyCheck { ExpectedIdentity = expectedIdentity };
        // Gateway lookup is an exact case-insensitive match with no prefix stripping, unlike the
        // route and policy lookups.
        var match = snapshot.Gateways.FirstOrDefault(g => string.Equals(g.Identity, expectedIdentity, StringComparison.OrdinalIgnoreCase));
        if (match == null)
        {
            check.Status = PbxVoicePolicyStatus.Missing;
            return check;
        }
        check.ActualIdentity = match.Identity;

        if (match.SipSignalingPort != SopPstnGatewayPort)
            check.Issues.Add($"SIP signaling port is {match.SipSignalingPort} (expected {SopPstnGatewayPort}).");
        if (!match.Enabled)
            check.Issues.Add("Gateway is disabled (expected enabled).");
        if (match.ForwardPai != SopPstnGatewayForwardPai)
            check.Issues.Add($"ForwardPAI is {match.ForwardPai} (expected {SopPstnGatewayForwardPai}).");
        if (match.ForwardCallHistory != SopPstnGatewayForwardCallHistory)
            check.Issues.Add($"ForwardCallHistory is {match.ForwardCallHistory} (expected {SopPstnGatewayForwardCallHistory}).");
        if (match.MaxConcurrentSessions != SopPstnGatewayMaxConcurrentSessions)
            check.Issues.Add($"MaxConcurrentSessions is {match.MaxConcurrentSessions} (expected {SopPstnGatewayMaxConcurrentSessions}).");

        // Status reflects only the five compared values. The details added below are shown but
        // never affect it.
        check.Status = check.Issues.Count == 0 ? PbxVoicePolicyStatus.Present : PbxVoicePolicyStatus.Misconfigured;

        // Populate full configured-state descriptors so the UI can show the admin
        // "what's actually on this gateway" even when Status=Ok. Read-only — none of these
        // are compared, only rendered. Key fields land at the top so the user sees them
        // first; supplementary fields appear after for advanced debugging.
        check.Details.Add(new PbxVoicePolicyDetail { Label = "Enabled",                 Value = match.Enabled ? "Yes" : "No" });
        check.Details.Add(new PbxVoicePolicyDetail { Label = "SIP Signaling Port",      Value = match.SipSignalingPort.ToString() });
        check.Details.Add(new PbxVoicePolicyDetail { Label = "Max Concurrent Sessions", Value = match.MaxConcurrentSessions.ToString() });
        if (!string.IsNullOrEmpty(match.Fqdn) && !string.Equals(match.Fqdn, match.Identity, StringComparison.OrdinalIgnoreCase))
            check.Details.Add(new PbxVoicePolicyDetail { Label = "FQDN",                Value = match.Fqdn });
        check.Details.Add(new PbxVoicePolicyDetail { Label = "Send SIP OPTIONS Keepalive", Value = match.SendSipOptions ? "Yes" : "No" });
        check.Details.Add(new PbxVoicePolicyDetail { Label = "Failover Time",           Value = $"{match.FailoverTimeSeconds}s" });
        if (!string.IsNullOrEmpty(match.FailoverResponseCodes))
            check.Details.Add(new PbxVoicePolicyDetail { Label = "Failover Response Codes", Value = match.FailoverResponseCodes });
        check.Details.Add(new PbxVoicePolicyDetail { Label = "Media Bypass",            Value = match.MediaBypass ? "Yes" : "No" });
        if (!string.IsNullOrEmpty(match.BypassMode))
            check.Details.Add(new PbxVoicePolicyDetail { Label = "Bypass Mode",         Value = match.BypassMode });
        check.Details.Add(new PbxVoicePolicyDetail { Label = "Forward P-Asserted-Identity", Value = match.ForwardPai ? "Yes" : "No" });
        check.Details.Add(new PbxVoicePolicyDetail { Label = "Forward Call History",    Value = match.ForwardCallHistory ? "Yes" : "No" });
        check.Details.Add(new PbxVoicePolicyDetail { Label = "Ring While Locating User", Value = match.GenerateRingingWhileLocatingUser ? "Yes" : "No" });
        check.Details.Add(new PbxVoicePolicyDetail { Label = "PIDF-LO Supported (E911)", Value = match.PidfLoSupported ? "Yes" : "No" });
        if (!string.IsNullOrEmpty(match.GatewaySiteId))
            check.Details.Add(new PbxVoicePolicyDetail { Label = "Gateway Site ID",     Value = match.GatewaySiteId });
        // Associated voice routes: every route whose OnlinePstnGatewayList mentions this gateway.
        // Stripped of the "Tenant/" prefix Teams prepends on read so the admin sees clean names.
        var associatedRoutes = snapshot.VoiceRoutes
            .Where(r => r.OnlinePstnGatewayList.Any(g => string.Equals(StripIdentityPrefix(g), StripIdentityPrefix(match.Identity), StringComparison.OrdinalIgnoreCase)))
            .ToList();
        check.Details.Add(new PbxVoicePolicyDetail { Label = "Associated Voice Routes",
            Value = associatedRoutes.Count == 0 ? "None" : string.Join(", ", associatedRoutes.Select(r => StripIdentityPrefix(r.Identity))) });
        return check;
    }

    private static PbxVoicePolicyCheck ComparePstnUsage(TeamsTenantVoicePolicySnapshot snapshot)
    {
        // Org-level state only: Ok when "Unrestricted" is in the global PSTN usage list,
        // otherwise Missing.
        var check = new PbxVoicePolicyCheck { ExpectedIdentity = SopPstnUsageUnrestricted };
        // This is an org-wide check and is the same for every tenant in the org.
        if (snapshot.GlobalPstnUsages.Any(u => IdentityMatches(u, SopPstnUsageUnrestricted)))
        {
            check.ActualIdentity = SopPstnUsageUnrestricted;
            check.Status = PbxVoicePolicyStatus.Present;
        }
        else
        {
            check.Status = PbxVoicePolicyStatus.Missing;
        }
        return check;
    }

    private static PbxVoicePolicyCheck CompareVoiceRoute(TeamsTenantVoicePolicySnapshot snapshot, string expectedIdentity, string expectedGateway)
    {
        var check = new PbxVoicePolicyCheck { ExpectedIdentity = expectedIdentity };
        var match = snapshot.VoiceRoutes.FirstOrDefault(r => IdentityMatches(r.Identity, expectedIdentity));
        if (match == null)
        {
            check.Status = PbxVoicePolicyStatus.Missing;
            return check;
        }
        check.ActualIdentity = match.Identity;

        var actualUsages = match.OnlinePstnUsages;
        // The route passes only if its usages contain Unrestricted and its gateway list contains
        // the expected gateway. Both compare with prefixes stripped.
        if (!actualUsages.Any(u => IdentityMatches(u, SopPstnUsageUnrestricted)))
            check.Issues.Add($"Route's PSTN usage list does not contain '{SopPstnUsageUnrestricted}'. Actual: [{FormatList(actualUsages)}]");

        var actualGateways = match.OnlinePstnGatewayList;
        if (!actualGateways.Any(g => IdentityMatches(g, expectedGateway)))
            check.Issues.Add($"Route's gateway list does not contain '{expectedGateway}'. Actual: [{FormatList(actualGateways)}]");

        check.Status = check.Issues.Count == 0 ? PbxVoicePolicyStatus.Present : PbxVoicePolicyStatus.Misconfigured;
        // Surface the full route configuration so the admin sees what's actually on the
        // Teams side — labels mirror Teams UI vocabulary where possible.
        check.Details.Add(new PbxVoicePolicyDetail { Label = "Number Pattern", Value = string.IsNullOrEmpty(match.NumberPattern) ? "(empty)" : match.NumberPattern });
        check.Details.Add(new PbxVoicePolicyDetail { Label = "Priority",       Value = match.Priority.ToString() });
        check.Details.Add(new PbxVoicePolicyDetail { Label = "OnlinePstnUsages",      Value = FormatList(match.OnlinePstnUsages) });
        check.Details.Add(new PbxVoicePolicyDetail { Label = "OnlinePstnGatewayList", Value = FormatList(match.OnlinePstnGatewayList) });
        return check;
    }

    private static PbxVoicePolicyCheck CompareVoiceRoutingPolicy(TeamsTenantVoicePolicySnapshot snapshot, string expectedIdentity)
    {
        var check = new PbxVoicePolicyCheck { ExpectedIdentity = expectedIdentity };
        var match = snapshot.VoiceRoutingPolicies.FirstOrDefault(p => IdentityMatches(p.Identity, expectedIdentity));
        if (match == null)
        {
            check.Status = PbxVoicePolicyStatus.Missing;
            return check;
        }
        check.ActualIdentity = match.Identity;
        var actualUsages = match.OnlinePstnUsages;
        if (!actualUsages.Any(u => IdentityMatches(u, SopPstnUsageUnrestricted)))
            check.Issues.Add($"Policy's PSTN usage list does not contain '{SopPstnUsageUnrestricted}'. Actual: [{FormatList(actualUsages)}]");
        check.Details.Add(new PbxVoicePolicyDetail { Label = "OnlinePstnUsages", Value = FormatList(match.OnlinePstnUsages) });
        check.Status = check.Issues.Count == 0 ? PbxVoicePolicyStatus.Present : PbxVoicePolicyStatus.Misconfigured;
        return check;
    }

    // Two Teams identities refer to the same object when they are equal (case-insensitive),
    // or when they are equal after any "Tenant/" or "Tenant:" style prefix is stripped.
    private static bool IdentityMatches(string actual, string expected)
    {
        // A null or empty identity on either side never matches, even when both are empty.
        if (string.IsNullOrEmpty(actual) || string.IsNullOrEmpty(expected)) return false;
        if (string.Equals(actual, expected, StringComparison.OrdinalIgnoreCase)) return true;
        string a = StripIdentityPrefix(actual);
        string e = StripIdentityPrefix(expected);
        return string.Equals(a, e, StringComparison.OrdinalIgnoreCase);
    }

    private static string StripIdentityPrefix(string raw)
    {
        if (string.IsNullOrEmpty(raw)) return raw;
        // Take everything after the last '/' or ':' so we end up with the bare object name.
        int cut = raw.LastIndexOfAny(new[] { ':', '/' });
        // A trailing separator, such as "abc/", keeps the whole string so that the result is never
        // empty.
        return (cut < 0 || cut >= raw.Length - 1) ? raw : raw.Substring(cut + 1);
    }

    private static string FormatList(IEnumerable<string> values)
    {
        if (values == null) return "(empty)";
        var joined = string.Join(", ", values);
        return string.IsNullOrEmpty(joined) ? "(empty)" : joined;
    }
}

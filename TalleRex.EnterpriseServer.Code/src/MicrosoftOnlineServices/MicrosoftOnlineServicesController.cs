/*
 * Serves per-tenant Microsoft 365 and Azure reports to callers: Copilot usage, OAuth2 permission
 * grants, unified audit log queries, SharePoint usage and settings, and Azure AI resource
 * listings. Each public method gets a provider proxy and its settings for the item id from the
 * online-service utils, checks or clamps its inputs, and passes the call to the proxy. Several
 * methods turn a null proxy result into an empty array or empty page. Audit log work runs in three
 * steps: start a query, poll its status by query id, then read the records whole or one page at a
 * time.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using DocumentFormat.OpenXml.Packaging;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Hadoop.Avro;
using Microsoft.Hadoop.Avro.Container;
using Microsoft.Azure.Devices.Common.Exceptions;
using Microsoft.Azure.Devices.Shared;
using TalleRex.Base;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.ConnectWise;
using TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Documentation;
using TalleRex.EnterpriseServer.Code.Documentation.Passwords;
using TalleRex.EnterpriseServer.Code.EmsComplianceReport;
using TalleRex.EnterpriseServer.Code.ExchangeOnline;
using TalleRex.EnterpriseServer.Code.ExchangeServer;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.ObjectAuditLog;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.Intune;
using TalleRex.EnterpriseServer.Code.WindowsAgent;
using TalleRex.EnterpriseServer.Code.OperatingSystems;
using TalleRex.EnterpriseServer.Code.PublicLinks;
using TalleRex.EnterpriseServer.Code.Reports;
using TalleRex.EnterpriseServer.Data;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.Scheduling;
using TalleRex.EnterpriseServer.Code.SharePointOnline;
using TalleRex.EnterpriseServer.Code.System;
using TalleRex.EnterpriseServer.Code.Users;
using Microsoft.Data.SqlClient;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Teams;
using Microsoft.Graph.Models;
using TalleRex.Providers.HostedSolution;
using NodaTime;
using Task = System.Threading.Tasks.Task;
using O365Utils = TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.MicrosoftOnlineServiceUtils;
namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;

public partial class MicrosoftOnlineServicesController : IMicrosoftOnlineServicesController
{
    // Microsoft caps concurrent in-flight audit queries per tenant at 2. A third concurrent
    // POST returns 429 TooManyRequests, but the request still spends ~30 s queueing on
    // Microsoft's side instead of failing fast.
    private const int MaxConcurrentAuditQueriesPerTenant = 2;
    private const string ThereExistsNoResellerRelationship = "There exists no reseller relationship";

    private const string MicrosoftOnlineServices = "MICROSOFT_ONLINE_SERVICES";
    private const string AzurePlan = "Azure Plan";
    private readonly ApiEnviromentHelper _apiEnviromentHelper;
    /// <summary>
    /// Dependencies wrapped in Defer are reached through Value at the point of use, as the methods
    /// below do with _microsoftOnlineServiceUtils; the remaining fields are used directly.
    /// </summary>
    private readonly Defer<IAzureSubscriptionsController> _azureSubscriptionsController;
    private readonly IDataProvider _dataProvider;
    private readonly Defer<ExchangeOnline.IExchangeOnlineController> _exchangeOnlineController;
    private readonly Defer<ExchangeServer.IExchangeServerController> _exchangeServerController;
    private readonly Defer<TalleRex.EnterpriseServer.Code.Common.IMailHelper> _mailHelper;
    private readonly Defer<IMicrosoftCloudAgreementController> _microsoftCloudAgreementController;
    private readonly Defer<IMicrosoftOnlineServiceUtils> _microsoftOnlineServiceUtils;
    private readonly Defer<IOffice365LicensesController> _office365LicensesController;
    private readonly Defer<IOffice365SyncController> _office365SyncController;
    private readonly Defer<HostedSolution.IOrganizationController> _organizationController;
    private readonly Defer<IGuestUsersController> _guestUsersController;
    private readonly IAzureIndexTicketImporter _azureIndexTicketImporter;
    private readonly Defer<SharePointOnline.ISharePointOnlineController> _sharePointOnlineController;
    private readonly IIntuneAppSyncService _intuneAppSyncService;
    private readonly IIntuneAppSyncMembershipsService _intuneAppSyncMembershipsService;
    private readonly Defer<Packages.IPackageController> _packageController;
    private readonly Defer<Documentation.Passwords.IPasswordsController> _passwordsController;
    private readonly Defer<Scheduling.ISchedulerController> _schedulerController;
    private readonly SecurityContext _securityContext;
    private readonly Defer<Servers.IServerController> _serverController;
    private readonly Defer<System.ISystemController> _systemController;
    private readonly Tasks.ITaskManager _taskManager;
    private readonly Defer<TalleRex.EnterpriseServer.Code.Users.IUserController> _userController;
    private readonly Defer<IVaultCertificatesController> _vaultCertificateController;
    private readonly IDbContextFactory _dbContextFactory;
    private readonly AzureDataProvider _azureDataProvider;
    private readonly string _defaultCountryCode;
    private readonly IClock _clock;
    private readonly Defer<TalleRex.EnterpriseServer.Code.WindowsAgent.IWindowsAgentController> _windowsAgentController;
    private readonly Defer<IEmsComplianceReportLogic> _emsComplianceReportLogic;
    private readonly IConnectWiseController _connectWiseController;
    private readonly IConnectWisePolicy _connectWisePolicy;
    private readonly IConnectWiseSyncTaskLogic _connectWiseSyncService;
    private readonly Defer<IObjectAuditLogController> _objectAuditLogController;
    private readonly IHttpClientFactory _httpClientFactory;
    private readonly IReportBlobService _reportBlobService;
    private readonly IBackupReportAiSummaryService _backupReportAiSummaryService;
    private readonly Defer<IPublicLinksController> _publicLinksController;
    private readonly ISubscriptionQuantityService _subscriptionQuantityService;
    /// <summary>
    /// Paired retry settings: 3 attempts with 2000 ms between them, so at most two waits, about 4 s
    /// in total.
    /// </summary>
    private const int DefenderSaveAttempts = 3;
    private const int DefenderSaveRetryDelayMs = 2000;
    /// <summary>
    /// Each permission label gives a permission name and, in parentheses, the API that owns it:
    /// Microsoft Graph or WindowsDefenderATP.
    /// </summary>
    private const string PermissionSecurityIncidentRead = "SecurityIncident.Read.All (Microsoft Graph)";
    private const string PermissionSecurityAlertRead = "SecurityAlert.Read.All (Microsoft Graph)";
    private const string PermissionAlertReadWrite = "Alert.ReadWrite.All (WindowsDefenderATP)";
    private const string PermissionRemediationTasksRead = "RemediationTasks.Read.All (WindowsDefenderATP)";
    private const string PermissionTiReadWrite = "Ti.ReadWrite.All (WindowsDefenderATP)";
    private const string PermissionFileRead = "File.Read.All (WindowsDefenderATP)";
    private const string PermissionIpRead = "Ip.Read.All (WindowsDefenderATP)";
    private const string PermissionMachineRead = "Machine.Read.All (WindowsDefenderATP)";
    private const string PermissionMachineReadWrite = "Machine.ReadWrite.All (WindowsDefenderATP)";
    private const string EspCynedexPrefix = "CYNEDEX_ESP_";
    /// <summary>
    /// Request_ResourceNotFound is the error code Microsoft Graph returns when the requested object
    /// does not exist.
    /// </summary>
    private const string GraphResourceNotFoundCode = "Request_ResourceNotFound";
    private const string VisibilityToSkip = "none";
    private DevicesGroupLock _devicesGroupLock;
    private const string DefaultEspProfileIdSuffix = "_DefaultWindows10EnrollmentCompletionPageConfiguration";
    /// <summary>
    /// 240 seconds, which is four minutes.
    /// </summary>
    private const int SearchChunkTimeBudgetSeconds = 240;
    /// <summary>
    /// 4 * 1024 * 1024 = 4,194,304 bytes, or 4 MiB.
    /// </summary>
    private const int BlobDownloadChunkSizeBytes = 4 * 1024 * 1024;
    /// <summary>
    /// Paired retry settings: 5 attempts with 5000 ms between them, so at most four waits, 20 s in
    /// total.
    /// </summary>
    private const int EntraAccessGroupAddAttempts = 5;
    private const int EntraAccessGroupAddDelayMs = 5000;
    private const string CompletedArchiveMarkerSuffix = ".completed";
    public const string SoftwareProductType = "Software";
    public const string MailAuditQueryNamePrefix = "Mail operations audit";
    /// <summary>
    /// OAuth scope lists are separated by spaces; offline_access asks for a refresh token, and the
    /// Partner Center ".default" scope asks for the permissions already set up for the app on that
    /// resource.
    /// </summary>
    private const string PartnerCenterOAuthScope =
        "openid offline_access https://api.partnercenter.microsoft.com/.default";
    private const string TenantAdminOAuthScope =
        "offline_access https://graph.microsoft.com/Directory.AccessAsUser.All";
    public const string TenantAuditQueryNamePrefix = "Tenant audit search";
    // Upper bound on the lookback window the UI may request.
    public const int TenantAuditMaxDaysBack = 180;
    /// <summary>
    /// The sign-in lookback is capped at 30 days, far less than the 180-day audit cap above.
    /// </summary>
    public const int TenantSignInMaxDaysBack = 30;
    /// <summary>
    /// These page-size bounds are also used by the OAuth2 grant and audit record paging methods
    /// below: a size of 0 or less becomes 200, and anything above 500 is cut to 500.
    /// </summary>
    public const int TenantSignInDefaultPageSize = 200;
    public const int TenantSignInMaxPageSize = 500;

    /// <summary>
    /// Returns the spelling stored in AllowedCopilotReportPeriods, so "d90" comes back in the
    /// list's own case if that entry exists. Null, empty or whitespace input becomes "D30". Any
    /// other value throws ArgumentException. The match is exact apart from case, so " D30" with a
    /// leading space is rejected.
    /// </summary>
    private static string NormalizeCopilotReportPeriod(string? period)
    {
        if (string.IsNullOrWhiteSpace(period))
            return "D30";
        foreach (var allowed in AllowedCopilotReportPeriods)
        {
            if (string.Equals(period, allowed, StringComparison.OrdinalIgnoreCase))
                return allowed;
        }
        throw new ArgumentException($"Invalid report period '{period}'. Allowed: D7, D30, D90, D180.");
    }

    public Providers.Base.MicrosoftOnlineServices.Copilot.CopilotUsageUserDetailItem[] GetTenantCopilotUsageUserDetail(int itemId, string period)
    {
        // The period is checked before the proxy is resolved, so a bad period fails without
        // contacting the service.
        var normalizedPeriod = NormalizeCopilotReportPeriod(period);
        var proxy = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var settings, itemId);
        // A null from the proxy becomes an empty array; the two string-returning Copilot methods
        // below pass the proxy's result through unchanged.
        return proxy.GetCopilotUsageUserDetail(settings, normalizedPeriod) ?? Array.Empty<Providers.Base.MicrosoftOnlineServices.Copilot.CopilotUsageUserDetailItem>();
    }

    public string GetTenantCopilotUserCountSummary(int itemId, string period)
    {
        var normalizedPeriod = NormalizeCopilotReportPeriod(period);
        var proxy = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var settings, itemId);
        return proxy.GetCopilotUserCountSummary(settings, normalizedPeriod);
    }

    public string GetTenantCopilotUserCountTrend(int itemId, string period)
    {
        var normalizedPeriod = NormalizeCopilotReportPeriod(period);
        var proxy = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var settings, itemId);
        return proxy.GetCopilotUserCountTrend(settings, normalizedPeriod);
    }

    /// <summary>
    /// Returns the full grant report in one call; use the paged variant below for large tenants.
    /// </summary>
    public Providers.Base.MicrosoftOnlineServices.AzureAD.OAuth2PermissionGrantReportItem[] GetTenantOAuth2PermissionGrants(int itemId)
    {
        var proxy = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var settings, itemId);
        return proxy.GetOAuth2PermissionGrantsReport(settings) ?? Array.Empty<Providers.Base.MicrosoftOnlineServices.AzureAD.OAuth2PermissionGrantReportItem>();
    }

    public Providers.Base.MicrosoftOnlineServices.AzureAD.OAuth2PermissionGrantsPage GetTenantOAuth2PermissionGrantsPage(int itemId, int pageSize, string pageToken)
    {
        var proxy = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var settings, itemId);
        // Worked example: pageSize 0 or -5 gives 200, 1000 gives 500, and 50 stays 50.
        var clamped = pageSize <= 0 ? TenantSignInDefaultPageSize : Math.Min(pageSize, TenantSignInMaxPageSize);
        // If the proxy returns null, the caller gets a page whose Items is empty and whose other
        // properties keep their defaults, so callers can always read Items.
        return proxy.GetOAuth2PermissionGrantsReportPage(settings, clamped, pageToken) ?? new Providers.Base.MicrosoftOnlineServices.AzureAD.OAuth2PermissionGrantsPage
        {
            Items = Array.Empty<Providers.Base.MicrosoftOnlineServices.AzureAD.OAuth2PermissionGrantReportItem>(),
        };
    }

    /// <summary>
    /// Starts an asynchronous audit search over Copilot interaction records. The returned query
    /// carries the id to pass to GetTenantAuditLogQueryStatus and then to the record readers.
    /// </summary>
    public Providers.Base.MicrosoftOnlineServices.AuditLog.AuditLogQuery StartTenantCopilotInteractionAuditQuery(int itemId, int daysBack)
    {
        // Clamps to the range 1 to TenantAuditMaxDaysBack: 0 or a negative value gives 1, 400
        // gives 180, and 30 stays 30.
        var safeDays = Math.Min(Math.Max(daysBack, 1), TenantAuditMaxDaysBack);
        var proxy = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var settings, itemId);
        // The proxy is resolved before this check, so a lookup failure for the item surfaces
        // first. A tenant without an id can only be rejected after that lookup.
        if (!settings.TenantId.HasValue)
            throw new ArgumentException($"TenantId is null for item id {itemId} — cannot query audit logs.");

        // The "D" format writes the GUID as 32 lowercase hex digits in hyphenated groups, with no
        // braces.
        var tenantId = settings.TenantId.Value.ToString("D");
        // DateTime.UtcNow is already UTC, so the literal Z suffix is accurate; the name is precise
        // to the second.
        var displayName = $"Copilot interaction audit {DateTime.UtcNow:yyyy-MM-dd HH:mm:ss}Z";

        // The window start and end come from two separate UtcNow reads, so the span equals
        // safeDays days only to within the time between those reads.
        var queryRequest = new Providers.Base.MicrosoftOnlineServices.AuditLog.AuditLogQuery
        {
            DisplayName = displayName,
            FilterStartDateTime = DateTimeOffset.UtcNow.AddDays(-safeDays),
            FilterEndDateTime = DateTimeOffset.UtcNow,
            RecordTypeFilters = new[] { "copilotInteraction" }
        };

        // Only the request is sent here; records have to be fetched later, once the status call
        // reports the query finished.
        return proxy.CreateAuditLogQuery(tenantId, queryRequest);
    }

    /// <summary>
    /// Polls a query started by StartTenantCopilotInteractionAuditQuery, or any other audit query,
    /// by its id for the tenant behind itemId.
    /// </summary>
    public Providers.Base.MicrosoftOnlineServices.AuditLog.AuditLogQuery GetTenantAuditLogQueryStatus(int itemId, string queryId)
    {
        var proxy = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var settings, itemId);
        if (!settings.TenantId.HasValue)
            throw new ArgumentException($"TenantId is null for item id {itemId} — cannot query audit logs.");

        var tenantId = settings.TenantId.Value.ToString("D");
        return proxy.GetAuditLogQuery(tenantId, queryId);
    }

    /// <summary>
    /// Reads every record of a query in one call and returns an empty array if the proxy gives
    /// null; use the paged variant for large result sets.
    /// </summary>
    public Providers.Base.MicrosoftOnlineServices.AuditLog.AuditLogRecord[] GetTenantAuditLogQueryRecords(int itemId, string queryId)
    {
        var proxy = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var settings, itemId);
        if (!settings.TenantId.HasValue)
            throw new ArgumentException($"TenantId is null for item id {itemId} — cannot query audit logs.");

        var tenantId = settings.TenantId.Value.ToString("D");
        return proxy.GetAuditLogRecords(tenantId, queryId) ?? Array.Empty<Providers.Base.MicrosoftOnlineServices.AuditLog.AuditLogRecord>();
    }

    public Providers.Base.MicrosoftOnlineServices.AuditLog.AuditLogRecordsPage GetTenantAuditLogQueryRecordsPage(int itemId, string queryId, int pageSize, string pageToken)
    {
        var proxy = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var settings, itemId);
        if (!settings.TenantId.HasValue)
            throw new ArgumentException($"TenantId is null for item id {itemId} — cannot query audit logs.");

        var tenantId = settings.TenantId.Value.ToString("D");
        // Uses the same clamp as the grant paging: 0 or less gives 200, and anything above 500
        // gives 500.
        var clamped = pageSize <= 0 ? TenantSignInDefaultPageSize : Math.Min(pageSize, TenantSignInMaxPageSize);
        // A null result becomes a page with an empty Records array, so paging loops can read
        // Records without a null check.
        return proxy.GetAuditLogRecordsPage(tenantId, queryId, clamped, pageToken) ?? new Providers.Base.MicrosoftOnlineServices.AuditLog.AuditLogRecordsPage
        {
            Records = Array.Empty<Providers.Base.MicrosoftOnlineServices.AuditLog.AuditLogRecord>(),
        };
    }

    // List Foundry accounts in the organization's Azure subscription. Returns empty rather
    // than throwing when the org has no Azure plan — keeps the admin UI's first paint clean
    // for tenants that don't use Azure at all.
    public Providers.Base.MicrosoftOnlineServices.AiServices.AzureCognitiveServicesAccountItem[] GetTenantCognitiveServicesAccounts(int itemId)
    {
        var proxy = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var settings, itemId);
        // The null-conditional check means a missing OrganizationAzureSettings is treated the same
        // as having no Azure plan. The proxy has already been resolved, so failures in the item
        // lookup still throw.
        if (settings.OrganizationAzureSettings?.AzurePlanId == null)
            return Array.Empty<Providers.Base.MicrosoftOnlineServices.AiServices.AzureCognitiveServicesAccountItem>();
        return proxy.GetCognitiveServicesAccounts(settings) ?? Array.Empty<Providers.Base.MicrosoftOnlineServices.AiServices.AzureCognitiveServicesAccountItem>();
    }

    // Deployments under one account. Returns empty for tenants without an Azure plan, the
    // same shape as the accounts method so the UI doesn't have to special-case the lookup.
    public Providers.Base.MicrosoftOnlineServices.AiServices.AzureCognitiveServicesDeploymentItem[] GetTenantCognitiveServicesDeployments(int itemId, string resourceGroupName, string accountName)
    {
        var proxy = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var settings, itemId);
        // The resourceGroupName and accountName are passed to the proxy unchecked; when the plan
        // check fails they are ignored.
        if (settings.OrganizationAzureSettings?.AzurePlanId == null)
            return Array.Empty<Providers.Base.MicrosoftOnlineServices.AiServices.AzureCognitiveServicesDeploymentItem>();
        return proxy.GetCognitiveServicesDeployments(settings, resourceGroupName, accountName) ?? Array.Empty<Providers.Base.MicrosoftOnlineServices.AiServices.AzureCognitiveServicesDeploymentItem>();
    }

    // Azure ML workspaces. Returns empty for tenants without an Azure plan, the same shape
    // as the other tenant-AI lookups so the UI doesn't have to special-case the lookup.
    public Providers.Base.MicrosoftOnlineServices.AiServices.AzureMachineLearningWorkspaceItem[] GetTenantMachineLearningWorkspaces(int itemId)
    {
        var proxy = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var settings, itemId);
        if (settings.OrganizationAzureSettings?.AzurePlanId == null)
            return Array.Empty<Providers.Base.MicrosoftOnlineServices.AiServices.AzureMachineLearningWorkspaceItem>();
        return proxy.GetMachineLearningWorkspaces(settings) ?? Array.Empty<Providers.Base.MicrosoftOnlineServices.AiServices.AzureMachineLearningWorkspaceItem>();
    }

    /// <summary>
    /// Reuses the Copilot period normaliser, so SharePoint usage accepts the same periods and
    /// defaults to "D30". The result is the proxy's CSV text, passed through as is.
    /// </summary>
    public string GetTenantSharePointSiteUsageDetail(int itemId, string period)
    {
        var normalizedPeriod = NormalizeCopilotReportPeriod(period);
        var proxy = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var settings, itemId);
        return proxy.GetSharePointSiteUsageDetailCsv(settings, normalizedPeriod);
    }

    /// <summary>
    /// No null replacement here: whatever the proxy returns, null included, goes straight back to
    /// the caller.
    /// </summary>
    public Providers.Base.MicrosoftOnlineServices.SharePointOnline.SharePointTenantSettingsModel GetTenantSharePointTenantSettings(int itemId)
    {
        var proxy = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var settings, itemId);
        return proxy.GetSharePointTenantSettings(settings);
    }

    /// <summary>
    /// The semaphores are static, so one dictionary entry per tenant id is shared by every instance
    /// of this controller. Initial and maximum counts are both MaxConcurrentAuditQueriesPerTenant,
    /// so each release must match a successful wait; an extra release past the maximum throws
    /// SemaphoreFullException. Under contention GetOrAdd may run the factory more than once, but
    /// only one semaphore is stored and returned. Keys match as exact strings, and the tenant ids
    /// built in this class use the lowercase "D" format.
    /// </summary>
    private static SemaphoreSlim GetTenantSemaphore(string tenantId) =>
        _tenantQuerySemaphores.GetOrAdd(tenantId, _ => new SemaphoreSlim(MaxConcurrentAuditQueriesPerTenant, MaxConcurrentAuditQueriesPerTenant));

    /// <summary>
    /// Resolves the proxy and settings for the item once, then hands them to the overload that
    /// takes them directly, so that overload can be called again without a second lookup.
    /// </summary>
    public Providers.Base.MicrosoftOnlineServices.AuditLog.AuditLogRecord[] GetAuditLogRecords(int itemId, TalleRex.EnterpriseServer.Code.UnifiedAuditLogReport.UnifiedAuditLogReportInputDataModel inputData)
    {
        var proxy = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var settings, itemId);

        return GetAuditLogRecords(itemId, inputData, proxy, settings);
    }
}

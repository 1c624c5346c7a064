/*
 * Registers the enterprise server's services with the Microsoft dependency-injection container.
 * RegisterEsServices, an extension on IServiceCollection, maps interfaces (and some concrete
 * classes) to implementations, mostly with a per-request scoped lifetime. A smaller set of
 * singletons holds process-wide state: the clock, caches, shared transports, telemetry relay and
 * router, scheduler signal and circuit breaker, connector registry and DbContext factory. The
 * method then adds the HttpClient factory, the external connector packages and localization, and
 * returns the same collection. User-role services are grouped in AddUserRolesServices, which
 * RegisterEsServices calls; it uses AddUserRoleService so that a role service's interface and
 * class share one scoped instance.
 */
using TalleRex.EnterpriseServer;
using TalleRex.EnterpriseServer.Code.AgentModels;
using TalleRex.EnterpriseServer.Code.AgentModels.Services;
using TalleRex.EnterpriseServer.Code.AssetManager;
using TalleRex.EnterpriseServer.Code.Auth;
using TalleRex.EnterpriseServer.Code.AutomationIntegration;
using TalleRex.EnterpriseServer.Code.Azure;
using TalleRex.EnterpriseServer.Code.AzureMapsApi;
using TalleRex.EnterpriseServer.Code.Background;
using TalleRex.EnterpriseServer.Code.Bot;
using TalleRex.EnterpriseServer.Code.Comments;
using TalleRex.EnterpriseServer.Code.ConnectWise;
using TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces;
using TalleRex.EnterpriseServer.Code.ConnectWise.Services;
using TalleRex.EnterpriseServer.Code.Connectors;
using TalleRex.EnterpriseServer.Code.Cryptography;
using TalleRex.EnterpriseServer.Code.DatabaseServers;
using TalleRex.EnterpriseServer.Code.DnsServers;
using TalleRex.EnterpriseServer.Code.DnsServers.External;
using TalleRex.EnterpriseServer.Code.Documentation.Access;
using TalleRex.EnterpriseServer.Code.Documentation.Certificate;
using TalleRex.EnterpriseServer.Code.Documentation.Documents;
using TalleRex.EnterpriseServer.Code.Documentation.Notes;
using TalleRex.EnterpriseServer.Code.Documentation.Passwords;
using TalleRex.EnterpriseServer.Code.Documentation.TaggedItems;
using TalleRex.EnterpriseServer.Code.DomainsReport;
using TalleRex.EnterpriseServer.Code.DomainRegistrar;
using TalleRex.EnterpriseServer.Code.Ecommerce;
using TalleRex.EnterpriseServer.Code.EmailSecurity;
using TalleRex.EnterpriseServer.Code.EmptyDistributionListsReport;
using TalleRex.EnterpriseServer.Code.EmsComplianceReport;
using TalleRex.EnterpriseServer.Code.EmsComplianceReport.AiSecurityAnalysis;
using TalleRex.EnterpriseServer.Code.ExchangeOnline;
using TalleRex.EnterpriseServer.Code.ExchangeOnline.EmailTriage;
using TalleRex.EnterpriseServer.Code.ExchangeOnline.ErrorHandling;
using TalleRex.EnterpriseServer.Code.ExchangeOnline.GlobalQuarantineReport;
using TalleRex.EnterpriseServer.Code.ExchangeOnline.Managers;
using TalleRex.EnterpriseServer.Code.ExchangeServer;
using TalleRex.EnterpriseServer.Code.Files;
using TalleRex.EnterpriseServer.Code.FtpServers;
using TalleRex.EnterpriseServer.Code.Google;
using TalleRex.EnterpriseServer.Code.GuardedActions;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.HostedSolution.CynedexCloudFolders;
using TalleRex.EnterpriseServer.Code.HostedSolution.CynedexStorageSpaces;
using TalleRex.EnterpriseServer.Code.HostedSolution.CynedexStorageSpaces.S2D;
using TalleRex.EnterpriseServer.Code.HostedSolution.CynedexStorageSpaces.StorageSpaceSelectors;
using TalleRex.EnterpriseServer.Code.HostedSolution.Managers;
using TalleRex.EnterpriseServer.Code.HostedSolution.UserRoles;
using TalleRex.EnterpriseServer.Code.IPGeolocationApi;
using TalleRex.EnterpriseServer.Code.Log;
using TalleRex.EnterpriseServer.Code.MailServers;
using TalleRex.EnterpriseServer.Code.Mailchimp;
using TalleRex.EnterpriseServer.Code.ManageEngine;
using TalleRex.EnterpriseServer.Code.ManageEngine.Api;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.AzureServices;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.Intune;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.Managers;
// The instance class behind IReportsManager (MicrosoftOnlineServices.Managers holds a static one of the same name).
using ReportsManager = TalleRex.EnterpriseServer.Code.HostedSolution.Managers.ReportsManager;
using TalleRex.EnterpriseServer.Code.Notifications;
using TalleRex.EnterpriseServer.Code.ObjectAuditLog;
using TalleRex.EnterpriseServer.Code.OperatingSystems;
using TalleRex.EnterpriseServer.Code.PBX;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Packages.Reports;
using TalleRex.EnterpriseServer.Code.PowerBi;
using TalleRex.EnterpriseServer.Code.Provisioning;
using TalleRex.EnterpriseServer.Code.PublicLinks;
using TalleRex.EnterpriseServer.Code.QrCode;
using TalleRex.EnterpriseServer.Code.RegionalData;
using TalleRex.EnterpriseServer.Code.RemoteDesktopServices;
using TalleRex.EnterpriseServer.Code.Reports;
using TalleRex.EnterpriseServer.Code.Scheduling;
using TalleRex.EnterpriseServer.Code.SchedulingGroups;
using TalleRex.EnterpriseServer.Code.SchedulingInvitations;
using TalleRex.EnterpriseServer.Code.ScreenConnectHelper;
using TalleRex.EnterpriseServer.Code.Servers;
using TalleRex.EnterpriseServer.Code.SharePoint;
using TalleRex.EnterpriseServer.Code.SharePointOnline;
using TalleRex.EnterpriseServer.Code.SharePointOnline.StorageMonitor;
using TalleRex.EnterpriseServer.Code.SkillsetDefinitions;
using TalleRex.EnterpriseServer.Code.SmileBack;
using TalleRex.EnterpriseServer.Code.StatisticsServers;
using TalleRex.EnterpriseServer.Code.System;
using TalleRex.EnterpriseServer.Code.System.Helpers;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.TeamsMeetings;
using TalleRex.EnterpriseServer.Code.Telemetry;
using TalleRex.EnterpriseServer.Code.TicketBoardRouting;
using TalleRex.EnterpriseServer.Code.TransportAgentApi;
using TalleRex.EnterpriseServer.Code.UltiPro;
using TalleRex.EnterpriseServer.Code.UnifiedAuditLogReport;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.EnterpriseServer.Code.Virtualization;
using TalleRex.EnterpriseServer.Code.Virtualization2016;
using TalleRex.EnterpriseServer.Code.WebServers;
using TalleRex.EnterpriseServer.Code.WhoisApi;
using TalleRex.EnterpriseServer.Code.WindowsAgent;
using TalleRex.EnterpriseServer.Code.WindowsAgent.DeviceHealth;
using TalleRex.EnterpriseServer.Code.WindowsAgent.Diagnostics;
using TalleRex.EnterpriseServer.Code.WindowsAgent.Diagnostics.Analysis;
using TalleRex.EnterpriseServer.Code.WindowsAgent.Reports;
using TalleRex.EnterpriseServer.Code.WindowsAgent.Services;
using TalleRex.EnterpriseServer.Code.Wsus;
using TalleRex.EnterpriseServer.Code.ExternalLogin;
using TalleRex.EnterpriseServer.Code.Wiazards;
using NodaTime;

namespace TalleRex.EnterpriseServer.Code.Common;

public static class ServiceCollectionHelper
{
    /// <summary>
    /// Appends every registration to the collection it is given and returns that collection, so
    /// callers can chain further calls. Each call adds a descriptor. For distinct service types the
    /// order of the lines does not matter. If a service type is registered twice, resolving a
    /// single instance returns the last registration.
    /// </summary>
    public static IServiceCollection RegisterEsServices(this IServiceCollection services)
    {
        // Every consumer that takes IClock, rather than reading the system time itself, gets this
        // one NodaTime system clock. Replacing this single registration changes the time source
        // for all of them.
        services.AddSingleton<IClock>(SystemClock.Instance);

        // A scoped registration creates one instance per DI scope, which in ASP.NET Core is one
        // HTTP request. The instance is disposed with the scope if it is disposable, and all
        // services resolved in the same request share it.
        services.AddScoped<IUserController, UserController>();
        services.AddScoped<IResellerPolicyController, ResellerPolicyController>();

        services.AddScoped<IScreenConnectHelperController, ScreenConnectHelperController>();

        services.AddScoped<IAzureIoTController, AzureIoTController>();
        services.AddScoped<IRemoteAdController, RemoteAdController>();
        services.AddScoped<IStorageSpaceDirectController, StorageSpaceDirectController>();

        services.AddScoped<IDatabaseServerController, DatabaseServerController>();
        services.AddScoped<IServerController, ServerController>();
        services.AddScoped<ISchedulerController, SchedulerController>();
        services.AddScoped<IWebServerController, WebServerController>();
        services.AddScoped<IPackageController, PackageController>();
        
        services.AddScoped<IVirtualizationServerController, VirtualizationServerController>();
        services.AddScoped<IExchangeServerController, ExchangeServerController>();

        services.AddScoped<IEcommerceController, EcommerceController>();
        services.AddScoped<IWellsFargoController, WellsFargoController>();

        services.AddScoped<IMicrosoftOnlineServicesController, MicrosoftOnlineServicesController>();

        // The Intune app sync services and their two factories are all scoped, so each request
        // gets its own factory instances as well as its own sync services.
        services.AddScoped<IIntuneAppSyncService, IntuneAppSyncService>();
        services.AddScoped<IIntuneAppSyncMembershipsService, IntuneAppSyncMembershipsService>();
        services.AddScoped<IOrgContextFactory, OrgContextFactory>();
        services.AddScoped<IIntuneAppExecutorFactory, IntuneAppExecutorFactory>();

        services.AddScoped<IMicrosoftProductsController, MicrosoftProductsController>();

        services.AddScoped<ITransportAgentApiController, TransportAgentApiController>();

        // These lines form the Windows agent device diagnostics group: stats, diagnostic bundles
        // and their public links, model-based analysis, release and fleet lookups, and minidump
        // triage. All are scoped, so they can depend on one another and on the scoped data
        // providers registered further down without lifetime conflicts.
        services.AddScoped<IWindowsAgentController, WindowsAgentController>();
        services.AddScoped<IDeviceStatsService, DeviceStatsService>();
        services.AddScoped<IDeviceDiagnosticBundleService, DeviceDiagnosticBundleService>();
        services.AddScoped<IDiagnosticBundlePublicLinkService, DiagnosticBundlePublicLinkService>();
        // IDiagnosisModelClient is bound to a single concrete model client. Consumers depend only
        // on the interface, so changing the analysis backend means changing only this line.
        services.AddScoped<IDiagnosisModelClient, AnthropicDiagnosisModelClient>();
        services.AddScoped<IDiagnosisDexContextReader, DiagnosisDexContextReader>();
        services.AddScoped<IAgentReleaseProvider, AgentReleaseProvider>();
        services.AddScoped<IDiagnosisFleetLookup, DiagnosisFleetLookup>();
        services.AddScoped<IMinidumpTriage, MinidumpTriage>();
        services.AddScoped<IDeviceDiagnosticAnalysisService, DeviceDiagnosticAnalysisService>();
        services.AddScoped<IDeviceAutoDeepDiveService, DeviceAutoDeepDiveService>();
        // Universal deep-dive ticket engine. Sits between the CW
        // ticket-create call sites and the per-device
        // IDeviceAutoDeepDiveService; resolves configuration from
        // IDeviceDiagnosisTicketController.ListBindings (which keys off
        // ClientDiagnosticsTicketTypeBindingLogic.ResolveEffective).
        services.AddScoped<IDeviceDiagnosisTicketService, DeviceDiagnosisTicketService>();
        services.AddScoped<ITicketDeviceDiagnosticsService, TicketDeviceDiagnosticsService>();
        services.AddScoped<IDeviceProblemReportService, DeviceProblemReportService>();

        services.AddScoped<IEmailSecurityController, EmailSecurityController>();
        services.AddScoped<ICommentsController, CommentsController>();
        services.AddScoped<ISharePointServerController, SharePointServerController>();

        services.AddScoped<IMailServerController, MailServerController>();
        services.AddScoped<IExchangeOnlineController, ExchangeOnlineController>();

        services.AddScoped<IExchangeOnlineErrorTranslator, ExchangeOnlineErrorTranslator>();

        services.AddScoped<IOrganizationController, OrganizationController>();

        // This is a plain static call. It adds the role controller and role services to this same
        // collection and returns that collection, so ignoring its return value loses nothing.
        AddUserRolesServices(services);

        services.AddScoped<IOffice365SyncController, Office365SyncController>();
        services.AddScoped<ICynedexCloudFoldersController, CynedexCloudFoldersController>();
        services.AddScoped<IReportController, ReportController>();
        services.AddScoped<ISubscriptionLockService, SubscriptionLockService>();
        services.AddScoped<ISubscriptionQuantityService, SubscriptionQuantityService>();
        services.AddScoped<IOffice365LicensesController, Office365LicensesController>();

        services.AddScoped<IRemoteDesktopServicesController, RemoteDesktopServicesController>();
        services.AddScoped<IRdsResourceOwnershipValidator, RdsResourceOwnershipValidator>();

        services.AddScoped<IMailchimpController, MailchimpController>();

        services.AddScoped<IUltiProController, UltiProController>();

        services.AddScoped<ITeamsController, TeamsController>();
        services.AddScoped<IAzureAlertsController, AzureAlertsController>();

        services.AddScoped<IAzureSubscriptionsController, AzureSubscriptionsController>();
        services.AddScoped<IAzurePlanSubscriptionsController, AzurePlanSubscriptionsController>();
        services.AddScoped<IEntraAuthenticationController, EntraAuthenticationController>();
        services.AddScoped<IAzureApplicationsController, AzureApplicationsController>();

        services.AddScoped<IAzurePendingConsentController, AzurePendingConsentController>();
        services.AddScoped<IAzureAppConsentApprovalController, AzureAppConsentApprovalController>();

        services.AddScoped<IAzureAdvisorController, AzureAdvisorController>();

        services.AddScoped<IMicrosoftCloudAgreementController, MicrosoftCloudAgreementController>();

        services.AddScoped<ISharePointOnlineController, SharePointOnlineController>();
        services.AddScoped<ISharePointOnlineStorageCollector, SharePointOnlineStorageCollector>();
        services.AddScoped<IFtpServerController, FtpServerController>();

        services.AddScoped<IAzureChartsController, AzureChartsController>();
        services.AddScoped<IGuestUsersController, GuestUsersController>();

        services.AddScoped<ISystemController, SystemController>();
        services.AddScoped<ISmtpSettingsController, SmtpSettingsController>();

        services.AddScoped<ITaggedItemsController, TaggedItemsController>();
        services.AddScoped<IDocumentationTagLog, DocumentationTagLog>();

        services.AddScoped<IHostedSharePointServerEntController, HostedSharePointServerEntController>();
        services.AddScoped<IDnsServerController, DnsServerController>();
        // As a singleton, one DNS query transport serves every concurrent request for the lifetime
        // of the process. It must therefore not take scoped dependencies, and any state it keeps
        // is shared across threads.
        services.AddSingleton<IDnsQueryTransport, ArSoftDnsQueryTransport>();
        // The external DNS settings provider and resolver are scoped, so they may depend on the
        // singleton transport above. The opposite direction, a singleton holding a scoped service,
        // is what the container's scope validation rejects when it is enabled.
        services.AddScoped<IExternalDnsSettingsProvider, ExternalDnsSettingsProvider>();
        services.AddScoped<IExternalDnsResolver, ExternalDnsResolver>();
        // PublicSuffixCache is registered by its concrete type with no interface, so consumers
        // must request the class itself. As a singleton it outlives the scoped store and list
        // services next to it, so any data it holds persists between requests.
        services.AddSingleton<PublicSuffixCache>();
        services.AddScoped<IPublicSuffixListStore, PublicSuffixListStore>();
        services.AddScoped<IPublicSuffixList, PublicSuffixListService>();
        // The email security services for domain mail authentication, routing profiles, gateway
        // connectors, findings, lookalike domains and triage are all scoped. Within one request,
        // each consumer reuses the same instance of each service.
        services.AddScoped<IDomainMailAuthService, DomainMailAuthService>();
        services.AddScoped<IEmailRoutingProfileService, EmailRoutingProfileService>();
        services.AddScoped<IGatewayConnectorService, GatewayConnectorService>();
        services.AddScoped<IEmailSecurityFindingsService, EmailSecurityFindingsService>();
        services.AddScoped<ILookalikeDomainService, LookalikeDomainService>();
        services.AddScoped<IEmailTriageService, EmailTriageService>();
        services.AddScoped<IEmailThreatContextService, EmailThreatContextService>();
        services.AddScoped<IEmailRemediationService, EmailRemediationService>();
        services.AddScoped<IEmailSubmissionService, EmailSubmissionService>();
        services.AddScoped<IQuarantineActionService, QuarantineActionService>();
        services.AddScoped<ITenantAllowBlockListService, TenantAllowBlockListService>();
        // Scoped: its GraphServiceClient
        // consumer (IExchangeOnlineController) is Scoped, so Singleton here
        // would fail DI validation.
        services.AddScoped<ISpamExpertsTriageService, SpamExpertsTriageService>();
        services.AddScoped<IEmailProtectionPolicyService, EmailProtectionPolicyService>();
        services.AddScoped<IMailAuditService, MailAuditService>();
        services.AddScoped<ICompromisedUserContainmentService, CompromisedUserContainmentService>();
        // IEmailTriageActionServices is registered next to the individual action services. Because
        // all of them are scoped, any of them injected into it are the same instances that other
        // consumers see in that request.
        services.AddScoped<IEmailTriageActionServices, EmailTriageActionServices>();
        // The guarded-action identity, policy and context are scoped, so within one request every
        // consumer shares the same three objects. The Code.GuardedActions prefix is resolved by
        // walking outward through the enclosing namespaces.
        services.AddScoped<Code.GuardedActions.IGuardedActionIdentity, Code.GuardedActions.SecurityContextGuardedActionIdentity>();
        services.AddScoped<Code.GuardedActions.IGuardedActionPolicy, Code.GuardedActions.BotPolicyGuardedActionPolicy>();
        services.AddScoped<Code.GuardedActions.IGuardedActionContext, Code.GuardedActions.GuardedActionContext>();
        // The email action approval controller, facts, request builder and GuardedActionService
        // are scoped like the identity, policy and context above. They can therefore take those as
        // dependencies within the same request.
        services.AddScoped<IEmailActionApprovalController, EmailActionApprovalController>();
        services.AddScoped<ISocIncidentInvestigationController, SocIncidentInvestigationController>();
        services.AddScoped<IGuardedActionService, GuardedActionService>();
        services.AddScoped<IEmailActionApprovalFacts, EmailActionApprovalFacts>();
        services.AddScoped<IEmailActionApprovalRequestBuilder, EmailActionApprovalRequestBuilder>();
        services.AddScoped<IOrganizationDnsRecordSetService, OrganizationDnsRecordSetService>();
        services.AddScoped<IOffice365DomainsController, Office365DomainsController>();

        // This is one HTTP client wrapper for the whole process. As a singleton, it may depend
        // only on other singletons or on transient services.
        services.AddSingleton<IPublicHttpClient, PublicHttpClient>();
        services.AddScoped<IDomainRegistrationService, DomainRegistrationService>();
        services.AddScoped<IHostedSharePointServerController, HostedSharePointServerController>();
        services.AddScoped<IStatisticsServerController, StatisticsServerController>();
        services.AddScoped<IOperatingSystemController, OperatingSystemController>();
        services.AddScoped<IAccessItemsController, AccessItemsController>();
        // The interface and class names differ here: IFullBackupController maps to
        // BackupController, and two lines down IFullImportController maps to ImportController.
        // Search for the class names when tracing the implementation.
        services.AddScoped<IFullBackupController, BackupController>();
        services.AddScoped<IDomainRegistrarController, DomainRegistrarController>();
        services.AddScoped<IFullImportController, ImportController>();
        services.AddScoped<IFilesController, FilesController>();
        services.AddScoped<ITaskController, TaskController>();
        services.AddScoped<IPasswordsController, PasswordsController>();
        services.AddScoped<ICynedexStorageSpacesController, CynedexStorageSpacesController>();
        services.AddScoped<INotesController, NotesController>();
        services.AddScoped<IDocumentsController, DocumentsController>();
        services.AddScoped<INotesLogController, NotesLogController>();

        // As a singleton, anything this cache holds is shared by every request for the lifetime of
        // the process. The scoped password and certificate controllers around it may depend on it,
        // but it must not depend on them.
        services.AddSingleton<ISecretsCache, SecretsCache>();
        services.AddScoped<IPasswordsLogController, PasswordsLogController>();
        services.AddScoped<IVaultCertificatesController, VaultCertificatesController>();

        services.AddScoped<IStatesController, StatesController>();
        services.AddScoped<ICountriesController, CountriesController>();
        services.AddScoped<ICertificatesController, CertificatesController>();
        services.AddScoped<ICertificatesLogController, CertificatesLogController>();
        services.AddScoped<IBotController, BotController>();
        services.AddScoped<IAzureInformationProtectionController, AzureInformationProtectionController>();
        services.AddScoped<IBackgroundController, BackgroundController>();
        services.AddScoped<IPowerBiController, PowerBiController>();
        // This is a concrete registration only. Code must request MicrosoftExternalLoginController
        // itself, because this method maps no interface to it.
        services.AddScoped<MicrosoftExternalLoginController>();
        services.AddScoped<IAuthController, AuthController>();
        services.AddScoped<IWebDavAuthController, WebDavAuthController>();
        services.AddScoped<IAuthOtpService, AuthOtpService>();
        services.AddScoped<IJwtTokenService, JwtTokenService>();
        services.AddScoped<IOrgUsersAuthOtpService, OrgUsersAuthOtpService>();
        services.AddScoped<IGoogleController, GoogleController>();
        services.AddScoped<IObjectAuditLogController, ObjectAuditLogController>();
        services.AddScoped<IConnectWiseController, ConnectWiseController>();
        services.AddScoped<IAssetManagerController, AssetManagerController>();
        services.AddScoped<IArchivedAssetsController, ArchivedAssetsController>();
        services.AddScoped<IAssetsLogController, AssetsLogController>();
        services.AddScoped<IManageEngineSdpController, ManageEngineSdpController>();
        services.AddScoped<IRenvedorPbxServerController, RenvedorPbxServerController>();
        services.AddScoped<IWsusController, WsusController>();
        services.AddScoped<ISmileBackController, SmileBackController>();
        services.AddScoped<ICryptoController, CryptoController>();
        // SecretsAtRestConverter is also registered only as its concrete class. It is scoped per
        // request, like the crypto controller on the line before.
        services.AddScoped<SecretsAtRestConverter>();
        services.AddScoped<ISchedulingGroupsController, SchedulingGroupsController>();
        services.AddScoped<IAgentModelsController, AgentModelsController>();
        services.AddScoped<IAzureOpenAiCompletionService, AzureOpenAiCompletionService>();
        services.AddScoped<IBackupReportAiSummaryService, BackupReportAiSummaryService>();
        services.AddScoped<IMcpServersController, McpServersController>();
        services.AddScoped<IConnectwiseTicketBoardRoutingController, ConnectwiseTicketBoardRoutingController>();
        services.AddScoped<ISkillsetDefinitionsController, SkillsetDefinitionsController>();
        services.AddScoped<ISchedulingInvitationsController, SchedulingInvitationsController>();
        services.AddScoped<ITeamsMeetingsService, TeamsMeetingsService>();
        services.AddScoped<IPublicLinksController, PublicLinksController>();
        services.AddScoped<IAuditLogController, AuditLogController>();
        services.AddScoped<IAuditLogArchiveController, AuditLogArchiveController>();
        services.AddScoped<ICertificateExportController, CertificateExportController>();
        services.AddScoped<IAutomationController, AutomationController>();
        services.AddScoped<IConnectorsController, ConnectorsController>();
        services.AddScoped<IConnectorExecutionService, ConnectorExecutionService>();
        services.AddScoped<IConnectorSyncService, ConnectorSyncService>();
        services.AddScoped<IConnectorAuthHealthService, ConnectorAuthHealthService>();
        services.AddScoped<IConnectorRecommendationService, ConnectorRecommendationService>();
        services.AddScoped<IConnectorSsoService, ConnectorSsoService>();
        services.AddScoped<IConnectorLifecycleService, ConnectorLifecycleService>();
        services.AddScoped<IConnectorAccessGroupService, ConnectorAccessGroupService>();
        services.AddScoped<IReplicationHelper, ReplicationHelper>();
        services.AddScoped<ILicensingHelper, LicensingHelper>();
        // The gallery service is written with a partial namespace, Documentation.Gallery. That
        // namespace is not among the using directives, and the prefix is resolved through the
        // enclosing namespaces.
        services.AddScoped<Documentation.Gallery.IGalleryService, Documentation.Gallery.GalleryService>();
        services.AddScoped<IReportBlobService, ReportBlobService>();
        services.AddScoped<ICustomersQuotasReport, CustomersQuotasReport>();
        services.AddScoped<IDistributionListsExcelReportManager, DistributionListsExcelReportManager>();
        services.AddScoped<IMesgExcelReportManager, MesgExcelReportManager>();
        services.AddScoped<IQmthProgramReport, QmthProgramReport>();
        services.AddScoped<IMicrosoftOnlineServiceUtils, MicrosoftOnlineServiceUtils>();
        services.AddScoped<IVerifiedIdService, VerifiedIdService>();
        // ReportsManager here is the using alias at the top of the file. Without the alias, the
        // name would be ambiguous between the imported HostedSolution.Managers and
        // MicrosoftOnlineServices.Managers namespaces, and this line would not compile.
        services.AddScoped<IReportsManager, ReportsManager>();
        services.AddScoped<ILocationsReportService, LocationsReportService>();
        services.AddScoped<IOrganizationFoldersManager, OrganizationFoldersManager>();

        services.AddScoped<IWindowsAgentService, WindowsAgentService>();
        services.AddScoped<ITaskManager, TaskManager>();
        services.AddScoped<IMailHelper, MailHelper>();
        services.AddScoped<IRemoteDesktopServicesHelpers, RemoteDesktopServicesHelpers>();
        services.AddScoped<IUnprotectedDomainsReportLogic, UnprotectedDomainsReportLogic>();
        services.AddScoped<IIPAddressesReportLogic, IPAddressesReportLogic>();
        services.AddScoped<IDomainPartsHelper, DomainPartsHelper>();
        services.AddScoped<IWhoisApiClient, WhoisApiClient>();
        services.AddScoped<IIPGeolocationApiClient, IPGeolocationApiClient>();
        services.AddScoped<IAzureMapsApiClient, AzureMapsApiClient>();
        services.AddScoped<IAzureMapsSasTokenProvider, AzureMapsSasTokenProvider>();
        services.AddScoped<ITelemetryHubTokenService, TelemetryHubTokenService>();

        // Two parallel consumers on every event-hub partition,
        // each with its own Location.SetupStatus index so partial-failure
        // recovery is safe (re-process the part of the subscriber that
        // succeeded; retry the part that threw). The relay holds the hub list
        // + AMPQ client + per-partition index dictionaries; the router holds
        // the cross-cutting Location/Organization metadata cache (sharable
        // across subscribers). Singleton because both shareable concerns need
        // process-lifetime state; per-subscriber state is namespaced by
        // subscriberId.
        services.AddSingleton<ITelemetryRelay, TelemetryRelay>();
        // TelemetryEventRouter is a concrete singleton with no interface, so consumers inject the
        // class directly. Being a singleton, it can be shared by the relay above and by every
        // subscriber.
        services.AddSingleton<TelemetryEventRouter>();
        // IotHubEventHubResolver is also a concrete singleton. Like the relay and the router, it
        // is created once and kept for the whole process, so it must not take scoped services.
        services.AddSingleton<IotHubEventHubResolver>();
        services.AddScoped<IEmsComplianceReportLogic, EmsComplianceReportLogic>();
        services.AddScoped<ISecurityPostureAnalysisService, SecurityPostureAnalysisService>();
        services.AddScoped<IClaudeReportModelClient, ClaudeReportModelClient>();
        services.AddScoped<IUserMfaNotConfiguredTaskLogic, UserMfaNotConfiguredTaskLogic>();
        services.AddScoped<ICheckSpaceAddonsChangesReportLogic, CheckSpaceAddonsChangesReportLogic>();
        services.AddScoped<IDevicesLocalUsersReportLogic, DevicesLocalUsersReportLogic>();
        services.AddScoped<IEmptyDistributionListsService, EmptyDistributionListsService>();
        services.AddScoped<IUnifiedAuditLogReportTaskLogic, UnifiedAuditLogReportTaskLogic>();
        services.AddScoped<IMaintenanceMFATaskLogic, MaintenanceMFATaskLogic>();
        services.AddScoped<IReapplyGlobalSpamFilteringTaskLogic, ReapplyGlobalSpamFilteringTaskLogic>();
        services.AddScoped<IAzureUploadSentinelWatchlistsTaskLogic, AzureUploadSentinelWatchlistsTaskLogic>();
        services.AddScoped<IGoogleDomainSharedContactsSyncTaskLogic, GoogleDomainSharedContactsSyncTaskLogic>();
        services.AddScoped<IConnectWiseSyncTaskLogic, ConnectWiseSyncTaskLogic>();
        services.AddScoped<IGlobalQuarantineReportTaskLogic, GlobalQuarantineReportTaskLogic>();
        services.AddScoped<IServiceDeskConnectWiseSyncLogic, ServiceDeskConnectWiseSyncLogic>();
        services.AddScoped<IManageEngineSdpApiOAuthCachedService, ManageEngineSdpApiOAuthCachedService>();
        services.AddScoped<IStorageSpaceSelector, StorageSpaceSelector>();

        services.AddScoped<IQrCodeGenerator, QrCodeGenerator>();

        services.AddScoped<IConnectWisePolicy, ConnectWise.Services.ConnectWisePolicy>();
        services.AddScoped<IConnectWiseDbConnector, ConnectWise.Services.ConnectWiseDbConnector>();

        // Notification group sending is bound to an email sender implementation. The processor
        // that uses INotificationGroupSender sees only the interface, so swapping the transport is
        // a one-line change here.
        services.AddScoped<INotificationGroupSender, NotificationGroupEmailSender>();
        services.AddScoped<INotificationGroupProcessor, NotificationGroupProcessor>();

        // This helper is registered only by its class, so consumers request
        // SchedulerTasks.Helpers.ReportEmailHelper directly and get one instance per scope.
        services.AddScoped<SchedulerTasks.Helpers.ReportEmailHelper>();

        // User Creation Wizard — orchestrates the multi-step modal flow on
        // top of UserController/Office365UserImport for staff onboarding.
        // Plan: user-creation-wizard.md.
        services.AddScoped<Code.Wiazards.IUserCreationWizard, UserCreationWizard>();
        // PeerUsernameGenerator is registered only by its concrete type, so any consumer must
        // request the class itself. It is scoped like the migration service registered after it.
        services.AddScoped<PeerUsernameGenerator>();
        services.AddScoped<IPeerUsernameMigrationService, PeerUsernameMigrationService>();

        // The MIP context service is a singleton, so every request that uses it shares one
        // instance for the lifetime of the process.
        services.AddSingleton<MicrosoftOnlineServices.AzureInformationProtection.MipContextService>();

        // This adds IHttpClientFactory with default settings. Services can then obtain HttpClient
        // instances that reuse pooled handlers instead of each creating its own.
        services.AddHttpClient();

        // Scoped matches the original caching intent: per-request from
        // HttpRequest.HttpContext.Items[ContextKeys.AzureDataProvider], and
        // falls back to per-(singleton-)provider instance for non-HTTP
        // callers (e.g. IDbContextFactory). The original Data.DataProvider
        // used the same shape.
        services.AddScoped<Data.AzureDataProvider>();

        // The main data provider and three others are reachable through interfaces, and the rest
        // only by concrete class. All are scoped, so one request reuses one instance of each,
        // alongside the scoped AzureDataProvider above.
        services.AddScoped<Data.IDataProvider, Data.DataProvider>();
        // Data.ScreenConnectHelperDataProvider is registered twice: here behind its interface, and
        // again by itself a few lines down. These are separate descriptors, so within one scope
        // the interface and the concrete class resolve to two distinct instances.
        services.AddScoped<Data.IScreenConnectHelperDataProvider, Data.ScreenConnectHelperDataProvider>();
        services.AddScoped<Data.IPowerBiDataProvider, Data.PowerBiDataProvider>();
        services.AddScoped<Data.IDocumentationDataProvider, Data.DocumentationDataProvider>();
        services.AddScoped<Data.DomainRegistrarDataProvider>();
        services.AddScoped<Data.EcommerceDataProvider>();
        services.AddScoped<Data.RemoteAdDataProvider>();
        services.AddScoped<Data.ScheduleDataProvider>();
        services.AddScoped<Data.ScreenConnectHelperDataProvider>();
        services.AddScoped<Data.SecurityDataProvider>();
        services.AddScoped<Data.StorageSpaceDirectDataProvider>();
        services.AddScoped<Data.VirtualizationServerDataProvider>();
        services.AddScoped<Data.WindowsAgentDataProvider>();
        
        // RandomPassword is a singleton, so one instance serves all threads at once. Any state it
        // keeps is shared across concurrent requests.
        services.AddSingleton<RandomPassword>();
        // The IoT hub helper is shared by every request for the lifetime of the process. Scoped
        // Windows agent services can depend on it, but it must not depend on them.
        services.AddSingleton<WindowsAgent.Helpers.AzureIoTHub>();

        // External connector registry.
        services.AddSingleton<TalleRex.Connectors.Base.ConnectorRegistry>();
        // Each connector package exposes its own ServiceCollectionExtensions class. Each fully
        // qualified call adds that connector's services to this same collection, next to the
        // shared ConnectorRegistry singleton registered just before.
        TalleRex.Connectors.Adobe.Extensions.ServiceCollectionExtensions.AddAdobeConnector(services);
        TalleRex.Connectors.Claude.Extensions.ServiceCollectionExtensions.AddClaudeConnector(services);
        TalleRex.Connectors.DocuSign.Extensions.ServiceCollectionExtensions.AddDocuSignConnector(services);
        TalleRex.Connectors.Google.Extensions.ServiceCollectionExtensions.AddGoogleConnector(services);
        TalleRex.Connectors.Keeper.Extensions.ServiceCollectionExtensions.AddKeeperConnector(services);
        TalleRex.Connectors.Slack.Extensions.ServiceCollectionExtensions.AddSlackConnector(services);
        TalleRex.Connectors.Zoom.Extensions.ServiceCollectionExtensions.AddZoomConnector(services);

        // DbContext Factory
        services.AddSingleton<Data.IDbContextFactory, Data.DbContextFactory>();

        // Scheduler task-interruption signal. Singleton because POST /heartbeat
        // flips it on one request and the SchedulerHeartbeatTask
        // must observe it on a later request on a different thread.
        services.AddSingleton<Tasks.ITaskInterruptionSingleton, Tasks.TaskInterruptionSingleton>();
        // Singleton: the
        // circuit breaker's state must persist across the per-tick
        // SchedulerHeartbeatTask scope. A scoped instance would reset to
        // Closed on every heartbeat and defeat the cooldown gate (singleton
        // because health is cross-tick
        // state, not per-request state).
        services.AddSingleton<Scheduling.SchedulerCircuitBreaker>();
        // Scoped: one
        // heartbeat instance per request. The orchestrator
        // (SchedulerHeartbeatTask) injects it PLUS the two singletons above;
        // ASP.NET Core forbids injecting scoped into singleton, so the wiring
        // forces this to Scoped.
        services.AddScoped<Scheduling.SchedulerHeartbeat>();

        // ConnectWise, Azure Services
        services.AddScoped<IAzureIndexClient, ConnectWise.Services.AzureImport.AzureIndexClient>();
        // This is the Azure import group for ConnectWise tickets: the index client and connector,
        // the service bus connector and the ticket importer. All are scoped, so one import run
        // within a request shares a single instance of each.
        services.AddScoped<IAzureIndexConnector, ConnectWise.Services.AzureImport.AzureIndexConnector>();
        services.AddScoped<IAzureBusConnector, ConnectWise.Services.AzureImport.AzureBusConnector>();
        services.AddScoped<IAzureIndexTicketImporter, ConnectWise.Services.AzureImport.AzureIndexTicketImporter>();
        // The SOC email intake lookups and service are named through their partial namespace,
        // because ConnectWise.Services.AzureImport.SocIntake is not among the using directives.
        services.AddScoped<ConnectWise.Services.AzureImport.SocIntake.ISocEmailTicketIntakeLookups, ConnectWise.Services.AzureImport.SocIntake.SocEmailTicketIntakeLookups>();
        services.AddScoped<ConnectWise.Services.AzureImport.SocIntake.ISocEmailTicketIntakeService, ConnectWise.Services.AzureImport.SocIntake.SocEmailTicketIntakeService>();
        services.AddScoped<ConnectWise.Services.TicketEmail.ITicketEmailSource, ConnectWise.Services.TicketEmail.ConnectWiseTicketEmailSource>();
        services.AddScoped<ConnectWise.Services.TicketEmail.ITicketEmailHeaderService, ConnectWise.Services.TicketEmail.TicketEmailHeaderService>();
        // ITicketVersionService comes from an imported namespace, but its implementation is the
        // one in ConnectWise.Services.AzureImport.
        services.AddScoped<ITicketVersionService, ConnectWise.Services.AzureImport.TicketVersionService>();
        services.AddScoped<IApiService, ApiService>();
        services.AddScoped<ISlaService, SlaService>();
        services.AddScoped<ISentimentReportService, SentimentReportService>();
        // The vectorize and embedding services are scoped like the index client above. A
        // vectorization pass within one request therefore works with one instance of each.
        services.AddScoped<ITicketVectorizeService, TicketVectorizeService>();
        services.AddScoped<IEmbeddingService, EmbeddingService>();

        // The check-in and timesheet services are reached through the CheckIn namespace prefix and
        // are scoped. Hours, overtime, lunch and PTO calculations in one request share the same
        // service instances.
        services.AddScoped<CheckIn.ITimeEntryService, CheckIn.TimeEntryService>();
        services.AddScoped<CheckIn.ICheckInService, CheckIn.CheckInService>();
        services.AddScoped<CheckIn.ICheckInApprovalService, CheckIn.CheckInApprovalService>();
        services.AddScoped<CheckIn.ICheckInHoursCalculationService, CheckIn.CheckInHoursCalculationService>();
        services.AddScoped<CheckIn.ICheckInOvertimeService, CheckIn.CheckInOvertimeService>();
        services.AddScoped<CheckIn.ICheckInSecurity, CheckIn.CheckInSecurity>();
        services.AddScoped<CheckIn.ILunchService, CheckIn.LunchService>();
        services.AddScoped<CheckIn.IPtoService, CheckIn.PtoService>();
        services.AddScoped<CheckIn.ITimesheetLockReminderService, CheckIn.TimesheetLockReminderService>();

        // The IP ban client and service live in the IpBanApi namespace, and the Azure security
        // compliance service is registered between them. Their order in this list has no effect on
        // how they are resolved.
        services.AddScoped<IpBanApi.IIpBanClient, IpBanApi.IpBanClient>();
        services.AddScoped<Azure.ISecurityComplianceService, Azure.SecurityComplianceService>();
        services.AddScoped<IpBanApi.IIpBanService, IpBanApi.IpBanService>();


        // Document indexing follows the same layout as the ticket indexing above: index client,
        // connector, vectorize service, content extractor and controller, all scoped.
        services.AddScoped<DocumentIndexing.Interfaces.IDocumentIndexClient, DocumentIndexing.Services.DocumentIndexClient>();
        services.AddScoped<DocumentIndexing.Interfaces.IDocumentIndexConnector, DocumentIndexing.Services.DocumentIndexConnector>();
        services.AddScoped<DocumentIndexing.Interfaces.IDocumentVectorizeService, DocumentIndexing.Services.DocumentVectorizeService>();
        services.AddScoped<DocumentIndexing.Interfaces.IDocumentContentExtractor, DocumentIndexing.Services.DocumentContentExtractor>();
        services.AddScoped<DocumentIndexing.Interfaces.IDocumentIndexingController, DocumentIndexing.DocumentIndexingController>();

        services.AddGenericLocalization(options =>
        {
            options.ResourcesPath = "";
            options.UseGenericResources = false;
        });

        // Returns the same collection it received, so the call can sit in a chain of other
        // registrations.
        return services;
    }

    /// <summary>
    /// This method is public, so the role services can be registered on their own.
    /// RegisterEsServices already calls it, and calling it again on the same collection adds a
    /// second set of descriptors; resolving a single service then returns the later one.
    /// </summary>
    public static IServiceCollection AddUserRolesServices(this IServiceCollection services)
    {
        services.AddScoped<IUserRolesController, UserRolesController>();
        // Each role service goes through AddUserRoleService, so requesting either its interface or
        // its class within one scope yields the same object. The controller above is a plain
        // interface-to-class mapping.
        AddUserRoleService<IUserRoleDefinitionService, UserRoleDefinitionService>(services);
        AddUserRoleService<IUserRoleComplianceService, UserRoleComplianceService>(services);
        AddUserRoleService<IUserRoleApplyService, UserRoleApplyService>(services);
        AddUserRoleService<IUserRoleBulkService, UserRoleBulkService>(services);
        AddUserRoleService<IUserRoleTemplateService, UserRoleTemplateService>(services);
        AddUserRoleService<IUserRoleTemplatePushService, UserRoleTemplatePushService>(services);
        AddUserRoleService<IUserRoleTemplateToolsService, UserRoleTemplateToolsService>(services);
        AddUserRoleService<IUserRoleHistoryService, UserRoleHistoryService>(services);

        // Shared infra: stateless / per-request accessors used by the typed services above.
        services.AddScoped<UserRoleStore>();
        // The infrastructure classes are registered only by their concrete types, so the role
        // services must request these classes themselves. Being scoped, one instance of each is
        // shared within a request.
        services.AddScoped<UserRoleEvaluator>();
        services.AddScoped<UserRoleDirectoryReads>();
        services.AddScoped<UserRoleDescriber>();
        services.AddScoped<UserRoleWriter>();
        services.AddScoped<UserRoleTemplateResolver>();
        return services;
    }

    /// <summary>
    /// The generic constraints make the compiler reject any TService that does not implement
    /// TInterface, and require both to be reference types. The method registers one scoped object
    /// that is reachable under two service types.
    /// </summary>
    private static void AddUserRoleService<TInterface, TService>(IServiceCollection services)
        where TInterface : class
        where TService : class, TInterface
    {
        // Registers the class itself as scoped. This is the single per-scope instance that both
        // resolution paths reach.
        services.AddScoped<TService>();
        // This factory mapping makes resolving TInterface ask the scope for TService, so no second
        // instance is created. For example, in one request, resolving IUserRoleApplyService builds
        // a UserRoleApplyService and the scope caches it; a later request in that scope for
        // UserRoleApplyService returns the same object. AddScoped<TInterface, TService> would
        // instead construct a separate instance.
        services.AddScoped<TInterface>(sp => sp.GetRequiredService<TService>());
    }
}

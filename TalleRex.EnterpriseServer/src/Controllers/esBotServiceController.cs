/*
 * Exposes the bot's back-end operations as HTTP POST actions routed as esBotService/{action}, and
 * the actions marked McpServerTool also as Model Context Protocol tools under fixed names. Most
 * actions hand their arguments unchanged to one injected service, so results and errors come from
 * that service: user and policy work goes to the bot controller, tickets, companies and schedules
 * to the ConnectWise controller, and Defender and identity risk to the Microsoft online services
 * controller. The DNS, mail-authentication and SOC actions open a task on the shared task manager,
 * log their input and a result summary to it, and close it on return.
 */
namespace TalleRex.EnterpriseServer.Controllers
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Globalization;
    using System.Linq;
    using System.Security.Cryptography;
    using System.Threading.Tasks;
    using TalleRex.EnterpriseServer.Code.Bot;
    using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity;
    using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.ParameterAttributes;
    using TalleRex.EnterpriseServer.Code.ConnectWise.Models.Ticket;
    using Microsoft.AspNetCore.Authorization;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.Extensions.DependencyInjection;
    using TalleRex.Base.Access;
    using TalleRex.EnterpriseServer.Base.AgentModel;
    using TalleRex.EnterpriseServer.Base.Auth;
    using TalleRex.EnterpriseServer.Base.Bot;
    using TalleRex.EnterpriseServer.Base.Bot.CynedexAuth;
    using TalleRex.EnterpriseServer.Base.ConnectWise;
    using TalleRex.EnterpriseServer.Base.ConnectWise.Api;
    using TalleRex.EnterpriseServer.Base.ConnectWise.Api.TypeHierarchy;
    using TalleRex.EnterpriseServer.Base.DnsServers;
    using TalleRex.EnterpriseServer.Base.HostedSolution;
    using TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices.DefenderTriage;
    using TalleRex.EnterpriseServer.Base.SchedulingGroups;
    using TalleRex.EnterpriseServer.Base.SchedulingInvitations;
    using TalleRex.EnterpriseServer.Base.TicketBoardRouting;
    using TalleRex.EnterpriseServer.Base.WindowsAgent;
    using TalleRex.EnterpriseServer.Base.WindowsAgent.Diagnostics;
    using TalleRex.EnterpriseServer.Base.Bot.Policy;
    using TalleRex.EnterpriseServer.Base.Users;
    using TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces;
    using TalleRex.EnterpriseServer.Code.DnsServers.External;
    using TalleRex.EnterpriseServer.Code.DocumentIndexing.Interfaces;
    using TalleRex.EnterpriseServer.Code.ExchangeServer;
    using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
    using TalleRex.EnterpriseServer.Code.RemoteDesktopServices;
    using TalleRex.EnterpriseServer.Code.Tasks;
    using TalleRex.EnterpriseServer.Code.WindowsAgent;
    using TalleRex.EnterpriseServer.BaseApiService;
    using TalleRex.Providers.Base.RemoteDesktopServices;
    using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
    using TalleRex.Providers.Base.MicrosoftOnlineServices.MicrosoftThreatProtectionApi;
    using TalleRex.Providers.Base.DNS;
    using TalleRex.Base.MvcWebApi.Attributes;
    using ModelContextProtocol.Server;
    using RoleAccessType = TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType;

    /// <summary>
    /// Authorize on the class covers every action, and each action adds an Access attribute naming
    /// a security group and a role access type; IsAzureTicketSearchConfigured is the one action
    /// with UnrestrictedAccess instead. The route template joins the controller name without its
    /// Controller suffix to the action name, so GetUserDevices answers at
    /// esBotService/GetUserDevices. McpServerToolType lets the MCP server scan this class for
    /// methods marked McpServerTool. Methods without that attribute remain reachable only over
    /// HTTP, even when they carry Description or AiExposed.
    /// </summary>
    [Authorize]
    [Route("[controller]/[action]")]
    [McpServerToolType]
    public class esBotServiceController : ControllerBase
    {
        /// <summary>
        /// The service fields are assigned once in the constructor and never reassigned in this
        /// class, so every action on one controller instance works with the same service objects
        /// the container supplied.
        /// </summary>
        private Code.Bot.IBotController botController;
        /// <summary>
        /// Used by one action only, IsDocumentIndexingConfigured.
        /// </summary>
        private Code.DocumentIndexing.Interfaces.IDocumentIndexingController documentIndexingController;
        private Code.ConnectWise.Interfaces.IConnectWiseController connectWiseController;
        /// <summary>
        /// Used by one action only, SetCompanyTeamsExcelReport, where it turns uploaded workbook
        /// bytes into rows of cell strings before the ConnectWise controller stores them.
        /// </summary>
        private Code.ExchangeServer.IExchangeServerController exchangeServerController;
        /// <summary>
        /// Used only by ReVectorizeTicket, which passes it a string ticket ID.
        /// </summary>
        private Code.ConnectWise.Interfaces.ITicketVectorizeService ticketVectorizeService;
        /// <summary>
        /// Backs every Defender, identity-risk and hunting action, plus MarkUsersRiskyFromIncident;
        /// each of those takes a hosting item ID first.
        /// </summary>
        private Code.MicrosoftOnlineServices.IMicrosoftOnlineServicesController microsoftOnlineServicesController;
        /// <summary>
        /// Backs the four managed-device actions: two look up by device name or managed device ID,
        /// and two do the same within one organization item.
        /// </summary>
        private Code.WindowsAgent.IWindowsAgentController agentController;
        /// <summary>
        /// Backs GetRdsUserSessions and LogOffRdsUser; the collections a user can reach come from
        /// the bot controller instead.
        /// </summary>
        private Code.RemoteDesktopServices.IRemoteDesktopServicesController rdsController;
        /// <summary>
        /// Used by LookupDnsRecords and GetDnssecStatus; neither passes it the hosting item ID,
        /// which only labels the task.
        /// </summary>
        private Code.DnsServers.External.IExternalDnsResolver externalDnsResolver;
        /// <summary>
        /// Shared by GetDomainMailAuth, CheckSpfResult and CheckDmarcAlignment.
        /// </summary>
        private Code.DnsServers.External.IDomainMailAuthService domainMailAuthService;
        private Code.DnsServers.External.IEmailRoutingProfileService emailRoutingProfileService;
        private Code.DnsServers.External.IDomainRegistrationService domainRegistrationService;
        /// <summary>
        /// Used by GetOrganizationDnsRecordSet, the one DNS action whose service can answer null,
        /// for a name outside the organization's domains.
        /// </summary>
        private Code.DnsServers.External.IOrganizationDnsRecordSetService organizationDnsRecordSetService;
        /// <summary>
        /// Read only by SendTicketToSocProcessor, which loads the indexed copy of a ticket through
        /// it before handing that copy to socEmailTicketIntake.
        /// </summary>
        private Code.ConnectWise.Interfaces.IAzureIndexConnector azureIndexConnector;
        private Code.ConnectWise.Services.AzureImport.SocIntake.ISocEmailTicketIntakeService socEmailTicketIntake;
        /// <summary>
        /// Used only by RequestTicketDeviceDiagnostics, which forwards the ticket ID, level and
        /// requester.
        /// </summary>
        private Code.WindowsAgent.Diagnostics.ITicketDeviceDiagnosticsService ticketDeviceDiagnostics;
        /// <summary>
        /// Shared by every DNS and mail action and by SendTicketToSocProcessor. Each opens a task
        /// with StartTask, calls Write while it is open, and disposes it when the method ends.
        /// </summary>
        private Code.Tasks.ITaskManager taskManager;

        /// <summary>
        /// ASP.NET Core's activator resolves all seventeen parameters from the container each time
        /// it creates the controller for a request, and fails that request if one is not
        /// registered. The email security findings and look-alike domain services are not in this
        /// list but are fetched inside their actions with GetRequiredService, so a missing
        /// registration for either one affects only that one action.
        /// </summary>
        public esBotServiceController(
            IBotController botController,
            IDocumentIndexingController documentIndexingController,
            IConnectWiseController connectWiseController,
            IExchangeServerController exchangeServerController,
            ITicketVectorizeService ticketVectorizeService,
            IMicrosoftOnlineServicesController microsoftOnlineServicesController,
            IWindowsAgentController agentController,
            IRemoteDesktopServicesController rdsController,
            IExternalDnsResolver externalDnsResolver,
            IDomainMailAuthService domainMailAuthService,
            IEmailRoutingProfileService emailRoutingProfileService,
            IDomainRegistrationService domainRegistrationService,
            IOrganizationDnsRecordSetService organizationDnsRecordSetService,
            IAzureIndexConnector azureIndexConnector,
            TalleRex.EnterpriseServer.Code.ConnectWise.Services.AzureImport.SocIntake.ISocEmailTicketIntakeService socEmailTicketIntake,
            TalleRex.EnterpriseServer.Code.WindowsAgent.Diagnostics.ITicketDeviceDiagnosticsService ticketDeviceDiagnostics,
            Code.Tasks.ITaskManager taskManager)
        {
            // Each argument is copied to its field without a null check, so a null service would
            // surface only as a NullReferenceException in whichever action first uses it.
            this.botController = botController;
            this.documentIndexingController = documentIndexingController;
            this.connectWiseController = connectWiseController;
            this.exchangeServerController = exchangeServerController;
            this.ticketVectorizeService = ticketVectorizeService;
            this.microsoftOnlineServicesController = microsoftOnlineServicesController;
            this.agentController = agentController;
            this.rdsController = rdsController;
            this.externalDnsResolver = externalDnsResolver;
            this.domainMailAuthService = domainMailAuthService;
            this.emailRoutingProfileService = emailRoutingProfileService;
            this.domainRegistrationService = domainRegistrationService;
            this.organizationDnsRecordSetService = organizationDnsRecordSetService;
            this.azureIndexConnector = azureIndexConnector;
            this.socEmailTicketIntake = socEmailTicketIntake;
            this.ticketDeviceDiagnostics = ticketDeviceDiagnostics;
            this.taskManager = taskManager;
        }

        /// <summary>
        /// Get user permissions and access rights by email address
        /// </summary>
        [HttpPost]
        [Access(SecurityGroups.Bot, RoleAccessType.Service)]
        [Description("Get user permissions and access rights by email address")]
        [McpServerTool(Name = "cynedex_get_user_permissions")]
        [AiExposed]
        public UserPermissions GetUserPermissions([Description("User email address")] string email)
        {
            // The email string is forwarded exactly as bound, with no trimming, case folding or
            // null check here, so normalisation and the answer for an unknown address are decided
            // by the bot controller.
            return this.botController.GetUserPermissions(email);
        }

        /// <summary>
        /// Refresh bot configuration
        /// </summary>
        [HttpPost]
        [Access(SecurityGroups.Bot, RoleAccessType.Service)]
        [Description("Refresh bot configuration")]
        public async Task<string> Test()
        {
            // The action named Test passes the constant 1 to RefreshBotConfiguration and returns
            // that call's string unchanged. It has no McpServerTool or AiExposed attribute, so
            // only HTTP callers can trigger the refresh.
            return await this.botController.RefreshBotConfiguration(1);
        }

        /// <summary>
        /// Get user data as key-value pairs by email address
        /// </summary>
        [HttpPost]
        [Access(SecurityGroups.Bot, RoleAccessType.Service)]
        [Description("Get user data as key-value pairs by email address")]
        [AiExposed]
        public Task<List<Dictionary<string, string>>> GetUserByEmail([Description("User email address")] string email)
        {
            // The bot controller's task is returned without being awaited, so an exception inside
            // it surfaces when MVC awaits the returned task rather than inside this method. Each
            // dictionary in the list is one row of key-value pairs as the bot controller builds
            // it.
            return botController.GetUserByEmail(email);
        }

        /// <summary>
        /// Get detailed user report including mailbox, devices, and organization info
        /// </summary>
        [HttpPost]
        [Access(SecurityGroups.Bot, RoleAccessType.Service)]
        [Description("Get detailed user report including mailbox, devices, and organization info")]
        [McpServerTool(Name = "cynedex_get_user_detail_by_email")]
        [AiExposed]
        public async Task<UserReportModel> GetUserDetailedDataByEmail([Description("User email address")] string email)
        {
            // Unlike GetUserByEmail above, this awaits the call, so an exception from the report
            // is raised inside the action itself. The UserReportModel is returned as the bot
            // controller produced it.
            return await botController.GetUserDetailedDataByEmail(email);
        }

        /// <summary>
        /// Get lightweight user info (name, email, organization) by email
        /// </summary>
        [HttpPost]
        [Access(SecurityGroups.Bot, RoleAccessType.Service)]
        [Description("Get lightweight user info (name, email, organization) by email")]
        [McpServerTool(Name = "cynedex_get_user_lite_by_email")]
        [AiExposed]
        public BotUserLite GetUserLiteByEmail([Description("User email address")] string email)
        {
            // Two similarly named lite lookups sit side by side. This one, GetUserLiteByEmail,
            // calls GetUserDataLiteByEmail and returns BotUserLite, while GetUserByEmailLite below
            // calls GetUserByEmailLite and returns BotUserByEmailLite. Their MCP tool names differ
            // only in word order, so check which route and tool a caller uses before changing
            // either one.
            return this.botController.GetUserDataLiteByEmail(email);
        }

        /// <summary>
        /// Gets a fast, DB/AD-only user profile (identity and account status) without heavy
        /// Microsoft 365 calls.
        /// </summary>
        [HttpPost]
        [Access(SecurityGroups.Bot, RoleAccessType.Service)]
        [Description("Get a fast DB/AD-only user profile (identity, account status) without heavy M365 calls")]
        [McpServerTool(Name = "cynedex_get_user_by_email_lite")]
        [AiExposed]
        public BotUserByEmailLite GetUserByEmailLite([Description("User email address")] string email)
        {
            // Returns BotUserByEmailLite, a different type from BotUserLite. The summary promises
            // no heavy Microsoft 365 calls on this path, which rests entirely on what
            // GetUserByEmailLite in the bot controller does.
            return this.botController.GetUserByEmailLite(email);
        }

        /// <summary>
        /// Get lightweight user info by Azure AD object ID
        /// </summary>
        [HttpPost]
        [Access(SecurityGroups.Bot, RoleAccessType.Service)]
        [Description("Get lightweight user info by Azure AD object ID")]
        [AiExposed]
        public BotUserLite GetUserDataLiteByAadId([Description("Azure AD object ID")] string aadId)
        {
            // Same result type as GetUserLiteByEmail, but keyed by the Azure AD object ID as a
            // plain string; the ID is not parsed as a Guid here, unlike GetDeviceUser, which binds
            // a Guid.
            return botController.GetUserDataLiteByAadId(aadId);
        }

        /// <summary>
        /// Get the service level (SLA tier) assigned to a user
        /// </summary>
        [HttpPost]
        [Access(SecurityGroups.Bot, RoleAccessType.Service)]
        [Description("Get the service level (SLA tier) assigned to a user")]
        [McpServerTool(Name = "cynedex_get_user_sla_by_email")]
        [AiExposed]
        public ServiceLevel GetUserServiceLevelByEmail([Description("User email address")] string email)
        {
            // The route and tool name say ByEmail, but the bot controller method is
            // GetUserServiceLevel, so search for that name when tracing how the ServiceLevel is
            // chosen.
            return this.botController.GetUserServiceLevel(email);
        }

        /// <summary>
        /// Get device user info by Azure AD ID and username
        /// </summary>
        [HttpPost]
        [Access(SecurityGroups.Bot, RoleAccessType.Service)]
        [Description("Get device user info by Azure AD ID and username")]
        public DeviceUserInfo GetDeviceUser([Description("Azure AD ID (GUID)")] Guid azureAdId, [Description("Username")] string username)
        {
            // azureAdId reaches this method already typed as a Guid, while the username is
            // forwarded as given. No McpServerTool or AiExposed attribute is present, so only HTTP
            // callers use it.
            return botController.GetDeviceUser(azureAdId, username);
        }

        /// <summary>
        /// Check whether a user is marked as VIP and belongs to the given ConnectWise company
        /// </summary>
        [HttpPost]
        [Access(SecurityGroups.Bot, RoleAccessType.Service)]
        [Description("Check whether a user is marked as VIP and belongs to the given ConnectWise company")]
        [McpServerTool(Name = "cynedex_is_user_vip")]
        [AiExposed]
        public bool IsUserVip(
            [Description("User email address")] string email,
            [Description("ConnectWise company name (used when the customer has no ConnectWise link)")] string orgName,
            [Description("ConnectWise company identifier (optional; matched against the customer's ConnectWise link)")] string companyIdentifier = null)
        {
            // All three strings are forwarded untouched. A caller that omits companyIdentifier
            // sends null, so the bot controller has no identifier to compare with the customer's
            // ConnectWise link and must decide membership from the other two values.
            return this.botController.IsUserVip(email, orgName, companyIdentifier);
        }

        /// <summary>
        /// Get all devices associated with a user by email
        /// </summary>
        [HttpPost]
        [Access(SecurityGroups.Bot, RoleAccessType.User)]
        [Description("Get all devices associated with a user by email")]
        [McpServerTool(Name = "cynedex_get_user_devices")]
        [AiExposed]
        public DeviceInfo[] GetUserDevices([Description("User email address")] string email)
        {
            // Requires the User role access type, unlike the Service-level user lookups above. The
            // device array is returned exactly as the bot controller builds it.
            return this.botController.GetUserDevices(email);
        }

        /// <summary>
        /// Get lightweight user info for a list of user IDs
        /// </summary>
        [HttpPost]
        [Access(SecurityGroups.Bot, RoleAccessType.Service)]
        [Description("Get lightweight user info for a list of user IDs")]
        [AiExposed]
        public List<BotUserLite> GetUsersInfoByUserIds([Description("Array of user IDs")] int[] userIds)
        {
            // The array is passed through whole, so duplicate IDs, an empty array or a null array
            // (when the request carries none) all reach the bot controller unchanged.
            return this.botController.GetUsersInfoByUserIds(userIds);
        }

        /// <summary>
        /// Look up a user's email from their Azure AD object ID
        /// </summary>
        [HttpPost]
        [Access(SecurityGroups.Bot, RoleAccessType.User)]
        [Description("Look up a user's email from their Azure AD object ID")]
        [McpServerTool(Name = "cynedex_lookup_email_from_aad_id")]
        [AiExposed]
        public string LookupEmailFromAadId([Description("Azure AD object ID")] string aadId)
        {
            // Returns the email as a plain string; the value for an object ID with no matching
            // user is whatever the bot controller returns.
            return this.botController.LookupEmailFromAadId(aadId);
        }

        /// <summary>
        /// Look up a user's email from their account name
        /// </summary>
        [HttpPost]
        [Access(SecurityGroups.Bot, RoleAccessType.User)]
        [Description("Look up a user's email from their account name")]
        [AiExposed]
        public string LookupEmailFromAccountName([Description("Account name")] string accountName)
        {
            // Searches by account name with no organization scope. LookupEmailFromAccountNameByOrg
            // below is the variant that limits the search to one organization item, for account
            // names that repeat across organizations.
            return this.botController.LookupEmailFromAccountName(accountName);
        }

        /// <summary>
        /// Look up a user's email from their account name within one organization
        /// </summary>
        [HttpPost]
        [Access(SecurityGroups.Bot, RoleAccessType.User)]
        [Description("Look up a user's email from their account name within one organization")]
        public string LookupEmailFromAccountNameByOrg(
            [Description("Organization item ID")][OrgItemId] int orgItemId,
            [Description("Account name")] string accountName)
        {
            // Organization item first, account name second, in the same order as the parameters.
            // The orgItemId parameter carries the OrgItemId attribute, like the other
            // organization-scoped actions in this class.
            return this.botController.LookupEmailFromAccountNameByOrg(orgItemId, accountName);
        }

        /// <summary>
        /// Synchronize an Azure AD user to the CYNEDEX system
        /// </summary>
        [HttpPost]
        [Access(SecurityGroups.Bot, RoleAccessType.User)]
        [Description("Synchronize an Azure AD user to the CYNEDEX system")]
        public async Task<SyncAadUserToCynedexModel> SyncAadUserToCynedex([Description("User email address")] string email)
        {
            // Awaits the sync and returns the model the bot controller fills. It requires the User
            // role access type and is not an MCP tool, so only HTTP callers start a sync.
            return await this.botController.SyncAadUserToCynedex(email);
        }

        /// <summary>
        /// Filter a list of members to only those currently checked in
        /// </summary>
        [AiExposed]
        [HttpPost]
        [Access(SecurityGroups.Bot, RoleAccessType.Service)]
        [Description("Filter a list of members to only those currently checked in")]
        public async Task<List<string>> FilterCheckedInMembers([Description("List of member identifiers")] List<string> members)
        {
            // The whole member list goes in and the subset that is checked in comes back. Which
            // identifiers count as checked in, and how an empty or null list is treated, is
            // decided by the bot controller.
            return await botController.FilterCheckedInMembers(members);
        }

        /// <summary>
        /// Get all customers with their associated organizations
        /// </summary>
        [HttpPost]
        [Access(SecurityGroups.Bot, RoleAccessType.User)]
        [Description("Get all customers with their associated organizations")]
        [AiExposed]
        public List<CustomerOrganizationInfo> GetCustomersWithOrganizations()
        {
            // Takes no arguments and returns every customer with its organizations in one list,
            // with no paging or filter applied here.
            return botController.GetCustomersWithOrganizations();
        }

        /// <summary>
        /// Check whether the bot is enabled for a specific Azure AD tenant
        /// </summary>
        [HttpPost]
        [Access(SecurityGroups.BotPolicy, RoleAccessType.Service)]
        [Description("Check whether the bot is enabled for a specific Azure AD tenant")]
        [AiExposed]
        public bool IsBotEnabledForTenant([Description("Azure AD tenant ID (GUID)")] Guid tenantId)
        {
            // First of the actions gated by the BotPolicy security group. The tenant ID binds as a
            // Guid and the bool comes straight from the bot controller.
            return this.botController.IsBotEnabledForTenant(tenantId);
        }

        /// <summary>
        /// Get the current bot policy options and configuration
        /// </summary>
        [HttpPost]
        [Access(SecurityGroups.BotPolicy, RoleAccessType.Service)]
        [Description("Get the current bot policy options and configuration")]
        [AiExposed]
        public async Task<BotPolicyOptions> GetBotPolicyOptions()
        {
            // No arguments; the BotPolicyOptions are awaited from the bot controller and returned
            // unchanged.
            return await this.botController.GetBotPolicyOptions();
        }

        /// <summary>
        /// Gets the bot MCP server policy for a user scope.
        /// </summary>
        [HttpPost]
        [Access(SecurityGroups.BotPolicy, RoleAccessType.Service)]
        public async Task<McpServerPolicyOptions> GetMcpServerPolicyOptions(
            [UserId] int organizationUserId)
        {
            // organizationUserId carries the UserId attribute.
            // GetMcpServerPolicyOptionsWithSecrets below makes this same call with the same
            // argument, and the two actions differ only in their attributes.
            return await this.botController.GetMcpServerPolicyOptions(organizationUserId);
        }

        /// <summary>
        /// Gets the MCP server policy for a user scope, secrets included.
        /// </summary>
        [HttpPost]
        [Access(SecurityGroups.BotPolicy, RoleAccessType.Service)]
        [ReturnsSecrets]
        public async Task<McpServerPolicyOptions> GetMcpServerPolicyOptionsWithSecrets(
            [UserId] int organizationUserId)
        {
            // The body matches GetMcpServerPolicyOptions exactly, so any difference in what the
            // caller receives comes from the ReturnsSecrets attribute on this action, not from the
            // method body.
            return await this.botController.GetMcpServerPolicyOptions(organizationUserId);
        }

        /// <summary>
        /// Saves the MCP server policy for one scope. A userId of 0 or less writes the
        /// global catalog.
        /// </summary>
        [HttpPost]
        [Access(SecurityGroups.BotPolicy, RoleAccessType.User)]
        [Description("Save the MCP server policy for a scope (userId <= 0 writes the global catalog)")]
        public async Task<McpServerPolicyOptions> SaveMcpServerPolicyOptions(
            [UserId] int userId,
            McpServerPolicyOptions options)
        {
            // A userId of 0 or less writes the global catalog instead of one user's policy. A
            // request that leaves userId out binds the int to 0, so it too writes global settings.
            // This action needs the User role access type, while the two read actions need only
            // Service, and it returns the options as the bot controller saved them.
            return await this.botController.SaveMcpServerPolicyOptions(userId, options);
        }

        /// <summary>
        /// Check whether Azure AI Search index for tickets is configured
        /// </summary>
        [HttpPost]
        [UnrestrictedAccess("Returns only boolean value, no sensitive data")]
        [Description("Check whether Azure AI Search index for tickets is configured")]
        [AiExposed]
        public bool IsAzureTicketSearchConfigured()
        {
            // Returns a bool from the bot controller and nothing else, which is the reason given
            // in the UnrestrictedAccess attribute for leaving it open to any authorized caller.
            return this.botController.IsAzureTicketSearchConfigured();
        }

        /// <summary>
        /// Get check-in configuration settings for TelriVan
        /// </summary>
        [HttpPost]
        [Access(SecurityGroups.BotPolicy, RoleAccessType.Service)]
        [Description("Get check-in configuration settings for TelriVan")]
        [AiExposed]
        public CheckInTelriVanSettings GetCheckInTelriVanSettings([Description("User ID")][UserId] int userId)
        {
            // userId carries the UserId attribute and is passed as bound. The check-in settings
            // object comes straight from the bot controller.
            return this.botController.GetCheckInTelriVanSettings(userId);
        }

        /// <summary>
        /// Get ticket board routing rules for automatic assignment
        /// </summary>
        [HttpPost]
        [Access(SecurityGroups.BotPolicy, RoleAccessType.Service)]
        [Description("Get ticket board routing rules for automatic assignment")]
        public async Task<List<RoutingRuleExt>> GetBoardRoutingSettings([Description("User ID")][UserId] int userId)
        {
            // Returns RoutingRuleExt items for the given user. It has no McpServerTool or
            // AiExposed attribute, so only HTTP callers read the routing rules.
            return await this.botController.GetBoardRoutingSettings(userId);
        }

        /// <summary>
        /// Get configured AI agent model endpoints filtered by model type
        /// </summary>
        [HttpPost]
        [Access(SecurityGroups.BotPolicy, RoleAccessType.Service)]
        [Description("Get configured AI agent model endpoints filtered by model type")]
        public async Task<List<AgentModelSettingsExt>> GetAgentEndpoints([Description("Agent model type")] AgentModelType modelType)
        {
            // modelType is an AgentModelType enum value; the bot controller filters the configured
            // endpoints by that type and returns the list.
            return await this.botController.GetAgentEndpoints(modelType);
        }

        /// <summary>
        /// Check whether document indexing is configured for knowledge base search
        /// </summary>
        [HttpPost]
        [Access(SecurityGroups.Bot, RoleAccessType.User)]
        [Description("Check whether document indexing is configured for knowledge base search")]
        [AiExposed]
        public bool IsDocumentIndexingConfigured()
        {
            // The only call into documentIndexingController. It sits in the Bot group with the
            // User role access type, while the similar IsAzureTicketSearchConfigured check has
            // UnrestrictedAccess.
            return this.documentIndexingController.IsDocumentIndexingConfigured();
        }

        /// <summary>
        /// Look up a ConnectWise member's username by email
        /// </summary>
        [AiExposed]
        [HttpPost]
        [Access(SecurityGroups.BotTickets, RoleAccessType.ConnectwiseService)]
        [Description("Look up a ConnectWise member's username by email")]
        [McpServerTool(Name = "cynedex_get_cw_member_by_email")]
        public string GetConnectwiseMemberUsernameByEmail([Description("Member email address")] string email)
        {
            // First of the BotTickets actions. Like CreateTicket,
            // GetConnectwiseMembersOpenedTicketsCount and AddTimeEntry, it uses the
            // ConnectwiseService role access type rather than Service or User.
            return this.connectWiseController.GetConnectwiseMemberUsernameByEmail(email);
        }

        /// <summary>
        /// Get open ticket counts for ConnectWise members within a scheduling group
        /// </summary>
        [HttpPost]
        [Access(SecurityGroups.BotTickets, RoleAccessType.ConnectwiseService)]
        [Description("Get open ticket counts for ConnectWise members within a scheduling group")]
        [McpServerTool(Name = "cynedex_get_cw_members_open_ticket_count")]
        [AiExposed]
        public async Task<IDictionary<string, int>> GetConnectwiseMembersOpenedTicketsCount([Description("List of member IDs")] List<string> memberIds, [Description("Scheduling group ID")] int schedulingGroupId)
        {
            // Unlike the per-contact count below, this goes through the bot controller, which also
            // receives the scheduling group ID. The dictionary maps string keys to counts as the
            // bot controller builds it.
            return await this.botController.GetConnectwiseMembersOpenedTicketsCount(memberIds, schedulingGroupId);
        }

        /// <summary>
        /// Get ticket counts per member for a specific contact
        /// </summary>
        [HttpPost]
        [AiExposed]
        [Access(SecurityGroups.BotTickets, RoleAccessType.Service)]
        [Description("Get ticket counts per member for a specific contact")]
        [McpServerTool(Name = "cynedex_get_member_ticket_counts_by_contact")]
        public async Task<IDictionary<string, int>> GetTicketCountsForMembersByContactEmail([Description("List of member IDs")] List<string> memberIds, [Description("Contact email address")] string contactEmail)
        {
            // Counts come back keyed by string, from the ConnectWise controller, for the member
            // IDs and contact email given here.
            return await this.connectWiseController.GetTicketCountsForMembersByContactEmail(memberIds, contactEmail);
        }

        /// <summary>
        /// Get all open tickets assigned to a member for a specific contact
        /// </summary>
        [HttpPost]
        [Access(SecurityGroups.BotTickets, RoleAccessType.Service)]
        [Description("Get all open tickets assigned to a member for a specific contact")]
        [McpServerTool(Name = "cynedex_get_member_open_tickets_by_contact")]
        [AiExposed]
        public async Task<IList<ConnectWiseApiTicket>> GetOpenedTicketsForMemberByContactEmail([Description("Member ID")] string memberId, [Description("Contact email address")] string contactEmail)
        {
            // memberId and contactEmail are forwarded in the order received, and the ticket list
            // comes back as an IList.
            return await this.connectWiseController.GetOpenedTicketsForMemberByContactEmail(memberId, contactEmail);
        }

        /// <summary>
        /// Look up a ConnectWise system member by identifier
        /// </summary>
        [HttpPost]
        [Access(SecurityGroups.BotTickets, RoleAccessType.Service)]
        [Description("Look up a ConnectWise system member by identifier")]
        [McpServerTool(Name = "cynedex_get_cw_member_by_id")]
        [AiExposed]
        public ConnectWiseSystemMember GetSystemMemberByIdentifier([Description("Member identifier")] string identifier)
        {
            // Synchronous. The result for an identifier with no matching member is whatever the
            // ConnectWise controller returns.
            return this.connectWiseController.GetSystemMemberByIdentifier(identifier);
        }

        /// <summary>
        /// Create a new service ticket in ConnectWise
        /// </summary>
        [HttpPost]
        [Access(SecurityGroups.BotTickets, RoleAccessType.ConnectwiseService)]
        [Description("Create a new service ticket in ConnectWise")]
        [McpServerTool(Name = "cynedex_create_ticket")]
        public int CreateTicket(
            [Description("Contact first name")] string contactFirstName,
            [Description("Contact last name")] string contactLastName,
            [Description("Contact email")] string contactEmail,
            [Description("Ticket subject")] string subject,
            [Description("Ticket description")] string description)
        {
            // Synchronous. The five strings are forwarded in the order first name, last name,
            // email, subject, description, and the int returned is the one the ConnectWise
            // controller gives back. It is an MCP tool but carries no AiExposed attribute.
            return this.connectWiseController.CreateTicket(contactFirstName, contactLastName, contactEmail, subject, description);
        }

        /// <summary>
        /// Get all service ticket templates as an Excel report
        /// </summary>
        [HttpPost]
        [Access(SecurityGroups.BotTickets, RoleAccessType.Service)]
        public async Task<byte[]> GetAllSeriveTicketTemplatesExcelReport()
        {
            // The workbook comes back as a byte array, which a JSON output formatter writes as a
            // base64 string. The method name keeps the spelling Serive, and the route is built
            // from it, so callers must use the name exactly as written.
            return await this.botController.GetAllSeriveTicketTemplatesExcelReport();
        }

        /// <summary>
        /// Get company teams configuration as an Excel report
        /// </summary>
        [HttpPost]
        [Access(SecurityGroups.BotTickets, RoleAccessType.Service)]
        public async Task<byte[]> GetCompanyTeamsExcelReport()
        {
            // Same byte-array shape as the template report; the teams workbook is built by the bot
            // controller.
            return await this.botController.GetCompanyTeamsExcelReport();
        }

        /// <summary>
        /// Set company teams configuration from an Excel report
        /// </summary>
        [HttpPost]
        [Access(SecurityGroups.BotTickets, RoleAccessType.User)]
        public async Task<bool> SetCompanyTeamsExcelReport(byte[] excelReport)
        {
            // Two steps in order: the exchange server controller parses the uploaded workbook into
            // rows of cell strings, then the ConnectWise controller stores those rows as company
            // teams. If parsing throws, nothing is stored. The bool from the second call is the
            // action's result, and GetCompanyTeamsExcelReport is the export of the same data by
            // name.
            List<List<string>> teams = exchangeServerController.ImportExcelReport(excelReport);
            return await this.connectWiseController.SetCompanyTeamsReport(teams);
        }

        /// <summary>
        /// Get the list of status values a ticket can be transitioned to
        /// </summary>
        [HttpPost]
        [Access(SecurityGroups.BotTickets, RoleAccessType.User)]
        [Description("Get the list of status values a ticket can be transitioned to")]
        [McpServerTool(Name = "cynedex_get_ticket_statuses")]
        [AiExposed]
        public List<string> GetTicketAllowedStatuses([Description("ConnectWise ticket ID")] int ticketId)
        {
            // Returns status names as strings for one ticket. UpdateTicketStatus also takes a
            // status name, so these names are the values a caller would pick from.
            return this.connectWiseController.GetTicketAllowedStatuses(ticketId);
        }

        /// <summary>
        /// Update a ticket's priority, and optionally severity and impact
        /// </summary>
        [HttpPost]
        [Access(SecurityGroups.BotTickets, RoleAccessType.User)]
        [Description("Update a ticket's priority, and optionally severity and impact")]
        [McpServerTool(Name = "cynedex_update_ticket_priority")]
        public async Task UpdateTicketPriority(
            [Description("ConnectWise ticket ID")] int ticketId,
            [Description("New priority name")] string newPriority,
            [Description("New severity (optional)")] ConnectWiseApiTicketSeverity? newSeverity,
            [Description("New impact (optional)")] ConnectWiseApiTicketImpact? newImpact)
        {
            // newSeverity and newImpact are nullable enums, so a caller that leaves them out sends
            // null and the ConnectWise controller receives null for each. newPriority is sent as a
            // name string.
            await this.connectWiseController.UpdateTicketPriority(ticketId, newPriority, newSeverity, newImpact);
        }

        /// <summary>
        /// Update the summary/subject line of a service ticket
        /// </summary>
        [HttpPost]
        [Access(SecurityGroups.BotTickets, RoleAccessType.User)]
        [Description("Update the summary/subject line of a service ticket")]
        [McpServerTool(Name = "cynedex_update_ticket_summary")]
        public async Task UpdateTicketSummary([Description("ConnectWise ticket ID")] int ticketId, [Description("New summary text")] string newSummary)
        {
            // The new summary text is forwarded untouched, with no length or empty check here.
            await this.connectWiseController.UpdateTicketSummary(ticketId, newSummary);
        }

        /// <summary>
        /// Add a time entry in ConnectWise for a service ticket
        /// </summary>
        [HttpPost]
        [Access(SecurityGroups.BotTickets, RoleAccessType.ConnectwiseService)]
        [Description("Add a time entry in ConnectWise for a service ticket")]
        [McpServerTool(Name = "cynedex_add_time_entry")]
        public async Task<int> AddTimeEntry(
            [Description("ConnectWise member identifier")] string memberIdentifier,
            [Description("ConnectWise service ticket ID")] int ticketId,
            [Description("Work type name")] string workType,
            [Description("Time entry start date/time")] DateTimeOffset timeStart,
            [Description("Time entry end date/time")] DateTimeOffset timeEnd,
            [Description("Notes for the time entry")] string notes = null)
        {
            // timeStart and timeEnd keep the offset they were bound with; unlike
            // AddScheduleToTicketByMemberIdentifier, this action does not convert them to UTC.
            // notes defaults to null. Returns the int the ConnectWise controller gives back.
            return await this.connectWiseController.AddTimeEntry(memberIdentifier, ticketId, workType, timeStart, timeEnd, notes);
        }

        /// <summary>
        /// Delete a specific task from a service ticket
        /// </summary>
        [HttpPost]
        [Access(SecurityGroups.BotTickets, RoleAccessType.User)]
        [Description("Delete a specific task from a service ticket")]
        [McpServerTool(Name = "cynedex_delete_ticket_task")]
        public async Task DeleteTicketTask([Description("ConnectWise ticket ID")] int ticketId, [Description("Task ID to delete")] int taskId)
        {
            // Deletes one task identified by ticket and task ID. RemoveTicketTasks below removes
            // every task on the ticket at once.
            await this.connectWiseController.DeleteTicketTask(ticketId, taskId);
        }

        /// <summary>
        /// Remove all tasks from a service ticket
        /// </summary>
        [HttpPost]
        [Access(SecurityGroups.BotTickets, RoleAccessType.User)]
        [Description("Remove all tasks from a service ticket")]
        public async Task RemoveTicketTasks([Description("ConnectWise ticket ID")] int ticketId)
        {
            // Takes only the ticket ID. It is not an MCP tool, unlike DeleteTicketTask, so only
            // HTTP callers can clear all tasks.
            await this.connectWiseController.RemoveTicketTasks(ticketId);
        }

        /// <summary>
        /// Update the type, sub-type, and item classification of a ticket
        /// </summary>
        [HttpPost]
        [Access(SecurityGroups.BotTickets, RoleAccessType.User)]
        [Description("Update the type, sub-type, and item classification of a ticket")]
        [McpServerTool(Name = "cynedex_update_ticket_type")]
        public async Task UpdateTicketType(
            [Description("ConnectWise ticket ID")] int ticketId,
            [Description("New type")] string newType,
            [Description("New sub-type")] string newSubType,
            [Description("New item")] string newItem)
        {
            // Type, sub-type and item are sent as three names in that order. GetTicketTypes lists
            // the type hierarchies these names come from.
            await this.connectWiseController.UpdateTicketType(ticketId, newType, newSubType, newItem);
        }

        /// <summary>
        /// Update the status of a service ticket
        /// </summary>
        [HttpPost]
        [Access(SecurityGroups.BotTickets, RoleAccessType.User)]
        [Description("Update the status of a service ticket")]
        [McpServerTool(Name = "cynedex_update_ticket_status")]
        public async Task UpdateTicketStatus([Description("ConnectWise ticket ID")] int ticketId, [Description("New status name")] string newStatus)
        {
            // The status is sent by name rather than by ID, while GetStatus and GetTicketStatus
            // work with board status info objects.
            await this.connectWiseController.UpdateTicketStatus(ticketId, newStatus);
        }

        /// <summary>
        /// Assign a ticket to a different owner/technician
        /// </summary>
        [HttpPost]
        [Access(SecurityGroups.BotTickets, RoleAccessType.User)]
        [Description("Assign a ticket to a different owner/technician")]
        [McpServerTool(Name = "cynedex_update_ticket_owner")]
        public async Task UpdateTicketOwner([Description("ConnectWise ticket ID")] int ticketId, [Description("New owner identifier")] string ownerIdentifier)
        {
            // ownerIdentifier is a member identifier string, forwarded as given to the ConnectWise
            // controller.
            await this.connectWiseController.UpdateTicketOwner(ticketId, ownerIdentifier);
        }

        /// <summary>
        /// Move a ticket to a different service board
        /// </summary>
        [HttpPost]
        [Access(SecurityGroups.BotTickets, RoleAccessType.User)]
        [Description("Move a ticket to a different service board")]
        [McpServerTool(Name = "cynedex_update_ticket_board")]
        public async Task UpdateTicketBoard([Description("ConnectWise ticket ID")] int ticketId, [Description("Target board ID")] int boardId)
        {
            // The target board is given as an int ID here, while GetTicketTemplates takes a board
            // name.
            await this.connectWiseController.UpdateTicketBoard(ticketId, boardId);
        }

        /// <summary>
        /// Set the ticket contact to the default contact of the specified company
        /// </summary>
        [HttpPost]
        [Access(SecurityGroups.BotTickets, RoleAccessType.User)]
        [Description("Set the ticket contact to the default contact of the specified company")]
        public void UpdateTicketContactToCompanyDefault([Description("ConnectWise ticket ID")] int ticketId, [Description("Company identifier")] string companyIdentifier)
        {
            // Synchronous with no result. It is not an MCP tool, whereas UpdateTicketContact,
            // which sets the contact by email, is.
            this.connectWiseController.UpdateTicketContactToCompanyDefault(ticketId, companyIdentifier);
        }

        /// <summary>
        /// Update the contact on a ticket by email address
        /// </summary>
        [HttpPost]
        [Access(SecurityGroups.BotTickets, RoleAccessType.User)]
        [Description("Update the contact on a ticket by email address")]
        [McpServerTool(Name = "cynedex_update_ticket_contact")]
        public void UpdateTicketContact([Description("ConnectWise ticket ID")] int ticketId, [Description("New contact email")] string contactEmail)
        {
            // Synchronous with no result; the email is forwarded as given.
            this.connectWiseController.UpdateTicketContact(ticketId, contactEmail);
        }

        /// <summary>
        /// Look up a ConnectWise company by domain name
        /// </summary>
        [HttpPost]
        [AiExposed]
        [Access(SecurityGroups.BotTickets, RoleAccessType.Service)]
        [Description("Look up a ConnectWise company by domain name")]
        [McpServerTool(Name = "cynedex_get_company_by_domain")]
        public async Task<string> GetCompanyByDomain([Description("Domain name")] string domain)
        {
            // Returns a string for the domain; the domain is not lower-cased or trimmed here.
            return await this.connectWiseController.GetCompanyByDomain(domain);
        }

        /// <summary>
        /// Update the company associated with a service ticket
        /// </summary>
        [HttpPost]
        [Access(SecurityGroups.BotTickets, RoleAccessType.User)]
        [Description("Update the company associated with a service ticket")]
        [McpServerTool(Name = "cynedex_update_ticket_company")]
        public async Task UpdateTicketCompany([Description("ConnectWise ticket ID")] int ticketId, [Description("Company identifier")] string companyIdentifier)
        {
            // companyIdentifier is the same kind of identifier that GetConnectWiseCompany takes.
            await this.connectWiseController.UpdateTicketCompany(ticketId, companyIdentifier);
        }
        /// <summary>
        /// Set the budget hours allocated for a service ticket
        /// </summary>
        [HttpPost]
        [Access(SecurityGroups.BotTickets, RoleAccessType.User)]
        [Description("Set the budget hours allocated for a service ticket")]
        [McpServerTool(Name = "cynedex_update_ticket_budget")]
        public async Task UpdateTicketBudget([Description("ConnectWise ticket ID")] int ticketId, [Description("Budget in hours")] double budgetHours)
        {
            // budgetHours is a double, so fractions such as 1.5 hours pass through. No range check
            // is made here, so zero or negative values reach the ConnectWise controller.
            await this.connectWiseController.UpdateTicketBudget(ticketId, budgetHours);
        }

        /// <summary>
        /// Add an internal note (visible only to technicians) to a ticket
        /// </summary>
        [HttpPost]
        [Access(SecurityGroups.BotTickets, RoleAccessType.User)]
        [Description("Add an internal note (visible only to technicians) to a ticket")]
        [McpServerTool(Name = "cynedex_add_internal_note")]
        public void AddTicketInternalNote([Description("ConnectWise ticket ID")] int ticketId, [Description("Internal note text")] string internalNote)
        {
            // The action is named AddTicketInternalNote but calls AddInternalNote. It is
            // synchronous and returns nothing.
            this.connectWiseController.AddInternalNote(ticketId, internalNote);
        }

        /// <summary>
        /// Add a discussion note (visible to the contact) to a ticket
        /// </summary>
        [HttpPost]
        [Access(SecurityGroups.BotTickets, RoleAccessType.User)]
        [Description("Add a discussion note (visible to the contact) to a ticket")]
        [McpServerTool(Name = "cynedex_add_discussion_note")]
        public void AddTicketDiscussionNote([Description("ConnectWise ticket ID")] int ticketId, [Description("Discussion note text")] string discussionNote)
        {
            // The third argument, false, is the only thing that separates this action from
            // AddTicketDiscussionNoteAndEmailContact, which passes true to the same
            // AddDiscussionNote method.
            this.connectWiseController.AddDiscussionNote(ticketId, discussionNote, false);
        }

        /// <summary>
        /// Same call as AddTicketDiscussionNote with the third argument set to true. It has no
        /// summary, method Description, McpServerTool or AiExposed attribute, so only HTTP callers
        /// reach it.
        /// </summary>
        [HttpPost]
        [Access(SecurityGroups.BotTickets, RoleAccessType.User)]
        public void AddTicketDiscussionNoteAndEmailContact([Description("ConnectWise ticket ID")] int ticketId, [Description("Discussion note text")] string discussionNote)
        {
            this.connectWiseController.AddDiscussionNote(ticketId, discussionNote, true);
        }

        /// <summary>
        /// Reads the ticket's audit entries as an IEnumerable. It needs only the Service role
        /// access type and is not an MCP tool.
        /// </summary>
        [HttpPost]
        [Access(SecurityGroups.BotTickets, RoleAccessType.Service)]
        public async Task<IEnumerable<ConnectWiseApiTicketAuditEntry>> GetTicketAuditTrail([Description("ConnectWise ticket ID")] int ticketId)
        {
            return await this.connectWiseController.GetTicketAuditTrail(ticketId);
        }

        /// <summary>
        /// Add a resolution note to a service ticket
        /// </summary>
        [HttpPost]
        [Access(SecurityGroups.BotTickets, RoleAccessType.User)]
        [Description("Add a resolution note to a service ticket")]
        [McpServerTool(Name = "cynedex_add_resolution_note")]
        public void AddResolutionNote([Description("ConnectWise ticket ID")] int ticketId, [Description("Resolution note text")] string noteText)
        {
            // Synchronous; the note text is forwarded untouched.
            this.connectWiseController.AddResolutionNote(ticketId, noteText);
        }

        /// <summary>
        /// Add a task item to a service ticket
        /// </summary>
        [HttpPost]
        [Access(SecurityGroups.BotTickets, RoleAccessType.User)]
        [Description("Add a task item to a service ticket")]
        [McpServerTool(Name = "cynedex_add_ticket_task")]
        public int AddTicketTask([Description("ConnectWise ticket ID")] int ticketId, [Description("Task description")] string text)
        {
            // Synchronous. Returns the int that AddTask gives back for the new task.
            return this.connectWiseController.AddTask(ticketId, text);
        }

        /// <summary>
        /// Link two tickets as parent and child
        /// </summary>
        [HttpPost]
        [Access(SecurityGroups.BotTickets, RoleAccessType.User)]
        [Description("Link two tickets as parent and child")]
        [McpServerTool(Name = "cynedex_link_parent_child_ticket")]
        public async Task CreateParentChildRelationship([Description("Parent ticket ID")] int parentTicketId, [Description("Child ticket ID")] int childTicketId)
        {
            // Parent first, child second. Swapping the two IDs reverses the relationship.
            await this.connectWiseController.CreateParentChildRelationship(parentTicketId, childTicketId);
        }

        /// <summary>
        /// Merge a secondary ticket into a primary ticket
        /// </summary>
        [HttpPost]
        [Access(SecurityGroups.BotTickets, RoleAccessType.User)]
        [Description("Merge a secondary ticket into a primary ticket")]
        [McpServerTool(Name = "cynedex_merge_tickets")]
        public async Task MergeTickets([Description("Primary ticket ID (kept)")] int primaryTicketId, [Description("Secondary ticket ID (merged)")] int secondaryTicketId)
        {
            // The first ID is the ticket that is kept and the second is merged into it, so
            // swapping them merges in the opposite direction.
            await this.connectWiseController.MergeTickets(primaryTicketId, secondaryTicketId);
        }

        /// <summary>
        /// Add a sales opportunity linked to a service ticket
        /// </summary>
        [HttpPost]
        [Access(SecurityGroups.BotTickets, RoleAccessType.User)]
        [Description("Add a sales opportunity linked to a service ticket")]
        public async Task<int> AddTicketOpportunity(
            [Description("ConnectWise ticket ID")] int ticketId,
            [Description("Opportunity description")] string text,
            [Description("Opportunity status")] string status,
            [Description("Sales stage")] string stage,
            [Description("Opportunity type (name), optional")] string type = null)
        {
            // type is optional and defaults to null. GetOpportunityTypes lists the active type
            // names that can be passed here.
            return await this.connectWiseController.AddOpportunity(ticketId, text, status, stage, type);
        }

        /// <summary>
        /// Get the active ConnectWise sales opportunity types
        /// </summary>
        [HttpPost]
        [Access(SecurityGroups.BotTickets, RoleAccessType.Service)]
        [Description("Get the active ConnectWise sales opportunity types")]
        public async Task<List<string>> GetOpportunityTypes()
        {
            // Returns the active opportunity type names as plain strings.
            return await this.connectWiseController.GetOpportunityTypes();
        }

        /// <summary>
        /// Get all available ticket type/sub-type/item hierarchies
        /// </summary>
        [HttpPost]
        [Access(SecurityGroups.BotTickets, RoleAccessType.Service)]
        [Description("Get all available ticket type/sub-type/item hierarchies")]
        [McpServerTool(Name = "cynedex_get_ticket_types")]
        [AiExposed]
        public List<BoardTypeHierarchy> GetTicketTypes()
        {
            // Synchronous and takes no arguments; returns every type hierarchy as the ConnectWise
            // controller lists it.
            return this.connectWiseController.GetTicketTypes();
        }

        /// <summary>
        /// Get the current board status information for a ticket
        /// </summary>
        [HttpPost]
        [Access(SecurityGroups.BotTickets, RoleAccessType.Service)]
        [Description("Get the current board status information for a ticket")]
        [McpServerTool(Name = "cynedex_get_ticket_status")]
        [AiExposed]
        public ConnectWiseApiBoardStatusInfo GetTicketStatus([Description("ConnectWise ticket ID")] int ticketId)
        {
            // Looks up status info from a ticket ID. GetStatus below takes a status ID and a board
            // ID directly instead.
            return this.connectWiseController.GetTicketStatus(ticketId);
        }

        /// <summary>
        /// Get board status information by status ID and board ID
        /// </summary>
        [HttpPost]
        [Access(SecurityGroups.BotTickets, RoleAccessType.Service)]
        [Description("Get board status information by status ID and board ID")]
        [AiExposed]
        public ConnectWiseApiBoardStatusInfo GetStatus([Description("Status ID")] int statusId, [Description("Board ID")] int boardId)
        {
            // Resolves board status info without a ticket, from a status ID paired with a board
            // ID.
            return this.connectWiseController.GetStatus(statusId, boardId);
        }

        /// <summary>
        /// Re-process vector embeddings for a ticket in the search index
        /// </summary>
        [HttpPost]
        [Access(SecurityGroups.BotTickets, RoleAccessType.User)]
        [Description("Re-process vector embeddings for a ticket in the search index")]
        public async Task ReVectorizeTicket([Description("Ticket ID")] string ticketId)
        {
            // ticketId is a string here, unlike the int ticket IDs elsewhere in this class, and is
            // handed to the vectorize service without any parsing.
            await this.ticketVectorizeService.ReVectorizeTicket(ticketId);
        }

        /// <summary>
        /// Get available ticket templates for a specific board and company
        /// </summary>
        [HttpPost]
        [Access(SecurityGroups.BotTickets, RoleAccessType.Service)]
        [Description("Get available ticket templates for a specific board and company")]
        [McpServerTool(Name = "cynedex_get_ticket_templates")]
        [AiExposed]
        public async Task<List<ConnectWiseApiTemplate>> GetTicketTemplates([Description("Board name")] string boardName, [Description("Company identifier")] string companyIdentifier)
        {
            // Calls GetTemplates with the board name first and the company identifier second.
            return await this.connectWiseController.GetTemplates(boardName, companyIdentifier);
        }

        /// <summary>
        /// Refresh a ticket's data in the Azure AI Search index
        /// </summary>
        [HttpPost]
        [Access(SecurityGroups.BotTickets, RoleAccessType.User)]
        [Description("Refresh a ticket's data in the Azure AI Search index")]
        public async Task RefreshTicketInIndex([Description("ConnectWise ticket ID")] int ticketId)
        {
            // Refreshes the index entry through the bot controller using an int ticket ID, while
            // ReVectorizeTicket uses the vectorize service and a string ID.
            await this.botController.RefreshTicketInIndex(ticketId);
        }

        /// <summary>
        /// Update the plan template name for a ticket in the search index
        /// </summary>
        [HttpPost]
        [Access(SecurityGroups.BotTickets, RoleAccessType.User)]
        [Description("Update the plan template name for a ticket in the search index")]
        public async Task UpdateTicketTemplateNameInIndex([Description("Ticket ID")] string ticketId, [Description("Plan template name")] string planTemplateName)
        {
            // Takes a string ticket ID like ReVectorizeTicket. The bot controller method is named
            // UpdateTicketPlanTemplateNameInIndex.
            await this.botController.UpdateTicketPlanTemplateNameInIndex(ticketId, planTemplateName);
        }

        /// <summary>
        /// Get the ConnectWise ticket dashboard summary data
        /// </summary>
        [HttpPost]
        [Access(SecurityGroups.BotTickets, RoleAccessType.Service)]
        [Description("Get the ConnectWise ticket dashboard summary data")]
        [McpServerTool(Name = "cynedex_get_ticket_dashboard")]
        [AiExposed]
        public async Task<ConnectWiseTicketDashboardData> GetTicketDashboardData()
        {
            // Awaits the Async-suffixed dashboard method and returns its data unchanged.
            return await this.connectWiseController.GetTicketDashboardDataAsync();
        }

        /// <summary>
        /// Get geolocation data for a list of external IP addresses
        /// </summary>
        [HttpPost]
        [Access(SecurityGroups.BotTickets, RoleAccessType.User)]
        [Description("Get geolocation data for a list of external IP addresses")]
        [AiExposed]
        public List<IpGeoData> GetIpsData([Description("Hosting item ID")][OrgItemId] int itemId, [Description("List of external IPs")] List<string> externalIps)
        {
            // The itemId parameter carries the OrgItemId attribute. The IP list is passed whole,
            // so an empty list reaches the bot controller as is.
            return this.botController.GetIpsData(itemId, externalIps);
        }

        /// <summary>
        /// Add a schedule entry to a ticket for a contact and resource
        /// </summary>
        [HttpPost]
        [Access(SecurityGroups.BotTickets, RoleAccessType.User)]
        [Description("Add a schedule entry to a ticket for a contact and resource")]
        [McpServerTool(Name = "cynedex_add_schedule_to_ticket")]
        public async Task AddScheduleToTicket([Description("ConnectWise ticket ID")] int ticketId, [Description("Contact email")] string contactEmail, [Description("Resource name")] string resourceName)
        {
            // No times are given; the ConnectWise controller places the entry for the contact and
            // resource.
            await connectWiseController.AddScheduleToTicket(ticketId, contactEmail, resourceName);
        }

        /// <summary>
        /// Add a schedule entry to a ticket with specific start and end dates
        /// </summary>
        [HttpPost]
        [Access(SecurityGroups.BotTickets, RoleAccessType.User)]
        [Description("Add a schedule entry to a ticket with specific start and end dates")]
        [McpServerTool(Name = "cynedex_schedule_ticket_by_member")]
        public async Task AddScheduleToTicketByMemberIdentifier([Description("ConnectWise ticket ID")] int ticketId, [Description("Member identifier")] string memberIdentifier, [Description("Resource name")] string resourceName, [Description("Start date/time (UTC)")] DateTimeOffset startDate, [Description("End date/time (UTC)")] DateTimeOffset endDate)
        {
            // Both times are converted with ToUniversalTime before the call, so the ConnectWise
            // controller always receives offset zero. For example, 09:00 at +02:00 becomes 07:00
            // at +00:00, the same instant. The order of start and end is not checked here.
            await connectWiseController.AddScheduleToTicketByMemberIdentifier(ticketId, memberIdentifier, resourceName, startDate.ToUniversalTime(), endDate.ToUniversalTime());
        }

        /// <summary>
        /// Returns free intervals from the time-zone-aware method, passing all seven arguments in
        /// declared order. Omitted values default to a 120-minute buffer, 15-minute slots, 14 days,
        /// 20 intervals, and 0 for both the daily percentage and the block length. The parameter is
        /// bound by its name userIdentidfier, so callers must send it spelled that way.
        /// </summary>
        [HttpPost]
        [Access(SecurityGroups.BotTickets, RoleAccessType.User)]
        [Description("Get the next available free schedule intervals for a ConnectWise member")]
        [McpServerTool(Name = "cynedex_get_free_schedule_slots")]
        public async Task<IEnumerable<CwScheduleEntry>> GetNextFreeScheduleIntervals([Description("Member identifier")] string userIdentidfier, [Description("Buffer between appointments in minutes")] int bufferTimeBetweenAppointments = 120, [Description("Max appointment time in minutes (caps Planner budget). 0 = no cap")] int sizeOfAppointmentSlots = 15, [Description("Max days to search ahead")] int maxDaysToSchedule = 14, [Description("Max intervals to return")] int count = 20, [Description("Max percentage of daily availability to schedule (0-100). 0 = no limit")] int maxAppointmentsPerDayPercent = 0, [Description("Length in minutes of the appointment that will actually be booked, when it differs from the slot size because consecutive slots get stitched together. 0 = same as the slot size")] int blockLengthMinutes = 0)
        {
            return await connectWiseController.GetNextFreeScheduleIntervalsTimeZoneAware(userIdentidfier, bufferTimeBetweenAppointments, sizeOfAppointmentSlots, maxDaysToSchedule, count, maxAppointmentsPerDayPercent, blockLengthMinutes);
        }

        /// <summary>
        /// Synchronous. The parameter is bound by its name companyIdentidfier, so callers must send
        /// that exact spelling.
        /// </summary>
        [HttpPost]
        [Access(SecurityGroups.BotTickets, RoleAccessType.User)]
        [Description("Get ConnectWise company details by identifier")]
        [McpServerTool(Name = "cynedex_get_cw_company")]
        [AiExposed]
        public ConnectWiseApiCompany GetConnectWiseCompany([Description("Company identifier")] string companyIdentidfier)
        {
            return connectWiseController.GetConnectWiseCompany(companyIdentidfier);
        }

        /// <summary>
        /// Returns every company reference the ConnectWise controller lists, with no filter or
        /// paging applied here.
        /// </summary>
        [HttpPost]
        [Access(SecurityGroups.BotTickets, RoleAccessType.User)]
        [Description("Get a list of all ConnectWise company references")]
        [AiExposed]
        public List<ConnectWiseCompanyReference> GetConnectWiseCompanies()
        {
            return connectWiseController.GetConnectWiseCompanies();
        }

        /// <summary>
        /// Get the next available free schedule slot for a member
        /// </summary>
        [HttpPost]
        [Access(SecurityGroups.BotTickets, RoleAccessType.User)]
        [Description("Get the next available free schedule slot for a member")]
        public async Task<CwScheduleEntry> GetNextFreeSchedule([Description("Member identifier")] string userIdentidfier)
        {
            // Returns one next free entry. It does not accept the buffer, slot or day options that
            // GetNextFreeScheduleIntervals takes.
            return await connectWiseController.GetNextFreeSchedule(userIdentidfier);
        }

        /// <summary>
        /// Get all schedule entries (resources) assigned to a ticket
        /// </summary>
        [HttpPost]
        [Access(SecurityGroups.BotTickets, RoleAccessType.Service)]
        [Description("Get all schedule entries (resources) assigned to a ticket")]
        [McpServerTool(Name = "cynedex_get_ticket_schedule_entries")]
        [AiExposed]
        public async Task<List<ConnectWiseScheduleEntry>> GetTicketScheduleEntries([Description("ConnectWise ticket ID")] int ticketId)
        {
            // Returns the ticket's schedule entries. DeleteResourceFromTicket takes one schedule
            // entry ID to remove a single entry.
            return await connectWiseController.GetTicketScheduleEntries(ticketId);
        }

        /// <summary>
        /// Delete a specific resource (schedule entry) from a ticket by schedule entry ID
        /// </summary>
        [HttpPost]
        [Access(SecurityGroups.BotTickets, RoleAccessType.User)]
        [Description("Delete a specific resource (schedule entry) from a ticket by schedule entry ID")]
        [McpServerTool(Name = "cynedex_delete_resource_from_ticket")]
        public async Task DeleteResourceFromTicket([Description("Schedule entry ID to delete")] int scheduleEntryId)
        {
            // Only the schedule entry ID is needed; DeleteSchedule receives no ticket ID, despite
            // the action's name.
            await connectWiseController.DeleteSchedule(scheduleEntryId);
        }

        /// <summary>
        /// Remove all upcoming schedule entries from a service ticket
        /// </summary>
        [HttpPost]
        [Access(SecurityGroups.BotTickets, RoleAccessType.User)]
        [Description("Remove all upcoming schedule entries from a service ticket")]
        [McpServerTool(Name = "cynedex_remove_ticket_schedules")]
        public async Task<List<ConnectWiseScheduleEntry>> RemoveUpcomingTicketSchedules([Description("ConnectWise ticket ID")] int ticketId)
        {
            // Returns the list that RemoveUpcomingTicketScheduleEntries gives back for the ticket.
            return await connectWiseController.RemoveUpcomingTicketScheduleEntries(ticketId);
        }

        /// <summary>
        /// Trigger automatic scheduling to find and assign a technician for a ticket
        /// </summary>
        [HttpPost]
        [Access(SecurityGroups.BotTickets, RoleAccessType.User)]
        [Description("Trigger automatic scheduling to find and assign a technician for a ticket")]
        [McpServerTool(Name = "cynedex_auto_schedule_ticket")]
        public async Task<SchedulingInvitation> TriggerAutoSchedulingForTicket(
            [Description("User ID")][UserId] int userId,
            [Description("ConnectWise ticket ID")] int ticketId,
            [Description("Use skillset override")] bool useSkillsetOverride,
            [Description("Execute schedule (true) or preview (false)")] bool scheduleExecute)
        {
            // userId carries the UserId attribute. scheduleExecute set to false asks for a preview
            // and true asks for execution; both flags are forwarded as given, and the
            // SchedulingInvitation comes back from the bot controller.
            return await botController.TriggerAutoSchedulingForTicket(userId, ticketId, useSkillsetOverride, scheduleExecute);
        }

        /// <summary>
        /// Get details of a Microsoft Defender security incident
        /// </summary>
        [HttpPost]
        [Access(SecurityGroups.SecurityOperations, RoleAccessType.Service)]
        [Description("Get details of a Microsoft Defender security incident")]
        [McpServerTool(Name = "cynedex_get_defender_incident")]
        [AiExposed]
        public MicrosoftDefenderIncident GetMicrosoftDefenderIncident([Description("Hosting item ID")][OrgItemId] int itemId, [Description("Defender incident ID")] long incidentId)
        {
            // First of the SecurityOperations actions. The incident ID is a long here, while
            // GetDefenderIncident below takes a string and calls a different controller method.
            return this.microsoftOnlineServicesController.GetMicrosoftDefenderIncident(itemId, incidentId);
        }

        /// <summary>
        /// Gets a Microsoft Defender XDR incident through Graph, with every alert and its evidence.
        /// </summary>
        [HttpPost]
        [Access(SecurityGroups.SecurityOperations, RoleAccessType.Service)]
        [Description("Get a Microsoft Defender XDR incident with every alert and its evidence (Graph)")]
        [McpServerTool(Name = "cynedex_get_defender_xdr_incident")]
        [AiExposed]
        public DefenderIncident GetDefenderIncident([Description("Hosting item ID")][OrgItemId] int itemId, [Description("Defender incident ID")] string incidentId)
        {
            // The incident ID is a string, and the result type, DefenderIncident, differs from
            // MicrosoftDefenderIncident above.
            return this.microsoftOnlineServicesController.GetDefenderIncident(itemId, incidentId);
        }

        /// <summary>
        /// Lists Microsoft Defender XDR incidents on one page, with filters. Use nextCursor to get more.
        /// </summary>
        [HttpPost]
        [Access(SecurityGroups.SecurityOperations, RoleAccessType.Service)]
        [Description("List Microsoft Defender XDR incidents with filters and paging")]
        [McpServerTool(Name = "cynedex_list_defender_incidents")]
        [AiExposed]
        public DefenderIncidentPage ListMicrosoftDefenderIncidents(
            [Description("Hosting item ID")][OrgItemId] int itemId,
            [Description("Status: active, inProgress, awaitingAction, resolved, redirected (optional)")] string status,
            [Description("Severity: unknown, informational, low, medium, high (optional)")] string severity,
            [Description("Owner UPN, exact match (optional)")] string assignedTo,
            [Description("Classification: unknown, falsePositive, truePositive, informationalExpectedActivity (optional)")] string classification,
            [Description("Created at or after, UTC (optional)")] DateTime? createdAfter,
            [Description("Created before, UTC (optional)")] DateTime? createdBefore,
            [Description("Last updated at or after, UTC (optional)")] DateTime? updatedAfter,
            [Description("nextCursor from the previous page (optional)")] string cursor,
            [Description("Page size, default 25, max 50 (optional)")] int? top)
        {
            // All ten arguments are forwarded in declared order. A null filter means the caller
            // set none, and nothing is clamped or validated here, including top. To page, send the
            // previous page's nextCursor back as cursor.
            return this.microsoftOnlineServicesController.ListMicrosoftDefenderIncidents(itemId, status, severity, assignedTo, classification, createdAfter, createdBefore, updatedAfter, cursor, top);
        }

        /// <summary>
        /// Lists Microsoft Defender alerts, or the alerts of one incident. Use nextCursor to get more.
        /// </summary>
        [HttpPost]
        [Access(SecurityGroups.SecurityOperations, RoleAccessType.Service)]
        [Description("List Microsoft Defender alerts, or the alerts of one incident")]
        [McpServerTool(Name = "cynedex_list_defender_alerts")]
        [AiExposed]
        public DefenderAlertPage ListMicrosoftDefenderAlerts(
            [Description("Hosting item ID")][OrgItemId] int itemId,
            [Description("Incident ID: return that incident's alerts (optional)")] string incidentId,
            [Description("Status: new, inProgress, resolved (optional)")] string status,
            [Description("Severity: unknown, informational, low, medium, high (optional)")] string severity,
            [Description("Service source, e.g. microsoftDefenderForEndpoint (optional)")] string serviceSource,
            [Description("Classification (optional)")] string classification,
            [Description("Created at or after, UTC (optional)")] DateTime? createdAfter,
            [Description("Created before, UTC (optional)")] DateTime? createdBefore,
            [Description("nextCursor from the previous page (optional)")] string cursor,
            [Description("Page size, default 25, max 100 (optional)")] int? top)
        {
            // Same paging pattern as the incident list. A non-null incidentId narrows the result
            // to that incident's alerts; the other filters pass through as given.
            return this.microsoftOnlineServicesController.ListMicrosoftDefenderAlerts(itemId, incidentId, status, severity, serviceSource, classification, createdAfter, createdBefore, cursor, top);
        }

        /// <summary>
        /// Gets one Microsoft Defender XDR alert with all of its evidence.
        /// </summary>
        [HttpPost]
        [Access(SecurityGroups.SecurityOperations, RoleAccessType.Service)]
        [Description("Get a Microsoft Defender alert with all of its evidence")]
        [McpServerTool(Name = "cynedex_get_defender_alert")]
        [AiExposed]
        public DefenderAlert GetMicrosoftDefenderAlert([Description("Hosting item ID")][OrgItemId] int itemId, [Description("Alert ID")] string alertId)
        {
            // Returns one alert by ID; the alert ID is a string, as in the list above.
            return this.microsoftOnlineServicesController.GetMicrosoftDefenderAlert(itemId, alertId);
        }

        /// <summary>
        /// Get details of a risky sign-in event from Azure AD Identity Protection
        /// </summary>
        [HttpPost]
        [Access(SecurityGroups.SecurityOperations, RoleAccessType.Service)]
        [Description("Get details of a risky sign-in event from Azure AD Identity Protection")]
        [McpServerTool(Name = "cynedex_get_risky_sign_in")]
        [AiExposed]
        public async Task<RiskySignIn> GetRiskySignIn([Description("Hosting item ID")][OrgItemId] int itemId, [Description("Sign-in event ID")] string signInId)
        {
            // Awaits the sign-in lookup; signInId is forwarded as a string.
            return await this.microsoftOnlineServicesController.GetRiskySignIn(itemId, signInId);
        }

        /// <summary>
        /// Get details of a risky user from Azure AD Identity Protection
        /// </summary>
        [HttpPost]
        [Access(SecurityGroups.SecurityOperations, RoleAccessType.Service)]
        [Description("Get details of a risky user from Azure AD Identity Protection")]
        [McpServerTool(Name = "cynedex_get_risky_user")]
        [AiExposed]
        public async Task<RiskyUserModel> GetRiskyUser([Description("Hosting item ID")][OrgItemId] int itemId, [Description("Azure AD user ID")] string userId)
        {
            // userId here is an Azure AD user ID string, not the int user IDs that other actions
            // bind with the UserId attribute.
            return await this.microsoftOnlineServicesController.GetRiskyUser(itemId, userId);
        }

        /// <summary>
        /// Get details of a risk detection from Azure AD Identity Protection
        /// </summary>
        [HttpPost]
        [Access(SecurityGroups.SecurityOperations, RoleAccessType.Service)]
        [Description("Get details of a risk detection from Azure AD Identity Protection")]
        [McpServerTool(Name = "cynedex_get_risky_detection")]
        [AiExposed]
        public async Task<RiskDetection> GetRiskyDetection([Description("Hosting item ID")][OrgItemId] int itemId, [Description("Detection event ID")] string detectionId)
        {
            // Awaits the risk detection lookup; detectionId is forwarded as a string.
            return await this.microsoftOnlineServicesController.GetRiskyDetection(itemId, detectionId);
        }

        /// <summary>
        /// Runs a KQL query against Microsoft Defender Advanced Hunting.
        /// </summary>
        [HttpPost]
        [Access(SecurityGroups.SecurityOperations, RoleAccessType.Service)]
        [Description("Execute a Microsoft Defender Advanced Hunting KQL query")]
        [McpServerTool(Name = "cynedex_defender_hunting_query")]
        [AiExposed]
        public string ExecuteDefenderHuntingQuery([Description("Hosting item ID")][OrgItemId] int itemId, [Description("KQL hunting query")] string query)
        {
            // The KQL text is forwarded as given and the answer comes back as a plain string. No
            // parsing or limiting of the query happens in this method.
            return this.microsoftOnlineServicesController.ExecuteDefenderHuntingQuery(itemId, query);
        }

        /// <summary>
        /// Lists the Defender Advanced Hunting tables available in the tenant, and for one table its columns.
        /// </summary>
        [HttpPost]
        [Access(SecurityGroups.SecurityOperations, RoleAccessType.Service)]
        [Description("List Defender Advanced Hunting tables available in this tenant, and one table's columns")]
        [McpServerTool(Name = "cynedex_get_defender_hunting_schema")]
        [AiExposed]
        public DefenderHuntingSchema GetDefenderHuntingSchema(
            [Description("Hosting item ID")][OrgItemId] int itemId,
            [Description("Table to return the columns of, e.g. DeviceProcessEvents (optional)")] string table)
        {
            // Leaving table null asks only for the table list; naming a table also returns that
            // table's columns.
            return this.microsoftOnlineServicesController.GetDefenderHuntingSchema(itemId, table);
        }

        /// <summary>
        /// Lists Defender for Endpoint automated investigations. Use nextCursor to get more pages.
        /// </summary>
        [HttpPost]
        [Access(SecurityGroups.SecurityOperations, RoleAccessType.Service)]
        [Description("List Defender for Endpoint automated investigations")]
        [McpServerTool(Name = "cynedex_list_defender_investigations")]
        [AiExposed]
        public DefenderInvestigationPage ListDefenderInvestigations(
            [Description("Hosting item ID")][OrgItemId] int itemId,
            [Description("Investigation state, e.g. Running or PendingApproval (optional)")] string state,
            [Description("Defender device id (optional)")] string machineId,
            [Description("ID of the alert that triggered it (optional)")] string triggeringAlertId,
            [Description("Started at or after, UTC (optional)")] DateTime? startedAfter,
            [Description("Started before, UTC (optional)")] DateTime? startedBefore,
            [Description("nextCursor from the previous page (optional)")] string cursor,
            [Description("Page size, default 25, max 100 (optional)")] int? top)
        {
            // Same cursor paging as the other list actions; all eight arguments are forwarded in
            // declared order.
            return this.microsoftOnlineServicesController.ListDefenderInvestigations(itemId, state, machineId, triggeringAlertId, startedAfter, startedBefore, cursor, top);
        }

        /// <summary>
        /// Gets one Defender for Endpoint automated investigation.
        /// </summary>
        [HttpPost]
        [Access(SecurityGroups.SecurityOperations, RoleAccessType.Service)]
        [Description("Get one Defender for Endpoint automated investigation")]
        [McpServerTool(Name = "cynedex_get_defender_investigation")]
        [AiExposed]
        public DefenderInvestigation GetDefenderInvestigation([Description("Hosting item ID")][OrgItemId] int itemId, [Description("Investigation ID")] string investigationId)
        {
            // Returns one investigation by its string ID.
            return this.microsoftOnlineServicesController.GetDefenderInvestigation(itemId, investigationId);
        }

        /// <summary>
        /// Lists Defender Vulnerability Management remediation activities. Use nextCursor to get more pages.
        /// </summary>
        [HttpPost]
        [Access(SecurityGroups.SecurityOperations, RoleAccessType.Service)]
        [Description("List Defender Vulnerability Management remediation activities")]
        [McpServerTool(Name = "cynedex_list_defender_remediation_activities")]
        [AiExposed]
        public DefenderRemediationActivityPage ListDefenderRemediationActivities(
            [Description("Hosting item ID")][OrgItemId] int itemId,
            [Description("Status: Active or Completed (optional)")] string status,
            [Description("Created at or after, UTC (optional)")] DateTime? createdAfter,
            [Description("Created before, UTC (optional)")] DateTime? createdBefore,
            [Description("nextCursor from the previous page (optional)")] string cursor,
            [Description("Page size, default 25, max 100 (optional)")] int? top)
        {
            // Same cursor paging as the other list actions; status and both dates are optional.
            return this.microsoftOnlineServicesController.ListDefenderRemediationActivities(itemId, status, createdAfter, createdBefore, cursor, top);
        }

        /// <summary>
        /// Lists the tenant's Defender custom indicators (the allow / block list). Filter by type and
        /// value to check one specific hash, URL, domain or IP. Use nextCursor to get more pages.
        /// </summary>
        [HttpPost]
        [Access(SecurityGroups.SecurityOperations, RoleAccessType.Service)]
        [Description("List the tenant's Defender custom indicators (allow / block list)")]
        [McpServerTool(Name = "cynedex_list_defender_indicators")]
        [AiExposed]
        public DefenderIndicatorPage ListDefenderIndicators(
            [Description("Hosting item ID")][OrgItemId] int itemId,
            [Description("Indicator type, e.g. FileSha256, IpAddress, DomainName, Url (optional)")] string indicatorType,
            [Description("Indicator value, exact match (optional)")] string indicatorValue,
            [Description("Action, e.g. Block, Allowed, AlertAndBlock (optional)")] string action,
            [Description("Severity: Informational, Low, Medium, High (optional)")] string severity,
            [Description("Title, exact match (optional)")] string title,
            [Description("Created at or after, UTC (optional)")] DateTime? createdAfter,
            [Description("Created before, UTC (optional)")] DateTime? createdBefore,
            [Description("nextCursor from the previous page (optional)")] string cursor,
            [Description("Page size, default 25, max 100 (optional)")] int? top)
        {
            // Combining indicatorType with indicatorValue checks one specific hash, URL, domain or
            // IP. All ten arguments are forwarded in declared order.
            return this.microsoftOnlineServicesController.ListDefenderIndicators(itemId, indicatorType, indicatorValue, action, severity, title, createdAfter, createdBefore, cursor, top);
        }

        /// <summary>
        /// Gets Microsoft's global reputation of a file hash and this tenant's prevalence of it.
        /// </summary>
        [HttpPost]
        [Access(SecurityGroups.SecurityOperations, RoleAccessType.Service)]
        [Description("Get Microsoft's global reputation and this tenant's prevalence for a file hash")]
        [McpServerTool(Name = "cynedex_get_defender_file_info")]
        [AiExposed]
        public DefenderFileInfo GetDefenderFileInfo(
            [Description("Hosting item ID")][OrgItemId] int itemId,
            [Description("SHA-1 or SHA-256 file hash")] string hash,
            [Description("Look-back window in hours for tenant statistics, default and max 720 (optional)")] int? lookBackHours)
        {
            // lookBackHours is nullable, and no default or cap is applied in this method; the hash
            // is forwarded as given.
            return this.microsoftOnlineServicesController.GetDefenderFileInfo(itemId, hash, lookBackHours);
        }

        /// <summary>
        /// Gets how many of this tenant's devices talked to an IP address.
        /// </summary>
        [HttpPost]
        [Access(SecurityGroups.SecurityOperations, RoleAccessType.Service)]
        [Description("Get how many of this tenant's devices talked to an IP address")]
        [McpServerTool(Name = "cynedex_get_defender_ip_statistics")]
        [AiExposed]
        public DefenderIpStatistics GetDefenderIpStatistics(
            [Description("Hosting item ID")][OrgItemId] int itemId,
            [Description("IPv4 or IPv6 address")] string ipAddress,
            [Description("Look-back window in hours, default and max 720 (optional)")] int? lookBackHours)
        {
            // Same optional look-back as GetDefenderFileInfo, applied to one IP address.
            return this.microsoftOnlineServicesController.GetDefenderIpStatistics(itemId, ipAddress, lookBackHours);
        }

        /// <summary>
        /// Gets the Defender for Endpoint devices that held an internal IP address at a given moment
        /// within the last 30 days.
        /// </summary>
        [HttpPost]
        [Access(SecurityGroups.SecurityOperations, RoleAccessType.Service)]
        [Description("Find which Defender device held an internal IP at a given time")]
        [McpServerTool(Name = "cynedex_find_defender_machines_by_ip")]
        [AiExposed]
        public DefenderMachinesByIp FindDefenderMachinesByIp(
            [Description("Hosting item ID")][OrgItemId] int itemId,
            [Description("Internal IPv4 or IPv6 address")] string ipAddress,
            [Description("The moment, UTC, within the last 30 days")] DateTime timestampUtc)
        {
            // timestampUtc is a DateTime forwarded without ToUniversalTime, so it reaches the
            // controller with whatever DateTimeKind binding gave it. The 30-day window is not
            // checked here.
            return this.microsoftOnlineServicesController.FindDefenderMachinesByIp(itemId, ipAddress, timestampUtc);
        }

        /// <summary>
        /// Finds Defender for Endpoint devices by Defender device id, Entra device id or computer name.
        /// </summary>
        [HttpPost]
        [Access(SecurityGroups.SecurityOperations, RoleAccessType.Service)]
        [Description("Find Defender for Endpoint devices by device id, Entra device id or name")]
        [McpServerTool(Name = "cynedex_find_defender_machines")]
        [AiExposed]
        public List<DefenderMachine> FindDefenderMachines(
            [Description("Hosting item ID")][OrgItemId] int itemId,
            [Description("Defender device id, Entra device id or computer name")] string machine)
        {
            // One string can be a Defender device ID, an Entra device ID or a computer name.
            // Several devices can match, hence the list result.
            return this.microsoftOnlineServicesController.FindDefenderMachines(itemId, machine);
        }



        /// <summary>
        /// Issue a JWT authentication token for a linked peer user
        /// </summary>
        [HttpPost]
        [Access(SecurityGroups.Bot, RoleAccessType.User)]
        [Description("Issue a JWT authentication token for a linked peer user")]
        public JwtTokenResponse IssueJwtTokenForLinkedPeerUser([Description("Account ID")] int accountId)
        {
            // Issues the token through the bot controller for the account ID. It requires the User
            // role access type and is not an MCP tool.
            return botController.IssueJwtTokenForLinkedPeerUser(accountId);
        }

        /// <summary>
        /// Issue a JWT authentication token for a Bot Admin org user using the org's package owner identity
        /// </summary>
        [HttpPost]
        [Access(SecurityGroups.Bot, RoleAccessType.User)]
        [Description("Issue a JWT authentication token for a Bot Admin org user using the org's package owner identity")]
        public JwtTokenResponse IssueJwtTokenForBotAdminOrgUser([Description("Account ID")] int accountId)
        {
            // Same shape as the linked-peer token action but a different bot controller method,
            // one that uses the organization's package owner identity.
            return botController.IssueJwtTokenForBotAdminOrgUser(accountId);
        }

        /// <summary>
        /// Synchronous with no result. It forwards the organization item, the array of affected
        /// emails, the ConnectWise ticket ID and the priority name, in that order, to the Microsoft
        /// online services controller.
        /// </summary>
        [HttpPost]
        [Access(SecurityGroups.Bot, RoleAccessType.User)]
        public void MarkUsersRiskyFromIncident([Description("Organization item ID")][OrgItemId] int orgItemId,
                                            [Description("Affected user email addresses")] string[] userEmails,
                                            [Description("ConnectWise ticket ID for the incident")] int cwTicketId,
                                            [Description("Ticket priority name")] string priorityName)
        {
            this.microsoftOnlineServicesController.MarkUsersRiskyFromIncident(orgItemId, userEmails, cwTicketId, priorityName);
        }

        /// <summary>
        /// Get paginated bot conversation history for a user
        /// </summary>
        [HttpPost]
        [Access(SecurityGroups.SecurityOperations, RoleAccessType.Service)]
        [Description("Get paginated bot conversation history for a user")]
        [McpServerTool(Name = "cynedex_get_chat_history")]
        [AiExposed]
        public async Task<ConversationHistoryResultPaged> GetBotHistoryPaged(
            [Description("Hosting item ID")][OrgItemId] int itemId,
            [Description("Azure AD object ID")] string aadObjectId,
            [Description("Page number (1-based)")] int pageNumber,
            [Description("Records per page")] int pageSize,
            [Description("Start date filter (optional)")] DateTime? startDate,
            [Description("End date filter (optional)")] DateTime? endDate,
            [Description("Search query (optional)")] string searchQuery)
        {
            // All seven arguments are forwarded in declared order; pageNumber counts from 1, and
            // the date and search filters are optional.
            return await this.botController.GetBotHistoryPaged(itemId, aadObjectId, pageNumber, pageSize, startDate, endDate, searchQuery);
        }

        /// <summary>
        /// Exports history as workbook bytes. The fixed 0 and null fill the two positions where
        /// GetBotHistoryPaged passes pageNumber and pageSize, so a caller of this export cannot
        /// choose a page.
        /// </summary>
        [HttpPost]
        [Access(SecurityGroups.SecurityOperations, RoleAccessType.Service)]
        public async Task<byte[]> GetBotHistoryExcelData([OrgItemId] int itemId, string aadObjectId, DateTime? startDate, DateTime? endDate, string searchQuery)
        {
            return await this.botController.GetBotHistoryExcelData(itemId, aadObjectId, 0, default(int?), startDate, endDate, searchQuery);
        }

        /// <summary>
        /// Get full details of a specific bot conversation history log entry
        /// </summary>
        [HttpPost]
        [Access(SecurityGroups.SecurityOperations, RoleAccessType.Service)]
        [Description("Get full details of a specific bot conversation history log entry")]
        public async Task<ConversationHistoryItemDetails> GetBotHistoryDetails([Description("Hosting item ID")][OrgItemId] int itemId, [Description("Log entry ID")] int logId)
        {
            // Returns one log entry by item ID and log ID.
            return await this.botController.GetBotHistoryDetails(itemId, logId);
        }

        /// <summary>
        /// Start background collection and upload of user activity logs to a ticket
        /// </summary>
        [HttpPost]
        [Access(SecurityGroups.BotTickets, RoleAccessType.User)]
        [Description("Start background collection and upload of user activity logs to a ticket")]
        public string UploadUserLogsInBackground([Description("ConnectWise ticket ID")] int ticketId, [Description("User email address")] string email)
        {
            // Returns a string for the background upload. GetUploadedUserLogs below takes a
            // background task ID string to check status.
            return this.botController.UploadUserLogsInBackground(ticketId, email);
        }

        /// <summary>
        /// No summary or descriptions. It binds a ticket ID and a ThreadHuntingQueryExcelData
        /// object and passes both to the bot controller.
        /// </summary>
        [HttpPost]
        [Access(SecurityGroups.BotTickets, RoleAccessType.User)]
        public async Task UploadThreadHuntingQueryData(int ticketId, ThreadHuntingQueryExcelData data)
        {
            await this.botController.UploadThreadHuntingQueryData(ticketId, data);
        }

        /// <summary>
        /// Check status of a background user logs upload task
        /// </summary>
        [HttpPost]
        [Access(SecurityGroups.BotTickets, RoleAccessType.User)]
        [Description("Check status of a background user logs upload task")]
        [AiExposed]
        public UserLogs GetUploadedUserLogs([Description("Background task ID")] string taskId)
        {
            // The action is named GetUploadedUserLogs, but the bot controller method is
            // GetUserLogsStatus.
            return this.botController.GetUserLogsStatus(taskId);
        }

        /// <summary>
        /// Get Teams app installation status and version info for the bot
        /// </summary>
        [HttpPost]
        [Access(SecurityGroups.SecurityOperations, RoleAccessType.Service)]
        [Description("Get Teams app installation status and version info for the bot")]
        [AiExposed]
        public Providers.Base.MicrosoftOnlineServices.Teams.TeamsAppInstallationStatus GetBotInstalledVersionInfo(
            [Description("Hosting item ID")][OrgItemId] int itemId)
        {
            // Returns the Teams installation status type from the provider base namespace for one
            // organization item.
            return this.botController.GetTeamsAppInstallationStatus(itemId);
        }

        /// <summary>
        /// Install the bot Teams app for all users in the organization
        /// </summary>
        [HttpPost]
        [Access(SecurityGroups.SecurityOperations, RoleAccessType.User)]
        [Description("Install the bot Teams app for all users in the organization")]
        public async Task AddTeamsAppForOrganizationUsers(
            [Description("Hosting item ID")][OrgItemId] int itemId)
        {
            // Awaits the install for all users of the organization item and returns nothing.
            await this.botController.AddTeamsAppForOrganizationUsers(itemId);
        }

        /// <summary>
        /// Add or update bot Teams app consent for all organization users
        /// </summary>
        [HttpPost]
        [Access(SecurityGroups.SecurityOperations, RoleAccessType.User)]
        [Description("Add or update bot Teams app consent for all organization users")]
        public async Task AddOrUpdateTeamsAppConsentForOrganizationUsers(
            [Description("Hosting item ID")][OrgItemId] int itemId)
        {
            // Awaits the consent add-or-update for the organization item and returns nothing.
            await this.botController.AddOrUpdateTeamsAppConsentForOrganizationUsers(itemId);
        }

        /// <summary>
        /// Update admin role and debug settings for a bot user
        /// </summary>
        [HttpPost]
        [Access(SecurityGroups.SecurityOperations, RoleAccessType.User)]
        [Description("Update admin role and debug settings for a bot user")]
        public bool UpdateBotUserAdminRole(
            [Description("Hosting item ID")][OrgItemId] int itemId,
            [Description("Account ID")] int accountId,
            [Description("Grant admin role")] bool isAdmin,
            [Description("Enable bot debug mode")] bool isBotDebugEnabled)
        {
            // Both flags are forwarded as given, so one call can set admin and debug
            // independently, and the bot controller's bool is returned.
            return this.botController.UpdateBotUserAdminRole(itemId, accountId, isAdmin, isBotDebugEnabled);
        }

        /// <summary>
        /// Send a message to a user via Microsoft Teams through the bot
        /// </summary>
        [HttpPost]
        [Access(SecurityGroups.BotTickets, RoleAccessType.User)]
        [Description("Send a message to a user via Microsoft Teams through the bot")]
        [McpServerTool(Name = "cynedex_send_teams_message")]
        public async Task SendTeamsMessage([Description("User ID")][UserId] int userId, [Description("Azure AD tenant ID")] string tenantId, [Description("Recipient Azure AD user ID")] string aadUserId, [Description("Message text")] string message, [Description("Save to history")] bool saveToHistory = true, [Description("Allow emoji reactions")] bool allowEmojiReaction = false, [Description("Message type")] TelriVanMessageType messageType = TelriVanMessageType.Notification, Dictionary<string, string> metadata = null)
        {
            // Omitted options default to saving to history, no emoji reactions, the Notification
            // message type and null metadata. It calls the Async-suffixed SendTeamsMessageAsync.
            await this.botController.SendTeamsMessageAsync(userId, tenantId, aadUserId, message, saveToHistory, allowEmojiReaction, messageType, metadata);
        }

        /// <summary>
        /// Send a message to multiple users via Microsoft Teams in batch
        /// </summary>
        [HttpPost]
        [Access(SecurityGroups.BotTickets, RoleAccessType.User)]
        [Description("Send a message to multiple users via Microsoft Teams in batch")]
        [ActionName(nameof(SendTeamsMessagesBatchAsync))]
        public async Task SendTeamsMessagesBatchAsync([Description("User ID")][UserId] int userId, [Description("Azure AD tenant ID")] string tenantId, [Description("List of recipient Azure AD user IDs")] List<string> aadUsersIds, [Description("Message text")] string message, [Description("Save to history")] bool saveToHistory = true, [Description("Allow emoji reactions")] bool allowEmojiReaction = false,
            [Description("Message type")] TelriVanMessageType messageType = TelriVanMessageType.Notification, Dictionary<string, string> metadata = null)
        {
            // ASP.NET Core MVC trims an Async suffix from action names by default. ActionName
            // keeps the route as SendTeamsMessagesBatchAsync instead of SendTeamsMessagesBatch.
            // The defaults match the single-message action.
            await this.botController.SendTeamsMessagesBatchAsync(userId, tenantId, aadUsersIds, message, saveToHistory, allowEmojiReaction, messageType, metadata);
        }

        /// <summary>
        /// Get managed device details by device name from Intune
        /// </summary>
        [HttpPost]
        [Access(SecurityGroups.Bot, RoleAccessType.Service)]
        [Description("Get managed device details by device name from Intune")]
        [AiExposed]
        [McpServerTool(Name = "cynedex_get_managed_device")]
        public async Task<ManagedDeviceInfo> GetManagedDevice([Description("Device name")] string deviceName)
        {
            // Looks up by device name with no organization scope. GetManagedDeviceByOrg below is
            // the organization-scoped variant.
            return await this.agentController.GetManagedDevice(deviceName);
        }

        /// <summary>
        /// Get device details by Intune managed device ID
        /// </summary>
        [HttpPost]
        [Access(SecurityGroups.Bot, RoleAccessType.Service)]
        [Description("Get device details by Intune managed device ID")]
        [AiExposed]
        [McpServerTool(Name = "cynedex_get_device_by_intune_id")]
        public async Task<DeviceInfo> GetDeviceByManagedDeviceId([Description("Managed device ID (GUID)")] Guid deviceId)
        {
            // The managed device ID binds as a Guid, and the DeviceInfo comes from the agent
            // controller.
            return await this.agentController.GetDeviceByManagedDeviceId(deviceId);
        }

        /// <summary>
        /// Organization-scoped lookup by device name, for device names that repeat across
        /// organizations. Organization item first, then name.
        /// </summary>
        [HttpPost]
        [Access(SecurityGroups.Bot, RoleAccessType.Service)]
        public async Task<ManagedDeviceInfo> GetManagedDeviceByOrg([Description("Organization item ID")][OrgItemId] int orgItemId, [Description("Device name")] string deviceName)
        {
            return await this.agentController.GetManagedDeviceByOrg(orgItemId, deviceName);
        }

        /// <summary>
        /// Organization-scoped lookup by managed device ID. The argument order is device ID first
        /// and organization item second, the reverse of GetManagedDeviceByOrg.
        /// </summary>
        [HttpPost]
        [Access(SecurityGroups.Bot, RoleAccessType.Service)]
        public async Task<DeviceInfo> GetDeviceByManagedDeviceIdForOrg(
            [Description("Managed device ID (GUID)")] Guid deviceId,
            [Description("Organization item ID")][OrgItemId] int orgItemId)
        {
            return await this.agentController.GetDeviceByManagedDeviceIdForOrg(deviceId, orgItemId);
        }

        /// <summary>
        /// Get active Remote Desktop Services user sessions
        /// </summary>
        [HttpPost]
        [Access(SecurityGroups.Bot, RoleAccessType.Service)]
        [Description("Get active Remote Desktop Services user sessions")]
        [McpServerTool(Name = "cynedex_get_rds_user_sessions")]
        public List<RdsUserSession> GetRdsUserSessions([Description("RDS collection ID (optional)")] int? collectionId, [Description("Hosting item ID (optional)")][OrgItemId(AllowZero = true)] int? itemId)
        {
            // Both filters are nullable, and itemId's attribute sets AllowZero, so a zero item ID
            // is permitted here while other actions use the attribute's default.
            return this.rdsController.GetRdsUserSessions(collectionId, itemId);
        }

        /// <summary>
        /// Force log off an active Remote Desktop Services user session
        /// </summary>
        [HttpPost]
        [Access(SecurityGroups.Bot, RoleAccessType.User)]
        [Description("Force log off an active Remote Desktop Services user session")]
        [McpServerTool(Name = "cynedex_log_off_rds_user")]
        public void LogOffRdsUser([Description("Hosting item ID")][OrgItemId] int itemId, [Description("Unified session ID")] string unifiedSessionId, [Description("Host server name")] string hostServer,
            [Description("Server ID (optional)")] int? serverId,
            [Description("Azure service ID (optional)")] int? azureServiceId)
        {
            // The RDS controller returns a result object rather than throwing, and this action
            // turns a failure into an exception.
            var result = this.rdsController.LogOffRdsUser(itemId, unifiedSessionId, hostServer, serverId, azureServiceId);
            // Only a failed result throws; on success the action returns normally with no body.
            if (!result.IsSuccess)
            {
                // The message embeds result.ErrorCodes through string interpolation. The exception
                // propagates out of the action, so the caller sees an error response instead of an
                // empty success.
                throw new InvalidOperationException($"Failed to log off RDS user: {result.ErrorCodes}");
            }
        }

        /// <summary>
        /// Get RDS collections accessible to a specific user
        /// </summary>
        [HttpPost]
        [Access(SecurityGroups.Scoping, RoleAccessType.User)]
        [Description("Get RDS collections accessible to a specific user")]
        [McpServerTool(Name = "cynedex_get_rds_collections")]
        [AiExposed]
        public List<RdsCollection> GetAccessibleRdsCollections([Description("Account ID")] int accountId)
        {
            // The only action in the Scoping security group. It takes an account ID and returns
            // the collections the bot controller finds for it.
            return this.botController.GetAccessibleRdsCollections(accountId);
        }

        /// <summary>
        /// Get documentation notes flagged for AI decision making for a specific customer (both customer toggle and per-note flag must be ON)
        /// </summary>
        [HttpPost]
        [Access(SecurityGroups.Bot, RoleAccessType.Service)]
        [Description("Get documentation notes flagged for AI decision making for a specific customer (both customer toggle and per-note flag must be ON)")]
        [McpServerTool(Name = "cynedex_get_ai_flagged_notes")]
        [AiExposed]
        public List<AIFlaggedNote> GetAIFlaggedNotesByCustomerId([Description("CYNEDEX Customer (User) ID")][UserId] int customerId)
        {
            // customerId carries the UserId attribute. Both the customer toggle and the per-note
            // flag must be on for a note to count.
            return this.botController.GetAIFlaggedNotesByCustomerId(customerId);
        }

        /// <summary>
        /// Look up the CYNEDEX customer (user) ID by company name
        /// </summary>
        [HttpPost]
        [Access(SecurityGroups.Bot, RoleAccessType.Service)]
        [Description("Look up the CYNEDEX customer (user) ID by company name")]
        [McpServerTool(Name = "cynedex_get_customer_id_by_company_name")]
        [AiExposed]
        public int? GetCustomerIdByCompanyName([Description("Company name to look up")] string companyName)
        {
            // Returns a nullable int, so callers must handle no value for an unmatched company
            // name.
            return this.botController.GetCustomerIdByCompanyName(companyName);
        }

        /// <summary>
        /// No summary or method Description. It forwards the identifier and the company name to the
        /// bot controller, which uses the name, matched exactly, when no customer is linked to the
        /// identifier.
        /// </summary>
        [HttpPost]
        [Access(SecurityGroups.Bot, RoleAccessType.Service)]
        [AiExposed]
        public List<ConnectWiseCompanyCustomer> GetCustomersByConnectWiseCompany(
            [Description("ConnectWise company identifier (e.g. ACME)")] string companyIdentifier,
            [Description("Company name, matched exactly when no customer is linked to the identifier")] string companyName)
        {
            return this.botController.GetCustomersByConnectWiseCompany(companyIdentifier, companyName);
        }

        /// <summary>
        /// Resolves a name at the platform's external resolver chain, without any tenant or DNS-zone
        /// lookup, and flags the answer as DNSSEC-authenticated when the chain was fetched validated.
        /// </summary>
        [HttpPost]
        [Access(SecurityGroups.SecurityOperations, RoleAccessType.Service)]
        [Description("Resolve DNS records of one type for a name through the platform's external resolvers")]
        [McpServerTool(Name = "cynedex_dns_lookup")]
        [AiExposed("Resolves DNS records of one type for a name (A, AAAA, MX, TXT, NS, CNAME, PTR, SOA, CAA, SRV, DS, DNSKEY) through the platform's external resolvers and returns all records, the TTL, the resolver that answered, the response code, the CNAME chain and whether the answer was DNSSEC-authenticated. Use this to see what the internet sees for a domain, not what our hosted zone holds.")]
        public async Task<ExternalDnsLookupResult> LookupDnsRecords(
            [Description("Hosting item ID of the organization the investigation is for")] [OrgItemId] int itemId,
            [Description("Fully qualified name, e.g. _dmarc.example.com")] string name,
            [Description("Record type, e.g. A, AAAA, MX, TXT, NS, CNAME, PTR, SOA, CAA, SRV, DS, DNSKEY")] DnsRecordType recordType)
        {
            // Opens a DNS task labelled with the organization item. The using declaration disposes
            // it when the method ends, after the awaited lookup, including when the lookup throws.
            using var task = this.taskManager.StartTask("DNS", "BOT_LOOKUP", itemId);

            // The name and type are logged before the lookup, so the input is on record even if
            // the resolver throws. A null name is written as an empty string.
            this.taskManager.Write("Name: {0}, type: {1}", name ?? string.Empty, recordType.ToString());

            // The resolver receives only the name and type; itemId does not reach it and only
            // labels the task.
            var result = await this.externalDnsResolver.ResolveAsync(name, recordType);
            // Writes the resolver, response, record count and elapsed time through the shared
            // audit helper also used by GetOrganizationDnsRecordSet.
            WriteLookupAudit(result);
            return result;
        }

        /// <summary>
        /// Whether a domain is DNSSEC-signed, and whether the platform's validating resolvers accept
        /// its signatures. Returns the DS and DNSKEY records and the earliest signature expiry.
        /// </summary>
        [HttpPost]
        [Access(SecurityGroups.SecurityOperations, RoleAccessType.Service)]
        [Description("Check whether a domain is DNSSEC-signed and validated")]
        [McpServerTool(Name = "cynedex_get_dnssec_status")]
        [AiExposed("Returns whether a domain is DNSSEC-signed and whether the platform's resolvers validate it (Unsigned, SignedAndValidated, SignedNotValidated or Bogus), with the DS and DNSKEY records and the earliest signature expiry. Use this to judge whether a sender domain's SPF, DMARC and MX answers could be spoofed in transit.")]
        public async Task<DnssecStatusResult> GetDnssecStatus(
            [Description("Hosting item ID of the organization the investigation is for")] [OrgItemId] int itemId,
            [Description("Domain name, e.g. example.com")] string domain)
        {
            // Opens a DNS task that closes when the method returns or throws.
            using var task = this.taskManager.StartTask("DNS", "BOT_DNSSEC_STATUS", itemId);

            // The domain is logged before the call; null is written as empty.
            this.taskManager.Write("Domain: {0}", domain ?? string.Empty);

            // Only the domain reaches the resolver; itemId labels the task.
            var result = await this.externalDnsResolver.GetDnssecStatusAsync(domain);
            // State is written as its enum name and a null resolver as empty, so the task keeps
            // the verdict next to the resolver that gave it.
            this.taskManager.Write("DNSSEC state: {0}, resolver: {1}", result.State.ToString(), result.Resolver ?? string.Empty);
            return result;
        }

        /// <summary>
        /// A domain's live SPF, DKIM, DMARC, MX and sender-IP PTR, shaped for a phishing or spoofing
        /// investigation.
        /// </summary>
        [HttpPost]
        [Access(SecurityGroups.SecurityOperations, RoleAccessType.Service)]
        [Description("Get a domain's live SPF, DMARC, DKIM, MX and sender PTR")]
        [McpServerTool(Name = "cynedex_get_domain_mail_auth")]
        [AiExposed("Returns a domain's live mail authentication: the SPF record with its include tree and DNS-lookup count, the DMARC policy (with the organisational-domain fallback), DKIM keys for the common Microsoft 365 selectors and an optional selector, the MX hosts, the PTR of an optional sending IP and the domain's DNSSEC state. Use this to judge whether a sender is who it claims to be in a phishing or spoofing investigation.")]
        public async Task<DomainMailAuthResult> GetDomainMailAuth(
            [Description("Hosting item ID of the organization the investigation is for")] [OrgItemId] int itemId,
            [Description("Domain name, e.g. example.com")] string domain,
            [Description("Optional DKIM selector from the message's DKIM-Signature s= tag")] string dkimSelector = null,
            [Description("Optional sending IP address to check the PTR record for")] string senderIp = null)
        {
            // Opens a DNS task for the mail authentication lookup, closed when the method ends.
            using var task = this.taskManager.StartTask("DNS", "BOT_MAIL_AUTH", itemId);

            // Only the domain is logged. The optional DKIM selector and sender IP are not written
            // to the task.
            this.taskManager.Write("Domain: {0}", domain ?? string.Empty);

            // Selector and sender IP may be null; they are forwarded as given.
            var result = await this.domainMailAuthService.GetDomainMailAuthAsync(domain, dkimSelector, senderIp);
            // Missing sections are logged with fixed fallbacks. When both Spf and Dmarc are null
            // the line reads SPF lookups: 0, DMARC policy: none. The result itself is expected to
            // be non-null here. Counts use the invariant culture, so the text does not change with
            // the server's culture.
            this.taskManager.Write(
                "SPF lookups: {0}, DMARC policy: {1}, DNSSEC: {2}",
                (result.Spf?.LookupCount ?? 0).ToString(System.Globalization.CultureInfo.InvariantCulture),
                result.Dmarc?.Policy ?? "none",
                result.Dnssec.ToString());
            // Returns the full result; the task holds only the summary line written above.
            return result;
        }

        /// <summary>
        /// The SPF verdict a sending IP earns for a MAIL FROM domain, evaluated step by step the way a
        /// receiving server does, with the mechanism that decided it and every DNS lookup made.
        /// </summary>
        [HttpPost]
        [Access(SecurityGroups.SecurityOperations, RoleAccessType.Service)]
        [Description("Check the SPF result for a sending IP and a sender domain")]
        [McpServerTool(Name = "cynedex_check_spf_result")]
        [AiExposed("Checks the SPF result (pass, fail, softfail, neutral, none, permerror, temperror) for a sending IP address and the sender's MAIL FROM domain, as a receiving mail server computes it under RFC 7208, with the matching mechanism, the DNS lookups used and a trace. Use this to tell whether the server that delivered a message was authorised to send for its domain, especially for mail Microsoft never saw.")]
        public async Task<SpfCheckResult> CheckSpfResult(
            [Description("Hosting item ID of the organization the investigation is for")] [OrgItemId] int itemId,
            [Description("The domain whose SPF record decides: the MAIL FROM (envelope sender) domain, e.g. example.com")] string domain,
            [Description("The IP address of the server that delivered the message, IPv4 or IPv6")] string senderIp)
        {
            // Opens a DNS task for the SPF evaluation, closed when the method ends.
            using var task = this.taskManager.StartTask("DNS", "BOT_SPF_CHECK", itemId);

            // Domain and sender IP are logged before the check, and nulls are written as empty.
            this.taskManager.Write("Domain: {0}, sender IP: {1}", domain ?? string.Empty, senderIp ?? string.Empty);

            // Only the domain and the sender IP go to the service; itemId only labels the task.
            var result = await this.domainMailAuthService.CheckSpfResultAsync(domain, senderIp);
            // A null Result is written as empty and a null MatchedMechanism as none. Both lookup
            // counts use the invariant culture, so two lookups with zero void lookups always read
            // lookups: 2, void lookups: 0.
            this.taskManager.Write(
                "SPF result: {0}, matched: {1}, lookups: {2}, void lookups: {3}",
                result.Result ?? string.Empty,
                result.MatchedMechanism ?? "none",
                result.LookupCount.ToString(System.Globalization.CultureInfo.InvariantCulture),
                result.VoidLookupCount.ToString(System.Globalization.CultureInfo.InvariantCulture));
            // Returns the full SPF result, trace included; the task keeps only the summary line.
            return result;
        }

        /// <summary>
        /// Whether the authenticated identity of a message - the SPF verdict's MAIL FROM domain and the
        /// DKIM signature's d= domain - aligns with the header From domain under the domain's DMARC
        /// record, and the disposition that record then asks receivers for.
        /// </summary>
        [HttpPost]
        [Access(SecurityGroups.SecurityOperations, RoleAccessType.Service)]
        [Description("Check DMARC alignment of SPF and DKIM with the header From domain")]
        [McpServerTool(Name = "cynedex_check_dmarc_alignment")]
        [AiExposed("Checks DMARC alignment for a message: whether its SPF result (MAIL FROM domain) and DKIM result (d= domain) align with the header From domain, relaxed or strict as the domain's DMARC record says, with organizational domains from the Public Suffix List (attacker.github.io and victim.github.io do not align), and the disposition (none, quarantine, reject) the DMARC policy asks for. Use this to explain which domains did not align; for mail that reached Exchange Online, Microsoft's own authentication verdict comes first.")]
        public async Task<DmarcAlignmentResult> CheckDmarcAlignment(
            [Description("Hosting item ID of the organization the investigation is for")] [OrgItemId] int itemId,
            [Description("The domain of the header From address (or the address itself), e.g. example.com")] string headerFrom,
            [Description("The MAIL FROM (envelope sender) domain the SPF check was made for, or empty")] string mailFrom = null,
            [Description("The d= domain of the DKIM signature that was checked, or empty")] string dkimDomain = null,
            [Description("The SPF result for the message: pass, fail, softfail, neutral, none, permerror or temperror")] string spfResult = null,
            [Description("The DKIM result for the message: pass, fail, none, ...")] string dkimResult = null)
        {
            // Opens a DNS task for the alignment check, closed when the method ends.
            using var task = this.taskManager.StartTask("DNS", "BOT_DMARC_ALIGNMENT", itemId);

            // All five inputs are logged before the check, each null written as empty, so the task
            // shows which optional values the caller left out.
            this.taskManager.Write(
                "Header From: {0}, MAIL FROM: {1}, DKIM d=: {2}, SPF: {3}, DKIM: {4}",
                headerFrom ?? string.Empty,
                mailFrom ?? string.Empty,
                dkimDomain ?? string.Empty,
                spfResult ?? string.Empty,
                dkimResult ?? string.Empty);

            // The five strings are forwarded in the order header From, MAIL FROM, DKIM domain, SPF
            // result, DKIM result. Alignment itself is computed by the service.
            var result = await this.domainMailAuthService.CheckDmarcAlignmentAsync(
                headerFrom, mailFrom, dkimDomain, spfResult, dkimResult);
            // The three flags are written with bool ToString, so they read True or False, and a
            // null Disposition is written as empty.
            this.taskManager.Write(
                "SPF aligned: {0}, DKIM aligned: {1}, DMARC pass: {2}, disposition: {3}",
                result.SpfAligned.ToString(),
                result.DkimAligned.ToString(),
                result.DmarcPass.ToString(),
                result.Disposition ?? string.Empty);
            // Returns the full alignment result to the caller.
            return result;
        }

        /// <summary>
        /// How mail for a hosted domain is meant to flow versus how it actually flows, and whether
        /// a message could have bypassed filtering.
        /// </summary>
        [HttpPost]
        [Access(SecurityGroups.SecurityOperations, RoleAccessType.Service)]
        [Description("Get a domain's expected and live mail routing for an organization")]
        [McpServerTool(Name = "cynedex_get_email_routing_profile")]
        [AiExposed("Returns how mail for a domain of the organization (itemId) is meant to flow and how it actually flows: the email security (SpamExperts) route and the MX hosts it expects, the live MX hosts and whether they match, the Exchange Online inbound connectors, DKIM signing, Direct Send and the domain's DNSSEC state. Use this to tell whether a message could have bypassed filtering.")]
        public async Task<EmailRoutingProfile> GetEmailRoutingProfile(
            [Description("Hosting item ID")][OrgItemId] int itemId,
            [Description("A domain of the organization, e.g. example.com")] string domain)
        {
            // Opens a DNS task for the routing profile, closed when the method ends.
            using var task = this.taskManager.StartTask("DNS", "BOT_EMAIL_ROUTING_PROFILE", itemId);

            // The domain is logged before the lookup; null is written as empty.
            this.taskManager.Write("Domain: {0}", domain ?? string.Empty);

            // Unlike the other DNS services here, this one receives itemId as well as the domain,
            // because the expected route depends on the organization.
            var result = await this.emailRoutingProfileService.GetEmailRoutingProfileAsync(itemId, domain);
            // Logs the two booleans, DomainFound and MxMatchesRoute, as True or False.
            this.taskManager.Write("Domain found: {0}, MX matches route: {1}", result.DomainFound.ToString(), result.MxMatchesRoute.ToString());
            // Returns the whole routing profile; the task holds only the two flags.
            return result;
        }

        /// <summary>
        /// A domain's registration date and whether it is newly registered. Newly registered sender
        /// domains are a consistent signal in phishing and business email compromise investigations.
        /// </summary>
        [HttpPost]
        [Access(SecurityGroups.SecurityOperations, RoleAccessType.Service)]
        [Description("Get a domain's registration date and whether it is newly registered")]
        [McpServerTool(Name = "cynedex_get_domain_age")]
        [AiExposed("Returns when a domain was registered, its age in days and whether it is newly registered (under the Domain Policy threshold, 30 days by default), from the registry's RDAP service or WHOIS. An unknown age is reported as unknown, never as old. Use this to judge a sender, reply-to or link domain in a phishing or BEC investigation.")]
        public async Task<DomainRegistrationResult> GetDomainAge(
            [Description("Hosting item ID of the organization the investigation is for")] [OrgItemId] int itemId,
            [Description("Domain name, e.g. example.com")] string domain)
        {
            // Opens a DNS task for the registration lookup, closed when the method ends.
            using var task = this.taskManager.StartTask("DNS", "BOT_DOMAIN_AGE", itemId);

            // The domain is logged before the lookup; null is written as empty.
            this.taskManager.Write("Domain: {0}", domain ?? string.Empty);

            // Only the domain goes to the registration service; itemId only labels the task.
            var result = await this.domainRegistrationService.GetDomainRegistrationAsync(domain);
            // AgeDays and IsNewlyRegistered are nullable, and each null is written as unknown, so
            // an age that could not be found never appears as a number. An age of 12 days is
            // written as 12 in the invariant culture.
            this.taskManager.Write(
                "Source: {0}, age days: {1}, newly registered: {2}",
                result.Source.ToString(),
                result.AgeDays?.ToString(System.Globalization.CultureInfo.InvariantCulture) ?? "unknown",
                result.IsNewlyRegistered?.ToString() ?? "unknown");
            // Returns the full registration result, source and dates included.
            return result;
        }

        /// <summary>
        /// A name's live DNS records of one type, read through the platform's external resolvers,
        /// next to what the hosted DNS zone holds, when the name is inside one of the organization's
        /// own domains.
        /// </summary>
        [HttpPost]
        [Access(SecurityGroups.SecurityOperations, RoleAccessType.Service)]
        [Description("Get the published and hosted DNS records of a type for a name inside an organization's domain")]
        [McpServerTool(Name = "cynedex_get_organization_dns_record_set")]
        [AiExposed("Returns the DNS records of one type for a name inside one of the organization's own domains (for example _dmarc.example.com), read live through the platform's external resolvers, next to what the hosted DNS zone holds. Returns nothing for a name outside the organization's domains. Use this to compare what TalleRex hosts for the organization with what the internet sees.")]
        public ExternalDnsLookupResult GetOrganizationDnsRecordSet(
            [Description("Hosting item ID of the organization the investigation is for")] [OrgItemId] int itemId,
            [Description("Fully qualified name inside a domain of the organization, e.g. _dmarc.example.com")] string recordName,
            [Description("Record type, e.g. A, AAAA, MX, TXT, NS, CNAME, CAA, SRV")] DnsRecordType recordType)
        {
            // A using block rather than a using declaration, so the task is disposed when the
            // block exits, including through the early return of null below. The method is
            // synchronous, unlike the other DNS actions.
            using (this.taskManager.StartTask("DNS", "BOT_ORG_DNS_RECORD_SET", itemId))
            {
                // Name and type are logged before the lookup, with a null name written as empty.
                this.taskManager.Write("Name: {0}, type: {1}", recordName ?? string.Empty, recordType.ToString());
                // The service gets the organization item as well, because it decides whether the
                // name lies inside one of that organization's domains.
                var result = this.organizationDnsRecordSetService.GetRecordSet(itemId, recordName, recordType);
                // A null result means the name is outside the organization's domains. That case
                // skips the lookup audit, whose fields would otherwise be read from a null object.
                if (result == null)
                {
                    this.taskManager.Write("The name is not inside a domain of this organization");
                    // With ASP.NET Core's default output formatters, a null return becomes a 204
                    // No Content response.
                    return null;
                }

                // Only a found record set reaches the shared audit line.
                WriteLookupAudit(result);
                return result;
            }
        }

        /// <summary>
        /// Writes one summary line for a DNS answer. Success picks ReturnCode as the response, and
        /// failure picks Error, each null written as empty. A null Records list counts as 0, so a
        /// failed lookup with no records reads records: 0. Counts and milliseconds use the
        /// invariant culture.
        /// </summary>
        private void WriteLookupAudit(ExternalDnsLookupResult result)
        {
            this.taskManager.Write(
                "Resolver: {0}, response: {1}, records: {2}, elapsed ms: {3}",
                result.Resolver ?? string.Empty,
                result.Success ? result.ReturnCode ?? string.Empty : result.Error ?? string.Empty,
                (result.Records?.Count ?? 0).ToString(System.Globalization.CultureInfo.InvariantCulture),
                result.ElapsedMs.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// The open email security findings and tickets of one of an organization's domains: the open
        /// Unprotected Domains report tickets for it (MX mismatch, reject list, no connector, enhanced
        /// filtering), the live SPF / DKIM / DMARC picture, and the routing findings that mean mail
        /// could bypass the email security gateway - each with the open ticket for the same issue.
        /// Returns nothing for a domain outside the organization.
        /// </summary>
        [HttpPost]
        [Access(SecurityGroups.SecurityOperations, RoleAccessType.Service)]
        [Description("Get the open email security findings and tickets of an organization's domain")]
        [McpServerTool(Name = "cynedex_get_domain_email_security_findings")]
        [AiExposed("Returns the open email security findings of one of the organization's own domains: the open ConnectWise tickets the Unprotected Domains report raised (MX mismatch, Reject List, No Connector, Enhanced Filtering) with their ticket numbers, the live SPF, DKIM and DMARC state (Missing, PublishedNotResolving, Resolving, ResolvingNotPublished), and the routing findings that let mail skip the email security gateway, each matched to the open ticket for the same issue. Returns nothing for a domain outside the organization. Use this to see that a problem is already ticketed instead of rediscovering it.")]
        public async Task<DomainEmailSecurityFindings> GetDomainEmailSecurityFindings(
            [Description("Hosting item ID of the organization the investigation is for")] [OrgItemId] int itemId,
            [Description("One of the organization's domain names, e.g. example.com")] string domain)
        {
            // Using block: the task closes when the block exits, after the awaited call completes
            // or throws.
            using (this.taskManager.StartTask("DNS", "BOT_EMAIL_FINDINGS", itemId))
            {
                // The domain is logged before the lookup; null is written as empty.
                this.taskManager.Write("Domain: {0}", domain ?? string.Empty);
                // The findings service is fetched from the request's service provider rather than
                // the constructor. GetRequiredService throws InvalidOperationException when it is
                // not registered, which fails only this action.
                var result = await HttpContext.RequestServices
                    .GetRequiredService<TalleRex.EnterpriseServer.Code.DnsServers.External.IEmailSecurityFindingsService>()
                    .GetDomainEmailSecurityFindingsAsync(itemId, domain);
                // The line counts OpenTickets and RoutingFindings, so it expects both lists to be
                // non-null in the result. The counts are formatted with the current culture,
                // unlike the other audit lines.
                this.taskManager.Write("Open tickets: {0}, routing findings: {1}", result.OpenTickets.Count.ToString(), result.RoutingFindings.Count.ToString());
                // Returns the findings to the caller after the task line is written.
                return result;
            }
        }

        /// <summary>
        /// Whether a domain imitates this organization's own domains or a trusted vendor (Microsoft,
        /// DocuSign, a bank, payroll, a courier, ...): a name check for edit distance, look-alike or
        /// IDN characters, a changed TLD, an added word or hyphen, or the name used as a subdomain,
        /// qualified by how new the domain is and whether it has SPF and MX. The risk level and the
        /// short reasons are what to report; the raw fields are for detail.
        /// </summary>
        [HttpPost]
        [Access(SecurityGroups.SecurityOperations, RoleAccessType.Service)]
        [Description("Check whether a domain imitates the organization's domains or a trusted vendor")]
        [McpServerTool(Name = "cynedex_check_lookalike_domain")]
        [AiExposed("Checks whether a domain (typically a sender or link domain) imitates one of the organization's own domains or a trusted vendor such as Microsoft, DocuSign, a bank, payroll or courier. Compares the name only (edit distance, look-alike or IDN characters, a different TLD, an added hyphen or word, the name used as a subdomain), then adds the domain's age and whether it has SPF and MX, and returns a risk level (None, Low, Medium, High) with short reasons such as '1 character from contoso.com, newly registered, no SPF record'. A newly registered look-alike is High. Use this for phishing and business email compromise triage.")]
        public async Task<LookalikeDomainResult> CheckLookalikeDomain(
            [Description("Hosting item ID of the organization the investigation is for")] [OrgItemId] int itemId,
            [Description("The domain to check, e.g. contoso-inc.com or the domain of a sender address")] string domain)
        {
            // Opens a DNS task for the look-alike check, closed when the method ends.
            using var task = this.taskManager.StartTask("DNS", "BOT_LOOKALIKE_DOMAIN", itemId);

            // The domain is logged before the check; null is written as empty.
            this.taskManager.Write("Domain: {0}", domain ?? string.Empty);

            // Fetched per request like the findings service; GetRequiredService throws when the
            // service is not registered. It receives itemId because the check compares against the
            // organization's own domains.
            var result = await HttpContext.RequestServices
                .GetRequiredService<TalleRex.EnterpriseServer.Code.DnsServers.External.ILookalikeDomainService>()
                .CheckLookalikeDomainAsync(itemId, domain);
            // RiskLevel is written as its enum name and a null ClosestDomain as none.
            this.taskManager.Write("Risk: {0}, closest: {1}", result.RiskLevel.ToString(), result.ClosestDomain ?? "none");
            // Returns the full result with reasons and raw fields; the task keeps only the risk
            // and the closest domain.
            return result;
        }

        /// <summary>
        /// Sends an indexed ticket to the SOC email ticket intake and returns its decision.
        /// </summary>
        [HttpPost]
        [Access(SecurityGroups.BotTickets, RoleAccessType.User)]
        public async Task<string> SendTicketToSocProcessor(int ticketId)
        {
            // The task is labelled BOT rather than DNS, and the ticket ID is passed in the
            // position where the DNS actions pass the organization item ID.
            using var task = this.taskManager.StartTask("BOT", "SEND_TICKET_TO_SOC_PROCESSOR", ticketId);
            // Reads the ticket from the search index as a TicketIndex, keyed by the ticket ID's
            // string form, and passes default as the second argument. What the intake receives is
            // the indexed copy, not a fresh read from ConnectWise.
            var index = await this.azureIndexConnector.GetTicket<TicketIndex>(ticketId.ToString(), default);

            // A ticket missing from the index never reaches the intake service.
            if (index == null)
            {
                this.taskManager.Write("Ticket {0} is not in the index", ticketId.ToString());
                // The caller gets the literal string NotFound instead of an exception, so callers
                // must compare this string to detect the case.
                return "NotFound";
            }

            // Hands the indexed ticket to the SOC intake, with default as the second argument.
            var decision = await this.socEmailTicketIntake.SendTicketAsync(index, default);
            // Logs the decision's ToString form next to the ticket ID before returning that same
            // string.
            this.taskManager.Write("Ticket {0}: {1}", ticketId.ToString(), decision.ToString());
            // The decision reaches the caller as text, so for a decision enum the response carries
            // its name, and renaming a value changes what callers receive.
            return decision.ToString();
        }

        /// <summary>
        /// Asks the agent to diagnose the device of a ticket, at the requested depth.
        /// </summary>
        [HttpPost]
        [Access(SecurityGroups.BotTickets, RoleAccessType.User)]
        public async Task<TicketDeviceDiagnosticsResult> RequestTicketDeviceDiagnostics(
            int ticketId,
            TicketDiagnosticsLevel level,
            string requestedBy = null)
        {
            // Ticket ID, level and requester are forwarded as given; requestedBy defaults to null.
            // No task is opened here, unlike SendTicketToSocProcessor.
            return await this.ticketDeviceDiagnostics.RequestAsync(ticketId, level, requestedBy);
        }
    }
}

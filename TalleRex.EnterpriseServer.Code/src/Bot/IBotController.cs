/*
 * Declares the operations behind the bot. They cover looking up users by email, Azure AD id or
 * account name, and reading bot, MCP server and board routing policy. They also cover Teams app
 * installation, consent and messaging, paged conversation history with its Excel export, ticket
 * index upkeep and auto-scheduling, and customer and report queries. Members mix synchronous
 * results with Task-returning ones, so callers await only the latter. Several calls come in pairs
 * over the same inputs, such as the single and batch Teams senders and the history page and its
 * export.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base.AgentModel;
using TalleRex.EnterpriseServer.Base.Auth;
using TalleRex.EnterpriseServer.Base.Bot;
using TalleRex.EnterpriseServer.Base.Bot.Policy;
using TalleRex.EnterpriseServer.Base.ConnectWise;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.SchedulingInvitations;
using TalleRex.EnterpriseServer.Base.TicketBoardRouting;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Teams;
using TalleRex.Providers.Base.RemoteDesktopServices;

namespace TalleRex.EnterpriseServer.Code.Bot
{
    public interface IBotController
    {
        UserPermissions GetUserPermissions(string email);
        bool IsBotEnabledForTenant(Guid tenantId);
        Task<BotPolicyOptions> GetBotPolicyOptions();
        /// <summary>
        /// The read takes an organizationUserId and the save takes a userId; the save returns
        /// McpServerPolicyOptions rather than a bare Task.
        /// </summary>
        Task<McpServerPolicyOptions> GetMcpServerPolicyOptions(int organizationUserId);
        Task<McpServerPolicyOptions> SaveMcpServerPolicyOptions(int userId, McpServerPolicyOptions options);
        bool IsAzureTicketSearchConfigured();
        Task<List<Dictionary<string, string>>> GetUserByEmail(string email);
        /// <summary>
        /// companyIdentifier defaults to null, so a two-argument call passes only the email and
        /// organization name.
        /// </summary>
        bool IsUserVip(string email, string orgName, string companyIdentifier = null);
        bool UpdateBotUserAdminRole(int itemId, int accountId, bool isAdmin, bool isBotDebugEnabled);
        /// <summary>
        /// pageSize and both date bounds are nullable; GetBotHistoryExcelData takes the identical
        /// parameter list, so an export can be built from the same arguments as a page.
        /// </summary>
        Task<ConversationHistoryResultPaged> GetBotHistoryPaged(int itemId, string aadObjectId, int pageNumber, int? pageSize, 
            DateTime? startDate, DateTime? endDate, string searchQuery);
		Task<ConversationHistoryItemDetails> GetBotHistoryDetails(int itemId, int logId);
		TeamsAppInstallationStatus GetTeamsAppInstallationStatus(int itemId);
		Task RefreshTicketInIndex(int ticketId);
		Task AddTeamsAppForOrganizationUsers(int itemId);
		Task AddOrUpdateTeamsAppConsentForOrganizationUsers(int itemId);
		Task AddTeamsAppForOrganizationUserIfNeeded(int itemId, int accountId);
		Task UpdateTicketPlanTemplateNameInIndex(string ticketId, string planTemplateName);
		Task AddOrUpdateTeamsAppConsentForOrganizationUser(int itemId, int accountId);
		ServiceLevel GetUserServiceLevel(string email);
		BotUserLite GetUserDataLiteByEmail(string email);
		BotUserByEmailLite GetUserByEmailLite(string email);
		Task<List<AgentModelSettingsExt>> GetAgentEndpoints(AgentModelType modelType);
		Task<string> RefreshBotConfiguration(int userId);
		Task<UserReportModel> GetUserDetailedDataByEmail(string email);
        DeviceUserInfo GetDeviceUser(Guid azureAdId, string username);
        Task<SyncAadUserToCynedexModel> SyncAadUserToCynedex(string email);
        /// <summary>
        /// Returns a string synchronously rather than a Task; GetUserLogsStatus is the member that
        /// takes a string taskId.
        /// </summary>
        string UploadUserLogsInBackground(int ticketId, string email);
        UserLogs GetUserLogsStatus(string taskId);
        Task<List<RoutingRuleExt>> GetBoardRoutingSettings(int userId);
        /// <summary>
        /// The result is keyed by string, and one schedulingGroupId applies to the whole memberIds
        /// list.
        /// </summary>
        Task<IDictionary<string, int>> GetConnectwiseMembersOpenedTicketsCount(List<string> memberIds, int schedulingGroupId);
        Task<byte[]> GetAllSeriveTicketTemplatesExcelReport();
		Task<byte[]> GetCompanyTeamsExcelReport();
        List<IpGeoData> GetIpsData(int itemId, List<string> externalIps);
		Task<byte[]> GetBotHistoryExcelData(int itemId, string aadObjectId, int pageNumber, int? pageSize, DateTime? startDate, DateTime? endDate, string searchQuery);
		Task<List<string>> FilterCheckedInMembers(List<string> members);
		Task<SchedulingInvitation> TriggerAutoSchedulingForTicket(int userId, int ticketId, bool useSkillsetOverride, bool scheduleExecute);
		/// <summary>
		/// Defaults are saveToHistory true, allowEmojiReaction false, TelriVanMessageType.None and
		/// no metadata; SendTeamsMessagesBatchAsync takes the same options with a list of
		/// aadUserIds in place of one.
		/// </summary>
		Task<bool> SendTeamsMessageAsync(int userId, string tenantId, string aadUserId, string message, bool saveToHistory = true, bool allowEmojiReaction = false,
			TelriVanMessageType messageType = TelriVanMessageType.None, Dictionary<string, string> metadata = null);
        CheckInTelriVanSettings GetCheckInTelriVanSettings(int userId);
        Task UploadThreadHuntingQueryData(int ticketId, ThreadHuntingQueryExcelData data);
        DeviceInfo[] GetUserDevices(string email);
        /// <summary>
        /// Three lookups return an email: from an Azure AD id, from an account name, or from an
        /// account name paired with orgItemId.
        /// </summary>
        string LookupEmailFromAadId(string aadId);
        string LookupEmailFromAccountName(string accountName);
        string LookupEmailFromAccountNameByOrg(int orgItemId, string accountName);
        List<BotUserLite> GetUsersInfoByUserIds(int[] userIds);
        BotUserLite GetUserDataLiteByAadId(string aadId);
        Task<bool> SendTeamsMessagesBatchAsync(int userId, string tenantId, List<string> aadUserIds, string message, bool saveToHistory = true, 
            bool allowEmojiReaction = false, TelriVanMessageType messageType = TelriVanMessageType.None, Dictionary<string, string> metadata = null);
        /// <summary>
        /// Both token issuers take an accountId and return JwtTokenResponse; they share a signature
        /// and differ by name alone.
        /// </summary>
        JwtTokenResponse IssueJwtTokenForLinkedPeerUser(int accountId);
        JwtTokenResponse IssueJwtTokenForBotAdminOrgUser(int accountId);
        List<RdsCollection> GetAccessibleRdsCollections(int accountId);
        List<CustomerOrganizationInfo> GetCustomersWithOrganizations();
        List<AIFlaggedNote> GetAIFlaggedNotesByCustomerId(int customerId);
        /// <summary>
        /// Returns a nullable int, so callers must handle a missing id.
        /// </summary>
        int? GetCustomerIdByCompanyName(string companyName);
        List<ConnectWiseCompanyCustomer> GetCustomersByConnectWiseCompany(string companyIdentifier, string companyName);
	}
}

/*
 * Declares the contract callers use to create, update and query ConnectWise tickets, notes,
 * schedules, members, opportunities, time entries and reports, and to keep per-item records such
 * as ConnectWiseIncident that are added, updated and listed by item or package id. Members come in
 * two calling styles: some return values directly, others return Task and must be awaited. Several
 * members accept or return shared types, such as ConnectWiseApiClient and
 * ConnectWiseScheduleEntry, so a result from one can feed another. Default parameter values
 * declared here are the ones applied when a member is called through this interface.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base.ConnectWise;
using TalleRex.EnterpriseServer.Base.ConnectWise.Api;
using TalleRex.EnterpriseServer.Base.ConnectWise.Api.TypeHierarchy;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Base.Connectors;
using TalleRex.EnterpriseServer.Code.ConnectWise.Api;
using TalleRex.EnterpriseServer.Code.ConnectWise.Models.CompanyTeamReport;
using TalleRex.EnterpriseServer.Code.ConnectWise.Models.OpportunitiesReport;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureBackups;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using NodaTime;
using TalleRex.EnterpriseServer.Base.Bot;
using TalleRex.EnterpriseServer.Code.ConnectWise.Services.Models;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces
{
    /// <summary>
    /// Because C# takes optional-argument defaults from the static type at the call site, calls
    /// through this interface use the defaults written here, even if an implementation declares
    /// different ones. Switching a member between synchronous and Task-returning changes every
    /// caller.
    /// </summary>
    public interface IConnectWiseController
    {
        /// <summary>
        /// Record families such as this one share a shape: Add takes the entity and returns an int,
        /// Update takes the same entity type, and Get filters by itemId. The existence check pairs
        /// that itemId with a long incidentId, while other families key on strings, Guids or ints.
        /// </summary>
        int AddConnectWiseIncident(ConnectWiseIncident connectWiseIncident);
        void UpdateConnectWiseIncident(ConnectWiseIncident connectWiseIncident);
        /// <summary>
        /// isTicketClosed is a nullable bool, so a caller can pass true, false or null. The
        /// IEnumerable return type promises only enumeration, so a caller that needs a count or
        /// indexing has to materialize the result itself.
        /// </summary>
        IEnumerable<ConnectWiseIncident> GetConnectWiseIncidents(int itemId, bool? isTicketClosed);
        bool ConnectWiseIncidentExists(int itemId, long incidentId);

        int AddConnectWiseSecurityRecommendation(ConnectWiseSecurityRecommendation connectWiseSecurityRecommendation);

        /// <summary>
        /// The ids arrive as a list of strings, which is the lookup key for this family. The text
        /// that ends this declaration also declares SyncConnectWiseCompanySiteWithDeleteLocation, a
        /// separate member that takes an itemId and a location name and returns an int.
        /// </summary>
        List<ConnectWiseSecurityRecommendation>
            GetConnectWiseSecurityRecommendations(int itemId,
                List<string> windowsDefenderRecommendationIds); int SyncConnectWiseCompanySiteWithDeleteLocation(int itemId, string locationName);

        /// <summary>
        /// Takes only ids and returns nothing. The member below takes already-resolved settings, an
        /// API client, a company and a user, so a caller of that one must have fetched all four
        /// first.
        /// </summary>
        void SyncConnectWiseContactWithDeletedUser(int itemId, int accountId);
        /// <summary>
        /// The client parameter has the same type that GetConnectWiseApiClient returns, so a caller
        /// can obtain one there and pass it in.
        /// </summary>
        void UpdateConnectWiseContactForDeletedUserInternal(ConnectWisePolicySettingsModel connectWisePolicySettings,
           ConnectWiseApiClient connectWiseApiClient, ConnectWiseApiCompany connectWiseCompany,
           OrganizationUser user);

        int AddConnectWiseRiskyUser(ConnectWiseRiskyUser connectWiseRiskyUser);

        /// <summary>
        /// This family keys on Guid values rather than strings.
        /// </summary>
        List<ConnectWiseRiskyUser>
            GetConnectWiseRiskyUsers(int itemId,
                List<Guid> riskyUserIds);

        int AddConnectWiseRiskySignIn(ConnectWiseRiskySignIn connectWiseRiskySignIn);

        List<ConnectWiseRiskySignIn>
            GetConnectWiseRiskySignIns(int itemId,
                List<string> riskySignInIds);

        int AddConnectWiseExpiringAppleCertificate(ConnectWiseExpiringAppleCertificate connectWiseExpiringAppleCertificate);

        void UpdateConnectWiseExpiringAppleCertificate(ConnectWiseExpiringAppleCertificate connectWiseExpiringAppleCertificate);

        /// <summary>
        /// Apple certificate, VPP token, global-admin and missing-user families add a nullable
        /// isTicketClosed filter next to the id list.
        /// </summary>
        List<ConnectWiseExpiringAppleCertificate>
            GetConnectWiseExpiringAppleCertificates(int itemId,
                List<string> expiringAppleCertificateIds, bool? isTicketClosed);

        int AddConnectWiseExpiringAppleVppToken(ConnectWiseExpiringAppleVppToken connectWiseExpiringAppleVppToken);

        void UpdateConnectWiseExpiringAppleVppToken(ConnectWiseExpiringAppleVppToken connectWiseExpiringAppleVppToken);
        List<ConnectWiseExpiringAppleVppToken> GetConnectWiseExpiringAppleVppTokens(int itemId,
                List<string> appleVppTokenIds, bool? isTicketClosed);

        int AddConnectWiseGlobalAdminWithoutMfa(ConnectWiseGlobalAdminWithoutMfa connectWiseGlobalAdminWithoutMfa);

        void UpdateConnectWiseGlobalAdminWithoutMfa(ConnectWiseGlobalAdminWithoutMfa connectWiseGlobalAdminWithoutMfa);

        /// <summary>
        /// This declaration ends on a line that also starts AddConnectWiseMissingO365UserTicket,
        /// which returns an int like the other Add members.
        /// </summary>
        List<ConnectWiseGlobalAdminWithoutMfa>
            GetConnectWiseGlobalAdminsWithoutMfa(int itemId,
                List<string> userIds, bool? isTicketClosed); int AddConnectWiseMissingO365UserTicket(ConnectWiseMissingO365UserTicket ticket);

        void UpdateConnectWiseMissingO365UserTicket(ConnectWiseMissingO365UserTicket ticket);
        List<ConnectWiseMissingO365UserTicket> GetConnectWiseMissingO365UserTickets(int itemId,
            List<string> azureObjectIds, bool? isTicketClosed);

        int AddConnectWiseSecurityComplianceBaselinePolicyTicket(ConnectWiseSecurityComplianceBaselinePolicyTicket connectWiseSecurityComplianceBaselinePolicyTicket);

        void UpdateConnectWiseSecurityComplianceBaselinePolicyTicket(ConnectWiseSecurityComplianceBaselinePolicyTicket connectWiseSecurityComplianceBaselinePolicyTicket);

        /// <summary>
        /// Besides the closed-ticket flag, results can be narrowed by a nullable updatedDate and a
        /// nullable SecurityComplianceBaselinePolicySetting, so null is a legal argument for all
        /// three filters.
        /// </summary>
        IEnumerable<ConnectWiseSecurityComplianceBaselinePolicyTicket>
            GetConnectWiseSecurityComplianceBaselinePolicyTickets(int itemId,
                bool? isTicketClosed, DateTime? updatedDate, SecurityComplianceBaselinePolicySetting? setting);

        /// <summary>
        /// This lookup is synchronous and returns a string, while the membership check below is
        /// asynchronous and returns Task&lt;bool&gt;.
        /// </summary>
        string GetConnectwiseMemberUsernameByEmail(string email);

        Task<bool> IsCwMember(string email);

        /// <summary>
        /// All five parameters are strings, so the compiler cannot catch swapped arguments such as
        /// subject and description. Named arguments keep the call readable. The overload below
        /// takes a single model object instead.
        /// </summary>
        int CreateTicket(
            string contactFirstName,
            string contactLastName,
            string contactEmail,
            string subject,
            string description
        );

        int CreateTicket(ConnectWiseApiCreateTicketModel ticketModel);

        List<string> GetTicketAllowedStatuses(int ticketId);

        /// <summary>
        /// Severity and impact are nullable enums, so a caller may pass null for either one
        /// alongside the priority string.
        /// </summary>
        Task UpdateTicketPriority(
            int ticketId,
            string newPriority,
            ConnectWiseApiTicketSeverity? newSeverity,
            ConnectWiseApiTicketImpact? newImpact
        );

        List<BoardTypeHierarchy> GetTicketTypes();

        /// <summary>
        /// The type is given as three strings: type, subtype and item. GetTicketTypes returns a
        /// list of BoardTypeHierarchy values, the type that describes these levels.
        /// </summary>
        Task UpdateTicketType(
            int ticketId,
            string newType,
            string newSubType,
            string newItem
        );

        Task UpdateTicketStatus(
            int ticketId,
            string newStatus
        );

        /// <summary>
        /// The budget is a double measured in hours, so fractional values such as 1.5 are accepted
        /// by the signature.
        /// </summary>
        Task UpdateTicketBudget(
            int ticketId,
            double budgetHours
        );

        Task<string> GetCompanyByDomain(string domain);

        Task UpdateTicketCompany(
            int ticketId,
            string companyIdentifier
        );

        void AddInternalNote(int ticketId, string internalNote);

        void AddResolutionNote(int ticketId, string noteText);

        /// <summary>
        /// Because emailContact defaults to false here, a call through this interface that omits it
        /// passes false.
        /// </summary>
        void AddDiscussionNote(int ticketId, string publicNote, bool emailContact = false);

        /// <summary>
        /// type defaults to null, so a call with four arguments sends null for it; the member
        /// returns Task&lt;int&gt;.
        /// </summary>
        Task<int> AddOpportunity(int ticketId, string text, string status, string stage, string type = null);

        Task<List<string>> GetOpportunityTypes();

        Task<int> CreateOpportunityAsync(CreateOpportunityOptions opportunityOptions, string companyId);

        Task<OpportunitiesReport> GetOpportunityAsync(int opportunityId);

        Task<OpportunitiesReport> TryGetOpportunityAsync(int opportunityId);

        /// <summary>
        /// This is the source of the ConnectWiseApiClient that some other members accept as an
        /// optional argument.
        /// </summary>
        ConnectWiseApiClient GetConnectWiseApiClient();

        ConnectWiseApiBoardStatusInfo GetTicketStatus(int ticketId);

        Task<ConnectWiseApiTicket> TryGetTicketAsync(int ticketId);

        ConnectWiseApiBoardStatusInfo GetStatus(int statusId, int boardId);

        /// <summary>
        /// Results map each ConnectWiseApiTicketScores value to a double. The per-owner variant
        /// below keeps the same dictionary shape.
        /// </summary>
        Task<IDictionary<ConnectWiseApiTicketScores, double>> GetTicketsCountAsync();

        Task<IDictionary<ConnectWiseApiTicketScores, double>> GetTicketsCountByUserIdAsync(string owner);

        Task<ConnectWiseTicketDashboardData> GetTicketDashboardDataAsync();

        /// <summary>
        /// Results are keyed by DayOfWeek with int counts; the member takes an int userId, not a
        /// string identifier.
        /// </summary>
        Task<IDictionary<DayOfWeek, int>> GetResolvedTicketsWeekCountAsync(int userId);

        /// <summary>
        /// startDate is a string that defaults to null, so calling with no argument passes null.
        /// </summary>
        Task<List<TicketLastUpdate>> GetAllOpenTicketIdsAsync(string startDate = null);

        Task<IDictionary<string, int>> GetOpenTicketsCountAsync();

        Task<IEnumerable<ConnectWiseTicketType>> GetOpenTicketTypesAsync();

        /// <summary>
        /// The range is given as DateTimeOffset values, so each bound carries its own UTC offset.
        /// </summary>
        Task<ConnectWiseTicketsCount> GetEmployeeTicketCountsAsync(DateTimeOffset dateFrom, DateTimeOffset dateTo);

        /// <summary>
        /// Both the API client and owner default to null, so a caller may omit either or both.
        /// </summary>
        Task<IEnumerable<ConnectWiseSystemMember>> GetSystemMembers(ConnectWiseApiClient apiClient = null, string owner = null);

        Task<IEnumerable<ConnectWiseSystemMember>> GetSystemMembersIncludedInEmployeeReportAsync(string owner = null);

        Task<IEnumerable<ConnectWiseSystemMember>> GetSystemMembersIncludedInSlaReportAsync(string owner = null);

        int AddTask(int ticketId, string text);

        /// <summary>
        /// Unlike the DateTimeOffset ranges elsewhere, this range uses DateTime, whose Kind, not an
        /// offset, says how the value relates to UTC. company defaults to null.
        /// </summary>
        Task<ConnectWiseSmileBackData> GetSmileBackData(DateTime startDate, DateTime endDate, string company = null);

        bool IsSmileBackIntegrationEnabled();

        int AddConnectWiseEmailSecurityAlert(ConnectWiseEmailSecurityAlert connectWiseEmailSecurityAlert);

        void UpdateConnectWiseEmailSecurityAlert(ConnectWiseEmailSecurityAlert connectWiseEmailSecurityAlert);

        IEnumerable<ConnectWiseEmailSecurityAlert> GetConnectWiseEmailSecurityAlerts(int itemId, bool? isTicketClosed);

        bool ConnectWiseEmailSecurityAlertExists(int itemId, string emailSecurityAlertId);

        ConnectWiseCustomerSnapshotReportInfo GetCustomerSnapshotReportInfo(DateTimeOffset startDate, DateTimeOffset endDate);

        string GetConnectWiseCompanyName(string companyId);

        Task<List<ConnectWiseApiTemplate>> GetTemplates(string boardName, string companyIdentifier);

        int AddConnectWiseDomainDkimSignature(ConnectWiseDomainDkimSignature connectWiseDomainDkimSignature);

        void UpdateConnectWiseDomainDkimSignature(ConnectWiseDomainDkimSignature connectWiseDomainDkimSignature);

        /// <summary>
        /// Domain ids are passed as IEnumerable&lt;int&gt;, so any sequence of ints can be supplied
        /// without first building a list.
        /// </summary>
        IEnumerable<ConnectWiseDomainDkimSignature> GetConnectWiseDomainsDkimSignature(int itemId, IEnumerable<int> domainIds, bool? isTicketClosed);

        Task<List<ConnectWiseApiTemplate>> GetAllTemplates();

        Task<CompanyTeamsReport> GetCompanyTeamsReport();

        /// <summary>
        /// Rows are passed as a list of string lists, one inner list per row, and the call returns
        /// Task&lt;bool&gt;. The opportunities report setter below takes the same shape.
        /// </summary>
        Task<bool> SetCompanyTeamsReport(List<List<string>> rows);

        Task<bool> SetOpportunitiesReport(List<List<string>> rows);

        Task UpdateTicketSummary(
            int ticketId,
            string newSummary
        );

        Task<IEnumerable<ConnectWiseOrganizationLocation>> GetConnectWiseOrganizationLocations(int itemId);

        Task<int> AddConnectWiseOrganizationLocation(ConnectWiseOrganizationLocation connectWiseOrganizationLocation);

        Task UpdateConnectWiseOrganizationLocation(ConnectWiseOrganizationLocation connectWiseOrganizationLocation);

        /// <summary>
        /// Removal takes both the itemId and the record id.
        /// </summary>
        Task RemoveConnectWiseOrganizationLocation(int itemId, int id);

        Task UpdateOversizedMailboxes(List<ConnectWiseOversizedMailboxEntity> connectWiseOversizedMailboxes);

        /// <summary>
        /// Takes a list of int ticket ids to compare against stored oversized-mailbox records.
        /// </summary>
        Task CleanOrphanOversizedMailboxes(List<int> cwExistingTicketIds);

        Task<List<ConnectWiseOversizedMailboxEntity>> GetOversizedMailboxeTickets();

        /// <summary>
        /// Both ticket ids are ints, so swapping them compiles without complaint. The merge call
        /// below has the same risk with primary and secondary.
        /// </summary>
        Task CreateParentChildRelationship(int parentTicketId, int childTicketId);

        Task MergeTickets(int primaryTicketId, int secondaryTicketId);

        /// <summary>
        /// The document is passed as raw bytes plus a file name and content type. The client
        /// defaults to null, so a caller may omit it.
        /// </summary>
        Task<int> UploadDocument(int ticketId, byte[] document, string fileName, string contentType, ConnectWiseApiClient client = null);

        /// <summary>
        /// Returns a list of ConnectWiseScheduleEntry, the same type that GetTicketScheduleEntries
        /// returns for a ticket.
        /// </summary>
        Task<List<ConnectWiseScheduleEntry>> RemoveUpcomingTicketScheduleEntries(int ticketId);

        List<ConnectWiseBoard> GetBoards();

        Task UpdateTicketBoard(int ticketId, int boardId);

        Task<ConnectWiseSystemMember> GetSystemMemberByExchangeAccountId(int exchangeAccountId);

        /// <summary>
        /// The return type is Task&lt;int?&gt;, so a caller must handle a null account id.
        /// </summary>
        Task<int?> GetAccountIdBySystemMember(string identifier);

        Task UpdateTicketOwner(
          int ticketId,
          string ownerIdentifier
        );

        /// <summary>
        /// Takes two board-id lists, one for boards to restrict and one for boards to allow, plus
        /// the owner identifiers. Counts come back in a dictionary keyed by string.
        /// </summary>
        Task<IDictionary<string, int>> GetConnectwiseMembersOpenedTicketsCount(List<string> ownerIdentifiersIds, List<int> boardsToRestrict, List<int> boardsToAllow);

        Task<IDictionary<string, int>> GetTicketCountsForMembersByContactEmail(List<string> ownerIdentifiersIds, string contactEmail);

        ConnectWiseSystemMember GetSystemMemberByIdentifier(string identifier);

        ConnectWiseSystemMember GetSystemMemberByEmail(string email);

        /// <summary>
        /// The DNS server, email security, missing-record and DMARC families filter by packageId
        /// instead of itemId, and all their members return Task.
        /// </summary>
        Task<int> AddConnectWiseDomainIncorrectDnsServers(ConnectWiseDomainIncorrectDnsServers connectWiseDomainIncorrectDnsServers);

        Task UpdateConnectWiseDomainIncorrectDnsServers(ConnectWiseDomainIncorrectDnsServers connectWiseDomainIncorrectDnsServers);

        Task<IEnumerable<ConnectWiseDomainIncorrectDnsServers>> GetConnectWiseDomainsIncorrectDnsServers(int packageId, bool? isTicketClosed);

        Task<int> AddConnectWiseDomainEmailSecurityConfiguration(ConnectWiseDomainEmailSecurityConfig connectWiseDomainNoConnector);

        Task UpdateConnectWiseDomainEmailSecurityConfig(ConnectWiseDomainEmailSecurityConfig connectWiseDomainNoConnector);

        Task<IEnumerable<ConnectWiseDomainEmailSecurityConfig>> GetConnectWiseDomainsEmailSecurityConfig(int packageId, bool? isTicketClosed);

        Task<IEnumerable<CwScheduleEntry>> GetSchedules(string user, DateTimeOffset startDate, DateTimeOffset endDate);

        Task<CwScheduleEntry> GetNextFreeSchedule(string user);

        Task<IEnumerable<CwScheduleEntry>> GetDailySchedules(string user, DateTime day);

        Task<IEnumerable<CwScheduleEntry>> GetNextFreeScheduleIntervals(string user);

        Task<bool> IsUserWorkingDay(string userIdentifier, DateTime date);

        /// <summary>
        /// The result is a named tuple, so callers can read Start and End as TimeSpan values by
        /// name.
        /// </summary>
        Task<(TimeSpan Start, TimeSpan End)> GetUserWorkingHoursAsync(string userIdentifier, DateTime date);

        Task<IList<ConnectWiseApiTicket>> GetOpenedTicketsForMemberByContactEmail(
            string ownerIdentifier,
            string contactEmail
        );

        Task<IEnumerable<CwScheduleEntry>> GetSchedulesByType(string user, string type, DateTimeOffset startDate, DateTimeOffset endDate);

        /// <summary>
        /// forceAdd defaults to false, so a call that omits it passes false.
        /// </summary>
        Task<CwScheduleEntry> AddSchedule(CwScheduleEntry schedule, bool forceAdd = false);

        Task DeleteSchedule(int id);

        Task<List<ConnectWiseScheduleEntry>> GetTicketScheduleEntries(int ticketId);

        Task<int> AddConnectWiseDomainRecordsDoesNotExist(ConnectWiseDomainRecordsDoesNotExist connectWiseDomainRecordsDoesNotExist);

        Task UpdateConnectWiseDomainRecordsDoesNotExist(ConnectWiseDomainRecordsDoesNotExist connectWiseDomainRecordsDoesNotExist);

        /// <summary>
        /// This query also takes a ConnectWiseDomainRecordsDoesNotExistType value, so one record
        /// family serves more than one record type.
        /// </summary>
        Task<IEnumerable<ConnectWiseDomainRecordsDoesNotExist>> GetConnectWiseDomainsRecordsDoesNotExist(int packageId, ConnectWiseDomainRecordsDoesNotExistType type, bool? isTicketClosed);

        Task<int> AddConnectWiseDomaineDomainNonCompliantDmarcRecord(ConnectWiseDomainNonCompliantDmarcRecord connectWiseDomainNonCompliantDmarcRecord);

        Task UpdateConnectWiseDomainNonCompliantDmarcRecord(ConnectWiseDomainNonCompliantDmarcRecord connectWiseDomainNonCompliantDmarcRecord);

        Task<IEnumerable<ConnectWiseDomainNonCompliantDmarcRecord>> GetConnectWiseDomainNonCompliantDmarcRecords(int packageId, bool? isTicketClosed);

        /// <summary>
        /// A synchronous lookup by domainId that returns a single record rather than a sequence.
        /// </summary>
        ConnectWiseDomainNonCompliantDmarcRecord GetConnectWiseDomainNonCompliantDmarcRecordsOpenTicket(int domainId);

        void UpdateTicketContactToCompanyDefault(int ticketId, string companyIdentifier);

        void UpdateTicketContact(int ticketId, string contactEmail);

        Task<int> AddScheduleToTicketByMemberIdentifier(int ticketId, string memberIdentifier, string scheduleName, DateTimeOffset startDate, DateTimeOffset endDate);

        /// <summary>
        /// scheduleName defaults to null, so a caller can move an entry by passing only its id and
        /// the two times.
        /// </summary>
        Task MoveScheduleEntry(int scheduleId, DateTimeOffset startDate, DateTimeOffset endDate, string scheduleName = null);

        Task AddScheduleToTicket(int ticketId, string contactEmail, string scheduleName);

        ConnectWiseApiCompany GetConnectWiseCompany(string companyId);

        List<ConnectWiseCompanyReference> GetConnectWiseCompanies();

        /// <summary>
        /// Omitted arguments take the defaults written here: 120 for bufferTimeBetweenAppointments,
        /// 15 for sizeOfAppointmentSlots, 14 for maxDaysToSchedule, 20 for count, and 0 for both
        /// maxAppointmentsPerDayPercent and blockLengthMinutes.
        /// </summary>
        Task<IEnumerable<CwScheduleEntry>> GetNextFreeScheduleIntervalsTimeZoneAware(string user, int bufferTimeBetweenAppointments = 120, int sizeOfAppointmentSlots = 15, int maxDaysToSchedule = 14, int count = 20, int maxAppointmentsPerDayPercent = 0, int blockLengthMinutes = 0);

        Task<IEnumerable<ConnectWiseApiTicketTimeEntry>> GetTimeEntriesByUserPrincipalName(string userEmail, DateTimeOffset startDate, DateTimeOffset endDate);

        Task<IEnumerable<ConnectWiseApiTicketAuditEntry>> GetTicketAuditTrail(int ticketId);

        Task DeleteTicketTask(int ticketId, int taskId);

        Task RemoveTicketTasks(int ticketId);

        /// <summary>
        /// checkCalendarConflicts defaults to true, so a call with two arguments passes true.
        /// </summary>
        Task<MemberAvailabilityResult> FilterNotAvailableMembers(
            IEnumerable<string> availableMemberIds,
            DateTime checkDateTime,
            bool checkCalendarConflicts = true);

        Task<IList<int>> GetMergedChildTicketsIds(int ticketId);

        /// <summary>
        /// Both optional parameters default to null. hoursDeduct is a nullable double, so null and
        /// 0 are distinct values a caller can pass.
        /// </summary>
        Task<int> AddTimeEntryWithChargeCode(
            string memberIdentifier,
            string chargeCode,
            string workType,
            DateTimeOffset timeStart,
            DateTimeOffset timeEnd,
            string notes = null,
            double? hoursDeduct = null
        );

        Task DeleteTimeEntry(int timeEntryId);

        Task<int> AddTimeEntry(
            string memberIdentifier,
            int ticketId,
            string workType,
            DateTimeOffset timeStart,
            DateTimeOffset timeEnd,
            string notes = null
        );

        Task<CustomerCwCompanyRef> GetCustomerCompanyForOrgAsync(int orgItemId);

        Task<ConnectWiseOrganizationTicketText> GetOrganizationTicketTextAsync(int orgItemId, int ticketId);

        /// <summary>
        /// Takes a single DeviceDiagnosisTicketRequest and returns a DeviceDiagnosisTicketOutcome,
        /// unlike the tuple-returning member below.
        /// </summary>
        Task<DeviceDiagnosisTicketOutcome> EnsureDeviceDiagnosisTicketAsync(
            DeviceDiagnosisTicketRequest request);

        /// <summary>
        /// Returns a named tuple with a nullable TicketId, a Reappeared flag and an Outcome string.
        /// A caller has to check TicketId for null before using it.
        /// </summary>
        Task<(int? TicketId, bool Reappeared, string Outcome)> CreateDeviceProblemTicketAsync(
            int orgItemId, int deviceId, string summary, string description,
            string repeatNote, string contactEmail);

        Task NoteDeviceDiagnosisExclusionAsync(int deviceId, string exclusionDescription);

        /// <summary>
        /// The refresh flag is a plain bool with no default, so every caller states it.
        /// </summary>
        Task<List<DeviceTicketInfo>> GetDeviceTicketsAsync(int deviceId, bool refresh);

        Task<int> RefreshOpenDeviceDiagnosisTicketsAsync(int maxTickets);

        /// <summary>
        /// Emails are passed as a sequence, and the result is a nullable int.
        /// </summary>
        Task<int?> FindCustomerContactIdByEmailsAsync(string companyIdentifier, IEnumerable<string> emails);

        Task<List<ConnectWiseApiTicket>> GetCustomerTicketsAsync(int companyId, int contactId);

        /// <summary>
        /// The paged query and the count below take the same companyId, contactId, bucket and
        /// search arguments. A caller that builds page links should pass identical filters to both
        /// so the total matches the pages.
        /// </summary>
        Task<ConnectWiseApiTicketsPage> GetCustomerTicketsPagedAsync(
            int companyId, int contactId, string bucket, string search, int page, int pageSize);

        Task<int> GetCustomerTicketsCountAsync(int companyId, int contactId, string bucket, string search);

        ConnectWiseApiCustomerTicketTaxonomy GetCustomerTicketTaxonomy();

        Task<List<ConnectWiseApiUpcomingSchedule>> GetCustomerUpcomingSchedulesAsync(int companyId, int contactId, int take);

        /// <summary>
        /// The customer-ticket members pass ticketId, companyId, contactId, companyIdentifier and
        /// contactEmail in this order. The compiler separates ints from strings but cannot tell
        /// companyId from contactId, or companyIdentifier from contactEmail, if they are swapped.
        /// </summary>
        Task<ConnectWiseApiCustomerTicket> GetCustomerTicketAsync(
            int ticketId, int companyId, int contactId, string companyIdentifier, string contactEmail);

        Task<ConnectWiseApiCustomerTicketsMetadata> GetCustomerTicketsMetadataAsync();

        List<ConnectWiseApiBoardStatus> GetBoardStatusesDetailed(int boardId);

        Task<List<ConnectWiseApiServicePriority>> GetServicePrioritiesAsync();

        /// <summary>
        /// Creation takes the same company and contact arguments plus a summary, description, board
        /// name and CustomerTicketPriority, and returns Task&lt;int&gt;.
        /// </summary>
        Task<int> CreateCustomerTicketAsync(
            int companyId, int contactId, string companyIdentifier, string contactEmail,
            string summary, string description, string board, CustomerTicketPriority priority);

        Task AddCustomerDiscussionNoteAsync(
            int ticketId, int companyId, int contactId, string companyIdentifier,
            string contactEmail, string body);

        Task CloseCustomerTicketAsync(
            int ticketId, int companyId, int contactId, string companyIdentifier,
            string contactEmail);

        Task ClearCustomerScheduleAsync(
            int ticketId, int companyId, int contactId, string companyIdentifier,
            string contactEmail);

        Task EscalateCustomerTicketAsync(
            int ticketId, int companyId, int contactId, string companyIdentifier,
            string contactEmail, string reason, string urgency);

        /// <summary>
        /// Unlike the customer variant above, this escalation takes a nullable contactId and no
        /// company arguments.
        /// </summary>
        Task EscalateTicketAsync(int ticketId, int? contactId, string reason, string urgency);

        Task<int> UploadCustomerTicketAttachmentAsync(
            int ticketId, int companyId, int contactId, string companyIdentifier,
            string contactEmail, byte[] data, string fileName, string contentType);

        Task<List<ConnectWiseApiDocumentInfo>> GetCustomerTicketDocumentsAsync(
            int ticketId, int companyId, int contactId, string companyIdentifier,
            string contactEmail);

        Task<ConnectWiseApiDocumentDownload> DownloadCustomerTicketAttachmentAsync(
            int ticketId, int companyId, int contactId, string companyIdentifier,
            string contactEmail, int docId);

        /// <summary>
        /// These three Ensure members each take an orgItemId; this one also takes a
        /// BackupFailureCategory and a sequence of BackupReportFailureItem values.
        /// </summary>
        Task EnsureBackupFailureTicketAsync(
            int orgItemId,
            BackupFailureCategory category,
            IEnumerable<BackupReportFailureItem> failedItems);

        Task EnsureConnectorAuthFailureTicketAsync(
            int orgItemId, IEnumerable<ConnectorAuthFailure> failures);

        /// <summary>
        /// Takes a single M365BackupRegressionReport for the organization rather than a sequence of
        /// items.
        /// </summary>
        Task EnsureM365BackupProtectionTicketAsync(
            int orgItemId, M365BackupRegressionReport report);

        /// <summary>A timed schedule entry on a member's calendar (PtoService).</summary>
        Task<CwScheduleEntry> CreateCwScheduleEntry(string member, DateTimeOffset registerOn, int seconds, string note = null);
    }
}

/*
 * Exposes ConnectWise-related operations as POST actions and forwards almost all of them to
 * injected services. IConnectWiseController handles members, tickets, schedules, customer tickets
 * and SmileBack data. IAzureIndexConnector serves indexed SLA, service-watch and sentiment
 * queries, ICheckInService adds time-entry details to members, and IExchangeServerController
 * builds and reads Excel workbooks. Actions scoped to one user first resolve the peer user id
 * through IUserController to a linked account and then to a ConnectWise member. Private static
 * mappers turn index ticket records into response shapes, computing average lag and ticket age
 * along the way. No state is shared between actions beyond the injected services, and no action
 * needs another to run first.
 */
using DocumentFormat.OpenXml.Spreadsheet;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using TalleRex.Base.Access;
using TalleRex.Base.MvcWebApi.Attributes;
using TalleRex.EnterpriseServer.Base.CheckIn;
using TalleRex.EnterpriseServer.Base.ConnectWise;
using TalleRex.EnterpriseServer.Base.ConnectWise.Api;
using TalleRex.EnterpriseServer.Base.Users.PeerRoles;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.ConnectWise.Api;
using TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces;
using TalleRex.EnterpriseServer.Code.ConnectWise.Models.Ticket;
using TalleRex.EnterpriseServer.Code.ConnectWise.Services.Models;
using TalleRex.EnterpriseServer.Code.CheckIn;
using TalleRex.EnterpriseServer.Code.ExchangeServer;
using TalleRex.EnterpriseServer.Code.System;
using TalleRex.EnterpriseServer.Code.Users;
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.ParameterAttributes;
using ApiException = Microsoft.Kiota.Abstractions.ApiException;
using EscrowTicketIndex = TalleRex.EnterpriseServer.Code.ConnectWise.Models.Ticket.TicketIndex;

namespace TalleRex.EnterpriseServer.Controllers
{
    /// <summary>
    /// Every action is an HTTP POST routed as controller/action, and the class-level Authorize
    /// attribute applies to all of them. Each action also carries its own Access or
    /// UnrestrictedAccess attribute, so a new action needs one of these added alongside the
    /// existing pattern.
    /// </summary>
    [Authorize]
    [Route("[controller]/[action]")]
    public class esConnectWiseController : ControllerBase
    {
        private readonly IConnectWisePolicy _connectWisePolicy;
        private readonly IConnectWiseController _connectWiseController;
        private readonly ISystemController _systemController;
        private readonly IAzureIndexConnector _azureIndexConnector;
        private readonly IUserController _userController;
        private readonly IExchangeServerController _exchangeServerController;
        private readonly ICheckInService _checkInService;
        private readonly ISentimentReportService _sentimentReportService;
        /// <summary>
        /// Only IsCwMember reads this, to get the current user id and the administrator flag.
        /// </summary>
        private readonly SecurityContext _securityContext;

        public esConnectWiseController(IConnectWisePolicy connectWisePolicy,
            IConnectWiseController connectWiseController,
            IAzureIndexConnector azureIndexConnector,
            IUserController userController,
            IExchangeServerController exchangeServerController,
            ICheckInService checkInService,
            ISystemController systemController,
            ISentimentReportService sentimentReportService,
            SecurityContext securityContext)
        {
            // The constructor only stores the injected services; nothing is called until an action
            // runs.
            _securityContext = securityContext;
            _connectWisePolicy = connectWisePolicy;
            _connectWiseController = connectWiseController;
            _azureIndexConnector = azureIndexConnector;
            _userController = userController;
            _exchangeServerController = exchangeServerController;
            _checkInService = checkInService;
            _systemController = systemController;
            _sentimentReportService = sentimentReportService;
        }

        [HttpPost]
        [UnrestrictedAccess("UI visibility check only")]
        public async Task<bool> IsCwMember(string email)
        {
            // The caller's own email is looked up so that a non-administrator can be limited to
            // checking their own address. A user that is not found yields null here.
            var currentEmail = _userController.GetUser(_securityContext.User.UserId)?.Email;

            // A non-administrator asking about any other address gets false rather than an error,
            // so the response cannot tell "not a member" apart from "not allowed". The comparison
            // ignores letter case, so addresses that differ only in case count as the same.
            if (!_securityContext.IsAdministrator
                && !string.Equals(email, currentEmail, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            return await _connectWiseController.IsCwMember(email);
        }

        [HttpPost]
        [UnrestrictedAccess("Only enabling check")]
        [AiExposed]
        public bool IsConnectWiseIntegrationEnabled()
        {
            return _connectWisePolicy.IsConnectWiseIntegrationEnabled();
        }

        [HttpPost]
        [Access(PeerPerm.ConnectWiseModuleAccess, RoleAccessType.Read)]
        [AiExposed]
        public async Task<IDictionary<ConnectWiseApiTicketScores, double>> GetTicketsCount()
        {
            // The service's dictionary is returned unchanged.
            var result = await _connectWiseController.GetTicketsCountAsync();

            return result;
        }

        [HttpPost]
        [Access(PeerPerm.ConnectWiseModuleAccess, RoleAccessType.Read)]
        [AiExposed]
        public async Task<IDictionary<ConnectWiseApiTicketScores, double>> GetTicketsCountByUserId([UserId] int userId)
        {
            // Resolution takes two steps. The peer user id becomes a linked organization account,
            // and that account's AccountId then finds the ConnectWise member. A miss at either
            // step throws ApiException with the message "NotBoundAccount" instead of returning an
            // empty dictionary.
            var userAccount = _userController.GetLinkedOrgUserByPeerId(userId, true)
                              ?? throw new ApiException("NotBoundAccount");

            var systemMember = await _connectWiseController.GetSystemMemberByExchangeAccountId(userAccount.AccountId)
                               ?? throw new ApiException("NotBoundAccount");

            // The count query is keyed by the member's Identifier, not by the peer user id.
            return await _connectWiseController.GetTicketsCountByUserIdAsync(systemMember.Identifier);
        }

        [HttpPost]
        [Access(PeerPerm.ConnectWiseModuleAccess, RoleAccessType.Read)]
        [AiExposed]
        public async Task<IDictionary<string, int>> GetTicketsCountByClients()
        {
            return await _connectWiseController.GetOpenTicketsCountAsync();
        }

        [HttpPost]
        [Access(PeerPerm.ConnectWiseModuleAccess, RoleAccessType.Read)]
        [AiExposed]
        public async Task<IDictionary<DayOfWeek, int>> GetResolvedTicketsWeekCount([UserId] int userId)
        {
            // Unlike GetTicketsCountByUserId, the peer user id goes straight to the service
            // without being resolved to a ConnectWise member here.
            return await _connectWiseController.GetResolvedTicketsWeekCountAsync(userId);
        }

        [HttpPost]
        [Access(PeerPerm.ConnectWiseModuleAccess, RoleAccessType.Read)]
        [AiExposed]
        public async Task<IEnumerable<ConnectWiseTicketType>> GetOpenTicketTypes()
        {
            return await _connectWiseController.GetOpenTicketTypesAsync();
        }

        [HttpPost]
        [Access(PeerPerm.ConnectWiseModuleAccess, RoleAccessType.Read)]
        [AiExposed]
        public async Task<ConnectWiseApiTicketTinyPaged> GetSlaTicketDetails(
            int page,
            int pageSize,
            string owner,
            string type,
            IList<int> ticketIds = null,
            DateTime? dateFrom = null,
            DateTime? dateTo = null)
        {
            // All filters are passed on unchanged, including a null ticketIds list and null dates.
            // CancellationToken.None is never cancelled, so this query is not tied to the request
            // being aborted.
            var (tickets, total) = await _azureIndexConnector.GetSlaTicketDetailsAsync(
                page,
                pageSize,
                owner,
                type,
                ticketIds,
                dateFrom,
                dateTo,
                CancellationToken.None);

            // A null ticket list becomes an empty Items list, and null elements map to null
            // through MapToTicketTiny. TotalCount becomes 0 when the long total is null or outside
            // int range, so in that case a caller can receive items together with a count of 0.
            var result = new ConnectWiseApiTicketTinyPaged
            {
                Items = tickets?.Select(MapToTicketTiny).ToList() ?? new List<ConnectWiseApiTicketTiny>(),
                TotalCount = ConvertLongToInt(total)
            };

            return result;
        }

        [HttpPost]
        [Access(PeerPerm.ConnectWiseModuleAccess, RoleAccessType.Read)]
        [AiExposed]
        public async Task<IDictionary<ConnectWiseApiSlaScores, string>> GetSlaValues()
        {
            return await _azureIndexConnector.GetSlaValuesAsync(CancellationToken.None);
        }

        [HttpPost]
        [Access(PeerPerm.ConnectWiseModuleAccess, RoleAccessType.Read)]
        [AiExposed]
        public async Task<ServiceWatchData> GetServiceWatchData(
            DateTime from,
            DateTime to,
            int followUpThreshold = 3,
            int oldTicketAgeDays = 14)
        {
            // When callers omit them, the thresholds default to 3 follow-ups and 14 days.
            var thresholds = new ServiceWatchThresholds
            {
                FollowUpThreshold = followUpThreshold,
                OldTicketAgeDays = oldTicketAgeDays
            };
            // Both bounds are relabelled as UTC by PinUtc before the query, so a client value is
            // read as UTC whatever its Kind.
            return await _azureIndexConnector.GetServiceWatchDataAsync(PinUtc(from), PinUtc(to), thresholds, CancellationToken.None);
        }

        [HttpPost]
        [Access(PeerPerm.ConnectWiseModuleAccess, RoleAccessType.Read)]
        [AiExposed]
        public async Task<ServiceWatchTicketPaged> GetServiceWatchMissedDetails(
            DateTime from,
            DateTime to,
            int page,
            int pageSize,
            string owner = null,
            int followUpThreshold = 3,
            int oldTicketAgeDays = 14)
        {
            // The three detail actions differ only in the metric they pass. They use the same
            // threshold defaults as GetServiceWatchData.
            return await GetServiceWatchDetails(ServiceWatchDetailMetric.Missed, from, to, page, pageSize, owner, followUpThreshold, oldTicketAgeDays);
        }

        [HttpPost]
        [Access(PeerPerm.ConnectWiseModuleAccess, RoleAccessType.Read)]
        [AiExposed]
        public async Task<ServiceWatchTicketPaged> GetServiceWatchFollowUpsDetails(
            DateTime from,
            DateTime to,
            int page,
            int pageSize,
            string owner = null,
            int followUpThreshold = 3,
            int oldTicketAgeDays = 14)
        {
            return await GetServiceWatchDetails(ServiceWatchDetailMetric.FollowUps, from, to, page, pageSize, owner, followUpThreshold, oldTicketAgeDays);
        }

        [HttpPost]
        [Access(PeerPerm.ConnectWiseModuleAccess, RoleAccessType.Read)]
        [AiExposed]
        public async Task<ServiceWatchTicketPaged> GetServiceWatchOldTicketsDetails(
            DateTime from,
            DateTime to,
            int page,
            int pageSize,
            string owner = null,
            int followUpThreshold = 3,
            int oldTicketAgeDays = 14)
        {
            return await GetServiceWatchDetails(ServiceWatchDetailMetric.OldTickets, from, to, page, pageSize, owner, followUpThreshold, oldTicketAgeDays);
        }

        /// <summary>
        /// This helper is shared by the Missed, FollowUps and OldTickets detail actions. It runs
        /// one paged query for the chosen metric and maps each result to a ServiceWatchTicket.
        /// </summary>
        private async Task<ServiceWatchTicketPaged> GetServiceWatchDetails(
            ServiceWatchDetailMetric metric,
            DateTime from,
            DateTime to,
            int page,
            int pageSize,
            string owner,
            int followUpThreshold,
            int oldTicketAgeDays)
        {
            var thresholds = new ServiceWatchThresholds
            {
                FollowUpThreshold = followUpThreshold,
                OldTicketAgeDays = oldTicketAgeDays
            };

            // Both thresholds go to the connector for every metric. Locally, only OldTicketAgeDays
            // is reused, for the age flag.
            var (tickets, total) = await _azureIndexConnector.GetServiceWatchTicketDetailsAsync(
                metric,
                page,
                pageSize,
                owner,
                PinUtc(from),
                PinUtc(to),
                thresholds,
                CancellationToken.None);
            // The reference time is taken once, after the query, so every ticket on the page is
            // aged against the same instant.
            var now = DateTimeOffset.UtcNow;
            // Only the OldTickets metric supplies a reference time. For Missed and FollowUps,
            // every item therefore has a null AgeDays and IsExceeded false. TotalCount is passed
            // through exactly as the connector returned it.
            return new ServiceWatchTicketPaged
            {
                Items = tickets.Select(t => MapToServiceWatchTicket(t,
                    metric == ServiceWatchDetailMetric.OldTickets ? now : (DateTimeOffset?)null,
                    thresholds.OldTicketAgeDays)).ToList(),
                TotalCount = total
            };
        }

        /// <summary>
        /// SpecifyKind changes only the Kind label and never shifts the clock. A Local value of
        /// 09:00 becomes 09:00 with a zero offset rather than being converted, and an Unspecified
        /// value is treated the same way.
        /// </summary>
        private static DateTimeOffset PinUtc(DateTime dt) => new(DateTime.SpecifyKind(dt, DateTimeKind.Utc));

        /// <summary>
        /// Mapping a null record returns null. The other fields are copied, with nested names read
        /// null-safely so a missing priority, status, contact, company or board gives a null field.
        /// </summary>
        private static ServiceWatchTicket MapToServiceWatchTicket(
            EscrowTicketIndex ticket,
            DateTimeOffset? ageAsOf,
            int oldTicketAgeDays)
        {
            if (ticket == null)
                return null;

            int? ageDays = null;
            var isExceeded = false;

            // Age is computed only when a reference time is given and DateEntered parses with the
            // invariant culture. An unparseable or null string leaves AgeDays null and IsExceeded
            // false. With DateTimeStyles.None, a string that carries no offset is read in the
            // server's local offset.
            if (ageAsOf.HasValue &&
                DateTimeOffset.TryParse(ticket.DateEntered, CultureInfo.InvariantCulture,
                    DateTimeStyles.None, out var entered))
            {
                var diff = ageAsOf.Value - entered;
                // The cast truncates toward zero. For example, 20 days and 6 hours gives a
                // TotalDays of 20.25 and an AgeDays of 20.
                ageDays = (int)diff.TotalDays;
                // The comparison is strict, so exactly 14.0 days with the default threshold is not
                // exceeded. At 14.9 days, AgeDays shows 14 while IsExceeded is already true.
                isExceeded = diff.TotalDays > oldTicketAgeDays;
            }

            // DateEntered is copied as the original string, not as the parsed value.
            return new ServiceWatchTicket
            {
                TicketId = ticket.Id,
                Summary = ticket.Summary,
                Priority = ticket.Priority?.Name,
                Status = ticket.Status?.Name,
                Contact = ticket.Contact?.Name,
                Company = ticket.Company?.Name,
                Board = ticket.Board?.Name,
                DateEntered = ticket.DateEntered,
                AgeDays = ageDays,
                IsExceeded = isExceeded
            };
        }

        [HttpPost]
        [Access(PeerPerm.ConnectWiseModuleAccess, RoleAccessType.Read)]
        [AiExposed]
        public async Task<IDictionary<ConnectWiseApiSlaScores, string>> GetSlaValuesByUserId([UserId] int userId)
        {
            // The resolution and "NotBoundAccount" failures are the same as in
            // GetTicketsCountByUserId. The SLA values then come from the index connector, keyed by
            // the member's Identifier.
            var userAccount = _userController.GetLinkedOrgUserByPeerId(userId, true)
                              ?? throw new ApiException("NotBoundAccount");

            var systemMember = await _connectWiseController.GetSystemMemberByExchangeAccountId(userAccount.AccountId)
                               ?? throw new ApiException("NotBoundAccount");

            var result = await _azureIndexConnector.GetSlaValuesByUserIdAsync(systemMember.Identifier, CancellationToken.None);

            return result;
        }

        [HttpPost]
        [Access(PeerPerm.ConnectWiseModuleAccess, RoleAccessType.Read)]
        [AiExposed]
        public async Task<IEnumerable<ConnectWiseSystemMember>> GetSystemMembersIncludedInEmployeeReport()
        {
            return await _connectWiseController.GetSystemMembersIncludedInEmployeeReportAsync();
        }

        [HttpPost]
        [Access(PeerPerm.ConnectWiseModuleAccess, RoleAccessType.Read)]
        [AiExposed]
        public async Task<ConnectWiseSystemMember> GetSystemMemberByExchangeAccountId([ExchangeAccountIdAttribute] int exchangeAccountId)
        {
            // Whatever the service returns, including null when no member matches, is passed
            // straight back.
            return await _connectWiseController.GetSystemMemberByExchangeAccountId(exchangeAccountId);
        }

        [HttpPost]
        [Access(PeerPerm.ConnectWiseModuleAccess, RoleAccessType.Read)]
        [AiExposed]
        public async Task<IList<int>> GetMergedChildTicketsIds(int ticketId)
        {
            var result = await _connectWiseController.GetMergedChildTicketsIds(ticketId);

            return result;
        }

        [HttpPost]
        [Access(PeerPerm.ConnectWiseModuleAccess, RoleAccessType.Read)]
        [AiExposed]
        public async Task<IEnumerable<ConnectWiseSystemMember>> GetSystemMembersWithTicketDetails(
            DateTime? dateFrom,
            DateTime? dateTo,
            string owner = null)
        {
            // Both dates are required even though their types are nullable. A missing one throws
            // ArgumentNullException before any member is fetched.
            if (!dateFrom.HasValue)
                throw new ArgumentNullException(nameof(dateFrom));

            if (!dateTo.HasValue)
                throw new ArgumentNullException(nameof(dateTo));

            // The owner filter goes to both the member fetch and the ticket-count update. UpdateUR
            // does not receive it.
            var members = await _connectWiseController.GetSystemMembersIncludedInSlaReportAsync(owner);

            // The same member objects pass through both update calls in this order and are then
            // returned themselves. Whatever those calls set on the members is what the caller
            // sees.
            await _checkInService.UpdateTicketCounts(members, dateFrom.Value, dateTo.Value, owner);

            await _checkInService.UpdateUR(members, dateFrom.Value, dateTo.Value);

            // Sorting by Identifier happens after enrichment, so the service's own order is not
            // relied on.
            return members.OrderBy(x => x.Identifier);
        }

        [HttpPost]
        [Access(PeerPerm.ConnectWiseModuleAccess, RoleAccessType.Read)]
        [AiExposed]
        public async Task<IEnumerable<ConnectWiseSystemMemberWithCheckInDetails>> GetSystemMembersWithCheckInDetails(
            DateTime? dateFrom,
            DateTime? dateTo)
        {
            var result = new List<ConnectWiseSystemMemberWithCheckInDetails>();

            var members = await _connectWiseController.GetSystemMembersIncludedInEmployeeReportAsync();

            // A null or empty member set returns an empty list without fetching any time entries.
            if (members?.Any() == true)
            {
                // Entries for the whole period are fetched once and then looked up per member,
                // rather than queried member by member. dateFrom and dateTo may be null here and
                // are passed on as they are.
                var timeEntriesByEmail = await _checkInService.GetTotalTimeEntriesByPeriod(dateFrom, dateTo);

                foreach (var cwMember in members.OrderBy(x => x.Identifier))
                {
                    // A null dictionary from the service is replaced with an empty one, which in
                    // effect happens on the first iteration only, so the lookup below never runs
                    // on null.
                    timeEntriesByEmail ??= new Dictionary<string, List<TimeEntry>>();

                    // The key is the member's email lowercased with the invariant culture, so a
                    // match needs the dictionary to hold lowercased keys. A member with no entry
                    // gets a null list, and that null is what GetStatus, GetLunchTime and
                    // GetTickets receive.
                    timeEntriesByEmail
                        .TryGetValue(cwMember.Email.ToLowerInvariant(), out var cwMemberTimeEntries);

                    result.Add(new ConnectWiseSystemMemberWithCheckInDetails
                    {
                        Identifier = cwMember.Identifier,
                        Email = cwMember.Email,
                        FirstName = cwMember.FirstName,
                        LastName = cwMember.LastName,
                        CheckInStatus = _checkInService.GetStatus(cwMemberTimeEntries),
                        LunchTime = _checkInService.GetLunchTime(cwMemberTimeEntries),
                        Tickets = _checkInService.GetTickets(cwMemberTimeEntries)
                    });
                }
            }

            return result;
        }

        [HttpPost]
        [Access(PeerPerm.ConnectWiseModuleAccess, RoleAccessType.Read)]
        [Access(PeerPerm.OrganizationStandardUserAccessEditMemberDetails, RoleAccessType.Read)]
        [AiExposed]
        public async Task<IEnumerable<ConnectWiseSystemMember>> GetAllSystemMembersLight()
        {
            // Members are sorted by Identifier here instead of relying on the service's order.
            var members = await _connectWiseController.GetSystemMembers();
            return members.OrderBy(x => x.Identifier);
        }

        [HttpPost]
        [Access(PeerPerm.ConnectWiseModuleAccess, RoleAccessType.Read)]
        [AiExposed]
        public List<ConnectWiseApiBoardStatus> GetBoardStatusesDetailed(int boardId)
        {
            return _connectWiseController.GetBoardStatusesDetailed(boardId);
        }

        [HttpPost]
        [Access(PeerPerm.ConnectWiseModuleAccess, RoleAccessType.Read)]
        [AiExposed]
        public Task<List<ConnectWiseApiServicePriority>> GetServicePriorities()
        {
            return _connectWiseController.GetServicePrioritiesAsync();
        }

        [HttpPost]
        [Access(PeerPerm.ConnectWiseModuleAccess, RoleAccessType.Read)]
        [AiExposed]
        public IEnumerable<ConnectWiseBoard> GetBoards()
        {
            return _connectWiseController.GetBoards();
        }

        [HttpPost]
        [Access(PeerPerm.ConnectWiseModuleAccess, RoleAccessType.Read)]
        [AiExposed]
        public IEnumerable<ConnectWiseCompanyReference> GetCompanies()
        {
            return _connectWiseController.GetConnectWiseCompanies();
        }

        [HttpPost]
        [Access(PeerPerm.ConnectWiseModuleAccess, RoleAccessType.Read)]
        [AiExposed]
        public async Task<ConnectWiseSmileBackData> GetSmileBackData(
            DateTime startDate,
            DateTime endDate,
            string company = null)
        {
            // A null company is forwarded as null, which is the parameter's default.
            return await _connectWiseController.GetSmileBackData(startDate, endDate, company);
        }

        [HttpPost]
        [Access(PeerPerm.ProfileManagemetUserProfileEditAccess, RoleAccessType.Read)]
        public async Task<ConnectWiseSmileBackData> GetSmileBackDataByUserId(
            [UserId] int userId,
            DateTime startDate,
            DateTime endDate)
        {
            // The user's ConnectWise company id serves as the company filter. When the user has
            // none, an empty ConnectWiseSmileBackData is returned and GetSmileBackData is never
            // called with a null company.
            var connectWiseCompany = GetConnectWiseCompanyOfUser(userId);
            return connectWiseCompany == null
                ? new ConnectWiseSmileBackData()
                : await _connectWiseController.GetSmileBackData(startDate, endDate, connectWiseCompany);
        }

        /// <summary>
        /// This returns the ConnectWiseCompanyId of the user loaded by GetUserInternally. A missing
        /// user or a null, empty or whitespace-only id all yield null, so callers only need to
        /// check for null. It is used by both the SmileBack and the sentiment by-user actions.
        /// </summary>
        private string GetConnectWiseCompanyOfUser(int userId)
        {
            var connectWiseCompanyId = _userController
                .GetUserInternally(userId)
                ?.ConnectWiseCompanyId;

            if (!string.IsNullOrWhiteSpace(connectWiseCompanyId))
                return connectWiseCompanyId;

            return null;
        }

        [HttpPost]
        [UnrestrictedAccess("Only enabling check")]
        [AiExposed]
        public bool IsSmileBackIntegrationEnabled()
        {
            return _connectWiseController.IsSmileBackIntegrationEnabled();
        }

        [HttpPost]
        [Access(PeerPerm.ConnectWiseModuleAccess, RoleAccessType.Read)]
        public async Task<byte[]> ExportSLADetailsToExcel(DateTime? dateFrom, DateTime? dateTo, string owner, string type)
        {
            // The export reuses GetSlaTicketDetails in-process with page and pageSize of 0 and no
            // ticket-id filter. Mapping, null handling and TotalCount conversion are therefore
            // identical to the API action. How a zero page size is treated is up to the connector.
            var response = await GetSlaTicketDetails(0, 0, owner, type, dateFrom: dateFrom, dateTo: dateTo);

            // When TotalCount is 0, which includes a null or out-of-range total, a zero-length
            // byte array is returned and no workbook is built.
            if (response.TotalCount == 0)
                return Array.Empty<byte>();

            // The graphics surface and font are handed to the row builders, which use them to
            // produce the column sizes passed on to the workbook.
            var workSheetGraphics = _exchangeServerController.GetSimpleGraphics();
            var font = _exchangeServerController.GetSimpleFont();
            // This header list fixes the column order. The 17 values built per ticket below must
            // stay in exactly this order.
            var addColumns = new List<string>
                {
                    "Id", "Priority Name", "Summary", "Contact", "Ticket Owner", "Techs", "SLA Score", "SLA Respond",
                    "SLA Plan", "SLA Resolve", "Lag", "Respond Hours", "Planning Hours", "Resolve Hours",
                    "Respond Hours Plan", "Planning Hours Plan", "Resolve Hours Plan"
                };

            // Row ids start at 1 for the header. Because of the post-increment, data rows get ids
            // 2, 3 and so on.
            uint row = 1;
            // The out parameter sizes receives the header's column widths. This same list is later
            // given to MergeColumnInfo with each data row's widths and finally to the workbook
            // builder.
            var headerRow = _exchangeServerController.SingleRow(
                workSheetGraphics, font,
                out var sizes, id: row++, rowData: addColumns.ToArray());

            var rowsWoOrg = new List<Row>();
            List<double> multiLineSizes = null;

            foreach (var ticket in response.Items)
            {
                // SLA Score uses the default-culture ToString, while the three sub-scores are
                // rounded to two decimals with the invariant culture. The Respond, Planning and
                // Resolve Hours columns are whole hours derived from minutes (150 minutes prints
                // "2"), whereas the three Plan columns print the ticket's hour fields as they are.
                // Techs are joined with a bare comma.
                List<string> currentAddColumns = new()
                {
                    ticket.Id,
                    ticket.PriorityName,
                    ticket.Summary,
                    ticket.Contact,
                    ticket.Owner,
                    string.Join(",", ticket.Techs),
                    ticket.SLAScore.ToString(),
                    GetRoundedValue(ticket.SlaScoreRespond).ToString(CultureInfo.InvariantCulture),
                    GetRoundedValue(ticket.SlaScorePlan).ToString(CultureInfo.InvariantCulture),
                    GetRoundedValue(ticket.SlaScoreResolved).ToString(CultureInfo.InvariantCulture),
                    ticket.Lag,
                    GetHoursFromMinutes(ticket.RespondMinutes).ToString(),
                    GetHoursFromMinutes(ticket.ResPlanMinutes).ToString(),
                    GetHoursFromMinutes(ticket.ResolveMinutes).ToString(),
                    ticket.RespondedHours.ToString(),
                    ticket.ResplanHours.ToString(),
                    ticket.ResolutionHours.ToString()
                };

                // multiLineSizes is overwritten by each row's out parameter, so it holds only the
                // current row's widths.
                var rowWoOrg = _exchangeServerController.SingleRowMultiLineCellValues(
                    workSheetGraphics, font, out multiLineSizes, id: row++, currentAddColumns.ToArray());

                // Each row's widths are handed to MergeColumnInfo together with the running sizes
                // list, the same list later passed to GenerateExcelReportGeneral.
                _exchangeServerController.MergeColumnInfo(sizes, multiLineSizes);
                rowsWoOrg.Add(rowWoOrg);
            }

            // The sheet is named "SLA_Details", and the generated bytes are returned unchanged.
            var excelReport = _exchangeServerController.GenerateExcelReportGeneral(
                "SLA_Details", headerRow, rowsWoOrg.ToArray(), sizes);
            return excelReport;
        }

        /// <summary>
        /// This maps an index ticket record to the compact SLA row. A null record maps to null.
        /// </summary>
        private static ConnectWiseApiTicketTiny MapToTicketTiny(EscrowTicketIndex ticket)
        {
            if (ticket == null)
                return null;

            // Techs holds the distinct names of the scheduled members. Schedules without a member
            // are skipped, and a name appearing on several schedules is listed once. Lag starts as
            // "0h 00m" and stays that way when the ticket has no time entries.
            var result = new ConnectWiseApiTicketTiny
            {
                Id = ticket.Id,
                Summary = ticket.Summary,
                PriorityName = ticket.Priority?.Name,
                Contact = ticket.Contact?.Name,
                Owner = ticket.Owner?.Name,
                Techs = ticket.Schedules
                    .Where(x => x.Member != null)
                    .Select(x => x.Member.Name)
                    .Distinct()
                    .ToArray(),
                SLAScore = ticket.SlaScore,
                SlaScoreRespond = ticket.SlaScoreRespond,
                SlaScorePlan = ticket.SlaScorePlan,
                SlaScoreResolved = ticket.SlaScoreResolved,
                ResolveMinutes = ticket.ResolveMinutes,
                ResPlanMinutes = ticket.ResPlanMinutes,
                RespondMinutes = ticket.RespondMinutes,
                RespondedHours = ticket.RespondedHours,
                ResplanHours = ticket.ResplanHours,
                ResolutionHours = ticket.ResolutionHours,
                Lag = "0h 00m",
                Company = ticket.Company?.Name,
                Board = ticket.Board?.Name
            };

            // The lag is recomputed only when Times is non-null and non-empty.
            if (ticket.Times?.Any() == true)
            {
                // Each entry contributes the absolute gap between DateEntered and TimeEnd in
                // ticks, so their order within an entry does not affect the sign.
                var resultsInTicks = ticket.Times.Select(time => Math.Abs((time.DateEntered - time.TimeEnd).Ticks))
                    .ToList();
                // The average uses integer division of the summed ticks. For gaps of 90 and 155
                // minutes the average is 122.5 minutes, which formats as "2h 2m".
                var avgTicks = resultsInTicks.Sum() / resultsInTicks.Count;
                TimeSpan lagSpan = new TimeSpan(avgTicks);
                // The hours come from truncated TotalHours, so they do not wrap at 24: a 26 hour
                // 15 minute average prints "26h 15m". Computed minutes are not zero-padded, unlike
                // the default "0h 00m".
                result.Lag = $"{(int)lagSpan.TotalHours}h {lagSpan.Minutes}m";
            }

            return result;
        }

        private static int ConvertLongToInt(long? value)
        {
            // A null value fails the range pattern and gives 0. A value outside int range, such as
            // 3,000,000,000, also gives 0 rather than being clamped.
            return value is >= int.MinValue and <= int.MaxValue
                ? (int)value.Value
                : 0;
        }

        private static int GetHoursFromMinutes(int? value)
        {
            if (!value.HasValue)
                return 0;

            // Integer division truncates, so 59 minutes gives 0 and 150 minutes gives 2. A null
            // value gives 0.
            return value.Value / 60;
        }

        private static double GetRoundedValue(double? value)
        {
            if (!value.HasValue)
                return 0.00;

            // Math.Round without a mode rounds exact midpoints to even. For example, 1.23456
            // becomes 1.23, and a null value gives 0.
            return Math.Round(value.Value, 2);
        }

        [HttpPost]
        [Access(PeerPerm.CwOpportunitiesAccess, RoleAccessType.Read)]
        [AiExposed]
        public Task<CustomerCwCompanyRef?> GetCustomerCompanyForOrg([OrgItemIdAttribute] int orgItemId)
        {
            // The service's result is returned as is, which may be null when no customer company
            // is linked to the organization item.
            return _connectWiseController.GetCustomerCompanyForOrgAsync(orgItemId);
        }

        [HttpPost]
        [Access(PeerPerm.CwOpportunitiesAccess, RoleAccessType.Read)]
        [AiExposed]
        public Task<int?> FindCustomerContactIdByEmails(string companyIdentifier, List<string> emails)
        {
            // The email list is forwarded unchanged, and the service decides which one matches.
            // The result is null when none does.
            return _connectWiseController.FindCustomerContactIdByEmailsAsync(companyIdentifier, emails);
        }

        [HttpPost]
        [Access(PeerPerm.CwOpportunitiesAccess, RoleAccessType.Read)]
        [AiExposed]
        public Task<List<ConnectWiseApiTicket>> GetCustomerTickets(int companyId, int contactId)
        {
            return _connectWiseController.GetCustomerTicketsAsync(companyId, contactId);
        }

        [HttpPost]
        [Access(PeerPerm.CwOpportunitiesAccess, RoleAccessType.Read)]
        [AiExposed]
        public Task<ConnectWiseApiTicketsPage> GetCustomerTicketsPaged(int companyId, int contactId, string bucket, string search, int page, int pageSize)
        {
            // bucket and search are forwarded without interpretation, and their meaning belongs to
            // the service. The count action below takes the same filters.
            return _connectWiseController.GetCustomerTicketsPagedAsync(companyId, contactId, bucket, search, page, pageSize);
        }

        [HttpPost]
        [Access(PeerPerm.CwOpportunitiesAccess, RoleAccessType.Read)]
        [AiExposed]
        public Task<int> GetCustomerTicketsCount(int companyId, int contactId, string bucket, string search)
        {
            return _connectWiseController.GetCustomerTicketsCountAsync(companyId, contactId, bucket, search);
        }

        [HttpPost]
        [Access(PeerPerm.CwOpportunitiesAccess, RoleAccessType.Read)]
        [AiExposed]
        public ConnectWiseApiCustomerTicketTaxonomy GetCustomerTicketTaxonomy()
        {
            return _connectWiseController.GetCustomerTicketTaxonomy();
        }

        [HttpPost]
        [Access(PeerPerm.CwOpportunitiesAccess, RoleAccessType.Read)]
        [AiExposed]
        public Task<List<ConnectWiseApiUpcomingSchedule>> GetCustomerUpcomingSchedules(int companyId, int contactId, int take)
        {
            return _connectWiseController.GetCustomerUpcomingSchedulesAsync(companyId, contactId, take);
        }

        [HttpPost]
        [Access(PeerPerm.CwOpportunitiesAccess, RoleAccessType.Read)]
        [AiExposed]
        public Task<ConnectWiseApiCustomerTicket?> GetCustomerTicket(int ticketId, int companyId, int contactId, string companyIdentifier, string contactEmail)
        {
            return _connectWiseController.GetCustomerTicketAsync(ticketId, companyId, contactId, companyIdentifier, contactEmail);
        }

        [HttpPost]
        [Access(PeerPerm.CwOpportunitiesAccess, RoleAccessType.Read)]
        [AiExposed]
        public Task<ConnectWiseApiCustomerTicketsMetadata> GetCustomerTicketsMetadata()
        {
            return _connectWiseController.GetCustomerTicketsMetadataAsync();
        }

        [HttpPost]
        [Access(PeerPerm.CwOpportunitiesAccess, RoleAccessType.Read)]
        public Task<int> CreateCustomerTicket(int companyId, int contactId, string companyIdentifier, string contactEmail, string summary, string description, string board, CustomerTicketPriority priority)
        {
            // Every identifying value from the client is forwarded unchanged, and the new ticket
            // id comes from the service.
            return _connectWiseController.CreateCustomerTicketAsync(
                companyId,
                contactId,
                companyIdentifier,
                contactEmail,
                summary,
                description,
                board,
                priority);
        }

        [HttpPost]
        [Access(PeerPerm.CwOpportunitiesAccess, RoleAccessType.Read)]
        public async Task<bool> AddCustomerDiscussionNote(int ticketId, int companyId, int contactId, string companyIdentifier, string contactEmail, string body)
        {
            // The mutating customer actions await the service and then return true. Any exception
            // from the service propagates, so none of them ever returns false.
            await _connectWiseController.AddCustomerDiscussionNoteAsync(ticketId, companyId, contactId, companyIdentifier, contactEmail, body);
            return true;
        }

        [HttpPost]
        [Access(PeerPerm.CwOpportunitiesAccess, RoleAccessType.Read)]
        public async Task<bool> CloseCustomerTicket(int ticketId, int companyId, int contactId, string companyIdentifier, string contactEmail)
        {
            await _connectWiseController.CloseCustomerTicketAsync(ticketId, companyId, contactId, companyIdentifier, contactEmail);
            return true;
        }

        [HttpPost]
        [Access(PeerPerm.CwOpportunitiesAccess, RoleAccessType.Read)]
        public async Task<bool> ClearCustomerSchedule(int ticketId, int companyId, int contactId, string companyIdentifier, string contactEmail)
        {
            await _connectWiseController.ClearCustomerScheduleAsync(ticketId, companyId, contactId, companyIdentifier, contactEmail);
            return true;
        }

        [HttpPost]
        [Access(PeerPerm.CwOpportunitiesAccess, RoleAccessType.Read)]
        public async Task<bool> EscalateCustomerTicket(int ticketId, int companyId, int contactId, string companyIdentifier, string contactEmail, string reason, string urgency)
        {
            await _connectWiseController.EscalateCustomerTicketAsync(ticketId, companyId, contactId, companyIdentifier, contactEmail, reason, urgency);
            return true;
        }

        [HttpPost]
        [Access(PeerPerm.CwOpportunitiesAccess, RoleAccessType.Read)]
        [AiExposed]
        public async Task<List<ConnectWiseApiDocumentInfo>> GetCustomerTicketDocuments(int ticketId, int companyId, int contactId, string companyIdentifier, string contactEmail)
        {
            return await _connectWiseController.GetCustomerTicketDocumentsAsync(ticketId, companyId, contactId, companyIdentifier, contactEmail);
        }

        [HttpPost]
        [Access(PeerPerm.CwOpportunitiesAccess, RoleAccessType.Read)]
        public async Task<int> UploadCustomerTicketAttachment(int ticketId, int companyId, int contactId, string companyIdentifier, string contactEmail, byte[] data, string fileName, string contentType)
        {
            // The raw bytes, file name and content type are forwarded unchanged, and the int from
            // the service is returned.
            return await _connectWiseController.UploadCustomerTicketAttachmentAsync(ticketId, companyId, contactId, companyIdentifier, contactEmail, data, fileName, contentType);
        }

        [HttpPost]
        [Access(PeerPerm.CwOpportunitiesAccess, RoleAccessType.Read)]
        public async Task<ConnectWiseApiDocumentDownload> DownloadCustomerTicketAttachment(int ticketId, int companyId, int contactId, string companyIdentifier, string contactEmail, int docId)
        {
            return await _connectWiseController.DownloadCustomerTicketAttachmentAsync(ticketId, companyId, contactId, companyIdentifier, contactEmail, docId);
        }

        [HttpPost]
        [Access(PeerPerm.ConnectWiseModuleAccess, RoleAccessType.Read)]
        public Task<byte[]> GetOpportunitiesTemplate()
        {
            // The template is built with the same helpers as the SLA export but has only a header
            // row. The column titles, asterisks included, are the literal header text.
            var workSheetGraphics = _exchangeServerController.GetSimpleGraphics();
            var font = _exchangeServerController.GetSimpleFont();
            var addColumns = new List<string>()
                {
                    "Company*",
                    "Name*",
                    "Notes*",
                    "PrimarySalesRep*",
                    "Source*",
                    "Status*",
                    "Stage",
                    "Close Date*",
                    "Type",
                    "Probability"
                };
            uint row = 1;
            Row headerRow = _exchangeServerController.SingleRow(
                 workSheetGraphics, font,
                 out List<double> sizes, id: row++, rowData: addColumns.ToArray());
            // The empty row list is what makes the workbook header-only.
            List<Row> rowsWoOrg = new List<Row>();

            var excelReport = _exchangeServerController.GenerateExcelReportGeneral(
                "Company Team", headerRow, rowsWoOrg.ToArray(), sizes);

            // All the work is synchronous, so the bytes are wrapped in an already completed task.
            return Task.FromResult(excelReport);
        }

        [HttpPost]
        [Access(PeerPerm.ConnectWiseModuleAccess, RoleAccessType.Full)]
        public async Task<bool> SetOpportunitiesExcelReport(byte[] excelReport)
        {
            // The uploaded workbook is parsed first, and the parsed result is then passed to
            // SetOpportunitiesReport, whose boolean is returned. This is the only action here that
            // requires Full rather than Read access.
            var importReport = _exchangeServerController.ImportExcelReport(excelReport);
            var result = await _connectWiseController.SetOpportunitiesReport(importReport);

            return result;
        }

        /// <summary>
        /// ActionName keeps the "Async" suffix in the route, because ASP.NET Core trims that suffix
        /// from action names by default. Without it, the route would become GetDailySchedules.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.ConnectWiseModuleAccess, RoleAccessType.Read)]
        [AiExposed]
        [ActionName(nameof(GetDailySchedulesAsync))]
        public async Task<IEnumerable<CwScheduleEntry>> GetDailySchedulesAsync(string user, DateTime day)
        {
            var result = await _connectWiseController.GetDailySchedules(user, day);

            return result;
        }

        [HttpPost]
        [Access(PeerPerm.ConnectWiseModuleAccess, RoleAccessType.Read)]
        [AiExposed("ConnectWise — Returns all ConnectWise schedule entries for a specific member within a date range. Use this to display a multi-day calendar view for a technician.")]
        public async Task<IEnumerable<CwScheduleEntry>> GetSchedules(string user, DateTimeOffset startDate,
            DateTimeOffset endDate)
        {
            // Both DateTimeOffset bounds are forwarded unchanged, offsets included.
            var result = await _connectWiseController.GetSchedules(user, startDate, endDate);

            return result;
        }

        [HttpPost]
        [Access(PeerPerm.ConnectWiseModuleAccess, RoleAccessType.Read)]
        [AiExposed]
        public async Task<CwScheduleEntry> GetNextFreeSchedule(string user)
        {
            var result = await _connectWiseController.GetNextFreeSchedule(user);

            return result;
        }

        [HttpPost]
        [Access(PeerPerm.ConnectWiseModuleAccess, RoleAccessType.Read)]
        [AiExposed]
        public async Task<IEnumerable<CwScheduleEntry>> GetNextFreeScheduleIntervals(string user)
        {
            return await _connectWiseController.GetNextFreeScheduleIntervals(user);
        }

        [HttpPost]
        [Access(PeerPerm.ConnectWiseModuleAccess, RoleAccessType.Read)]
        [AiExposed]
        public async Task<MemberAvailabilityResult> FilterNotAvailableMembers(
            IEnumerable<string> availableMemberIds,
            DateTime checkDateTime,
            bool checkCalendarConflicts = true)
        {
            // When callers omit it, checkCalendarConflicts defaults to true.
            var result = await _connectWiseController.FilterNotAvailableMembers(
                availableMemberIds,
                checkDateTime,
                checkCalendarConflicts);

            return result;
        }

        [HttpPost]
        [Access(PeerPerm.ConnectWiseModuleAccess, RoleAccessType.Read)]
        [AiExposed]
        public async Task<SentimentWidgetData> GetSentimentWidgetData(
            DateTime dateFrom,
            DateTime dateTo,
            string company = null)
        {
            // Unlike the service-watch actions, the dates are forwarded without being relabelled
            // as UTC. A null company is forwarded as null.
            var result = await _azureIndexConnector.GetSentimentWidgetDataAsync(dateFrom, dateTo, company, CancellationToken.None);

            return result;
        }

        [HttpPost]
        [Access(PeerPerm.ProfileManagemetUserProfileEditAccess, RoleAccessType.Read)]
        public async Task<SentimentWidgetData> GetSentimentWidgetDataByUserId(
            [UserId] int userId,
            DateTime dateFrom,
            DateTime dateTo)
        {
            // This follows the same pattern as GetSmileBackDataByUserId. A user without a
            // ConnectWise company gets an empty SentimentWidgetData, and the connector is never
            // called with a null company.
            var connectWiseCompany = GetConnectWiseCompanyOfUser(userId);
            return connectWiseCompany == null
                ? new SentimentWidgetData()
                : await _azureIndexConnector.GetSentimentWidgetDataAsync(dateFrom, dateTo, connectWiseCompany, CancellationToken.None);
        }

        [HttpPost]
        [Access(PeerPerm.ConnectWiseModuleAccess, RoleAccessType.Read)]
        public async Task<byte[]> ExportNegativeSentimentTicketsToExcel(
            DateTime dateFrom,
            DateTime dateTo,
            string company = null)
        {
            // The workbook is built entirely by the sentiment report service. Unlike the SLA
            // export, there is no empty-result check in this controller.
            var result = await _sentimentReportService.ExportNegativeSentimentTicketsToExcelAsync(
                dateFrom,
                dateTo,
                company,
                CancellationToken.None);

            return result;
        }
    }
}

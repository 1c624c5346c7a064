/*
 * Wraps the ConnectWise API client for this controller. It fetches and caches system members and
 * matches them to Exchange accounts by email. It reads boards, tickets, statuses, audit trails and
 * company teams, and writes notes, documents, merges and parent/child links. Most calls go through
 * GetConnectWiseApiClient, which builds one client from policy settings on first use and keeps it
 * in _client for later calls. Member lookups share a one-hour memory cache keyed per user and
 * owner, so report filters and account lookups reuse one fetch. Most operations open a
 * task-manager log entry, record the action, and on failure log the error and rethrow.
 */
using System.Net.Http;
using System.Security.Cryptography;
using Microsoft.Extensions.Caching.Memory;
using ConnectWiseProxy.GeneratedProxy;
using TalleRex.EnterpriseServer.Base.ConnectWise;
using TalleRex.EnterpriseServer.Base.ConnectWise.Api;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.ConnectWise.Api;
using TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.SmileBack;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using Microsoft.EntityFrameworkCore;
using TalleRex.Base.Defer;

namespace TalleRex.EnterpriseServer.Code.ConnectWise;

public partial class ConnectWiseController : IConnectWiseController
{
    /// <summary>
    /// Returns members from the cache when present; otherwise fetches them through the supplied
    /// client or the shared one, maps them to ConnectWiseSystemMember and caches the result.
    /// </summary>
    public async Task<IEnumerable<ConnectWiseSystemMember>> GetSystemMembers(ConnectWiseApiClient apiClient = null, string? owner = null)
    {
        // The key is scoped to the current user and, when given, the owner: user 7 with owner
        // "abc" gives "GetSystemMembers_7_abc", and with no owner gives "GetSystemMembers_7".
        // Different users never share a cached list, even for the same owner.
        var cacheKey = $"GetSystemMembers_{_securityContext.User.UserId}";
        if (!string.IsNullOrEmpty(owner))
        {
            cacheKey += "_" + owner;
        }
        // A hit returns whatever was cached within the last hour, so members changed in
        // ConnectWise since then are not seen until the entry expires.
        if (_memoryCache.TryGetValue(cacheKey, out IEnumerable<ConnectWiseSystemMember> cachedMembers))
        {
            return cachedMembers;
        }
        var members = (await (apiClient ?? GetConnectWiseApiClient()).GetSystemMembers(owner))
            .Select(x =>
            {
                // Email falls back from primary to office, mobile and then home, ending in an
                // empty string so later ToLowerInvariant and Equals calls never get null.
                // !InactiveFlag is null when the flag is null, so a missing flag counts as active.
                var connectWiseSystemMember =
                    new ConnectWiseSystemMember
                    {
                        Identifier = x.Identifier,
                        Email = x.PrimaryEmail ?? x.OfficeEmail ?? x.MobileEmail ?? x.HomeEmail ?? "",
                        FirstName = x.FirstName,
                        LastName = x.LastName,
                        IsActive = !x.InactiveFlag ?? true,
                    };

                return connectWiseSystemMember;
            })
            .ToList();
        // The list is materialized by ToList before caching, so the cache holds finished objects
        // rather than a deferred query that would call the API again.
        _memoryCache.Set(cacheKey, members, TimeSpan.FromHours(1));
        return members;
    }

    /// <summary>
    /// Limits the member list to users the user controller marks for the employee check-in report,
    /// matched through their Exchange accounts.
    /// </summary>
    public async Task<IEnumerable<ConnectWiseSystemMember>> GetSystemMembersIncludedInEmployeeReportAsync(
        string? owner = null)
    {
        var userIds =
            await _userController.Value
                .GetUserIdsIncludedInEmployeeCheckInReportAsync();
        return await FilterSystemMembersByUserIdsAsync(userIds, owner);
    }

    /// <summary>
    /// Same as the check-in variant, but uses the users marked for the employee SLA report.
    /// </summary>
    public async Task<IEnumerable<ConnectWiseSystemMember>> GetSystemMembersIncludedInSlaReportAsync(string owner = null)
    {
        var userIds =
            await _userController.Value.GetUserIdsIncludedInEmployeeSlaReport();
        return await FilterSystemMembersByUserIdsAsync(userIds, owner);
    }

    /// <summary>
    /// Maps each member's email to an Exchange account ID belonging to one of userIds and returns
    /// only the members that got a positive ID.
    /// </summary>
    private async Task<IEnumerable<ConnectWiseSystemMember>> FilterSystemMembersByUserIdsAsync(
        IList<int> userIds,
        string owner = null)
    {
        // With no user IDs nothing can match, so this returns before the API call and the database
        // query.
        if (userIds.Count == 0)
        {
            return Array.Empty<ConnectWiseSystemMember>();
        }

        var members = await GetSystemMembers(owner: owner);
        if (members == null || !members.Any())
        {
            return Array.Empty<ConnectWiseSystemMember>();
        }

        await using var db = _dbContextFactory.Create();
        // Loads the decrypted accounts whose PeerId is in userIds and whose UPN is non-empty, then
        // groups them in memory by lowercased UPN and keeps the highest AccountID per group. For
        // example, "A@x" with ID 12 and "a@x" with ID 30 collapse to key "a@x" with value 30.
        var exchangeAccounts = db.OpenCryptoKey(context =>
            context.ExchangeAccountsDecrypted
                .Where(x => x.PeerId.HasValue && userIds.Contains(x.PeerId.Value))
                .Where(x => !string.IsNullOrEmpty(x.UserPrincipalName))
                .ToList()
                .GroupBy(a => a.UserPrincipalName?.ToLowerInvariant())
                .ToDictionary(
                    g => g.Key!,
                    g => g.OrderByDescending(a => a.AccountID).First().AccountID));

        return members
            .Select(member =>
            {
                // On a miss accountId stays 0 and is turned into null below. A member with an
                // empty email looks up "", which never matches because empty UPNs were excluded.
                exchangeAccounts.TryGetValue(member.Email.ToLowerInvariant(), out var accountId);
                // New objects are built instead of setting AccountId on the members, so the cached
                // list from GetSystemMembers keeps AccountId unset.
                return new ConnectWiseSystemMember
                {
                    Identifier = member.Identifier,
                    Email = member.Email,
                    FirstName = member.FirstName,
                    LastName = member.LastName,
                    IsActive = member.IsActive,
                    AccountId = accountId != default ? accountId : null,
                };
            })
            .Where(x => x.AccountId.HasValue && x.AccountId.Value > 0)
            .ToList();
    }

    /// <summary>
    /// First throws when no account has this ID. The UPN is then compared with member emails
    /// ignoring case, and null comes back when no member matches.
    /// </summary>
    public async Task<ConnectWiseSystemMember?> GetSystemMemberByExchangeAccountId(int exchangeAccountId)
    {
        await using var db = _dbContextFactory.Create();
        var upn = db.OpenCryptoKey(context =>
            context.ExchangeAccountsDecrypted
                .Where(a => a.AccountID == exchangeAccountId)
                .Select(a => a.UserPrincipalName).First());

        var systemMembers = await GetSystemMembers();
        return systemMembers.FirstOrDefault(e => e.Email.Equals(upn, StringComparison.InvariantCultureIgnoreCase));
    }

    /// <summary>
    /// Finds the cached member by its exact identifier, then the first decrypted account whose UPN
    /// equals that member's email. No lowercasing is applied here, unlike in
    /// FilterSystemMembersByUserIdsAsync.
    /// </summary>
    public async Task<int?> GetAccountIdBySystemMember(string identifier)
    {
        await using var db = _dbContextFactory.Create();
        var members = await GetSystemMembers();
        var member = members.FirstOrDefault(e => e.Identifier == identifier);
        if (member is null) return null;
        var account = db.OpenCryptoKey(context =>
            context.ExchangeAccountsDecrypted.FirstOrDefault(a => a.UserPrincipalName == member.Email));
        return account?.AccountID;
    }

    /// <summary>
    /// Synchronous; maps each API board to its ID, name and project-board flag.
    /// </summary>
    public List<ConnectWiseBoard> GetBoards()
    {
        var connectWiseApiBoardInfos = GetConnectWiseApiClient().GetBoards();
        return connectWiseApiBoardInfos
            .Select(x =>
                new ConnectWiseBoard
                {
                    Identifier = x.Id,
                    Name = x.Name,
                    IsProjectBoard = x.IsProjectBoard
                })
            .ToList();
    }

    public async Task<IList<int>> GetMergedChildTicketsIds(int ticketId)
    {
        return await GetConnectWiseApiClient().GetMergedChildTicketsIds(ticketId);
    }

    /// <summary>
    /// Logs the note text with the ticket and returns the ID that AddTicketTask gives back.
    /// Failures are logged under the task and rethrown.
    /// </summary>
    public int AddTask(int ticketId, string text)
    {
        using var logtask =
            _taskManager.StartTask(source: "CONNECT_WISE", taskName: "ADD_INTERNAL_NOTE", itemName: ticketId.ToString());
        try
        {
            _taskManager.Write($"Adding new Internal Note for  Ticket {ticketId}. Note: '{text}'");
            var model = new ConnectWiseApiAddTicketTaskModel()
            {
                TicketId = ticketId,
                Text = text
            };
            return GetConnectWiseApiClient().AddTicketTask(model);
        }
        catch (Exception exception)
        {
            _taskManager.WriteError(exception, "AddInternalNote error");
            throw;
        }
    }

    public async Task<int> UploadDocument(int ticketId, byte[] document, string fileName, string contentType,
        ConnectWiseApiClient client = null)
    {
        using var logtask = _taskManager.StartTask(source: "CONNECT_WISE", taskName: "UploadDocument", itemName: ticketId.ToString());
        try
        {
            // Callers that already hold a client can pass it; otherwise the shared client is used.
            if (client == null)
            {
                client = GetConnectWiseApiClient();
            }
            _taskManager.Write(
                $"Uploading '{fileName}' document {document.Length} bytes length and '{contentType}' type");
            var uploadDocument = await client.UploadDocument(ticketId, document, fileName, contentType);
            _taskManager.Write("Success");
            return uploadDocument;
        }
        catch (Exception exception)
        {
            // Any exception whose message contains "not found", in any case, is treated as a
            // missing ticket. The upload is logged as a warning and 0 is returned instead of
            // throwing, so callers must read 0 as skipped.
            var is404 = exception.Message.IndexOf("not found", StringComparison.OrdinalIgnoreCase) >= 0;
            if (is404)
            {
                _taskManager.WriteWarning(
                    $"Skipped uploading '{fileName}': ticket {ticketId} not found in ConnectWise.");
                return 0;
            }
            _taskManager.WriteError(exception, "UploadDocuments error");
            throw;
        }
    }

    /// <summary>
    /// Per the log text, the secondary ticket is merged into the primary one, and the task is filed
    /// under the secondary ticket's ID.
    /// </summary>
    public async Task MergeTickets(int primaryTicketId, int secondaryTicketId)
    {
        using var logtask =
                    _taskManager.StartTask(source: "CONNECT_WISE", taskName: "MEREGE_TICKETS",
                        itemName: secondaryTicketId.ToString());
        try
        {
            _taskManager.Write($"Merging Ticket {secondaryTicketId} with Ticket {primaryTicketId}.");
            await GetConnectWiseApiClient().MergeTickets(primaryTicketId, secondaryTicketId);
        }
        catch (Exception exception)
        {
            _taskManager.WriteError(exception, "MergeTickets error");
            throw;
        }
    }

    /// <summary>
    /// Links childTicketId under parentTicketId through the API, filing the task under the child
    /// ID.
    /// </summary>
    public async Task CreateParentChildRelationship(int parentTicketId, int childTicketId)
    {
        using var logtask =
                    _taskManager.StartTask(source: "CONNECT_WISE", taskName: "CREATE_PARENT_CHILD_RELATIONSHIP",
                        itemName: childTicketId.ToString());
        try
        {
            _taskManager.Write($"Making Ticket {childTicketId} as child of Ticket {parentTicketId}.");
            await GetConnectWiseApiClient().CreateParentChildRelationship(parentTicketId, childTicketId);
        }
        catch (Exception exception)
        {
            _taskManager.WriteError(exception, "CreateParentChildRelationship error");
            throw;
        }
    }

    public bool IsSmileBackIntegrationEnabled()
    {
        return _smileBackController.IsIntegrationEnabled();
    }

    /// <summary>
    /// Returns a score, response rate and review counts from SmileBack, optionally for one company.
    /// Zeros are returned when the company has no ConnectWise name or SmileBack returns nothing.
    /// </summary>
    public async Task<ConnectWiseSmileBackData> GetSmileBackData(DateTime startDate, DateTime endDate, string? company = null)
    {
        try
        {
            string? connectWiseCompanyName = null;

            // When a company is given but has no ConnectWise name, a zeroed result carrying an
            // error message is returned without querying SmileBack. When no company is given, the
            // name stays null and is passed on as is.
            if (!string.IsNullOrEmpty(company))
            {
                connectWiseCompanyName = GetConnectWiseCompanyName(company);

                _taskManager.WriteParameter("ConnectWiseCompanyName", connectWiseCompanyName ?? "N/A");

                if (string.IsNullOrEmpty(connectWiseCompanyName))
                {
                    _taskManager.WriteWarning("ConnectWise company name not found for company ID: " + company);
                    return new ConnectWiseSmileBackData
                    {
                        Score = 0,
                        ResponseRate = 0,
                        RatedReviewsCount = 0,
                        TotalReviewsCount = 0,
                        ErrorMessage = "ConnectWise company name is not configured for this customer."
                    };
                }
            }

            var smileBackData =
                await _smileBackController.GetReportData(startDate, endDate, connectWiseCompanyName);

            _taskManager.WriteParameter("SmileBack", smileBackData);

            if (smileBackData != null)
            {
                return new ConnectWiseSmileBackData
                {
                    Score = smileBackData.Score,
                    ResponseRate = smileBackData.RatedPercentage,
                    RatedReviewsCount = smileBackData.RatedReviewsCount,
                    TotalReviewsCount = smileBackData.TotalReviewsCount
                };
            }

            // A null report yields zeros with no ErrorMessage, unlike the unconfigured-company
            // case above.
            return new ConnectWiseSmileBackData
            {
                Score = 0,
                ResponseRate = 0,
                RatedReviewsCount = 0,
                TotalReviewsCount = 0
            };
        }
        catch (Exception ex)
        {
            _taskManager.WriteError(ex);
            // Rethrows as a plain Exception built from ex.ToString(), so the original exception
            // type is lost but its message and stack text are kept.
            throw new Exception(ex.ToString());
        }
    }

    /// <summary>
    /// Unlike GetTicketStatus, this opens no log task and catches nothing.
    /// </summary>
    public Task<ConnectWiseApiTicket?> TryGetTicketAsync(int ticketId)
    {
        return GetConnectWiseApiClient().GetTicketAsync(ticketId, false);
    }

    /// <summary>
    /// Fetches the ticket, then resolves its status on its board through GetStatus, which opens its
    /// own nested log task.
    /// </summary>
    public ConnectWiseApiBoardStatusInfo GetTicketStatus(int ticketId)
    {
        using var logtask =
                    _taskManager.StartTask(source: "CONNECT_WISE", taskName: "GET_TICKET_STATUS_ESCALATION");
        try
        {
            var ticket = GetConnectWiseApiClient().GetTicket(ticketId);
            return GetStatus(ticket.Status.Id, ticket.Board.Id);
        }
        catch (Exception exception)
        {
            _taskManager.WriteError(exception, "GetTicketStatusEscalation error");
            throw;
        }
    }

    public ConnectWiseApiBoardStatusInfo GetStatus(int statusId, int boardId)
    {
        using (_taskManager.StartTask(source: "CONNECT_WISE", taskName: "GET_STATUS_ESCALATION"))
        {
            try
            {
                return GetConnectWiseApiClient().GetBoardStatus(statusId, boardId);
            }
            catch (Exception exception)
            {
                _taskManager.WriteError(exception, "GetStatusEscalation error");
                throw;
            }
        }
    }

    /// <summary>
    /// Lazily creates the shared client. Settings are read and verified only on the first
    /// successful call, so policy changes are not seen while _client is set.
    /// </summary>
    public ConnectWiseApiClient GetConnectWiseApiClient()
    {
        if (_client != null)
        {
            return _client;
        }

        var connectWisePolicySettingsModel = _connectWisePolicy.Value.GetSettings();
        // On failed verification nothing is cached, so the next call reads and checks the settings
        // again.
        if (!_connectWisePolicy.Value.VerifyConnectWiseSettings(connectWisePolicySettingsModel))
            throw new InvalidOperationException("Connect Wise isn't setup in Cynedex Policies properly.");

        _client = new ConnectWiseApiClient(
            connectWisePolicySettingsModel.ApiUrl,
            connectWisePolicySettingsModel.CompanyId,
            connectWisePolicySettingsModel.PublicKey,
            connectWisePolicySettingsModel.PrivateKey,
            connectWisePolicySettingsModel.ClientId,
            _httpClientFactory,
            _userController,
            _taskManager);
        return _client;
    }
    
    public async Task<Code.ConnectWise.Models.CompanyTeamReport.CompanyTeamsReport> GetCompanyTeamsReport()
    {
        // The log records how many team roles and rows the API returned.
        using var task = _taskManager.StartTask(source: "CONNECT_WISE", taskName: "GET_COMPANY_TEAMS_REPORT");
        try
        {
            var report = await GetConnectWiseApiClient()
                .GetCompanyTeams();
            _taskManager.Write($"Report roles {report.TeamRoles.Count}, rows {report.Items.Count}");
            return report;
        }
        catch (Exception e)
        {
            _taskManager.WriteError(e, "GetCompanyTeamsReport error");
            throw;
        }
    }

    /// <summary>
    /// A null or empty ID returns null without calling the API.
    /// </summary>
    public ConnectWiseApiCompany GetConnectWiseCompany(string companyId)
    {
        if (string.IsNullOrEmpty(companyId))
        {
            return null;
        }
        return GetConnectWiseApiClient().GetCompany(companyId);
    }

    /// <summary>
    /// Built from local users, not the API: only users with a non-blank ConnectWise company ID are
    /// kept, and the name falls back to the user's full name when CompanyName is null.
    /// </summary>
    public List<ConnectWiseCompanyReference> GetConnectWiseCompanies()
    {
        var users = _userController.Value.GetUsers(1, true, false, false);
        var cwUsers = users.Where(x => !string.IsNullOrWhiteSpace(x.ConnectWiseCompanyId));
        var companyReferences = cwUsers.Select(x =>
            new ConnectWiseCompanyReference
            {
                Identifier = x.ConnectWiseCompanyId,
                Name = x.CompanyName ?? x.GetFullName(),
                Id = x.Id
            });
        return companyReferences.ToList();
    }

    /// <summary>
    /// Finds the member whose email matches userEmail ignoring case and fetches that member's time
    /// entries; an empty result comes back when nothing matches.
    /// </summary>
    public async Task<IEnumerable<ConnectWiseApiTicketTimeEntry>> GetTimeEntriesByUserPrincipalName(
        string userEmail, DateTimeOffset startDate, DateTimeOffset endDate)
    {
        var apiClient = GetConnectWiseApiClient();
        // The same client is passed in, though it is used only when the member cache misses.
        var members = await GetSystemMembers(apiClient);
        var cwUser = members.FirstOrDefault(x =>
            x.Email.Equals(userEmail, StringComparison.InvariantCultureIgnoreCase));
        if (cwUser != null)
        {
            return await apiClient.GetTimeEntries(cwUser.Identifier, startDate, endDate);
        }

        return Array.Empty<ConnectWiseApiTicketTimeEntry>();
    }

    public async Task<IEnumerable<ConnectWiseApiTicketAuditEntry>> GetTicketAuditTrail(int ticketId)
    {
        using var logtask = _taskManager.StartTask(source: "CONNECT_WISE", taskName: "GET_TICKET_AUDIT_TRAIL",
            itemName: ticketId.ToString());
        try
        {
            // Materialized once so the count can be logged and the same list returned without
            // enumerating twice.
            var entries = (await GetConnectWiseApiClient().GetTicketAuditTrail(ticketId)).ToList();
            _taskManager.Write($"Ticket {ticketId}: retrieved {entries.Count} audit trail entry(ies)");
            return entries;
        }
        catch (Exception e)
        {
            _taskManager.WriteError(e, "GetTicketAuditTrail error");
            throw;
        }
    }

    /// <summary>
    /// Converts the rows with GetReportFromRows, sends the report, and returns the API's boolean
    /// result. Conversion and API failures are logged and rethrown.
    /// </summary>
    public async Task<bool> SetCompanyTeamsReport(List<List<string>> rows)
    {
        using var logtask = _taskManager.StartTask(source: "CONNECT_WISE", taskName: "SET_COMPANY_TEAMS_REPORT");
        try
        {
            var report = GetReportFromRows(rows);
            return await GetConnectWiseApiClient()
                .SetCompanyTeams(report);
        }
        catch (Exception e)
        {
            _taskManager.WriteError(e, "SetCompanyTeamsReport error");
            throw;
        }
    }
}

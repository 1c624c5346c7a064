/*
 * Serves bot-facing requests by combining the injected controllers: it updates or re-imports
 * single tickets in the search index, counts members' open tickets limited by a scheduling group's
 * boards, builds two spreadsheet reports as byte arrays, resolves geolocation for external IPs,
 * and filters members down to those checked in today. The two report methods follow the same
 * sequence: they take a graphics object and font, build a header row whose column info becomes the
 * accumulator, merge each data row's column info into it, then pass that accumulator to
 * GenerateExcelReportGeneral. Task-based methods open a "BOT" task with StartTask, log through
 * _taskManager while it is open, and log then rethrow any exception. Apart from the readonly
 * injected dependencies, the class keeps no state shared between calls.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Net.Http;
using System.Net.Mail;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using ConnectWiseProxy;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Spreadsheet;
using Microsoft.Extensions.Caching.Memory;
using TalleRex.Base;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.ConnectWise;
using TalleRex.EnterpriseServer.Base.ConnectWise.Api;
using TalleRex.EnterpriseServer.Base.ConnectWise.Db;
using TalleRex.EnterpriseServer.Base.ExchangeServer;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Base.Servers;
using TalleRex.EnterpriseServer.Base.Tasks;
using TalleRex.EnterpriseServer.Code.AgentModels;
using TalleRex.EnterpriseServer.Code.CheckIn;
using TalleRex.EnterpriseServer.Code.ConnectWise;
using TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces;
using TalleRex.EnterpriseServer.Code.ConnectWise.Models;
using TalleRex.EnterpriseServer.Code.ConnectWise.Models.Ticket;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.ExchangeOnline;
using TalleRex.EnterpriseServer.Code.ExchangeServer;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.SchedulingGroups;
using TalleRex.EnterpriseServer.Code.Servers;
using TalleRex.EnterpriseServer.Code.System;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.TicketBoardRouting;
using TalleRex.EnterpriseServer.Code.UnifiedAuditLogReport;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.EnterpriseServer.Code.WindowsAgent;
using TalleRex.EnterpriseServer.Data;

using System.Text.Json;
using System.Collections.Generic;
using System.Linq;
using NodaTime;
using NodaTime.Extensions;
using NodaTime.TimeZones;
using System;
using TalleRex.EnterpriseServer.Code.ConnectWise.Models.AzureImport;
using TalleRex.EnterpriseServer.Base.ConnectWise.Db;
using TalleRex.EnterpriseServer.Code.ConnectWise.Models.CompanyTeamReport;
using TalleRex.EnterpriseServer.Code.ConnectWise.Models.Ticket;
using System;
using TalleRex.EnterpriseServer.Base.CheckIn;

namespace TalleRex.EnterpriseServer.Code.Bot;

public partial class BotController(
    IDataProvider dataProvider,
    IOrganizationController organizationController,
    IExchangeServerController exchangeServerController,
    IWindowsAgentController windowsAgentController,
    IMicrosoftOnlineServicesController microsoftOnlineServicesController,
    IPackageController packageController,
    IUserController userController,
    IExchangeOnlineController exchangeOnlineController,
    IConnectWiseController connectWiseController,
    ICheckInService checkInService,
    ISystemController systemController,
    IDbContextFactory dbContextFactory,
    ITaskManager taskManager,
    IMemoryCache memoryCache,
    IAgentModelsController agentModelsController,
    IMcpServersController mcpServersController, 
    IAzureIndexConnector azureIndexConnector, 
    IMicrosoftOnlineServiceUtils microsoftOnlineServiceUtils, 
    IUnifiedAuditLogReportTaskLogic auditLogReportTaskLogic, 
    IAzureIndexTicketImporter azureIndexTicketImporter, 
    IConnectwiseTicketBoardRoutingController connectWiseTicketBoardRoutingController, 
    ISchedulingGroupsController schedulingGroupsController, 
    TalleRex.EnterpriseServer.Code.IPGeolocationApi.IIPGeolocationApiClient iIpGeolocationApiClient, 
    TalleRex.EnterpriseServer.Code.SchedulingInvitations.ISchedulingInvitationsController schedulingInvitationsController,
    IServerController serverController,
    TalleRex.EnterpriseServer.Code.Auth.IAuthController authController,
    TalleRex.EnterpriseServer.Code.Common.SecurityContext securityContext,
    TalleRex.EnterpriseServer.Code.RemoteDesktopServices.IRemoteDesktopServicesController remoteDesktopServicesController
    ) : IBotController
{
    // Each field just captures the primary constructor parameter of the same name, so every method
    // works against the instances supplied by the container.
    private readonly IDataProvider _dataProvider = dataProvider;
    private readonly IOrganizationController _organizationController = organizationController;
    private readonly IExchangeServerController _exchangeServerController = exchangeServerController;
    private readonly IWindowsAgentController _windowsAgentController = windowsAgentController;
    private readonly IMicrosoftOnlineServicesController _microsoftOnlineServicesController = microsoftOnlineServicesController;
    private readonly IPackageController _packageController = packageController;
    private readonly IUserController _userController = userController;
    private readonly IExchangeOnlineController _exchangeOnlineController = exchangeOnlineController;
    private readonly IConnectWiseController _connectWiseController = connectWiseController;
    private readonly ICheckInService _checkInService = checkInService;
    private readonly ISystemController _systemController = systemController;
    private readonly IDbContextFactory _dbContextFactory = dbContextFactory;
    private readonly ITaskManager _taskManager = taskManager;
    private readonly IMemoryCache _memoryCache = memoryCache;
    private readonly IAgentModelsController _agentModelsController = agentModelsController;
    private readonly IMcpServersController _mcpServersController = mcpServersController;
    private readonly IAzureIndexConnector _azureIndexConnector = azureIndexConnector;
    private readonly IMicrosoftOnlineServiceUtils _microsoftOnlineServiceUtils = microsoftOnlineServiceUtils;
    private readonly IUnifiedAuditLogReportTaskLogic _auditLogReportTaskLogic = auditLogReportTaskLogic;
    private readonly IAzureIndexTicketImporter _azureIndexTicketImporter = azureIndexTicketImporter;
    private readonly IConnectwiseTicketBoardRoutingController _connectWiseTicketBoardRoutingController = connectWiseTicketBoardRoutingController;
    private readonly ISchedulingGroupsController _schedulingGroupsController = schedulingGroupsController;
    private readonly TalleRex.EnterpriseServer.Code.IPGeolocationApi.IIPGeolocationApiClient _iIpGeolocationApiClient = iIpGeolocationApiClient;
    private readonly TalleRex.EnterpriseServer.Code.SchedulingInvitations.ISchedulingInvitationsController _schedulingInvitationsController = schedulingInvitationsController;
    private readonly IServerController _serverController = serverController;
    private readonly TalleRex.EnterpriseServer.Code.Auth.IAuthController _authController = authController;
    private readonly TalleRex.EnterpriseServer.Code.Common.SecurityContext _securityContext = securityContext;
    private readonly TalleRex.EnterpriseServer.Code.RemoteDesktopServices.IRemoteDesktopServicesController _remoteDesktopServicesController = remoteDesktopServicesController;

    private const string BotAdminServicePeerPrefix = "__bot-svc-";

    // Replaces only the PlanTemplateName of one indexed ticket, reading the stored document first
    // and writing the whole document back.
    public async Task UpdateTicketPlanTemplateNameInIndex(string ticketId, string planTemplateName)
    {
        // The task scope is declared with using, so it is disposed when the method returns or
        // throws, after the catch block has logged.
        using var task = _taskManager.StartTask("BOT", "UpdateTicketPlanTemplateNameInIndex", (ticketId + " - " + planTemplateName));

        try
        {
            var ticket = await _azureIndexConnector.GetTicket<TicketIndex>(ticketId, CancellationToken.None);
            // Logging happens before the assignment because the old value is read from the same
            // object that is about to be overwritten.
            _taskManager.Write($"Updating ticket {ticketId} field PlanTemplateName from '{ticket.PlanTemplateName}' to '{planTemplateName}'");
            ticket.PlanTemplateName = planTemplateName;
            // The full ticket read above is written back, so every other field goes back with the
            // values that were read.
            await _azureIndexConnector.AddOrUpdateTickets([ticket], CancellationToken.None);
        }
        catch (Exception ex)
        {
            _taskManager.WriteError(ex, "UpdateTicketPlanTemplateNameInIndex error");
            // A bare throw keeps the original stack trace, so callers still see the failure after
            // it has been logged to the task.
            throw;
        }
    }

    // Re-imports a single ticket from the ticketing system into the index through
    // _azureIndexTicketImporter.
    public async Task RefreshTicketInIndex(int ticketId)
    {
        using var task = _taskManager.StartTask("BOT", "RefreshTicketInIndex", ticketId.ToString());

        try
        {
            // The parameters narrow the import to this one ticket id: no resync of open tickets,
            // the main index rather than the alternate one, no closing of child tickets, no queue,
            // date filter or page size, and no bus message; TopTask links the importer's logging
            // to this task.
            var importParameters = new ImportTicketsParameters()
            {
                TicketIds = [ticketId.ToString()],
                ReSyncOpenTickets = false,
                UseAltIndex = false,
                CloseChildTickets = false,
                Queue = null,
                LastUpdatedDate = null,
                TopTask = task.Task,
                TicketsImported = 0,
                TicketsPageSize = null,
                CancellationToken = CancellationToken.None,
                SendBusMessage = false
            };

            var importResult = await _azureIndexTicketImporter.ImportTickets(importParameters);

            // The import is retried at most once; if the second attempt still reports
            // RetryRequired, nothing throws and the flag only shows up as true in the log line
            // below.
            if (importResult.RetryRequired)
            {
                _taskManager.WriteWarning($"Retry import is required for ticket {ticketId}. Trying again.");
                importResult = await _azureIndexTicketImporter.ImportTickets(importParameters);
            }

            _taskManager.Write($"{importResult.Tickets.Count} tickets successfully imported. RetryRequired = {importResult.RetryRequired}");
        }
        catch (Exception ex)
        {
            _taskManager.WriteError(ex, "RefreshTicketInIndex error");
            throw;
        }
    }


    // Resolves which boards count for the scheduling group, then delegates the per-member
    // open-ticket count to _connectWiseController.
    public async Task<IDictionary<string, int>> GetConnectwiseMembersOpenedTicketsCount(List<string> memberIds,
        int schedulingGroupId)
    {
        
        // The first argument is passed as the literal 1; only schedulingGroupId comes from the
        // caller.
        var schedulingGroup = await _schedulingGroupsController.GetSchedulingGroup(1, schedulingGroupId);
        // restrictedBoardIds is never assigned in this method, so it always reaches the controller
        // as null.
        List<int>? restrictedBoardIds = null;
        List<int>? allowedBoardIds = null;

        // allowedBoardIds stays null both when the group uses all boards and when its board list
        // is null or empty. For example, UseAllBoards false with boards [3, 7] passes [3, 7],
        // while UseAllBoards false with [] passes null.
        if (!schedulingGroup.UseAllBoards)
        {
            var allowedBoards = schedulingGroup.ConnectWiseBoardsIds ?? [];
            if (allowedBoards.Any())
            {
                allowedBoardIds = allowedBoards;
            }
        }

        return await _connectWiseController.GetConnectwiseMembersOpenedTicketsCount(memberIds, restrictedBoardIds,
            allowedBoardIds);
    }


    // Builds a one-sheet spreadsheet listing every service ticket template with its company,
    // board, priority, texts, budget and task notes.
    public async Task<byte[]> GetAllSeriveTicketTemplatesExcelReport()
    {
        // Every nullable template field is flattened to an empty string or an empty list, so the
        // row builders below never see null values.
        var templates = ( await _connectWiseController.GetAllTemplates())
            .Select(t => new ConnectWiseApiTemplateCsvRowModel
            {
                CompanyName = t.Company?.Name ?? string.Empty,
                BoardName = t.Board?.Name ?? string.Empty,
                Name = t.Name ?? string.Empty,
                HoursBudget = t.HoursBudget,
                InternalAnalysis = t.InternalAnalysis ?? string.Empty,
                LastUpdated = t.LastUpdated ?? string.Empty,
                PriorityName = t.Priority?.Name ?? string.Empty,
                Problem = t.Problem ?? string.Empty,
                Summary = t.Summary ?? string.Empty,
                TaskNotes = t.Tasks?.Select(b => b.Notes)?.ToList() ?? [],
                TaskCount = t.Tasks != null ? t.Tasks.Count : 0,
                UpdatedBy = t.UpdatedBy ?? string.Empty
            })
            .OrderBy(c => string.IsNullOrEmpty(c.CompanyName))
            .ThenBy(c => c.CompanyName)
            .ToList();

        // The same graphics and font are passed to every row builder, which returns per-column
        // info through its out parameter.
        var graphics = _exchangeServerController.GetSimpleGraphics(GraphicsUnit.Pixel);
        var font = _exchangeServerController.GetSimpleFont();

        // The header order must match the order of the values list built for each template, or
        // cells land under the wrong heading.
        var titleValues = new List<string>()
        {
            "Company Name",
            "Name",
            "Board Name",
            "Priority",
            "Summary",
            "Problem Description",
            "Hours Budgeted",
            "Analysis",
            "Last Updated On",
            "Updated By",
            "Task Count",
            "Task Notes",
        };

        // i is the 1-based spreadsheet row number, and the postfix increment gives the header row
        // 1; three templates then get rows 2, 3 and 4.
        uint i = 1;
        var titleRow = _exchangeServerController.SingleRow(graphics, font, out var baseCellsWidth, i++, titleValues.ToArray());
        var rows = new List<Row>();

        foreach (var item in templates)
        {
            // Notes are joined with a comma and two spaces, so ["Call", "Close"] becomes "Call,
            // Close"; string.Join writes null notes as empty text and an empty list gives "".
            var taskNotes = string.Join(",  ", item.TaskNotes?.Select(note => note) ?? []);

            var values = new List<string>()
            {
                item.CompanyName,
                item.Name,
                item.BoardName,
                item.PriorityName,
                item.Summary,
                item.Problem,
                item.HoursBudget.ToString(),
                item.InternalAnalysis,
                item.LastUpdated,
                item.UpdatedBy,
                item.TaskCount.ToString(),
                taskNotes
            };

            var row = _exchangeServerController.SingleRowMultiLineCellValues(graphics, font, out var currentCellsWidth, i++, values.ToArray());

            // Each data row's column info is merged into the header's baseCellsWidth, and any
            // return value is ignored, so baseCellsWidth is the object GenerateExcelReportGeneral
            // receives as columnInfo.
            _exchangeServerController.MergeColumnInfo(baseCellsWidth, currentCellsWidth);
            rows.Add(row);
        }

        // The collected rows are spread into an array, and the header row and merged column info
        // are passed alongside them.
        var byteArray = _exchangeServerController.GenerateExcelReportGeneral(
            sheetName: "Ticket Templates",
            headerRow: titleRow,
            columnInfo: baseCellsWidth,
            dataRows: [.. rows]);

        return byteArray;
    }

    // Builds a one-sheet report of companies in which the number of columns depends on the team
    // roles returned with the report.
    public async Task<byte[]> GetCompanyTeamsExcelReport()
    {
        var report = await _connectWiseController.GetCompanyTeamsReport();

        var graphics = _exchangeServerController.GetSimpleGraphics(GraphicsUnit.Pixel);
        var font = _exchangeServerController.GetSimpleFont();

        var titleValues = new List<string>()
        {
            "Company Identifier",
            "Company Name",
            "Status",
            "Last Invoice",
        };
        // Role columns sit between four fixed leading columns and five fixed trailing ones; with
        // TeamRoles ["Lead", "Backup"] the sheet has 4 + 2 + 5 = 11 columns.
        titleValues.AddRange(report.TeamRoles);
        titleValues.AddRange(new List<string>()
        {
            "Primary Name",
            "Phone",
            "Email",
            "Customer Type",
            "Market"
        });

        uint i = 1;
        var titleRow = _exchangeServerController.SingleRow(graphics, font, out var baseCellsWidth, i++, titleValues.ToArray());
        var rows = new List<Row>();

        foreach (var item in report.Items)
        {
            // LastInvoice is converted to the server's local time and formatted with the "d"
            // short-date pattern of the current culture; a null invoice date gives an empty cell.
            var values = new List<string>()
            {
                item.Identifier ?? string.Empty,
                item.Name ?? string.Empty,
                item.Status ?? string.Empty,
                item.LastInvoice?.ToLocalTime().ToString("d") ?? string.Empty,
            };
            // Role values are read in TeamRoles order so they line up with the role headers added
            // above, and a null member value becomes an empty cell.
            values.AddRange(report.TeamRoles.Select(r => item.TeamMembers[r] ?? string.Empty).ToArray());
            values.AddRange(new List<string>()
            {
                item.PrimaryName ?? string.Empty,
                item.Phone ?? string.Empty,
                item.Email ?? string.Empty,
                item.CustomerType ?? string.Empty,
                item.Market ?? string.Empty
            });

            var row = _exchangeServerController.SingleRowMultiLineCellValues(graphics, font, out var currentCellsWidth, i++, values.ToArray());
            // As in the template report, each row's column info is folded into the header's
            // baseCellsWidth before the sheet is generated.
            _exchangeServerController.MergeColumnInfo(baseCellsWidth, currentCellsWidth);
            rows.Add(row);
        }

        var byteArray = _exchangeServerController.GenerateExcelReportGeneral(
            sheetName: "Company Team",
            headerRow: titleRow,
            columnInfo: baseCellsWidth,
            dataRows: [.. rows]);

        return byteArray;
    }

    // Returns null when the organization does not exist; otherwise returns one entry per input IP,
    // in input order, with itemId used only for that existence check.
    public List<IpGeoData>? GetIpsData(int itemId, List<string> externalIps)
    {
        var org = _organizationController.GetOrganization(itemId);
        if (org == null) return null;

        var result = new List<IpGeoData>();

        foreach (var ip in externalIps)
        {
            // A record already stored for the IP takes precedence, and the external API is called
            // only when none is found; duplicate IPs in the list are each looked up and each
            // produce an entry.
            var cachedDb = _serverController.GetIpGeolocationDataFromDb(ip);

            // InternalDatabaseLocationName starts empty and is not set again here, whichever
            // branch runs.
            var model = new IpGeoData
            {
                GeolocationData = new Base.Servers.IpGeolocationDataDbModel(),
                InternalDatabaseLocationName = string.Empty
            };

            if (cachedDb == null)
            {
                // Only the external lookup gets the trimmed address; the stored-record lookup
                // above uses ip as given.
                var resp = _iIpGeolocationApiClient.LookupIPAddress(ipAddress: ip?.Trim(), true);

                // FoundFromInternalDatabase tells the caller which source filled the entry: false
                // here, true in the stored-record branch.
                model.FoundFromInternalDatabase = false;
                model.GeolocationData.ExternalIp = resp.Ip;
                // The Location and As blocks are copied only when present; otherwise those fields
                // keep the defaults of the freshly created IpGeolocationDataDbModel.
                if (resp.Location != null)
                {
                    model.GeolocationData.LocationCity = resp.Location.City;
                    model.GeolocationData.LocationRegion = resp.Location.Region;
                    model.GeolocationData.LocationCountry = resp.Location.Country;
                    model.GeolocationData.LocationLatitude = resp.Location.Latitude;
                    model.GeolocationData.LocationLongitude = resp.Location.Longitude;
                    model.GeolocationData.LocationPostalCode = resp.Location.PostalCode;
                    model.GeolocationData.LocationTimezone = resp.Location.Timezone;
                    model.GeolocationData.LocationGeonameId = resp.Location.GeonameId;
                }
                // The domain list is flattened to one comma-separated string such as "a.com,
                // b.com", or left null when the API returned none.
                model.GeolocationData.Domains = resp.Domains == null ? null : string.Join(", ", resp.Domains);
                if (resp.As != null)
                {
                    model.GeolocationData.AsAsn = resp.As.Asn;
                    model.GeolocationData.AsName = resp.As.Name;
                    model.GeolocationData.AsRoute = resp.As.Route;
                    model.GeolocationData.AsDomain = resp.As.Domain;
                    model.GeolocationData.AsType = resp.As.Type;
                }
                model.GeolocationData.Isp = resp.Isp;
                model.GeolocationData.ConnectionType = resp.ConnectionType;
                model.GeolocationData.FullJson = resp.FullJsonResponse;
            }
            else
            {
                var resp = cachedDb;

                model.FoundFromInternalDatabase = true;
                model.GeolocationData.ExternalIp = resp.ExternalIp;
                model.GeolocationData.LocationCity = resp.LocationCity;
                model.GeolocationData.LocationRegion = resp.LocationRegion;
                model.GeolocationData.LocationCountry = resp.LocationCountry;
                model.GeolocationData.LocationLatitude = resp.LocationLatitude;
                model.GeolocationData.LocationLongitude = resp.LocationLongitude;
                model.GeolocationData.LocationPostalCode = resp.LocationPostalCode;
                model.GeolocationData.LocationTimezone = resp.LocationTimezone;
                model.GeolocationData.LocationGeonameId = resp.LocationGeonameId;
                model.GeolocationData.Domains = resp.Domains == null ? null : string.Join(", ", resp.Domains);
                model.GeolocationData.AsAsn = resp.AsAsn;
                model.GeolocationData.AsName = resp.AsName;
                model.GeolocationData.AsRoute = resp.AsRoute;
                model.GeolocationData.AsDomain = resp.AsDomain;
                model.GeolocationData.AsType = resp.AsType;
                model.GeolocationData.Isp = resp.Isp;
                model.GeolocationData.ConnectionType = resp.ConnectionType;
                model.GeolocationData.FullJson = resp.FullJson;
            }

            result.Add(model);
        }

        return result;
    }

    // Returns, in input order, the members with a check-in started on today's UTC date; members
    // with no account id are left out with a warning.
    public async Task<List<string>> FilterCheckedInMembers(List<string> members)
    {
        // The task is labelled with the member count, and every decision below is logged to it so
        // a filtered result can be traced member by member.
        using var task = _taskManager.StartTask("BOT", "FilterCheckedInMembers", members.Count);

        try
        {
            _taskManager.Write("Members: " + string.Join(", ", members));
            var checkedInMembers = new List<string>();

            foreach (var member in members)
            {
                var accountId = await _connectWiseController.GetAccountIdBySystemMember(member);
                if (!accountId.HasValue)
                {
                    _taskManager.WriteWarning(
                        $"User {member} not found in ConnectWise. Skipping.");
                    continue;
                }

                var checkIn = await _checkInService.GetCheckIn(accountId.Value);

                // A valid check-in requires ALL of:
                //   1. checkIn is not null                    (check-in entry exists)
                //   2. checkIn.EndDate == null               (has not checked out)
                //   3. checkIn.StartDate is today (UTC)       (date is current, not stale)
                // Otherwise GetEffectiveCheckIn is consulted for an open entry started today.
                var todayUtc = DateTime.UtcNow.Date;
                // The property pattern fails on null as well as on a set EndDate, and >= lets a
                // start later than today count too. Dates compare in UTC: an entry opened at 20:00
                // at offset -05:00 starts at 01:00 UTC the next day and is judged by that day.
                var isValidCheckIn = checkIn is { EndDate: null }
                                     && checkIn.StartDate.UtcDateTime.Date >= todayUtc;

                if (!isValidCheckIn)
                {
                    // The fallback gets a second chance only through its start date; an effective
                    // entry from today makes the member count even when GetCheckIn returned
                    // nothing, a closed entry or a stale one.
                    var effective = await _checkInService.GetEffectiveCheckIn(accountId.Value);

                    if (effective is not null && effective.StartDate.UtcDateTime.Date >= todayUtc)
                    {
                        // This reason is only for the log, and it names which of the primary
                        // checks failed, in the same order as the pattern: null, then closed, then
                        // stale.
                        var reason = checkIn == null
                            ? "GetCheckIn returned null"
                            : checkIn.EndDate != null
                                ? $"GetCheckIn returned closed entry (EndDate: {checkIn.EndDate})"
                                : $"GetCheckIn returned stale entry (StartDate: {checkIn.StartDate})";

                        _taskManager.Write(
                            $"User {member} (AccountId: {accountId.Value}) {reason}, " +
                            $"but GetEffectiveCheckIn found open entry (Id: {effective.Id}, " +
                            $"Start: {effective.StartDate}, UtcDate: {effective.StartDate.UtcDateTime.Date:yyyy-MM-dd}). " +
                            $"Treating as Checked In.");
                        checkedInMembers.Add(member);
                        continue;
                    }

                    // From here the member is excluded, and exactly one log line records why: a
                    // stale effective entry is reported first, then a missing record, then a
                    // checked-out entry, and otherwise a stale open one.
                    if (effective is not null)
                    {
                        _taskManager.Write(
                            $"User {member} (AccountId: {accountId.Value}) GetEffectiveCheckIn found open entry " +
                            $"(Id: {effective.Id}, Start: {effective.StartDate}, UtcDate: {effective.StartDate.UtcDateTime.Date:yyyy-MM-dd}), " +
                            $"but it is stale (today UTC: {todayUtc:yyyy-MM-dd}). Treating as not checked in.");
                    }
                    else if (checkIn is null)
                    {
                        _taskManager.Write(
                            $"User {member} (AccountId: {accountId.Value}) is not checked in (no check-in record found).");
                    }
                    else if (checkIn.EndDate != null)
                    {
                        _taskManager.Write(
                            $"User {member} has checked out at {checkIn.EndDate}. No active check-in found. Treating as not checked in.");
                    }
                    else
                    {
                        _taskManager.Write(
                            $"User {member} check-in date {checkIn.StartDate} is older than today (UTC: {todayUtc:yyyy-MM-dd}). No active check-in found. Ignoring as stale.");
                    }
                    continue;
                }

                // The whole check-in is serialized with System.Text.Json into the log, so the
                // entry that qualified the member can be inspected later.
                _taskManager.Write(
                    $"User {member} is checked in. CheckIn: {JsonSerializer.Serialize(checkIn)}");
                checkedInMembers.Add(member);
            }

            return checkedInMembers;
        }
        catch (Exception ex)
        {
            // Any exception from an account or check-in lookup ends the whole call after logging,
            // so no partial list is returned.
            _taskManager.WriteError(ex, "FilterCheckedInMembers error");
            throw;
        }
    }
}

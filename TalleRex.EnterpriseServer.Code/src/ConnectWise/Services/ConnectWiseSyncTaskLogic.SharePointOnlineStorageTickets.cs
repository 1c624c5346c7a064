/*
 * Keeps ConnectWise tickets in step with SharePoint Online storage usage, one usage item per
 * tenant. For each item it matches the tenant's stored ticket records against the company's
 * tickets on the configured board. It then refreshes the item's ticket columns, records closures,
 * auto-closes a ticket when usage drops, or creates a new ticket once the limit is reached. A
 * second pass handles records whose tenant is missing from the usage snapshot, closing or dropping
 * them only within the run's scope. All methods share one run object that holds the settings, the
 * API client, the database context and an in-memory record list; every add or remove touches both
 * the context set and that list, so later lookups in the same run see the change. Removals made by
 * the per-item path reach the database only when SaveChangesAsync next runs on that context.
 */
using ConnectWiseProxy.GeneratedProxy;
using Microsoft.EntityFrameworkCore;

using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.ConnectWise;
using TalleRex.EnterpriseServer.Base.ConnectWise.Api;
using TalleRex.EnterpriseServer.Code.ConnectWise.Api;
using TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces;
using TalleRex.EnterpriseServer.Code.ConnectWise.Models;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.SharePointOnline.StorageMonitor;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.Providers.Base;
using TalleRex.Providers.Base.HostedSolution;
using NodaTime;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Services;

public partial class ConnectWiseSyncTaskLogic : IConnectWiseSyncTaskLogic
{
    private sealed partial class SharePointOnlineStorageTicketRun
    {
        /// <summary>
        /// State for one run, passed to every method below; Records mirrors the context's ticket
        /// set for this run.
        /// </summary>
        public ConnectWisePolicySettingsModel Settings { get; init; }
        public ConnectWiseApiClient Client { get; init; }
        public EnterpriseServerContext Db { get; init; }
        public List<SharePointOnlineStorageTicketEntity> Records { get; init; }
        public bool CanCreate { get; init; }
        /// <summary>
        /// Percentage that current usage is compared against when deciding whether to auto-close an
        /// open ticket.
        /// </summary>
        public int AutoCloseThreshold { get; init; }
        public bool SkipAfterHours { get; init; }
        /// <summary>
        /// Zero or less means the run is not scoped to a single organization; the gone-tenant pass
        /// then scopes by package tree instead.
        /// </summary>
        public int OrganizationItemId { get; init; }
    }

    /// <summary>
    /// Works out at most one outcome per item: refresh or close its open ticket, drop an orphan
    /// record, or create a ticket. ConnectWise is called only when there is an open record, or when
    /// the limit is reached and creation is allowed.
    /// </summary>
    private async Task ProcessSharePointOnlineStorageTicketAsync(
        SharePointOnlineStorageTicketRun run,
        SharePointOnlineStorageItem item)
    {
        // Sorted oldest first so that LastOrDefault below picks the newest open record when
        // several exist.
        var itemRecords = run.Records
            .Where(x => x.TenantId == item.TenantId)
            .OrderBy(x => x.CreatedDate)
            .ToList();

        var openRecord = itemRecords.LastOrDefault(x => x.IsTicketClosed == false);
        var reachedLimit = SharePointOnlineStorageTicketRules.ReachedLimit(item.DataAvailable, item.UsagePercent);

        // Example: with no open record and usage under the limit, or with creation disabled, the
        // method returns before any API call.
        if (openRecord == null && (!reachedLimit || run.CanCreate == false))
        {
            return;
        }

        // A null company id skips the item entirely, leaving open records and closed-record
        // cleanup for a later run.
        var companyId = GetSharePointOnlineStorageConnectWiseCompanyId(item);

        if (companyId == null)
        {
            _taskManager.WriteWarning(
                $"ConnectWise CompanyID is not set for organization(s) '{item.OrganizationNames}'. Skip tickets processing.");
            return;
        }

        // Tickets are cached per company, so tenants sharing a company fetch the board list only
        // once per run.
        var tickets = await GetSharePointOnlineStorageCompanyTicketsAsync(run, companyId);
        // Delete records of closed (in ConnectWise) tickets that left the board filter or the board.
        foreach (var e in itemRecords.Where(x => x.IsTicketClosed && tickets.All(t => t.Id != x.TicketId)))
        {
            // Safe inside the loop because it iterates itemRecords, a separate list, not
            // run.Records.
            run.Db.SharePointOnlineStorageTickets.Remove(e);
            run.Records.Remove(e);
        }

        if (openRecord != null)
        {
            // Matched by ticket id against the board-filtered list; a miss falls back to a direct
            // lookup below.
            var ticket = tickets.FirstOrDefault(x => x.Id == openRecord.TicketId);

            if (ticket != null)
            {
                ProcessSharePointOnlineStorageExistingTicket(run, item, openRecord, ticket);
                return;
            }

            var lookup = await run.Client.LookupTicketAsync(openRecord.TicketId);

            // Transient API/response problems must not orphan the open record: the org's live
            // ticket stays untouched and its record is re-matched on the next run (otherwise a
            // duplicate ticket would be created while the live one keeps receiving comments).
            if (lookup.Outcome != ConnectWiseTicketLookupOutcome.NotFound)
            {
                _taskManager.WriteWarning(
                    $"Ticket #{openRecord.TicketId} of organization(s) '{item.OrganizationNames}' exists in ConnectWise but is not found on the board of the SharePoint Online Storage Ticket Settings by its summary (moved or renamed?). It is skipped.");
                return;
            }

            // The ticket does not exist in ConnectWise anymore: drop the orphan record and fall
            // through so a new ticket is created when the usage is still above the limit
            // (it was probably deleted by a person).
            _taskManager.Write($"Ticket #{openRecord.TicketId} of organization(s) '{item.OrganizationNames}' was not found in ConnectWise.");
            // After the orphan is dropped, control reaches the creation step, so a replacement
            // ticket appears only if the limit is still reached.
            run.Db.SharePointOnlineStorageTickets.Remove(openRecord);
            run.Records.Remove(openRecord);
        }

        // CreateSharePointOnlineStorageTicketAsync rechecks CanCreate, so an orphan dropped during
        // a no-create run gets no replacement.
        if (reachedLimit)
        {
            await CreateSharePointOnlineStorageTicketAsync(run, item, companyId);
        }
    }

    /// <summary>
    /// Handles a record whose ticket was found on the board: either marks the record closed or
    /// keeps the ticket open and tries Auto-Close.
    /// </summary>
    private void ProcessSharePointOnlineStorageExistingTicket(
        SharePointOnlineStorageTicketRun run,
        SharePointOnlineStorageItem item,
        SharePointOnlineStorageTicketEntity record,
        Ticket ticket)
    {
        // Without board and status ids the closed check cannot run, so the columns are shown, the
        // ticket counts as open and the record is left unchanged.
        if (ticket.Board?.Id == null || ticket.Status?.Id == null)
        {
            FillSharePointOnlineStorageTicketColumns(item, ticket);
            item.HasOpenTicket = true;
            _taskManager.WriteWarning($"Cannot retrieve board or status for ticketId:'{ticket.Id}'. Organization(s): '{item.OrganizationNames}'.");
            return;
        }

        (record.OrgItemIds, record.OrganizationNames) = MergeSharePointOnlineStorageOrganizations(
            record.OrgItemIds, record.OrganizationNames, item, run.OrganizationItemId);

        // Closed status is judged from the board and status ids through CheckIfClosed, not from
        // the ticket's own closed fields.
        if (CheckIfClosed(run.Settings, run.Client, ticket.Board.Id.Value, ticket.Status.Id.Value))
        {
            _taskManager.Write($"Ticket #{ticket.Id} is closed.");

            // The note with the current usage description is posted only when usage data is
            // available for the item.
            if (item.DataAvailable)
            {
                run.Client.AddTicketNote(new ConnectWiseApiAddTicketNoteModel
                {
                    TicketId = ticket.Id,
                    Text = SharePointOnlineStorageTicketRules.GetDescription(item, _clock.GetCurrentInstant().ToDateTimeUtc().ToLocalTime()),
                    MarkAsDiscussion = true
                });
            }

            // The record is kept as closed rather than deleted; because it is no longer open, the
            // next run at the limit creates a new ticket, and the record is deleted once the
            // ticket leaves the board list.
            record.IsTicketClosed = true;
            record.ResolvedDate = GetSharePointOnlineStorageTicketResolvedDate(ticket);
            FillSharePointOnlineStorageTicketColumns(item, ticket);
        }
        else
        {
            FillSharePointOnlineStorageTicketColumns(item, ticket);
            item.HasOpenTicket = true;

            // Leaves the ticket open unless the rules say usage fell below AutoCloseThreshold.
            if (SharePointOnlineStorageTicketRules.DroppedBelowAutoCloseThreshold(
                    item.DataAvailable, item.UsagePercent, run.AutoCloseThreshold) == false)
            {
                return;
            }

            _taskManager.Write($"Usage {SharePointOnlineStorageReport.Format(item.UsagePercent)}% is below the Auto-Close Threshold {run.AutoCloseThreshold}%. Organization(s): '{item.OrganizationNames}'.");

            var droppedReason = SharePointOnlineStorageTicketRules.GetUsageDroppedReason(run.AutoCloseThreshold);
            // On success the columns are set locally to the configured Auto-Close status name and
            // the current time, without reading the ticket back from ConnectWise.
            if (TryAutoCloseSharePointOnlineStorageTicket(droppedReason, run.Settings, run.Client, ticket.Id, ticket.Board.Id.Value))
            {
                var resolvedDateUtc = _clock.GetCurrentInstant().ToDateTimeUtc();
                record.IsTicketClosed = true;
                record.ResolvedDate = resolvedDateUtc;
                item.HasOpenTicket = false;
                item.CwTicketStatus = run.Settings.TicketSharePointOnlineStorageAutoCloseStatusName;
                item.CwTicketResolvedDate = TicketDateFormatted(resolvedDateUtc.ToLocalTime());
            }
        }
    }

    /// <summary>
    /// Creates the ticket, stores its record at once, fills the item's columns and then passes the
    /// ticket on for import.
    /// </summary>
    private async Task CreateSharePointOnlineStorageTicketAsync(
        SharePointOnlineStorageTicketRun run,
        SharePointOnlineStorageItem item,
        string companyId)
    {
        if (run.CanCreate == false)
        {
            return;
        }

        // One opted-out organization is enough to stop creation for the whole item, even when
        // other organizations share the tenant.
        foreach (var organization in item.Organizations)
        {
            var generalSettings = _organizationController.Value.GetOrganizationGeneralSettings(organization.OrgItemId);

            if (generalSettings?.DisableTicketAutoCreationForSharePointStorage == true)
            {
                _taskManager.Write($"Disable CW Ticket Auto-Creation for SharePoint Storage is set for organization '{organization.Name}'. Ticket is not created for organization(s) '{item.OrganizationNames}'.");
                return;
            }
        }

        // Any failure while creating or saving is logged here and not rethrown, so the caller goes
        // on with the next item.
        try
        {
            var settings = run.Settings;
            var createdAt = _clock.GetCurrentInstant().ToDateTimeUtc();

            // statusName reports the status ConnectWise assigned; when it is null the configured
            // status name is shown instead.
            var ticketId = run.Client.CreateTicket(new ConnectWiseApiCreateTicketModel
            {
                Summary = SharePointOnlineStorageTicketRules.GetSummary(item.OrganizationNames),
                InitialDescription = SharePointOnlineStorageTicketRules.GetDescription(item, createdAt.ToLocalTime()),
                CompanyIdentifier = companyId,
                BoardName = settings.TicketSharePointOnlineStorageBoardName,
                TypeName = settings.TicketSharePointOnlineStorageTypeName,
                SubTypeName = settings.TicketSharePointOnlineStorageSubTypeName,
                PriorityName = settings.TicketSharePointOnlineStoragePriorityName,
                BudgetHours = settings.TicketSharePointOnlineStorageBudgetHours,
                StatusName = settings.TicketSharePointOnlineStorageStatusName,
            }, out var statusName);

            _taskManager.Write($"Ticket for organization(s) '{item.OrganizationNames}' was created. TicketId:'{ticketId}'.");

            // PackageId comes from the first organization of the item; the gone-tenant pass later
            // uses it for run scoping.
            var record = new SharePointOnlineStorageTicketEntity
            {
                TenantId = item.TenantId,
                OrgItemIds = GetSharePointOnlineStorageOrgItemIds(item),
                OrganizationNames = item.OrganizationNames,
                PackageId = item.Organizations[0].PackageId,
                TicketId = ticketId,
                CreatedDate = createdAt
            };

            run.Db.SharePointOnlineStorageTickets.Add(record);
            run.Records.Add(record);
            // Saved before the import, so the ticket id is stored even if the import step fails.
            await run.Db.SaveChangesAsync();

            // Now ticket exists, update item to display ID immediately
            item.CwTicketId = ticketId;
            item.CwTicketCreatedDate = TicketDateFormatted(createdAt.ToLocalTime());
            item.CwTicketStatus = statusName ?? settings.TicketSharePointOnlineStorageStatusName;
            item.CwTicketResolvedDate = null;
            item.HasOpenTicket = true;

            // When the index client is not configured, the ticket stays created and recorded, and
            // only the import is skipped.
            if (_azureIndexClient.Value.IsConfigured() == false)
            {
                _taskManager.Write($"TelriVan is not configured (Settings -> Policies -> Bot policy): ticket #{ticketId} is not passed to TelriVan.");
                return;
            }

            // Has its own catch so an import failure is not reported as a failed ticket creation.
            try
            {
                await _azureIndexTicketImporter.Value.ImportTicket(ticketId, run.SkipAfterHours, _taskManager.TopTask);
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, $"Passing ticket #{ticketId} to TelriVan is failed.");
            }
        }
        catch (Exception ex)
        {
            _taskManager.WriteError(ex, $"Creating ticket for organization(s) '{item.OrganizationNames}' is failed.");
        }
    }

    // Tickets whose tenant is no longer in the overused snapshot (org no longer has
    // SharePoint) are either Auto-Closed (opt-in policy Setting) or left to a person.
    // Scope: only tickets of tenants under the run scope (so an OU run does not touch
    // other OUs, nor an organization run a sibling organization).
    private async Task ProcessSharePointOnlineStorageGoneTenantsAsync(
        SharePointOnlineStorageTicketRun run,
        List<SharePointOnlineStorageItem> items,
        int rootPackageId,
        int organizationItemId)
    {
        // Records whose tenant is missing from this set are the candidates for the gone-tenant
        // check.
        var itemTenantIds = items.Select(x => x.TenantId).ToHashSet();
        var runPackageIds = new HashSet<int>();

        // A package-scoped run collects the root package, all packages below it and the root
        // itself; an organization run leaves the set empty and scopes by organization id.
        if (organizationItemId <= 0)
        {
            runPackageIds = _packageController.Value.GetPackagePackages(rootPackageId, true)
                .Select(x => x.PackageId)
                .Append(rootPackageId)
                .ToHashSet();
        }

        // ToList takes a copy because records are removed from run.Records inside the loop.
        foreach (var record in run.Records
                     .Where(x => itemTenantIds.Contains(x.TenantId) == false)
                     .ToList())
        {
            // Lets the task stop between records; the OperationCanceledException this can raise is
            // rethrown below rather than logged.
            _taskManager.InterruptionPoint();

            try
            {
                if (!SharePointOnlineStorageTicketRules.IsInRunScope(
                        ParseSharePointOnlineStorageOrgItemIds(record.OrgItemIds), record.PackageId, organizationItemId, runPackageIds))
                {
                    continue;
                }

                // Absence from the snapshot alone is not enough; the record is kept unless the
                // database confirms the tenant is gone.
                if (IsSharePointOnlineStorageTenantGone(run.Db, record) == false)
                {
                    continue;
                }

                // A closed record is removed directly. With Auto-Close off, an open record is also
                // removed while its ticket stays open for a person. With Auto-Close on, a failed
                // close keeps the record for the next run.
                if (record.IsTicketClosed == false)
                {
                    if (run.Settings.TicketSharePointOnlineStorageAutoCloseEnabled == false)
                    {
                        _taskManager.Write($"Organization(s) '{record.OrganizationNames}' no longer have SharePoint Online. Auto-Close is turned off: ticket #{record.TicketId} is left to a person.");
                    }
                    else
                    {
                        var closed = await TryAutoCloseSharePointOnlineStorageGoneTicketAsync(run, record);

                        if (closed == false)
                        {
                            continue;
                        }
                    }
                }

                // When SharePoint Online comes back, a new ticket is created.
                run.Db.SharePointOnlineStorageTickets.Remove(record);
                run.Records.Remove(record);
                // Saved per record, so removals already made survive an error on a later record.
                await run.Db.SaveChangesAsync();
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, $"Error during process SharePoint Online Storage ticket #{record.TicketId} of organization(s) '{record.OrganizationNames}'");
            }
        }
    }

    /// <summary>
    /// Returns true when the record can be dropped: the ticket no longer exists, is already closed,
    /// or was just closed.
    /// </summary>
    private async Task<bool> TryAutoCloseSharePointOnlineStorageGoneTicketAsync(
        SharePointOnlineStorageTicketRun run,
        SharePointOnlineStorageTicketEntity record)
    {
        var lookup = await run.Client.LookupTicketAsync(record.TicketId);

        switch (lookup.Outcome)
        {
            case ConnectWiseTicketLookupOutcome.NotFound:
                return true;
            // A ticket the API member may not read keeps its record, so it is checked again next
            // run.
            case ConnectWiseTicketLookupOutcome.Forbidden:
                _taskManager.WriteWarning($"Ticket #{record.TicketId} is not available for the ConnectWise API member.");
                return false;
            // Any other outcome reads the returned ticket and checks its board and status before
            // closing it.
            default:
                var ticket = lookup.Ticket;

                if (ticket.Board == null || ticket.Status == null)
                {
                    _taskManager.WriteWarning($"Cannot retrieve board or status for ticketId:'{ticket.Id}'.");
                    return false;
                }

                // Already closed in ConnectWise (by someone or a previous run): nothing to do here,
                // the record is removed by the caller.
                if (ticket.IsClosed ||
                    CheckIfClosed(run.Settings, run.Client, ticket.Board.Id, ticket.Status.Id))
                {
                    return true;
                }

                // The reason text goes into the Auto-Close note added to the ticket.
                return TryAutoCloseSharePointOnlineStorageTicket("organization no longer has SharePoint Online", run.Settings, run.Client, ticket.Id, ticket.Board.Id);
        }
    }

    /// <summary>
    /// Returns true only when the policy allows Auto-Close, the named status exists on the ticket's
    /// board, and both the status update and the note succeed.
    /// </summary>
    private bool TryAutoCloseSharePointOnlineStorageTicket(
        string autoCloseReason,
        ConnectWisePolicySettingsModel connectWiseSettings,
        ConnectWiseApiClient connectWiseApiClient,
        int ticketId,
        int boardId)
    {
        if (connectWiseSettings.TicketSharePointOnlineStorageAutoCloseEnabled == false)
        {
            _taskManager.Write($"Auto-Close setting is turned off in policy: ticket #{ticketId} is not closed.");
            return false;
        }

        _taskManager.Write($"Try to Auto-Close ticket #'{ticketId}'.");

        var autoCloseStatusName = connectWiseSettings.TicketSharePointOnlineStorageAutoCloseStatusName?.Trim();
        // Names are trimmed and compared without regard to case, so a configured " closed "
        // matches a board status "Closed"; a null configured name matches nothing.
        var autoCloseStatus = connectWiseApiClient.GetBoardStatuses(boardId).Find(x => x.Name.Trim().Equals(autoCloseStatusName, StringComparison.InvariantCultureIgnoreCase));

        if (autoCloseStatus == null)
        {
            _taskManager.WriteWarning($"Status of ticket #{ticketId} will not be updated. Cannot find related status '{autoCloseStatusName}' at its board.");
            return false;
        }

        try
        {
            // The status is updated before the note is added; an exception from either call is
            // logged and reported as false.
            connectWiseApiClient.UpdateTicketStatus(ticketId, autoCloseStatus.Id);
            connectWiseApiClient.AddTicketNote(new ConnectWiseApiAddTicketNoteModel
            {
                TicketId = ticketId,
                Text = SharePointOnlineStorageTicketRules.GetAutoCloseNote(autoCloseReason),
                MarkAsDiscussion = true
            });

            _taskManager.Write($"Auto-Close ticket #'{ticketId}' - success.");

            return true;
        }
        catch (Exception ex)
        {
            _taskManager.WriteError(ex, $"Auto-Close ticket #'{ticketId}' is failed.");
            return false;
        }
    }

    /// <summary>
    /// A tenant counts as gone when none of the record's organizations that still exist has O365
    /// settings with the same tenant id; if none of them exists at all, it is gone too.
    /// </summary>
    private bool IsSharePointOnlineStorageTenantGone(
        EnterpriseServerContext db,
        SharePointOnlineStorageTicketEntity record)
    {
        // Materialized so the Contains filter below runs against a plain list of ids.
        var orgItemIds = ParseSharePointOnlineStorageOrgItemIds(record.OrgItemIds).ToList();
        var orgIds = db.ExchangeOrganizations
            .Where(x => orgItemIds.Contains(x.ItemID))
            .Select(x => x.ItemID)
            .ToList();

        return orgIds.Any(x => _organizationController.Value.GetOrganizationO365Settings(x)?.TenantId == record.TenantId) == false;
    }

    /// <summary>
    /// Reads the company's tickets from the per-run cache, filling it on first use.
    /// </summary>
    private async Task<IList<Ticket>> GetSharePointOnlineStorageCompanyTicketsAsync(SharePointOnlineStorageTicketRun run, string companyId)
    {
        if (run.TicketsByCompany.TryGetValue(companyId, out var tickets) == false)
        {
            // Filtered by the fixed summary pattern and the configured board name; the result is
            // kept only for this run.
            tickets = await run.Client.GetOverusageTickets(
                companyId,
                "SharePoint Online Storage Limit %",
                run.Settings.TicketSharePointOnlineStorageBoardName);

            run.TicketsByCompany[companyId] = tickets;
        }

        return tickets;
    }

    /// <summary>
    /// Copies the ticket's id, status, created date and resolved date into the item's display
    /// columns.
    /// </summary>
    private void FillSharePointOnlineStorageTicketColumns(SharePointOnlineStorageItem item, Ticket ticket)
    {
        item.CwTicketId = ticket.Id;
        item.CwTicketStatus = ticket.Status?.Name;

        // When dateEntered is missing or cannot be parsed, the created date column keeps whatever
        // value it already had.
        if (ticket._info != null &&
            ticket._info.TryGetValue("dateEntered", out var dateEnteredText) &&
            TryParseConnectWiseUtcDate(dateEnteredText, out var createdUtc))
        {
            item.CwTicketCreatedDate = TicketDateFormatted(createdUtc.ToLocalTime());
        }

        var resolvedUtc = GetSharePointOnlineStorageTicketResolvedDate(ticket);
        // Cleared when the ticket has no resolved or closed date, so a reopened ticket shows no
        // resolved date.
        item.CwTicketResolvedDate = resolvedUtc.HasValue ? TicketDateFormatted(resolvedUtc.Value.ToLocalTime()) : null;
    }

    // dateResolved/_info timestamps are UTC invariant ISO strings (no zone designator). Convert from UTC
    // for display.
    private static DateTime? GetSharePointOnlineStorageTicketResolvedDate(Ticket ticket)
    {
        // DateResolved is preferred; ClosedDate is used only when ClosedFlag is true.
        if (TryParseConnectWiseUtcDate(ticket.DateResolved, out var resolvedUtc))
        {
            return resolvedUtc;
        }

        if (ticket.ClosedFlag.GetValueOrDefault() && TryParseConnectWiseUtcDate(ticket.ClosedDate, out var closedUtc))
        {
            return closedUtc;
        }

        return null;
    }

    /// <summary>
    /// AssumeUniversal treats a string without a zone as UTC, and AdjustToUniversal returns it with
    /// Utc kind; null or unparseable input returns false.
    /// </summary>
    private static bool TryParseConnectWiseUtcDate(string value, out DateTime utc)
    {
        return DateTime.TryParse(value, global::System.Globalization.CultureInfo.InvariantCulture, global::System.Globalization.DateTimeStyles.AdjustToUniversal | global::System.Globalization.DateTimeStyles.AssumeUniversal, out utc);
    }

    /// <summary>
    /// Holds three account types: archived, shared mailbox and equipment mailbox.
    /// </summary>
    internal static readonly ExchangeAccountType[] ContactSyncAccountTypes =
    {
        ExchangeAccountType.Archived,
        ExchangeAccountType.SharedMailbox,
        ExchangeAccountType.EquipmentMailbox
    };
}

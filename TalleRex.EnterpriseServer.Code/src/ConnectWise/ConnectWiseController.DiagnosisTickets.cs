/*
 * Builds the ticket list for one device from two stored tables: diagnosis tickets and general
 * ConnectWise ticket records. When the ConnectWise settings verify and a client is available,
 * ReadLiveAsync reads each eligible ticket through a shared semaphore. The results update the
 * tracked entities, and one SaveChangesAsync persists them. Both sets are then mapped to
 * DeviceTicketInfo rows with an optional link and sorted together.
 */
using TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using System.Text.Json;
using System.Text.Json.Nodes;
using TalleRex.EnterpriseServer.Base.ConnectWise;
using TalleRex.EnterpriseServer.Base.ConnectWise.Api;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Code.ConnectWise;

public partial class ConnectWiseController : IConnectWiseController
{
    /// <summary>
    /// Returns the diagnosis tickets and ConnectWise tickets recorded for a
    /// device. When ConnectWise is configured, the live status of the tickets
    /// is read (at most four calls at a time) and stored before the list is
    /// built. Open tickets come first, newest first.
    /// </summary>
    public async Task<List<DeviceTicketInfo>> GetAllDiagnosisTicketsAsync(int deviceId, bool refresh)
    {
        await using var db = _dbContextFactory.Create();

        var tickets = await db.DeviceDiagnosisTickets
            .Where(t => t.DeviceId == deviceId)
            .ToListAsync();
        var records = (await db.ConnectWiseTickets
            .Where(t => t.DeviceId == deviceId)
            .ToListAsync()).ToList();

        var policy = _connectWisePolicy.Value.GetSettings();
        var canCall = _connectWisePolicy.Value.VerifyConnectWiseSettings(policy);
        // When the settings fail verification, ticketUrl and client stay null. The live-read block
        // is then skipped, and every row is returned without a link.
        var ticketUrl = canCall ? TicketUrlFormat(policy) : null;
        var client = canCall ? GetConnectWiseApiClient() : null;
        var now = DateTime.UtcNow;
        // One gate is shared by both batches of reads below. It is disposed only at method exit,
        // after every read has been awaited.
        using var gate = new SemaphoreSlim(4);

        if (client != null)
        {
            // Closed diagnosis tickets are re-read only when refresh is true. WhenAll keeps each
            // read result paired with its entity.
            var live = await Task.WhenAll(tickets
                .Where(t => refresh || !t.IsTicketClosed)
                .ToList()
                .Select(async t => new KeyValuePair<DeviceDiagnosisTicketsEntity, LiveRead>(
                    t, await ReadLiveAsync(client, gate, t.TicketId))));

            // Refresh our current records with the newest ConnectWise statuses.
            foreach (var row in live.Where(r => r.Value.StatusNote != null))
            {
                // A status note becomes the status name. If the same row also reports Read, the
                // next loop overwrites that name.
                row.Key.LastStatusCheckedUtc = now;
                row.Key.LastStatusName = row.Value.StatusNote;
            }

            foreach (var row in live.Where(r => r.Value.Read))
            {
                var ticket = row.Key;
                var apiTicket = row.Value.Ticket;
                ticket.LastStatusCheckedUtc = now;

                // A successful read that returns no ticket is handled like a closed ticket, but it
                // gets its own status text.
                if (apiTicket == null || apiTicket.IsClosed)
                {
                    ticket.IsTicketClosed = true;
                    // The null-coalescing assignment keeps the first close time across later
                    // refreshes.
                    ticket.ClosedUtc ??= now;
                    ticket.LastStatusName = apiTicket != null
                        ? apiTicket.Status?.Name ?? "Closed"
                        : "Not found in ConnectWise";
                }
                else
                {
                    ticket.LastStatusName = apiTicket.Status?.Name;
                }
            }

            // General records are re-read only while open, whatever the value of refresh.
            var recordReads = await Task.WhenAll(records
                .Where(u => !u.IsTicketClosed)
                .ToList()
                .Select(async r => new KeyValuePair<ConnectWiseTicketsEntity, LiveRead>(
                    r, await ReadLiveAsync(client, gate, r.TicketId))));

            foreach (var row in recordReads)
            {
                // For these records a status note takes precedence, so the Read branch is skipped
                // for that row.
                if (row.Value.StatusNote != null)
                {
                    row.Key.Status = row.Value.StatusNote;
                }
                else if (row.Value.Read)
                {
                    var apiTicket = row.Value.Ticket;
                    if (apiTicket == null || apiTicket.IsClosed)
                    {
                        row.Key.IsTicketClosed = true;
                    }

                    // A ticket whose API status has no name keeps its previously stored status.
                    row.Key.Status = apiTicket != null
                        ? apiTicket.Status?.Name ?? row.Key.Status
                        : "Not found in ConnectWise";
                }
            }

            // One save persists the changes to both entity sets, because both were loaded from
            // this context and are tracked by it.
            await db.SaveChangesAsync();
        }

        var result = new List<DeviceTicketInfo>();

        foreach (var ticket in tickets)
        {
            result.Add(new DeviceTicketInfo
            {
                TicketId = ticket.TicketId,
                Source = DeviceTicketSource.Diagnosis,
                Summary = ticket.Summary,
                StatusName = ticket.LastStatusName ?? "Status unavailable",
                IsClosed = ticket.IsTicketClosed,
                OpenedUtc = ticket.CreatedUtc,
                LastUpdatedUtc = ticket.LastAppendedUtc ?? ticket.LastStatusCheckedUtc,
                ClosedUtc = ticket.ClosedUtc,
                FirstAnalysisId = ticket.FirstAnalysisId,
                LastAnalysisId = ticket.LastAnalysisId,
                AttachmentOutcome = ticket.AttachmentOutcome,
                TicketUrl = ticketUrl == null ? null : string.Format(CultureInfo.InvariantCulture, ticketUrl, ticket.TicketId)
            });
        }

        foreach (var record in records)
        {
            // Type 2 maps to Alert and 3 maps to Security. Any other value maps to General.
            var source = record.Type switch
            {
                2 => DeviceTicketSource.Alert,
                3 => DeviceTicketSource.Security,
                _ => DeviceTicketSource.General
            };

            result.Add(new DeviceTicketInfo
            {
                TicketId = record.TicketId,
                Source = source,
                StatusName = string.IsNullOrWhiteSpace(record.Status) ? "Status unavailable" : record.Status,
                IsClosed = record.IsTicketClosed,
                OpenedUtc = record.CreatedDate.UtcDateTime,
                TicketUrl = ticketUrl == null ? null : string.Format(CultureInfo.InvariantCulture, ticketUrl, record.TicketId)
            });
        }

        // The sort key false orders before true. For example, an open ticket from yesterday
        // precedes a closed ticket opened today.
        return result
            .OrderBy(r => r.IsClosed)
            .ThenByDescending(r => r.OpenedUtc)
            .ToList();
    }
}

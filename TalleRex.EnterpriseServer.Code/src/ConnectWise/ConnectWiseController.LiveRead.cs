using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base.ConnectWise.Api;
using TalleRex.EnterpriseServer.Code.ConnectWise.Api;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;

namespace TalleRex.EnterpriseServer.Code.ConnectWise
{
    // Helpers of the live ticket reads that GetAllDiagnosisTicketsAsync (.DiagnosisTickets) and GetTicketStatusAndPriority (.AccountAndCompanyLookup) make.
    public partial class ConnectWiseController
    {
        // One gate per device for EnsureDeviceDiagnosisTicketAsync, kept for the life of the process.
        private static readonly ConcurrentDictionary<int, SemaphoreSlim> DeviceTicketGates = new();

        // How long AttachEvidenceAsync waits for one document upload before it reports it as not attached.
        private static readonly TimeSpan DocumentUploadTimeout = TimeSpan.FromSeconds(60);

        // The body EnsureDeviceDiagnosisTicketAsync runs under the device's gate: append to the
        // device's open diagnosis ticket or create one (.TicketForAnalysis).
        private Task<DeviceDiagnosisTicketOutcome> EnsureDeviceDiagnosisTicketLockedAsync(DeviceDiagnosisTicketRequest request)
            => AppendOrCreateTicketForAnalysisAsync(request);

        private static string? BuildBucketConditions(string? bucket, ConnectWiseApiCustomerTicketTaxonomy taxonomy, string? search)
            => CustomerTicketConditions.Build(bucket, taxonomy, search);

        // One live read of a ticket. Read: ConnectWise answered whether the ticket exists (Ticket
        // is null when it no longer does). StatusNote: the read did not complete but left a text
        // to show (a 403); null when the read failed outright, and then nothing is changed.
        private sealed record LiveRead(bool Read, ConnectWiseApiTicket? Ticket, string? StatusNote)
        {
            public static readonly LiveRead Failed = new(false, null, null);
        }

        private async Task<LiveRead> ReadLiveAsync(ConnectWiseApiClient client, SemaphoreSlim gate, int ticketId)
        {
            await gate.WaitAsync();
            try
            {
                return ToLiveRead(await client.LookupTicketAsync(ticketId));
            }
            catch (Exception ex)
            {
                _taskManager.WriteWarning(ex, $"Ticket #{ticketId}: status could not be read.");
                return LiveRead.Failed;
            }
            finally
            {
                gate.Release();
            }
        }

        private static LiveRead ToLiveRead(ConnectWiseTicketLookup lookup) => lookup.Outcome switch
        {
            ConnectWiseTicketLookupOutcome.Forbidden => new LiveRead(false, null, NotAccessibleStatus),
            ConnectWiseTicketLookupOutcome.NotFound => new LiveRead(true, null, null),
            _ => new LiveRead(true, lookup.Ticket, null),
        };

        private async Task<KeyValuePair<DeviceDiagnosisTicketsEntity, LiveRead>> RefreshDiagnosisTicketAsync(DeviceDiagnosisTicketsEntity ticket)
        {
            using var gate = new SemaphoreSlim(1);
            return new(ticket, await ReadLiveAsync(GetConnectWiseApiClient(), gate, ticket.TicketId));
        }

        private async Task<KeyValuePair<ConnectWiseTicketsEntity, LiveRead>> RefreshDiagnosisTicketAsync(ConnectWiseTicketsEntity ticket)
        {
            using var gate = new SemaphoreSlim(1);
            return new(ticket, await ReadLiveAsync(GetConnectWiseApiClient(), gate, ticket.TicketId));
        }

        // The same rules GetAllDiagnosisTicketsAsync applies to a diagnosis ticket.
        private static void ApplyLiveRead(DeviceDiagnosisTicketsEntity ticket, LiveRead read)
        {
            var now = DateTime.UtcNow;
            if (read.StatusNote != null)
            {
                ticket.LastStatusCheckedUtc = now;
                ticket.LastStatusName = read.StatusNote;
                return;
            }
            if (!read.Read)
                return;

            ticket.LastStatusCheckedUtc = now;
            if (read.Ticket == null || read.Ticket.IsClosed)
            {
                ticket.IsTicketClosed = true;
                ticket.ClosedUtc ??= now;
                ticket.LastStatusName = read.Ticket != null ? read.Ticket.Status?.Name ?? "Closed" : "Not found in ConnectWise";
            }
            else
            {
                ticket.LastStatusName = read.Ticket.Status?.Name;
            }
        }

        // The same rules GetAllDiagnosisTicketsAsync applies to a device ticket record.
        private static void ApplyLiveRead(ConnectWiseTicketsEntity record, LiveRead read)
        {
            if (read.StatusNote != null)
            {
                record.Status = read.StatusNote;
                return;
            }
            if (!read.Read)
                return;

            if (read.Ticket == null || read.Ticket.IsClosed)
                record.IsTicketClosed = true;
            record.Status = read.Ticket != null ? read.Ticket.Status?.Name ?? record.Status : "Not found in ConnectWise";
            record.ActualStatus = record.Status;
            record.ActualPriority = read.Ticket?.PriorityName ?? record.ActualPriority;
            record.ModifiedDate = read.Ticket?.LastUpdated ?? record.ModifiedDate;
        }
    }
}

/*
 * Runs the controller's ConnectWise domain-record, time-entry and device-ticket operations. Most
 * methods open a task-manager task that logs their parameters, and on an exception they record it
 * with WriteError and rethrow it. Database work uses a fresh context created for each call, and
 * EsMapper converts between entities and API models. Time entries are built as
 * ConnectWiseApiTicketTimeEntry objects charged either to a charge code or to a service ticket.
 * Device tickets share the DeviceDiagnosisTickets table: problem reports use rows whose
 * FirstAnalysisId is zero, while exclusion notes go to rows whose FirstAnalysisId is nonzero.
 */
using System.Globalization;
using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Base.ConnectWise;
using TalleRex.EnterpriseServer.Base.ConnectWise.Api;
using TalleRex.EnterpriseServer.Code.ConnectWise.Api;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Mapper;
using TalleRex.EnterpriseServer.Code.WindowsAgent.Diagnostics;

namespace TalleRex.EnterpriseServer.Code.ConnectWise;

// ConnectWise domain records, time entries and the per-device diagnosis
// tickets. A device has at most one open problem-report ticket at a time
// (FirstAnalysisId == 0): repeated reports while it is worked on are added
// to it as internal notes; once it closes, a new one is opened.
public partial class ConnectWiseController
{
    public async Task<IEnumerable<ConnectWiseDomainRecordsDoesNotExist>> GetConnectWiseDomainsRecordsDoesNotExist(int packageId, ConnectWiseDomainRecordsDoesNotExistType type, bool? isTicketClosed)
    {
        using var _ = _taskManager.StartTask("CONNECT_WISE", "GET_DOMAINS_RECORDS_DOES_NOT_EXIST");
        _taskManager.WriteParameter("PackageId", packageId);
        _taskManager.WriteParameter("Type", type);
        // A null flag is logged as an empty string; otherwise the invariant culture gives "True"
        // or "False".
        _taskManager.WriteParameter("IsTicketClosed", isTicketClosed.HasValue ? isTicketClosed.Value.ToString(CultureInfo.InvariantCulture) : string.Empty);

        try
        {
            await using var db = _dbContextFactory.Create();

            // When isTicketClosed is null the second condition holds for every row, so open and
            // closed records are both returned; true returns only closed ones. ToListAsync
            // materialises the rows before the context is disposed at method exit, which a
            // deferred query could not survive.
            return await db.ConnectWiseDomainRecordsDoesNotExist
                .Where(o => o.PackageId == packageId && o.TypeId == (byte)type && (isTicketClosed == null || o.IsTicketClosed == isTicketClosed))
                .Select(item => EsMapper.ToConnectWiseDomainRecordsDoesNotExist(item))
                .ToListAsync();
        }
        catch (Exception e)
        {
            _taskManager.WriteError(e);
            throw;
        }
    }

    public async Task<int> AddConnectWiseDomaineDomainNonCompliantDmarcRecord(ConnectWiseDomainNonCompliantDmarcRecord connectWiseDomainNonCompliantDmarcRecord)
    {
        using var _ = _taskManager.StartTask("CONNECT_WISE", "ADD_DOMAIN_NON_COMPLIANT_DMARC_RECORD");
        _taskManager.WriteParameter("PackageId", connectWiseDomainNonCompliantDmarcRecord.PackageId);
        _taskManager.WriteParameter("DomainId", connectWiseDomainNonCompliantDmarcRecord.DomainId);

        try
        {
            // The mapper builds a new entity, and the fresh context tracks it as Added.
            var entity = EsMapper.ToConnectWiseDomainNonCompliantDmarcRecordsEntity(connectWiseDomainNonCompliantDmarcRecord);

            await using var db = _dbContextFactory.Create();

            await db.AddAsync(entity);
            await db.SaveChangesAsync();

            // Read after SaveChangesAsync, by which point EF Core has written any store-generated
            // key back to the entity.
            return entity.Id;
        }
        catch (Exception e)
        {
            _taskManager.WriteError(e);
            throw;
        }
    }

    public async Task UpdateConnectWiseDomainNonCompliantDmarcRecord(ConnectWiseDomainNonCompliantDmarcRecord connectWiseDomainNonCompliantDmarcRecord)
    {
        using var _ = _taskManager.StartTask("CONNECT_WISE", "UPDATE_DOMAIN_NON_COMPLIANT_DMARC_RECORD");
        _taskManager.WriteParameter("PackageId", connectWiseDomainNonCompliantDmarcRecord.PackageId);
        _taskManager.WriteParameter("Id", connectWiseDomainNonCompliantDmarcRecord.Id);

        try
        {
            var entity = EsMapper.ToConnectWiseDomainNonCompliantDmarcRecordsEntity(connectWiseDomainNonCompliantDmarcRecord);

            await using var db = _dbContextFactory.Create();

            // Update attaches the mapped entity as Modified, so every mapped column is overwritten
            // from the passed model and matched by its Id. If no row has that Id, SaveChangesAsync
            // throws, and the exception is logged and rethrown.
            db.Update(entity);
            await db.SaveChangesAsync();
        }
        catch (Exception e)
        {
            _taskManager.WriteError(e);
            throw;
        }
    }

    public async Task<IEnumerable<ConnectWiseDomainNonCompliantDmarcRecord>> GetConnectWiseDomainNonCompliantDmarcRecords(int packageId, bool? isTicketClosed)
    {
        using var _ = _taskManager.StartTask("CONNECT_WISE", "GET_DOMAIN_NON_COMPLIANT_DMARC_RECORDS");
        _taskManager.WriteParameter("PackageId", packageId);
        _taskManager.WriteParameter("IsTicketClosed", isTicketClosed.HasValue ? isTicketClosed.Value.ToString(CultureInfo.InvariantCulture) : string.Empty);

        try
        {
            await using var db = _dbContextFactory.Create();

            return await db.ConnectWiseDomainNonCompliantDmarcRecords
                .Where(o => o.PackageId == packageId && (isTicketClosed == null || o.IsTicketClosed == isTicketClosed))
                .Select(item => EsMapper.ToConnectWiseDomainNonCompliantDmarcRecord(item))
                .ToListAsync();
        }
        catch (Exception e)
        {
            _taskManager.WriteError(e);
            throw;
        }
    }

    public ConnectWiseDomainNonCompliantDmarcRecord GetConnectWiseDomainNonCompliantDmarcRecordsOpenTicket(int domainId)
    {
        using var _ = _taskManager.StartTask("CONNECT_WISE", "GET_DOMAIN_NON_COMPLIANT_DMARC_RECORDS_OPEN_TICKET");
        _taskManager.WriteParameter("DomainId", domainId);

        try
        {
            using var db = _dbContextFactory.Create();

            // With no ordering, FirstOrDefault picks an arbitrary row if a domain has more than
            // one unclosed record.
            return EsMapper.ToConnectWiseDomainNonCompliantDmarcRecord(db.ConnectWiseDomainNonCompliantDmarcRecords.FirstOrDefault(o => o.DomainId == domainId && o.IsTicketClosed == false));
        }
        catch (Exception e)
        {
            _taskManager.WriteError(e);
            throw;
        }
    }

    public async Task<int> AddTimeEntryWithChargeCode(string memberIdentifier, string chargeCode, string workType, DateTimeOffset timeStart, DateTimeOffset timeEnd, string? notes = null, double? hoursDeduct = null)
    {
        using var _ = _taskManager.StartTask("CONNECT_WISE", "ADD_TIME_ENTRY_WITH_CHARGE_CODE", memberIdentifier);
        _taskManager.WriteParameter("ChargeCode", chargeCode);
        _taskManager.WriteParameter("WorkType", workType);
        _taskManager.WriteParameter("TimeStart", timeStart.ToString("o"));
        _taskManager.WriteParameter("TimeEnd", timeEnd.ToString("o"));

        try
        {
            // The charge-code name is resolved to its ConnectWise id before the entry is built, so
            // an unknown code fails here and no entry is created.
            var chargeCodeId = await GetConnectWiseApiClient().GetChargeCodeId(chargeCode);

            var timeEntry = new ConnectWiseApiTicketTimeEntry
            {
                Identifier = memberIdentifier,
                ChargeToId = chargeCodeId,
                ChargeToType = ConnectWiseApiTimeEntryChargeToType.ChargeCode,
                WorkType = workType,
                TimeStart = timeStart,
                TimeEnd = timeEnd,
                Notes = notes ?? $"PTO: {timeStart:yyyy-MM-dd}",
                BillableNoCharge = true,
                HoursDeduct = hoursDeduct
            };

            var timeEntryId = GetConnectWiseApiClient().AddTimeEntry(timeEntry);

            _taskManager.Write($"Created Time Entry with ID {timeEntryId}");

            return timeEntryId;
        }
        catch (Exception e)
        {
            _taskManager.WriteError(e, "AddTimeEntryWithChargeCode error");
            throw;
        }
    }

    public Task<int> AddTimeEntry(string memberIdentifier, int ticketId, string workType, DateTimeOffset timeStart, DateTimeOffset timeEnd, string? notes = null)
    {
        using var _ = _taskManager.StartTask("CONNECT_WISE", "ADD_TIME_ENTRY", memberIdentifier);
        _taskManager.WriteParameter("TicketId", ticketId.ToString(CultureInfo.InvariantCulture));
        _taskManager.WriteParameter("WorkType", workType);
        _taskManager.WriteParameter("TimeStart", timeStart.ToString("o"));
        _taskManager.WriteParameter("TimeEnd", timeEnd.ToString("o"));

        try
        {
            var timeEntry = new ConnectWiseApiTicketTimeEntry
            {
                Identifier = memberIdentifier,
                ChargeToId = ticketId,
                ChargeToType = ConnectWiseApiTimeEntryChargeToType.ServiceTicket,
                WorkType = workType,
                TimeStart = timeStart,
                TimeEnd = timeEnd,
                Notes = notes
            };

            // Because this method is not async, a failure here escapes from the call itself and is
            // not wrapped in the returned task.
            var timeEntryId = GetConnectWiseApiClient().AddTimeEntry(timeEntry);

            _taskManager.Write($"Created Time Entry with ID {timeEntryId} for Ticket {ticketId}");

            return Task.FromResult(timeEntryId);
        }
        catch (Exception e)
        {
            _taskManager.WriteError(e, "AddTimeEntry error");
            throw;
        }
    }

    public async Task DeleteTimeEntry(int timeEntryId)
    {
        using var _ = _taskManager.StartTask("CONNECT_WISE", "DELETE_TIME_ENTRY", timeEntryId.ToString(CultureInfo.InvariantCulture));

        try
        {
            // The deletion is addressed only by the time-entry id; the ticket or charge code it
            // belonged to plays no part.
            await GetConnectWiseApiClient().DeleteTimeEntry(timeEntryId);

            _taskManager.Write($"Deleted Time Entry with ID {timeEntryId}");
        }
        catch (Exception e)
        {
            _taskManager.WriteError(e, "DeleteTimeEntry error");
            throw;
        }
    }

    // Serialised per device: two near-simultaneous reports may not both open
    // a ticket. Per-process only.
    public async Task<DeviceDiagnosisTicketOutcome> EnsureDeviceDiagnosisTicketAsync(DeviceDiagnosisTicketRequest request)
    {
        // Each device id gets one semaphore with a single slot, kept in the shared
        // DeviceTicketGates collection so later requests for the same device wait on the same
        // gate.
        var gate = DeviceTicketGates.GetOrAdd(request.DeviceId, _ => new SemaphoreSlim(1, 1));

        await gate.WaitAsync();

        try
        {
            return await EnsureDeviceDiagnosisTicketLockedAsync(request);
        }
        finally
        {
            // Releasing in finally keeps an exception from the locked method from blocking every
            // later request for this device.
            gate.Release();
        }
    }

    // A user's device problem report: added as an internal note to the
    // device's open report ticket if there is one, otherwise a new ticket is
    // opened for the organization's linked company and recorded for the device.
    public async Task<(int?, bool, string?)> CreateDeviceProblemTicketAsync(int orgItemId, int deviceId, string summary, string description, string repeatNote, string? contactEmail)
    {
        using var _ = _taskManager.StartTask("CONNECT_WISE", "DEVICE_PROBLEM_TICKET", orgItemId.ToString(CultureInfo.InvariantCulture));

        // The result is (ticket id, whether an existing ticket was reused, error text).
        // Configuration or company failures return (null, false, message) before anything touches
        // the database or creates a ticket.
        var settings = _connectWisePolicy.Value.GetSettings();

        if (!_connectWisePolicy.Value.VerifyConnectWiseSettings(settings))
            return (null, false, "ConnectWise is not configured");

        var company = await GetCustomerCompanyForOrgAsync(orgItemId);

        if (company == null)
            return (null, false, "the organization has no linked ConnectWise company");

        await using var db = _dbContextFactory.Create();

        // FirstAnalysisId == 0 restricts the lookup to report tickets, leaving analysis tickets
        // alone. Without ordering, the single-open-ticket rule is what makes the first match the
        // right one.
        var open = await db.DeviceDiagnosisTickets.FirstOrDefaultAsync(t => t.DeviceId == deviceId && !t.IsTicketClosed && t.FirstAnalysisId == 0);

        if (open != null)
        {
            // The local IsTicketClosed flag may be stale, so the live ticket decides whether to
            // append or replace.
            var ticket = await GetConnectWiseApiClient().LookupTicketAsync(open.TicketId);

            var liveState = LiveStateOf(ticket);

            // The refreshed status is saved in the Append and Skip branches. When neither branch
            // is taken, it is saved together with the new row further down.
            open.LastStatusName = StatusNameOf(ticket);
            open.LastStatusCheckedUtc = DateTime.UtcNow;

            // Append and Skip return early. Any other action falls through, closing the local
            // record and opening a new ticket.
            var action = DiagnosisTicketText.Decide(true, liveState);

            switch (action)
            {
                case DiagnosisTicketAction.Append:
                    await AddInternalNoteAsync(open.TicketId, repeatNote);
                    open.LastAppendedUtc = DateTime.UtcNow;
                    await db.SaveChangesAsync();

                    _taskManager.Write($"The report was added to ticket #{open.TicketId}, already open for this device.");

                    return (open.TicketId, true, null);

                case DiagnosisTicketAction.Skip:
                    // The refreshed status is still persisted, and the existing id is returned
                    // with the reuse flag set, even though the report text was not delivered.
                    await db.SaveChangesAsync();

                    _taskManager.WriteWarning($"Ticket #{open.TicketId} is open for this device but not accessible to the " + "ConnectWise API member (403), so the user's new report could not be added to it.");

                    return (open.TicketId, true, null);
            }

            // Marking the record closed stops the next report from finding it. The change is only
            // persisted by the save that also inserts the replacement row.
            open.IsTicketClosed = true;
            open.ClosedUtc = DateTime.UtcNow;

            _taskManager.Write($"Ticket #{open.TicketId} is {(liveState == DiagnosisTicketLiveState.NotFound ? "no longer in ConnectWise" : "closed")}; opening a new one.");
        }

        var ticketId = await CreateTicketAsync(new ConnectWiseApiCreateTicketModel
        {
            CompanyIdentifier = company.Identifier,
            Summary = Truncate(summary, 100),
            InitialDescription = description,
            BoardName = settings.TicketDeviceDiagnosisBoardName ?? string.Empty,
            TypeName = settings.TicketDeviceDiagnosisTypeName ?? string.Empty,
            SubTypeName = settings.TicketDeviceDiagnosisSubTypeName ?? string.Empty,
            BudgetHours = settings.TicketDeviceDiagnosisBudgetHours,
            ContactEmailAddress = contactEmail ?? string.Empty
        });

        // A FirstAnalysisId of zero marks the row as a report ticket for the lookup above. "New"
        // is recorded without a live status check.
        db.DeviceDiagnosisTickets.Add(new DeviceDiagnosisTicketsEntity
        {
            TicketId = ticketId,
            FirstAnalysisId = 0,
            LastAnalysisId = 0,
            DeviceId = deviceId,
            OrgItemId = orgItemId,
            Summary = Truncate(summary, 200),
            CreatedUtc = DateTime.UtcNow,
            LastStatusName = "New",
            LastStatusCheckedUtc = DateTime.UtcNow
        });

        try
        {
            // A failure here is logged but not thrown, because the ConnectWise ticket already
            // exists. The old record's closure is lost as well, yet the new id is still returned.
            await db.SaveChangesAsync();
        }
        catch (Exception e)
        {
            _taskManager.WriteError(e, $"Ticket #{ticketId} was created for company '{company.Identifier}' but could not be " + "recorded as this device's open ticket; a later report may open a second one.");
        }

        _taskManager.Write($"Ticket #{ticketId} created for company '{company.Identifier}' from a user's device problem report.");

        return (ticketId, false, null);
    }

    // Adds an accepted-problem note to the device's open analysis ticket, if
    // any; a no-op when ConnectWise is not configured.
    public async Task NoteDeviceDiagnosisExclusionAsync(int deviceId, string exclusionDescription)
    {
        // No task is started until an analysis ticket is found, so calls for devices without one
        // leave no log entry.
        var settings = _connectWisePolicy.Value.GetSettings();

        if (!_connectWisePolicy.Value.VerifyConnectWiseSettings(settings))
            return;

        await using var db = _dbContextFactory.Create();

        // FirstAnalysisId != 0 selects analysis tickets, never the report tickets that
        // CreateDeviceProblemTicketAsync manages.
        var record = await db.DeviceDiagnosisTickets.FirstOrDefaultAsync(t => t.DeviceId == deviceId && !t.IsTicketClosed && t.FirstAnalysisId != 0);

        if (record == null)
            return;

        using var _ = _taskManager.StartTask("CONNECT_WISE", "DEVICE_DIAGNOSIS_TICKET", deviceId.ToString(CultureInfo.InvariantCulture));

        // No try block surrounds this call, so an API failure propagates to the caller without a
        // WriteError entry.
        await AddInternalNoteAsync(record.TicketId, DiagnosisTicketText.ExclusionNote(exclusionDescription));

        _taskManager.Write($"Accepted-problem note added to ticket #{record.TicketId}.");
    }
}

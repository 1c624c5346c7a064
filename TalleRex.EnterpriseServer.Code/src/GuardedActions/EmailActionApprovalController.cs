using TalleRex.EnterpriseServer.Base.GuardedActions;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.ConnectWise.Services.TicketEmail;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.Base.Defer;

namespace TalleRex.EnterpriseServer.Code.GuardedActions;

/// <summary>
/// Guarded-action approvals: an action the model prepared that the operator has to confirm in the
/// portal first, because it changes a record that can be sent. A request the operator declines or
/// lets lapse gives the operator the final word, and the action succeeds only once it was approved
/// and the action it asked for is the very one that was carried out.
/// </summary>
/// <remarks>
/// <para>
/// Every approval belongs to one organization, and the endpoints of approving the owning
/// organization check that before telling the requester anything, so an approval number from
/// another organization reads as not found, and a wrong action or target reads as one that can
/// never be used.
/// </para>
/// <para>
/// The owning organization is stored with the request instead of being resolved per read. What an
/// approval is asked about is the same email job again and again, so one organization in the
/// database stands for everything that can happen afterwards; resolving it per read would put
/// every approval request behind another connection to the ConnectWise proxy every few seconds.
/// </para>
/// <para>
/// The action records the approval gives the operator on the records it changes are not written
/// here: the controller guarding the action writes them once it knows the outcome.
/// </para>
/// <para>
/// One pending approval exists per (organization, action, target ID) at any time. Asking for the
/// same action on the same job again will not make the operator approve it once for a mailbox they
/// already decided about, and it keeps an unattended AI client from filling the inbox of a decider
/// with requests that repeat themselves.
/// </para>
/// </remarks>
public sealed class EmailActionApprovalController : IEmailActionApprovalController
{
    /// <summary>
    /// How many approval requests may be waiting for a decision at one time, per organization. Past
    /// this an attended client has gone past asking for help with one action and is walking
    /// through records one by one; the requests already open keep it until the operator decides
    /// them.
    /// </summary>
    public const int MaxPendingPerOrganization = 100;

    /// <summary>
    /// How long a request waits for the operator before it is given up on, and it is not
    /// delayed afterwards either: an approval given against an approval that had already lapsed
    /// does not make the action succeed. The operator has a day to think about it.
    /// </summary>
    public static readonly TimeSpan ApprovalLifetime = TimeSpan.FromHours(24);

    private readonly IDbContextFactory _dbContextFactory;
    private readonly ITaskManager _taskManager;
    private readonly IGuardedActionIdentity _identity;
    private readonly Func<DateTime> _utcNow;
    private readonly Defer<ITicketEmailSource>? _ticketSource;

    private const string RequesterSeparator = "; ";
    private const int MaxRequestedByLength = 256;

    public EmailActionApprovalController(IDbContextFactory dbContextFactory, ITaskManager taskManager, IGuardedActionIdentity identity, Func<DateTime>? utcNow = null, Defer<ITicketEmailSource>? ticketSource = null)
    {
        _dbContextFactory = dbContextFactory;
        _taskManager = taskManager;
        _identity = identity;
        // The clock can be injected, so expiry and timestamps can be driven from a fixed time.
        // Without one, the current UTC time is used.
        _utcNow = utcNow ?? (() => DateTime.UtcNow);
        _ticketSource = ticketSource;
    }

    /// <summary>
    /// The ticket an approval is tied to, but only when the ticket can be checked against the
    /// ConnectWise tickets of this organization and it is one of them, because the pending
    /// uniqueness of an approval is keyed on its (organization, action, target) and never on the
    /// ticket.
    /// </summary>
    /// <remarks>
    /// When the ticket cannot be checked, the request is made without it, the same as one that was
    /// not checked from the start: an approval without a ticket only loses nothing, while being
    /// shown against a ticket that something else decides about wrongly places a record.
    /// </remarks>
    private int? OwnedTicketOrNull(int itemId, int? ticketId)
    {
        // A missing, zero or negative ticket id is dropped without consulting the ticket source or
        // writing a warning.
        if (!ticketId.HasValue || ticketId.Value <= 0)
        {
            return null;
        }

        try
        {
            // Without a ticket source, no ticket can be confirmed, so every ticket id is dropped
            // with a warning.
            if (_ticketSource != null && TicketOwnership.Belongs(_ticketSource.Value, itemId, ticketId.Value))
            {
                return ticketId;
            }

            _taskManager.WriteWarning($"Ticket {ticketId} was dropped from the approval request: it is not a ticket of organization {itemId}, or that could not be checked");
        }
        catch (Exception exception)
        {
            // A failure of the ownership check is logged and not rethrown, so it never blocks the
            // approval request itself.
            _taskManager.WriteError(exception, $"Ticket {ticketId} was dropped from the approval request of organization {itemId}: its owner could not be checked");
        }

        return null;
    }

    public EmailActionApprovalRequestResult RequestApproval(int itemId, string action, string target, string summary, int? ticketId, GuardedActionCaller caller)
    {
        if (string.IsNullOrWhiteSpace(action))
        {
            throw new ArgumentException("An action is required.", nameof(action));
        }

        // A null target is treated as empty here, so it fails with the same error as a blank one.
        if (GuardedActionTargets.IsEmpty(target ?? string.Empty))
        {
            throw new ArgumentException("A target is required.", nameof(target));
        }

        if (string.IsNullOrWhiteSpace(summary))
        {
            throw new ArgumentException("A summary of what the approver is asked to allow is required.", nameof(summary));
        }

        var now = _utcNow();
        // The hash is taken before the database is touched. It is the key for the pending lookup
        // and for later consume and restore checks, which compare hashes, not target text.
        var targetHash = GuardedActionTargets.Hash(target!);
        action = action.Trim();

        using var db = _dbContextFactory.Create();

        // Lapsed requests are expired before the pending lookup. Otherwise a request whose day has
        // passed would still be found and handed back, and no new request could be made for that
        // action and target.
        ExpireDue(db, itemId, now);

        var pending = FindPending(db, itemId, action, targetHash);

        if (pending != null)
        {
            // The same caller asking for the same approval again is the retried send of a request
            // that reached the server and lost its answer on the way back, and asking twice is what
            // happens when a person presses the button again to see why nothing happens. Either way
            // it gets the one request back instead of a second one waiting in the inbox; any other
            // caller gets it as well.
            return Reused(db, pending, caller);
        }

        // This count runs after ExpireDue, so requests that lapsed a moment ago no longer take up
        // a slot. With 100 still waiting, the 101st request throws, but a repeat of one already
        // waiting is handed back above before this limit is checked.
        var waiting = db.EmailActionApprovalRequest.Count(r => r.ItemId == itemId && r.Status == (byte)EmailActionApprovalStatus.Pending);
        if (waiting >= MaxPendingPerOrganization)
        {
            throw new InvalidOperationException(
                $"There are already {waiting} approval requests waiting for a decision for this organization; ask a person to decide or decline them first.");
        }

        var entity = new EmailActionApprovalRequestEntity
        {
            ItemId = itemId,
            Action = action,
            Target = target!.Trim(),
            TargetHash = targetHash,
            Summary = summary.Trim(),
            Status = (byte)EmailActionApprovalStatus.Pending,
            // The account label is what the memo shows and the id is what later tells this
            // caller's approvals apart from another account that shares the name.
            RequestedBy = caller.Label,
            RequestedByUserId = caller.UserId,
            CwTicketId = OwnedTicketOrNull(itemId, ticketId),
            CreatedDateUtc = now,
            UpdatedDateUtc = now,
            ExpiresAtUtc = now + ApprovalLifetime,
        };

        db.EmailActionApprovalRequest.Add(entity);

        try
        {
            db.SaveChanges();
        }
        catch (Microsoft.EntityFrameworkCore.DbUpdateException)
        {
            // Two requests for the same target landed at the same moment, between the check above
            // and the insert here. The one that was kept answers both callers the same way.
            using var second = _dbContextFactory.Create();

            // A fresh context is used because the failed one still tracks the unsaved entity, and
            // saving through it again would retry the same insert.
            var winner = FindPending(second, itemId, action, targetHash);
            if (winner == null)
            {
                // If no pending row exists for the key, the failure was not a duplicate insert, so
                // the original exception is rethrown unchanged.
                throw;
            }

            return Reused(second, winner, caller);
        }

        using RunningBackgroundTask task = _taskManager.StartTask("GUARDED_ACTION", "REQUEST_APPROVAL", itemId);

        // This is logged only after SaveChanges succeeds, because entity.Id is assigned by the
        // database on insert.
        _taskManager.Write("Approval {0} requested for {1} on {2} by {3}", entity.Id.ToString(), action, target!.Trim(), caller.Label);

        return new EmailActionApprovalRequestResult
        {
            ApprovalId = entity.Id,
            Status = EmailActionApprovalStatus.Pending,
            ExistingRequestReused = false,
            ExpiresAtUtc = entity.ExpiresAtUtc,
        };
    }

    /// <summary>
    /// Tells a repeated request for an approval that is already waiting it is that one, and adds
    /// the caller to the ones it was asked for however many times from the same account.
    /// </summary>
    private EmailActionApprovalRequestResult Reused(EnterpriseServerContext db, EmailActionApprovalRequestEntity pending, GuardedActionCaller caller)
    {
        RememberRequester(db, pending, caller);

        return new EmailActionApprovalRequestResult
        {
            ApprovalId = pending.Id,
            Status = EmailActionApprovalStatus.Pending,
            ExistingRequestReused = true,
            ExpiresAtUtc = pending.ExpiresAtUtc,
        };
    }

    private void RememberRequester(EnterpriseServerContext db, EmailActionApprovalRequestEntity pending, GuardedActionCaller caller)
    {
        // A caller whose account id is already recorded, either as the original requester or in
        // the label list, is not appended again. Repeats from one account therefore leave the row
        // unchanged.
        if (RequesterUserIds(pending).Contains(caller.UserId))
        {
            return;
        }

        // The "; " separator matches the ';' split in RequesterUserIds, which reads the number
        // after the last colon of each entry.
        var combined = pending.RequestedBy + RequesterSeparator + caller.Label;

        // A handful of accounts is all the list exists for, and once it no longer fits in the
        // column the account stays off it.
        if (combined.Length > MaxRequestedByLength)
        {
            // If the combined text would exceed the column limit, the request is still handed back
            // and only the name is left out. For example, a 250-character list plus "; " plus a
            // 10-character label gives 262, which is over 256.
            return;
        }

        pending.RequestedBy = combined;
        pending.UpdatedDateUtc = _utcNow();

        try
        {
            db.SaveChanges();
        }
        catch (Microsoft.EntityFrameworkCore.DbUpdateException exception)
        {
            // The decision still waits, worse only for the notification that was about to name
            // someone who is no longer on it.
            _taskManager.WriteWarning($"The account {caller.Label} could not be added to the requesters of approval {pending.Id}: {exception.Message}");
        }
    }

    private static EmailActionApprovalRequestEntity? FindPending(EnterpriseServerContext db, int itemId, string action, string hash)
    {
        return db.EmailActionApprovalRequest
            .FirstOrDefault(r => r.ItemId == itemId && r.Action == action && r.TargetHash == hash && r.Status == (byte)EmailActionApprovalStatus.Pending);
    }

    public EmailActionApprovalInfo? GetApproval(int itemId, int approvalId)
    {
        using var db = _dbContextFactory.Create();
        var entity = db.EmailActionApprovalRequest.FirstOrDefault(r => r.Id == approvalId && r.ItemId == itemId);
        if (entity is null)
        {
            return null;
        }

        ExpireIfDue(db, entity, _utcNow());

        return Map(entity);
    }

    public EmailActionApprovalInfo? GetApprovalForDecision(int approvalId)
    {
        using var db = _dbContextFactory.Create();
        var entity = db.EmailActionApprovalRequest.FirstOrDefault(r => r.Id == approvalId);

        // The organization is the one the request was made for: an approval number from another
        // organization is answered exactly like a number that does not exist at all.
        if (entity is null || !_identity.HasAccessToOrganization(entity.ItemId))
        {
            return null;
        }

        ExpireIfDue(db, entity, _utcNow());

        return Map(entity);
    }

    public List<EmailActionApprovalInfo> GetApprovals(int? itemId, bool includeDecided)
    {
        var now = _utcNow();

        using var db = _dbContextFactory.Create();
        var query = db.EmailActionApprovalRequest.AsQueryable();

        if (itemId.HasValue)
        {
            query = query.Where(r => r.ItemId == itemId.Value);
        }

        // The seven-day window applies only to decided requests when includeDecided is set.
        // Pending ones are listed whatever their age.
        var recent = now.AddDays(-7);

        query = includeDecided
            ? query.Where(r => r.Status == (byte)EmailActionApprovalStatus.Pending || r.CreatedDateUtc >= recent)
            : query.Where(r => r.Status == (byte)EmailActionApprovalStatus.Pending);

        var result = new List<EmailActionApprovalInfo>();

        // At most 500 rows are read, newest first, and the access check is applied afterwards. A
        // caller who can see few organizations may get fewer than 500 entries even when more
        // visible ones exist.
        foreach (var entity in query.OrderByDescending(r => r.CreatedDateUtc).Take(500).ToList())
        {
            // The organization is the one the request was made for, and an approval of another one
            // is not in this list at all: when no organization was given the list covers every
            // organization the caller can see.
            if (!_identity.HasAccessToOrganization(entity.ItemId))
            {
                continue;
            }

            ExpireIfDue(db, entity, now);

            // This is checked again after ExpireIfDue, because a row that was Pending when queried
            // may have just been turned to Expired.
            if (!includeDecided && entity.Status != (byte)EmailActionApprovalStatus.Pending)
            {
                continue;
            }

            result.Add(Map(entity));
        }

        return result;
    }

    public EmailActionApprovalInfo Decide(int approvalId, bool approve, string? comment)
    {
        var now = _utcNow();

        // The channel the deciding account reached the server on: the AI and MCP channels are
        // refused here instead of being left to the portal pages.
        var channel = _identity.GetCaller().Channel;
        // The channel is checked before the database is opened, so a refused caller learns nothing
        // about whether the approval exists.
        if (channel is "ai-key" or "mcp")
        {
            throw new InvalidOperationException("An approval is decided by a person in the portal, not through the AI or MCP channel.");
        }
        var userId = _identity.UserId;

        using var db = _dbContextFactory.Create();
        var entity = db.EmailActionApprovalRequest.FirstOrDefault(r => r.Id == approvalId);

        // The organization is the one the request was made for: an approval number from another
        // organization is answered exactly like a number that does not exist at all.
        if (entity is null || !_identity.HasAccessToOrganization(entity.ItemId))
        {
            throw new InvalidOperationException("The approval request was not found.");
        }

        // Expiry is applied first, so deciding on a lapsed pending request fails below with
        // "already Expired" instead of recording a decision.
        ExpireIfDue(db, entity, now);

        if (entity.Status != (byte)EmailActionApprovalStatus.Pending)
        {
            throw new InvalidOperationException($"The approval request is already {(EmailActionApprovalStatus)entity.Status}.");
        }

        // Only a Pending row reaches this line, so a decision is recorded at most once per
        // request.
        entity.Status = approve ? (byte)EmailActionApprovalStatus.Approved : (byte)EmailActionApprovalStatus.Declined;
        entity.DecidedByUserId = userId;
        entity.DecidedDateUtc = now;
        // A blank or whitespace comment is stored as null, not as an empty string.
        entity.DecisionComment = string.IsNullOrWhiteSpace(comment) ? null : comment.Trim();
        entity.UpdatedDateUtc = now;

        // A client that declined while another client approved gets the save refused instead of
        // overwriting the answer the action is about to be given.
        try
        {
            db.SaveChanges();
        }
        catch (Microsoft.EntityFrameworkCore.DbUpdateConcurrencyException)
        {
            throw new InvalidOperationException("The approval request was decided in the meantime.");
        }

        using (_taskManager.StartTask("GUARDED_ACTION", approve ? "APPROVE_ACTION" : "DECLINE_ACTION", entity.ItemId))
        {
            _taskManager.Write("Approval {0} for {1} on {2} {3} by user {4}", entity.Id.ToString(), entity.Action, entity.Target, approve ? "approved" : "declined", userId.ToString());

            return Map(entity);
        }
    }

    public bool TryConsume(int approvalId, int itemId, string action, string targetHash, out string reason)
    {
        var now = _utcNow();

        using var db = _dbContextFactory.Create();
        var entity = db.EmailActionApprovalRequest.FirstOrDefault(r => r.Id == approvalId);

        // An unknown id and an id from another organization both get this message, so the two
        // cannot be told apart.
        if (entity is null || entity.ItemId != itemId)
        {
            reason = "The approval does not exist for this organization.";
            return false;
        }

        // Expiry is applied first, so an approved request past its day reports as expired instead
        // of being consumed.
        ExpireIfDue(db, entity, now);

        // Action and target are compared before the status. A mismatched approval therefore gets
        // the same answer whatever state it is in, and never reveals whether it was approved,
        // declined or used.
        if (!string.Equals(entity.Action, action, StringComparison.Ordinal) || !string.Equals(entity.TargetHash, targetHash, StringComparison.Ordinal))
        {
            reason = "The approval was issued for a different action or target.";
            return false;
        }

        if (entity.Status != (byte)EmailActionApprovalStatus.Approved)
        {
            reason = entity.Status switch
            {
                (byte)EmailActionApprovalStatus.Pending => "The approval has not been decided yet.",
                (byte)EmailActionApprovalStatus.Declined => "The approval was declined.",
                (byte)EmailActionApprovalStatus.Expired => "The approval has expired.",
                (byte)EmailActionApprovalStatus.Consumed => "The approval was already used.",
                _ => "The approval is not usable.",
            };

            return false;
        }

        // Reaching this point requires Approved status, a matching action and target hash, and an
        // expiry time still in the future.
        entity.Status = (byte)EmailActionApprovalStatus.Consumed;
        entity.ConsumedAtUtc = now;
        entity.UpdatedDateUtc = now;

        // The whole point of a single use approval is that two clients deciding on the same row
        // cannot both apply it: the second one saves a row that has already moved on and loses
        // instead of giving out two actions against the one approval.
        try
        {
            db.SaveChanges();
        }
        catch (Microsoft.EntityFrameworkCore.DbUpdateConcurrencyException)
        {
            reason = "The approval was already used.";
            return false;
        }

        // An empty reason only ever goes with a true result.
        reason = string.Empty;
        return true;
    }

    public bool TryRestore(int approvalId, int itemId, string action, string targetHash)
    {
        var now = _utcNow();

        using var db = _dbContextFactory.Create();
        var entity = db.EmailActionApprovalRequest.FirstOrDefault(r => r.Id == approvalId);

        // Only a consumed approval issued for this organization, action and target is given back.
        if (entity is null || entity.ItemId != itemId
            || !string.Equals(entity.Action, action, StringComparison.Ordinal)
            || !string.Equals(entity.TargetHash, targetHash, StringComparison.Ordinal)
            || entity.Status != (byte)EmailActionApprovalStatus.Consumed)
        {
            return false;
        }

        // It is not conditional on how the action failed: giving it back only after a no-change
        // failure is not a rule the controller can enforce on its own, because the failure it is
        // allowed for is decided by another controller.
        entity.Status = (byte)EmailActionApprovalStatus.Approved;
        // ConsumedAtUtc is cleared, so a restored approval looks like one that was never consumed
        // and can be passed to TryConsume again.
        entity.ConsumedAtUtc = null;
        entity.UpdatedDateUtc = now;

        // A write that got there first is kept, and the restore is told so by the false answer
        // instead of overwriting it.
        try
        {
            db.SaveChanges();
        }
        catch (Microsoft.EntityFrameworkCore.DbUpdateConcurrencyException)
        {
            return false;
        }

        // The log is written only after the save succeeds, so a restore that lost a concurrent
        // write leaves no entry.
        using var task = _taskManager.StartTask("GUARDED_ACTION", "RESTORE_APPROVAL", itemId);

        _taskManager.Write("Approval {0} for {1} on {2} was given back: the action failed before it changed anything", entity.Id.ToString(), action, entity.Target);

        return true;
    }

    /// <summary>
    /// Turns the pending and approved ones that have waited past their day into Expired before the
    /// pending requests are looked for again: a repeated request is matched against pending ones
    /// only.
    /// </summary>
    private static void ExpireDue(EnterpriseServerContext db, int itemId, DateTime now)
    {
        // An approved one is only waiting on the action carrying it out, and one that waits past
        // its day for it has been given up on just the same.
        var due = db.EmailActionApprovalRequest
            .Where(r => r.ItemId == itemId && r.ExpiresAtUtc <= now
                && (r.Status == (byte)EmailActionApprovalStatus.Pending || r.Status == (byte)EmailActionApprovalStatus.Approved))
            .ToList();

        foreach (var entity in due)
        {
            // The save is deferred so the whole batch is written with a single SaveChanges call
            // below.
            ExpireIfDue(db, entity, now, save: false);
        }

        // No database round trip is made when nothing was due.
        if (due.Count > 0)
        {
            db.SaveChanges();
        }
    }

    private static void ExpireIfDue(EnterpriseServerContext db, EmailActionApprovalRequestEntity entity, DateTime now, bool save = true)
    {
        // A request is due when ExpiresAtUtc is at or before now. For example, one created at
        // 09:00 UTC with the 24-hour lifetime is due from 09:00 UTC the next day, including that
        // exact instant.
        if (entity.ExpiresAtUtc > now)
        {
            return;
        }

        // Only pending and approved ones expire; declined, expired and consumed ones keep their
        // status.
        if (entity.Status != (byte)EmailActionApprovalStatus.Pending && entity.Status != (byte)EmailActionApprovalStatus.Approved)
        {
            return;
        }

        entity.Status = (byte)EmailActionApprovalStatus.Expired;
        entity.UpdatedDateUtc = now;

        if (!save)
        {
            return;
        }

        // Two callers reaching the same request at the same moment is not a mistake worth failing
        // the read for: the first write expired it, which is what this method is for.
        try
        {
            db.SaveChanges();
        }
        catch (Microsoft.EntityFrameworkCore.DbUpdateConcurrencyException)
        {
            // The losing save reloads the row, so the status returned to the caller is the stored
            // one and not the value this context tried to write.
            db.Entry(entity).Reload();
        }
    }

    private static EmailActionApprovalInfo Map(EmailActionApprovalRequestEntity entity)
    {
        // The stored summary holds both the summary and the requested reason, and
        // EmailActionApprovalRules.Split separates them for display.
        var (summary, reason) = EmailActionApprovalRules.Split(entity.Summary);

        return Map(entity, summary, reason);
    }

    private static EmailActionApprovalInfo Map(EmailActionApprovalRequestEntity entity, string summary, string reason)
    {
        return new EmailActionApprovalInfo
        {
            Id = entity.Id,
            ItemId = entity.ItemId,
            Action = entity.Action,
            Target = entity.Target,
            Summary = summary,
            RequestedReason = reason,
            Status = (EmailActionApprovalStatus)entity.Status,
            RequestedBy = entity.RequestedBy,
            RequestedByUserId = entity.RequestedByUserId,
            TicketId = entity.CwTicketId,
            CreatedDateUtc = entity.CreatedDateUtc,
            ExpiresAtUtc = entity.ExpiresAtUtc,
            DecidedByUserId = entity.DecidedByUserId,
            DecidedDateUtc = entity.DecidedDateUtc,
            DecisionComment = entity.DecisionComment,
            ConsumedAtUtc = entity.ConsumedAtUtc,
        };
    }

    // The account ids in both places an entity can keep them: the id the approval remembers from
    // the start, and the ones appended to the list by the repeated requests that found it pending.
    internal static HashSet<int> RequesterUserIds(EmailActionApprovalRequestEntity entity)
    {
        var ids = new HashSet<int>();

        if (entity.RequestedByUserId.HasValue)
        {
            ids.Add(entity.RequestedByUserId.Value);
        }

        // For example, the list "ops:42; desk:7" gives ids 42 and 7, together with
        // RequestedByUserId when that is set.
        foreach (var entry in (entity.RequestedBy ?? string.Empty).Split(';', StringSplitOptions.RemoveEmptyEntries))
        {
            var colon = entry.LastIndexOf(':');
            // Entries without a colon, or whose text after the last colon is not an integer, add
            // no id.
            if (colon >= 0 && int.TryParse(entry[(colon + 1)..].Trim(), out var id))
            {
                ids.Add(id);
            }
        }

        return ids;
    }
}

using TalleRex.Base.Defer;
using TalleRex.Base.MvcWebApi.Attributes;
using TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces;
using TalleRex.EnterpriseServer.Code.ConnectWise.Services.TicketEmail;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Tasks;

namespace TalleRex.EnterpriseServer.Code.GuardedActions;

/// <summary>
/// Authorizes, records, completes and audits a remediation action an agent asks for.
/// </summary>
public sealed class GuardedActionService : IGuardedActionService
{
    /// <summary>A successful run stops two identical requests in this window; after it the action is allowed again.</summary>
    public static readonly TimeSpan IdempotencyWindow = TimeSpan.FromHours(24);

    /// <summary>A run that never completed (the server died mid-way) has its target released once this has passed.</summary>
    public static readonly TimeSpan StaleRunAfter = TimeSpan.FromMinutes(15);

    private readonly IDbContextFactory _dbContextFactory;
    private readonly IGuardedActionPolicy _policy;
    private readonly IEmailActionApprovalController _approvals;
    private readonly Defer<IOrganizationController> _organizationController;
    private readonly Defer<IConnectWiseController> _connectWiseController;
    private readonly Defer<ITicketEmailSource> _ticketSource;
    private readonly ITaskManager _taskManager;
    private readonly Func<DateTime> _utcNow;

    public GuardedActionService(
        IDbContextFactory dbContextFactory,
        IGuardedActionPolicy policy,
        IEmailActionApprovalController approvals,
        Defer<IOrganizationController> organizationController,
        Defer<IConnectWiseController> connectWiseController,
        Defer<ITicketEmailSource> ticketSource,
        ITaskManager taskManager,
        Func<DateTime>? utcNow = null)
    {
        _dbContextFactory = dbContextFactory;
        _policy = policy;
        _approvals = approvals;
        _organizationController = organizationController;
        _connectWiseController = connectWiseController;
        _ticketSource = ticketSource;
        _taskManager = taskManager;
        _utcNow = utcNow ?? (() => DateTime.UtcNow);
    }

    public GuardedActionDecision Authorize(GuardedActionRequest request)
    {
        using (_taskManager.StartTask("GUARDED_ACTION", "AUTHORIZE_" + request.Action.ToUpperInvariant(), request.ItemId))
        {
            // Global on/off first: a switched-off action is refused without touching the organization or the approval.
            if (!_policy.IsEnabled(request.BotPolicyKey))
            {
                return Refuse(request, GuardedActionRefusal.Disabled, request.Action + " is switched off in the Bot Policy (" + request.BotPolicyKey + ").");
            }

            if (GuardedActionTargets.IsEmpty(request.TargetIdentity))
            {
                return Refuse(request, GuardedActionRefusal.MissingTarget, request.Action + " needs a target.");
            }

            // An action that changes the tenant is refused on a read-only tenant before a run is recorded.
            if (request.ReadOnlyTenantGate && global::TalleRex.EnterpriseServer.Code.HostedSolution.ReadOnlyTenantGuard.IsReadOnlyTenant(_organizationController.Value, _taskManager, request.ItemId, request.Action))
            {
                return Refuse(request, GuardedActionRefusal.ReadOnlyTenant, request.Action + " is not available on a read-only tenant.");
            }

            var now = _utcNow();
            var hash = request.TargetHash;

            using EnterpriseServerContext db = _dbContextFactory.Create();
            // A compensating request ignores earlier successful runs when checking for a
            // duplicate, so a reversal is never refused for having already run once.
            bool compensating = !string.IsNullOrWhiteSpace(request.Reverses);
            // Expired and stale rows are released before the duplicate check, so a run older than
            // the window or one that died mid-way never blocks this request.
            ReleaseOldRuns(db, request, hash, now);

            // The newest matching row wins; a Running row means the target is taken, and a
            // Succeeded row (only for a non-compensating request) means the same action already
            // ran inside the idempotency window.
            var already = db.GuardedActionExecution
                .Where(e => e.ItemId == request.ItemId && e.Action == request.Action && e.TargetHash == hash &&
                            (e.Status == GuardedActionExecutionEntity.Running || (!compensating && e.Status == GuardedActionExecutionEntity.Succeeded)))
                .OrderByDescending(e => e.Id).FirstOrDefault();
            if (already is not null)
            {
                _taskManager.Write("{0} on {1} for organization {2} is already {3} (execution {4})",
                    request.Action, GuardedActionTargets.ForDisplay(request.TargetIdentity), request.ItemId.ToString(),
                    already.Status == GuardedActionExecutionEntity.Running ? "running" : "done", already.Id.ToString());
                return new GuardedActionDecision
                {
                    Allowed = false,
                    AlreadyDone = true,
                    ExecutionId = already.Id,
                    ApprovalId = already.ApprovalId,
                    Message = already.Status == GuardedActionExecutionEntity.Running
                        ? request.Action + " is already running for this target."
                        : request.Action + " was already done for this target; nothing was run again."
                };
            }

            // A change of personal data needs an approval from a person.
            if (request.Tier == ActionTier.PersonalDataChange && request.ApprovalId is null)
            {
                return Refuse(request, GuardedActionRefusal.ApprovalRequired,
                    request.Action + " needs an approval: ask a person through RequestEmailActionApproval and pass its id.");
            }

            // A compensating run releases the earlier successful runs of this action on this target.
            if (compensating)
            {
                var restored = db.GuardedActionExecution.Where(e => e.ItemId == request.ItemId && e.Action == request.Action
                    && e.TargetHash == hash && e.Status == GuardedActionExecutionEntity.Succeeded).ToList();
                foreach (var done in restored)
                {
                    done.Status = GuardedActionExecutionEntity.Released;
                }

                if (restored.Count > 0)
                {
                    db.SaveChanges();
                }
            }

            // The target is trimmed and cut to 4000 characters to fit the column; duplicate
            // detection uses TargetHash, not this text.
            var execution = new GuardedActionExecutionEntity
            {
                ItemId = request.ItemId,
                Action = request.Action,
                Target = Truncate(request.TargetIdentity.Trim(), 4000),
                TargetHash = hash,
                Status = GuardedActionExecutionEntity.Running,
                Channel = request.Caller.Channel,
                CallerUserId = request.Caller.UserId,
                CallerName = request.Caller.Name,
                CallerClientId = request.Caller.ClientId,
                Tier = (byte)request.Tier,
                ApprovalId = request.ApprovalId,
                CwTicketId = request.TicketId,
                CreatedDateUtc = now
            };
            db.GuardedActionExecution.Add(execution);

            // The duplicate check and this insert are not atomic, so concurrent requests can both
            // get past the check; only one row is then stored.
            try
            {
                db.SaveChanges();
            }
            catch (Microsoft.EntityFrameworkCore.DbUpdateException ex)
            {
                // Concurrent requests for the same target and action can all reach here; only one row is stored.
                // The rest are told it is already running or done.
                using EnterpriseServerContext now2 = _dbContextFactory.Create();
                // A fresh context is used because the failed insert is still tracked by db and
                // would be retried by any further SaveChanges on it.
                var current = now2.GuardedActionExecution.Where(e => e.ItemId == request.ItemId && e.Action == request.Action && e.TargetHash == hash &&
                        (e.Status == GuardedActionExecutionEntity.Running || e.Status == GuardedActionExecutionEntity.Succeeded))
                    .OrderByDescending(e => e.Id).FirstOrDefault();
                // No competing row means the failure was not a duplicate, so the exception is
                // rethrown rather than reported as already done.
                if (current is null)
                {
                    _taskManager.WriteError(ex, "{0} for organization {1} was not started: the run could not be recorded", request.Action, request.ItemId.ToString());
                    throw;
                }
                return new GuardedActionDecision
                {
                    Allowed = false,
                    AlreadyDone = true,
                    ExecutionId = current.Id,
                    Message = current.Status == GuardedActionExecutionEntity.Running
                        ? request.Action + " is already running for this target."
                        : request.Action + " was already done for this target; nothing was run again."
                };
            }

            if (request.Tier == ActionTier.PersonalDataChange)
            {
                // Consuming the approval may be refused; the run is then marked failed so it does not hold the target.
                if (!_approvals.TryConsume(request.ApprovalId!.Value, request.ItemId, request.Action, hash, out var consumeError))
                {
                    execution.Status = GuardedActionExecutionEntity.Failed;
                    execution.Result = "Refused: " + consumeError;
                    execution.CompletedDateUtc = _utcNow();
                    db.SaveChanges();
                    return Refuse(request, GuardedActionRefusal.ApprovalInvalid, consumeError!);
                }
            }

            return new GuardedActionDecision { Allowed = true, ExecutionId = execution.Id, ApprovalId = request.ApprovalId };
        }
    }

    public void Complete(GuardedActionRequest request, GuardedActionDecision decision, GuardedActionOutcome outcome)
    {
        // A refused or duplicate decision has no run of its own, so there is nothing to complete.
        if (!decision.Allowed || decision.ExecutionId is null)
        {
            return;
        }

        try
        {
            CompleteRun(request, decision, outcome);
        }
        catch (Exception ex)
        {
            // Writing the record must never turn a success into a 500; the action already ran.
            _taskManager.WriteError(ex, "The execution record {0} of {1} could not be completed", decision.ExecutionId.Value.ToString(), request.Action);
        }
    }

    private void CompleteRun(GuardedActionRequest request, GuardedActionDecision decision, GuardedActionOutcome outcome)
    {
        var now = _utcNow();
        using EnterpriseServerContext db = _dbContextFactory.Create();
        var execution = db.GuardedActionExecution.FirstOrDefault(e => e.Id == decision.ExecutionId!.Value);
        // A missing row, for example one removed since Authorize, is skipped silently.
        if (execution is null)
        {
            return;
        }

        // A failed personal data change that recorded no before-state changed nothing, so the approval is given back.
        bool returned = !outcome.Succeeded
            && request.Tier == ActionTier.PersonalDataChange
            && decision.ApprovalId is not null
            && string.IsNullOrWhiteSpace(outcome.BeforeState)
            && GiveApprovalBack(request, decision.ApprovalId.Value);

        execution.Status = outcome.Succeeded ? GuardedActionExecutionEntity.Succeeded : GuardedActionExecutionEntity.Failed;
        execution.BeforeState = outcome.BeforeState;
        execution.Result = Truncate(outcome.Result + (returned ? " (nothing was changed; the approval was given back)" : string.Empty), 4000);
        execution.CompletedDateUtc = now;

        if (outcome.Succeeded && !string.IsNullOrWhiteSpace(request.Reverses))
        {
            // The successful runs of the actions this one reverses are marked compensated.
            var hash = request.TargetHash;
            // Reverses is a comma-separated list of action names; blank entries are dropped, so
            // "A, ,B" marks runs of A and B only.
            var reversed = request.Reverses.Split(',').Select(x => x.Trim()).Where(x => x.Length > 0).ToList();
            // Only runs on the same target hash are marked, so a reversal on one target leaves
            // runs on other targets Succeeded.
            foreach (var done in db.GuardedActionExecution
                .Where(e => e.ItemId == request.ItemId && reversed.Contains(e.Action) && e.TargetHash == hash && e.Status == GuardedActionExecutionEntity.Succeeded).ToList())
            {
                done.Status = GuardedActionExecutionEntity.Compensated;
            }
        }

        // One save stores this run's result and the compensated runs together.
        db.SaveChanges();

        // Audit and the ticket note go out after the record, so a ticket failure cannot undo the record.
        WriteAudit(request, decision, outcome, execution.Id, returned);
        WriteTicketNote(request, decision, outcome, execution.Id, returned);
    }

    /// <summary>Writes the action, its caller, approval and result to the task log.</summary>
    private void WriteAudit(GuardedActionRequest request, GuardedActionDecision decision, GuardedActionOutcome outcome, int executionId, bool approvalReturned)
    {
        using var canvas = _taskManager.StartTask("GUARDED_ACTION", request.Action.ToUpperInvariant(), request.ItemId);
        _taskManager.Write("Action: {0} ({1} tier), organization {2}, target: {3}", request.Action, request.Tier.ToString(), request.ItemId.ToString(),
            GuardedActionTargets.ForDisplay(request.TargetIdentity));
        _taskManager.Write("Channel: {0}, caller: user {1} ({2}), client: {3}", request.Caller.Channel, request.Caller.UserId.ToString(),
            request.Caller.Name ?? string.Empty, request.Caller.ClientId ?? string.Empty);
        _taskManager.Write("Approval: {0}{1}, ticket: {2}, execution record (holds the before-state): {3}",
            decision.ApprovalId?.ToString() ?? "none", approvalReturned ? " (given back: nothing was changed)" : string.Empty,
            request.TicketId?.ToString() ?? "none", executionId.ToString());
        if (outcome.Succeeded)
        {
            _taskManager.Write("Result: {0}", outcome.Result ?? "done");
        }
        else if (outcome.Error != null)
        {
            _taskManager.WriteError(outcome.Error, "{0} failed for {1}", request.Action, GuardedActionTargets.ForDisplay(request.TargetIdentity));
        }
        else
        {
            _taskManager.WriteError("{0} failed for {1}: {2}", request.Action, GuardedActionTargets.ForDisplay(request.TargetIdentity), outcome.Result ?? string.Empty);
        }
    }

    /// <summary>
    /// An action taken on a ticket leaves a line on the ticket, so the person handling it can see the bot acted. A note
    /// whose ticket is not part of this organization is not written, so a ticket of another tenant's is never spoken in.
    /// </summary>
    private void WriteTicketNote(GuardedActionRequest request, GuardedActionDecision decision, GuardedActionOutcome outcome, int executionId, bool approvalReturned)
    {
        if (request.TicketId is null) { return; }

        try
        {
            // The ownership check runs before the note text is built, so no target, caller or
            // result reaches a ticket outside this organization.
            if (!TicketBelongsToOrganization(request.ItemId, request.TicketId.Value))
            {
                // A ticket that is not this organization's is not written on, and the text is never built.
                _taskManager.WriteWarning($"The ticket note for {request.Action} was not written: ticket {request.TicketId} is not a ticket of organization {request.ItemId}");
                return;
            }

            string note =
                $"Email action {request.Action} ({request.Tier} tier) {(outcome.Succeeded ? "done" : "FAILED")}.\n" +
                $"Target: {GuardedActionTargets.ForDisplay(request.TargetIdentity)}\n" +
                $"Channel: {request.Caller.Channel}, caller: user {request.Caller.UserId}" + (string.IsNullOrWhiteSpace(request.Caller.Name) ? string.Empty : " (" + request.Caller.Name + ")") + "\n" +
                (decision.ApprovalId is null ? string.Empty : $"Approval: {decision.ApprovalId}{(approvalReturned ? " (not used up: nothing was changed)" : string.Empty)}\n") +
                $"Before-state and audit reference: execution {executionId}\n" +
                (string.IsNullOrWhiteSpace(outcome.Result) ? string.Empty : "Result: " + Truncate(outcome.Result, 1000));
            // A failure here is only logged, because the record is already saved and the action
            // already ran.
            _connectWiseController.Value.AddInternalNote(request.TicketId.Value, note);
        }
        catch (Exception ex)
        {
            _taskManager.WriteError(ex, "The ticket note for {0} on ticket {1} could not be written", request.Action, request.TicketId.ToString());
        }
    }

    /// <summary>
    /// A change that did not happen gives the approval back, so the person is not sent to make a second card. Nothing thrown
    /// here may turn the answer the bot was given into a failure, so an error is only logged.
    /// </summary>
    private bool GiveApprovalBack(GuardedActionRequest request, int approvalId)
    {
        try
        {
            // TryRestore is given the same item, action and target hash that TryConsume used, so
            // an approval can come back only for the request it was consumed for.
            return _approvals.TryRestore(approvalId, request.ItemId, request.Action, request.TargetHash);
        }
        catch (Exception ex)
        {
            _taskManager.WriteError(ex, "Approval {0} could not be given back after {1} failed before it changed anything", approvalId.ToString(), request.Action);
            return false;
        }
    }

    private bool TicketBelongsToOrganization(int itemId, int ticketId)
        => TicketOwnership.Belongs(_ticketSource.Value, itemId, ticketId);

    /// <summary>
    /// A successful run older than the idempotency window is released, and a run still running after StaleRunAfter is
    /// marked failed, so neither holds its target any longer.
    /// </summary>
    private static void ReleaseOldRuns(EnterpriseServerContext db, GuardedActionRequest request, string hash, DateTime now)
    {
        // With a 24-hour window and 15-minute stale limit, at 12:00 a success created before 12:00
        // the previous day is released and a run still Running since before 11:45 is marked
        // failed.
        var expiredBefore = now - IdempotencyWindow;
        var staleBefore = now - StaleRunAfter;
        var old = db.GuardedActionExecution.Where(e => e.ItemId == request.ItemId && e.Action == request.Action && e.TargetHash == hash &&
            ((e.Status == GuardedActionExecutionEntity.Succeeded && e.CreatedDateUtc < expiredBefore) ||
             (e.Status == GuardedActionExecutionEntity.Running && e.CreatedDateUtc < staleBefore))).ToList();
        foreach (var stale in old)
        {
            stale.Status = stale.Status == GuardedActionExecutionEntity.Running
                ? GuardedActionExecutionEntity.Failed
                : GuardedActionExecutionEntity.Released;
            // An existing result is kept; only an empty one gets the default text.
            stale.Result ??= "Never completed.";
        }

        if (old.Count > 0)
        {
            db.SaveChanges();
        }
    }

    private GuardedActionDecision Refuse(GuardedActionRequest request, GuardedActionRefusal refusal, string message)
    {
        _taskManager.Write("Refused {0} for organization {1} on {2}: {3} (channel {4}, user {5})", request.Action, request.ItemId.ToString(),
            GuardedActionTargets.ForDisplay(request.TargetIdentity), refusal.ToString(), request.Caller.Channel, request.Caller.UserId.ToString());
        return GuardedActionDecision.Refuse(refusal, message);
    }

    /// <summary>
    /// A null text is returned as null rather than throwing.
    /// </summary>
    private static string Truncate(string text, int max) => text != null && text.Length > max ? text.Substring(0, max) : text;
}

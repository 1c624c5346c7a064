using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.HostedSolution.UserRoles;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Base.Tasks;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.HostedSolution.UserRoles;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.SchedulerTasks.Helpers;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.Providers.Base.HostedSolution;
using Microsoft.EntityFrameworkCore;
using System.Diagnostics;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks;

/// <summary>
/// Checks the users of the organizations of a hosting space against their User Roles settings.
///
/// The compliance of every checked user is stored; settings that waited for a mailbox are
/// applied; a report listing the users that are not in sync goes to the Notification Groups
/// and to the email address the task is configured with.
///
/// When a report cannot be sent, the previously stored status is put back so the next run
/// announces the news again.
/// </summary>
public class ActiveUserRolesComplianceCheckTask : SchedulerTask
{
	/// <summary>
	/// The upper bound of the time budget an organization gets.
	/// </summary>
	public static readonly TimeSpan MaxSweepBudget = TimeSpan.FromDays(7);

	private readonly CancellationTokenSource _cancellation;

	private readonly ITaskManager _taskManager;
	private readonly Defer<IPackageController> _packageController;
	private readonly Defer<IOrganizationController> _organizationController;
	private readonly Defer<IUserRolesController> _userRolesController;
	private readonly IDbContextFactory _dbContextFactory;
	private readonly ReportEmailHelper _reportEmailHelper;
	private readonly Stopwatch _runStopwatch;

	private bool _sendFailedInThisRun;

	public ActiveUserRolesComplianceCheckTask(
		ITaskManager taskManager,
		Defer<IPackageController> packageController,
		Defer<IOrganizationController> organizationController,
		Defer<IUserRolesController> userRolesController,
		IDbContextFactory dbContextFactory,
		ReportEmailHelper reportEmailHelper)
	{
		_taskManager = taskManager;
		_packageController = packageController;
		_organizationController = organizationController;
		_userRolesController = userRolesController;
		_dbContextFactory = dbContextFactory;
		_reportEmailHelper = reportEmailHelper;
		// the run tracks its own elapsed time, started BEFORE the first organization is loaded
		// and the settings are read: the time budget must also cover that work, and the Maximum
		// execution time must bound the whole run
		_cancellation = new CancellationTokenSource();
		// Started in the constructor, so GetRemainingBudget counts the time spent before
		// DoWorkAsync as well.
		_runStopwatch = Stopwatch.StartNew();
	}

	public override async Task DoWorkAsync()
	{
		var task = _taskManager.TopTask;
		var stopwatch = _runStopwatch;
		var summary = new ActiveUserRolesComplianceRunSummary();
		string? currentOrganization = null;

		try
		{
			_taskManager.Write("Start ActiveUserRolesComplianceCheckTask");

			// An empty email means the report goes only to the Notification Groups.
			var email = ScheduleTaskParametersHelper.GetStringParameter(task, ScheduleTaskParamters.ActiveUserRolesComplianceCheckTask.EmailParameter, _taskManager, "") ?? string.Empty;
			var orgItemId = ScheduleTaskParametersHelper.GetIntParameter(task, ScheduleTaskParamters.ActiveUserRolesComplianceCheckTask.OrganizationIdParameter, _taskManager, 0);
			_taskManager.WriteParameter("email", email);
			_taskManager.WriteParameter("orgItemId", orgItemId);

			// the whole hosting space is checked, unless an organization is configured: then
			// only that organization is checked
			var organizations = _organizationController.Value.GetOrganizations(task.PackageId, true)
				.Where(o => orgItemId <= 0 || o.Id == orgItemId)
				.ToList();

			summary.OrganizationsTotal = organizations.Count;

			if (orgItemId > 0 && organizations.Count == 0)
				_taskManager.WriteWarning(
					$"Organization {orgItemId} does not belong to the schedule's hosting space {task.PackageId} - nothing checked");

			// the reports are sent for the hosting space owner
			var owner = _packageController.Value.GetPackageOwner(task.PackageId);
			// A missing owner does not stop the run; the report is still sent with the null owner.
			if (owner == null)
				_taskManager.WriteWarning(
					$"The owner of hosting space {task.PackageId} was not found - the report uses the global administrator's Mail Templates");

			for (var index = 0; index < organizations.Count; index++)
			{
				var org = organizations[index];
				_taskManager.InterruptionPoint();

				// between organizations, so a run that no longer has budget left stops even
				// when the organizations load just under the limit
				var remaining = GetRemainingBudget(task.MaximumExecutionTime, stopwatch.Elapsed);
				// Null (no limit) never matches this pattern, so only a configured, exhausted
				// limit stops the loop here.
				if (remaining is { } left && left <= TimeSpan.Zero)
				{
					summary.TimedOut = true;
					// Skip(index) includes the current organization, since it was not started.
					// Only the first 20 are named, to keep the log line bounded.
					var skipped = organizations.Skip(index).ToList();
					_taskManager.WriteWarning(
						$"Time limit of {task.MaximumExecutionTime} seconds reached after {stopwatch.ElapsedMilliseconds} ms: {skipped.Count} of {organizations.Count} organizations were not checked: " +
						string.Join(", ", skipped.Take(20).Select(o => ActiveUserRolesComplianceRunSummary.Identify(o.Id, o.Name))));
					break;
				}

				currentOrganization = ActiveUserRolesComplianceRunSummary.Identify(org.Id, org.Name);
				try
				{
					await CheckOrganizationAsync(org.Id, org.Name, owner, email, task.ScheduleId, remaining, summary);
				}
				catch (OperationCanceledException)
				{
					// Cancellation is rethrown, so it is not counted as a failed organization. The
					// outer catch then marks the summary as Cancelled.
					throw;
				}
				catch (Exception errorX)
				{
					// a failing organization is recorded in the summary and in the log; the
					// other organizations are still checked
					summary.AddFailedOrganization(org.Id, org.Name);
					_taskManager.WriteError(errorX,
						"Active User Roles Compliance Check failed for organization " + currentOrganization);
				}
				// Cleared after each organization, so a cancel at the next InterruptionPoint does
				// not name an organization that already finished.
				currentOrganization = null;

				// the time budget ran out inside this organization: the organizations that
				// were not tried yet are listed
				if (summary.TimedOut)
				{
					// Skip(index + 1): the current organization was at least partly checked, so
					// only the ones after it are listed.
					var skipped = organizations.Skip(index + 1).ToList();
					if (skipped.Count > 0)
						_taskManager.WriteWarning(
							$"Time limit reached while checking organization {ActiveUserRolesComplianceRunSummary.Identify(org.Id, org.Name)}: {skipped.Count} more organizations were not checked: " +
							string.Join(", ", skipped.Take(20).Select(o => ActiveUserRolesComplianceRunSummary.Identify(o.Id, o.Name))));
					break;
				}
			}
		}
		catch (OperationCanceledException)
		{
			// cancelled: the summary names the organization the run was in when it stopped
			summary.Cancelled = true;
			// Null when the cancel came between organizations or before the first one.
			summary.InterruptedIn = currentOrganization;
			throw;
		}
		catch (Exception errorX)
		{
			// Any other error ends the run without rethrowing; the finally block still logs the
			// summary and removes a one time schedule.
			_taskManager.WriteError(errorX, "Active User Roles Compliance Check failed");
		}
		finally
		{
			// Stopped here, so the elapsed time stored in the summary is the whole run, including
			// setup in the constructor.
			stopwatch.Stop();
			summary.ElapsedMs = stopwatch.ElapsedMilliseconds;

			// written without interruption points, so a cancelled run still logs its summary
			_taskManager.WriteWithoutInterruptionPoint(summary.Format());
			_taskManager.WriteWithoutInterruptionPoint("End ActiveUserRolesComplianceCheckTask");

			// one time schedules are removed at every end of the run
			_taskManager.TryDeleteOneTimeSchedule(task);
		}
	}

	/// <summary>
	/// Checks, stores and announces a single organization. All its users are checked so the
	/// stored compliance is complete; the report contains only the out-of-sync users.
	/// </summary>
	private async Task CheckOrganizationAsync(int orgItemId, string orgName, UserInfo? owner, string email,
		int scheduleId, TimeSpan? remaining, ActiveUserRolesComplianceRunSummary summary)
	{
		var organization = ActiveUserRolesComplianceRunSummary.Identify(orgItemId, orgName);
		var previous = LoadPreviousStatuses(orgItemId, organization);

		// the time budget also bounds this organization
		using var sweepCancellation = CancellationTokenSource.CreateLinkedTokenSource(_cancellation.Token);
		// Without a limit, the sweep ends only on operator cancel. Otherwise it ends when the
		// remaining budget runs out, or on operator cancel through the linked token.
		if (remaining is { } budget)
			sweepCancellation.CancelAfter(budget);

		var runTask = _userRolesController.Value.RunOrganizationComplianceCheck(orgItemId, sweepCancellation.Token);
		var run = await runTask;

		// settings that waited for a mailbox are applied before the analysis, so the report
		// reads the applied result; a run that stopped at its time limit applies nothing
		if (!run.TimedOut)
			await AutoFixPendingMailboxSettingsAsync(orgItemId, organization, run, previous);

		var now = GetNow();
		// The analysis must come after the auto-fix, because that step replaces entries in
		// run.Results.
		var analysis = ActiveUserRolesComplianceReportBuilder.Analyze(run.Results, previous, now);

		summary.AddOrganization(orgItemId, orgName, run.Attempted, analysis.AffectedUsers, analysis.UnverifiedUsers,
			analysis.UsersWithNewIssues, run.Failed, run.Skipped);
		if (run.TimedOut)
			summary.TimedOut = true;

		ReportEmailOutcome? outcome = null;
		try
		{
			_taskManager.Write(
				$"Organization {organization}: {analysis.CheckedUsers} users with User Roles checked of {run.Attempted} attempted, " +
				$"{analysis.AffectedUsers} out of sync ({analysis.UsersWithNewIssues} with new or changed issues, {analysis.NewIssues} new issues), " +
				$"{analysis.UnverifiedUsers} could not be verified, {run.Failed} failed, {run.Skipped} skipped, {run.ElapsedMs} ms" +
				(run.TimedOut ? "; the run stopped at its time limit" : string.Empty));
			LogChanges(organization, analysis);

			if (run.FailedAccountIds.Count > 0)
				_taskManager.WriteWarning(
					$"Organization {organization}: the check failed for accounts " +
					string.Join(", ", run.FailedAccountIds.Take(50)) +
					(run.FailedAccountIds.Count > 50 ? $" and {run.FailedAccountIds.Count - 50} more" : string.Empty) +
					" - their previous status was kept; see the errors above");

			// nothing to announce: the reason is logged and counted
			if (!analysis.ShouldSend)
			{
				// A null reason is counted as "unknown", so the skip tally always has a key.
				var skipReason = analysis.SkipReason ?? "unknown";
				_taskManager.Write($"Organization {organization}: no email sent - {skipReason}");
				summary.AddEmailSkipped(skipReason);
				return;
			}

			var letter = ActiveUserRolesComplianceReportBuilder.BuildLetter(orgName, analysis, now);
			// the simple form of the letter goes along for the case the Mail Template is disabled
			var htmlLetter = ActiveUserRolesComplianceReportBuilder.BuildLetter(orgName, analysis, now, simpleTemplate: true);
			_taskManager.Write(
				$"Organization {organization}: sending the report: {letter.AffectedUsersCount} users ({letter.Users.Count} listed, " +
				$"{letter.MoreUsersCount} more, {letter.UnchangedUsersCount} unchanged not listed), {letter.NewIssuesCount} new issues, " +
				$"{letter.UnverifiedUsersCount} unverified users, weekly digest: {letter.IsWeeklyDigest}");

			// the report goes to the Notification Groups of the hosting space and to the email
			// address configured in the schedule
			var sendOutcome = await _reportEmailHelper.SendTemplatedMessageAsync(
				owner, email, letter, "ActiveUserRolesComplianceReportLetter", scheduleId, htmlLetter);

			// one retry only, in the same run, when the remaining budget allows the wait
			if (ActiveUserRolesComplianceReportBuilder.ShouldRetryInRun(
				    sendOutcome, _sendFailedInThisRun, GetRemainingBudget(_taskManager.TopTask.MaximumExecutionTime, _runStopwatch.Elapsed), SendRetryDelay))
			{
				_taskManager.WriteWarning(
					$"Organization {organization}: the report could not be sent; trying once more in " +
					$"{SendRetryDelay.TotalSeconds:0} seconds");
				// Waits on the run token, so an operator cancel ends the wait. The catch below
				// then puts the stored status back.
				await Task.Delay(SendRetryDelay, _cancellation.Token);
				sendOutcome = await _reportEmailHelper.SendTemplatedMessageAsync(
					owner, email, letter, "ActiveUserRolesComplianceReportLetter", scheduleId, htmlLetter);
			}

			outcome = sendOutcome;
		}
		catch (Exception errorX) when (analysis.ShouldSend && outcome == null)
		{
			// the report was not sent: put the stored status back so the news of this report
			// is announced again at the next run
			RestoreAnnouncementBaseline(orgItemId, organization, analysis, previous,
				errorX is OperationCanceledException
					? "the run was cancelled before the report was sent"
					: "sending the report failed with an error");
			throw;
		}

		switch (outcome)
		{
			case ReportEmailOutcome.Sent:
				summary.AddEmailSent();
				break;
			case ReportEmailOutcome.PartiallySent:
				summary.AddEmailPartial();
				// No restore here: the Notification Groups already got the news, so the stored
				// status stays as checked.
				_taskManager.WriteWarning($"Organization {organization}: the report reached the Notification Groups but could not be sent to the direct recipients; it is not repeated");
				break;
			case ReportEmailOutcome.Failed:
				// the stored status is put back so a later run sends the report again
				summary.AddEmailFailed();
				// Remembered for the rest of the run and passed into the retry decision for later
				// organizations.
				_sendFailedInThisRun = true;
				RestoreAnnouncementBaseline(orgItemId, organization, analysis, previous, "the report could not be sent");
				break;
			case ReportEmailOutcome.TemplateDisabled:
				summary.AddEmailSkipped("Mail Template disabled");
				break;
			case ReportEmailOutcome.NoRecipients:
				summary.AddEmailSkipped("no recipients");
				break;
			default:
				// any other outcome: no sender could be resolved
				summary.AddEmailSkipped("no sender");
				break;
		}
	}

	/// <summary>
	/// The wait between the first send and the one in run retry when the first send
	/// does not reach its recipients. Overridable so tests do not sit out the wait.
	/// </summary>
	protected virtual TimeSpan SendRetryDelay => TimeSpan.FromSeconds(30);

	/// <summary>
	/// Puts the last stored status back so that the next run can still find the news of
	/// this report.
	/// </summary>
	private void RestoreAnnouncementBaseline(int orgItemId, string organization, ActiveUserRolesComplianceAnalysis analysis,
		IReadOnlyDictionary<int, PreviousUserStatus> previous, string reason)
	{
		// Nothing to put back: no write and no log line.
		var accountIds = ActiveUserRolesComplianceReportBuilder.GetAccountsToRestore(analysis);
		if (accountIds.Count == 0)
			return;

		// best effort: a failure is logged and the run goes on
		try
		{
			using var context = _dbContextFactory.Create();
			var rows = context.UserRoleComplianceStatus
				.Where(s => accountIds.Contains(s.AccountId) && s.Account.ItemID == orgItemId)
				.ToList();

			foreach (var row in rows)
			{
				if (previous.TryGetValue(row.AccountId, out var old))
				{
					row.Issues = old.RawIssues;
					row.IssueCount = old.IssueCount;
					row.WarningCount = old.WarningCount;
					row.Warnings = old.RawWarnings;
					// A null previous CheckedDate keeps the date the current run wrote.
					if (old.CheckedDate is { } checkedDate)
						row.CheckedDate = checkedDate;
				}
				else
				{
					// no previous status for this account: it will be announced as a new
					// problem again at the next run
					context.UserRoleComplianceStatus.Remove(row);
				}
			}

			// A single SaveChanges: either all restored rows are written or, on failure, none are.
			// The catch then logs it.
			context.SaveChanges();
			_taskManager.WriteWarningWithoutInterruptionPoint(
				$"Organization {organization}: {reason}; the cached User Roles state of {rows.Count} accounts " +
				$"({string.Join(", ", accountIds.Take(50))}) was put back to the previous check so that the next run announces their news again");
		}
		catch (Exception errorX)
		{
			// Logged without an interruption point, so a restore during cancellation still records
			// its result.
			_taskManager.WriteErrorWithoutInterruptionPoint(
				$"Organization {organization}: {reason}, and the previous User Roles state could not be put back: " +
				"the news of this report will not be announced before the next weekly digest", errorX);
		}
	}

	/// <summary>
	/// Writes each affected user with its issues, and the users whose settings could not be
	/// verified, to the Task Log.
	/// </summary>
	private void LogChanges(string organization, ActiveUserRolesComplianceAnalysis analysis)
	{
		// Sorted by new-issue count, so the 100 users logged are the ones with the most new or
		// changed issues.
		var affected = analysis.Users.Where(u => u.IsAffected).OrderByDescending(u => u.NewIssues.Count).ToList();

		foreach (var change in affected.Take(100))
			_taskManager.Write(
				$"Organization {organization}: account {change.Result.AccountId} {change.Result.UserPrincipalName}: " +
				$"{change.RealIssues.Count} issues ({change.NewIssues.Count} new or changed): " +
				string.Join(", ", change.RealIssues.Select(i => i.Key ?? i.Description)));

		if (affected.Count > 100)
			_taskManager.Write(
				$"Organization {organization}: and {affected.Count - 100} more users with issues " +
				$"({affected.Skip(100).Sum(u => u.NewIssues.Count)} new or changed issues among them)");

		var warnings = analysis.Users.Where(u => u.HasWarnings).ToList();
		if (warnings.Count > 0)
			_taskManager.WriteWarning(
				$"Organization {organization}: {warnings.Count} users have User Roles settings that could not be verified: " +
				string.Join("; ", warnings.Take(20).Select(u => $"account {u.Result.AccountId} {u.Result.UserPrincipalName}: {string.Join(", ", u.Result.Warnings!)}")) +
				(warnings.Count > 20 ? $"; and {warnings.Count - 20} more" : string.Empty));
	}

	/// <summary>
	/// Applies the settings that waited for their mailbox (see <see cref="PendingMailboxAutoFix"/>)
	/// and puts the new compliance result into the run results. A failure is logged and
	/// keeps the user as drift.
	/// </summary>
	private async Task AutoFixPendingMailboxSettingsAsync(int orgItemId, string organization, UserRoleComplianceRun run, Dictionary<int, PreviousUserStatus> previous)
	{
		var fixes = PendingMailboxAutoFix.Select(run.Results, previous);
		if (fixes.Count == 0)
			return;

		_taskManager.Write($"Organization {organization}: {fixes.Count} user(s) have settings that waited for their mailbox and can be applied now - applying them (licenses are never applied here)");

		foreach (var fix in fixes)
		{
			// An operator cancel stops between accounts; applied fixes stay applied.
			_taskManager.InterruptionPoint();

			try
			{
				var result = await _userRolesController.Value.FixUserRoleIssues(orgItemId, fix.AccountId, fix.IssueKeys.ToArray());
				_taskManager.Write(
					$"Organization {organization}: account {fix.AccountId} {fix.UserPrincipalName}: settings that waited for the mailbox - " +
					$"applied {result.Applied.Count}, failed {result.Failed.Count}, skipped {result.Skipped.Count}");

				// the run results the report reads show the settings as applied
				if (result.Compliance != null)
				{
					// An account absent from run.Results keeps no replaced entry, and the report
					// reads its fix result nowhere.
					var index = run.Results.FindIndex(r => r.AccountId == fix.AccountId);
					if (index >= 0)
						run.Results[index] = result.Compliance;
				}
			}
			catch (OperationCanceledException)
			{
				// Rethrown so a cancel is not logged as a failed fix.
				throw;
			}
			catch (Exception errorX)
			{
				_taskManager.WriteWarning(errorX, $"Organization {organization}: applying the settings that waited for the mailbox of account {fix.AccountId} {fix.UserPrincipalName} failed - they stay as drift");
			}
		}
	}

	/// <summary>
	/// The last stored check result per account. Table fields only, read without tracking.
	/// </summary>
	private Dictionary<int, PreviousUserStatus> LoadPreviousStatuses(int orgItemId, string organization)
	{
		try
		{
			using var context = _dbContextFactory.Create();
			// Projected to plain fields before ToList, so the query reads only these columns.
			// Deserializing happens in memory.
			return context.UserRoleComplianceStatus.AsNoTracking()
				.Where(s => s.Account.ItemID == orgItemId)
				.Select(s => new
				{
					s.AccountId,
					s.Issues,
					s.IssueCount,
					s.WarningCount,
					s.Warnings,
					s.CheckedDate
				})
				.ToList()
				.ToDictionary(s => s.AccountId, s => new PreviousUserStatus(
					UserRoleStatusSerializer.DeserializeIssues(s.Issues), s.WarningCount, s.IssueCount, s.Issues, s.Warnings, s.CheckedDate));
		}
		catch (Exception errorX)
		{
			// without the previous results every issue is 'new' - a report would be sent for
			// settings that have not changed, which is safer than hiding new problems
			_taskManager.WriteWarning(errorX, $"Organization {organization}: the previous User Roles check results could not be read - every issue is treated as new");
			// An empty dictionary makes every stored issue count as new for this organization.
			return new Dictionary<int, PreviousUserStatus>();
		}
	}

	/// <summary>
	/// The time left for the rest of the run: the Maximum execution time less the elapsed
	/// time and a reserve for storing what was already checked (a tenth of the limit, at
	/// least ten seconds or half the limit for the shortest ones, at most two minutes).
	/// Null when the schedule has no limit; never above
	/// <see cref="MaxSweepBudget"/>.
	/// </summary>
	public static TimeSpan? GetRemainingBudget(int maxExecutionSeconds, TimeSpan elapsed)
	{
		// A zero or negative Maximum execution time means no limit. Null then flows on, so the
		// loop never stops for time and no CancelAfter is set.
		if (maxExecutionSeconds <= 0)
			return null;

		// the reserve is capped and scales down for the shortest plans: a long run keeps a
		// generous storing reserve, a plan of a few seconds keeps a usable part of its limit
		var reserve = TimeSpan.FromSeconds(Math.Min(
			120d,
			Math.Max(maxExecutionSeconds * 0.1,
				Math.Min(10d, maxExecutionSeconds * 0.5))));

		var left = TimeSpan.FromSeconds(maxExecutionSeconds) - elapsed - reserve;
		// Clamped to zero rather than negative. The organization loop reads "<= Zero" as "no
		// budget left", and CancelAfter would reject a negative span.
		if (left <= TimeSpan.Zero)
			return TimeSpan.Zero;

		// Capped at MaxSweepBudget (7 days), so CancelAfter always gets a bounded, positive
		// TimeSpan however long the configured limit is.
		return left < MaxSweepBudget ? left : MaxSweepBudget;
	}

	/// <summary>
	/// Virtual so tests can fix the clock the analysis and letter use.
	/// </summary>
	protected virtual DateTime GetNow() => DateTime.Now;

	/// <summary>
	/// An operator stopping the run stops the current organization check as well.
	/// </summary>
	public override void OnCancel(BackgroundTask backgroundTask)
	{
		// Cancelling this source also cancels the linked sweep token and the retry delay.
		_cancellation.Cancel();
		base.OnCancel(backgroundTask);
	}
}

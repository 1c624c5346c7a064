using System;
using System.Threading.Tasks;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using Microsoft.Graph;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Code.Tasks;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.Intune;

/// <summary>
/// Helpers around adding/removing group membership on $ref with bounded retry.
/// Errors that look like directory propagation lag (e.g. ResourceNotFound/NotFound) are
/// retried up to 6 attempts with exponential backoff capped at 30s; other failures are
/// logged as warnings.
/// </summary>
internal static class IntuneGroupMembershipOps
{
	/// <summary>
	/// ADD variant. Skipped when the tenant app registration is read-only.
	/// </summary>
	public static Task RetryAddAsync(
		MicrosoftOnlineServicesProxy mos,
		OrganizationO365Settings settings,
		string groupId,
		string memberId,
		ITaskManager taskManager,
		string contextLog)
	{
		// Read-only mode returns a completed task without calling Graph, so callers cannot tell a
		// skip from a success except by the log line.
		if (settings.AppPermissionsReadOnly)
		{
			taskManager.Write($"Skip adding {memberId} to group {groupId} ({contextLog}): tenant app registration is in read-only mode.");
			return Task.CompletedTask;
		}
		return RunWithRetryAsync(() => mos.AddMemberToGroupAsync(settings, groupId, memberId), "Add", memberId, groupId, taskManager, contextLog);
	}

	/// <summary>
	/// REMOVE variant. Skipped when the tenant app registration is read-only.
	/// </summary>
	public static Task RetryRemoveAsync(
		MicrosoftOnlineServicesProxy mos,
		OrganizationO365Settings settings,
		string groupId,
		string memberId,
		ITaskManager taskManager,
		string contextLog)
	{
		if (settings.AppPermissionsReadOnly)
		{
			taskManager.Write($"Skip removing {memberId} from group {groupId} ({contextLog}): tenant app registration is in read-only mode.");
			return Task.CompletedTask;
		}
		return RunWithRetryAsync(() => mos.RemoveMemberFromGroupAsync(settings, groupId, memberId), "Remove", memberId, groupId, taskManager, contextLog);
	}

	/// <summary>
	/// Never throws for a failed add or remove: propagation-lag errors are retried, anything else
	/// is logged as a warning and swallowed, so the sync continues past one bad member.
	/// </summary>
	private static async Task RunWithRetryAsync(
		Func<Task> action,
		string opName,
		string memberId,
		string groupId,
		ITaskManager taskManager,
		string contextLog)
	{
		// Retry up to 6 times with exponential backoff ~5/10/20/30/30s before we give up
		// and log a warning.
		var delay = TimeSpan.FromSeconds(5);
		// Waits between attempts are 5, 10, 20, 30 and 30 seconds, so up to 95 seconds of delay
		// before the sixth and final try.
		for (int attempt = 1; attempt <= 6; attempt++)
		{
			try
			{
				await action();
				// The past tense is built as opName plus "ed", which reads correctly only for
				// "Add" and "Remove".
				taskManager.Write($"{opName}ed {memberId} {(opName == "Add" ? "to" : "from")} group {groupId} ({contextLog})"
					+ (attempt > 1 ? $" (attempt {attempt})" : ""));
				return;
			}
			catch (Exception ex) when (attempt < 6 && IsLikelyPropagationLag(ex))
			{
				// Likely propagation lag. Back off and try again.
				taskManager.WriteWarning(
					$"{opName} {memberId} on group {groupId} ({contextLog}) failed (attempt {attempt}/{6}): {ex.Message}. Retrying in {delay.TotalSeconds}s.");
				await Task.Delay(delay);
				// Doubling is capped at 30 seconds: 5 becomes 10, then 20, then min(30, 40) = 30.
				delay = TimeSpan.FromSeconds(Math.Min(30, delay.TotalSeconds * 2));
			}
			catch (Exception ex)
			{
				// Catches the sixth attempt of a lag error as well as any error that is not lag,
				// since the filter above only applies while attempt is below 6.
				taskManager.WriteWarning(
					$"Failed to {opName.ToLowerInvariant()} {memberId} on group {groupId} ({contextLog}) after {attempt} attempt(s): {ex.Message} {ex.InnerException?.Message}. Continuing.");
				return;
			}
		}
	}

	/// <summary>
	/// Wraps Graph reads in the same retry cadence as writes. If the read still fails after
	/// all retries the exception is propagated to the caller.
	/// </summary>
	public static async Task<T> RetryReadAsync<T>(
		Func<Task<T>> action,
		ITaskManager taskManager,
		string contextLog)
	{
		var delay = TimeSpan.FromSeconds(5);
		// Unlike writes, a non-lag error is not caught here and propagates on the first attempt.
		for (int attempt = 1; attempt <= 6; attempt++)
		{
			try
			{
				var result = await action();
				if (attempt > 1)
				{
					taskManager.Write($"Read ({contextLog}) succeeded on attempt {attempt}.");
				}
				return result;
			}
			catch (Exception ex) when (attempt < 6 && IsLikelyPropagationLag(ex))
			{
				taskManager.WriteWarning(
					$"Read ({contextLog}) failed (attempt {attempt}/{6}): {ex.Message}. Retrying in {delay.TotalSeconds}s.");
				// Same cadence as the write helper, so the total wait before the last try is at
				// most 95 seconds.
				await Task.Delay(delay);
				delay = TimeSpan.FromSeconds(Math.Min(30, delay.TotalSeconds * 2));
			}
		}
		// Last attempt — let the exception propagate.
		return await action();
	}

	// Delegates to the shared GraphPropagationLag helper.
	public static bool IsLikelyPropagationLag(Exception e) => GraphPropagationLag.IsLikely(e);
}

using System;
using System.Collections.Generic;
using System.Linq;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Services.Models;

/// <summary>
/// Normalised view over the ticket-status naming policy. Build once at the watch boundary
/// from policy strings (or build directly in tests).
/// </summary>
public sealed class ServiceWatchStatusConfig
{
	/// <summary>
	/// Ticket statuses that mean the customer was missed (the email and in-process
	/// customer-response watches revive these). Empty = watch disabled.
	/// </summary>
	public IReadOnlyCollection<string> MissedStatuses { get; init; } =
		Array.Empty<string>();

	/// <summary>
	/// Statuses that mean the team is waiting on the customer: still awaiting a real reply
	/// (so the customer-response watch keeps them on the queue) until handled, but only a
	/// follow-up while the engineer is escalating.
	/// </summary>
	public IReadOnlyCollection<string> FollowUpStatuses { get; init; } =
		Array.Empty<string>();

	/// <summary>
	/// Statuses whose engineer is already escalating - the no-reply watch does not bump the
	/// ticket while one of these is set.
	/// </summary>
	public string EscalationSubstring { get; init; } = "Escalate";

	/// <summary>
	/// Statuses that end the customer-response lifecycle.
	/// </summary>
	public IReadOnlyCollection<string> FinalStatuses { get; init; } =
		Array.Empty<string>();

	/// <summary>
	/// Matching is by case-insensitive substring, so both "Escalate" and "Pending Escalation"
	/// count. An empty substring turns the check off instead of matching everything.
	/// </summary>
	public bool IsEscalationStatus(string statusName)
	{
		return !string.IsNullOrEmpty(statusName)
			&& !string.IsNullOrEmpty(EscalationSubstring)
			&& statusName.Contains(EscalationSubstring, StringComparison.OrdinalIgnoreCase);
	}

	/// <summary>
	/// Matching is by exact name and ignores case, unlike the substring test used for escalation.
	/// </summary>
	public bool IsMissedStatus(string statusName) => ContainsCi(MissedStatuses, statusName);

	public bool IsFollowUpStatus(string statusName) => ContainsCi(FollowUpStatuses, statusName);

	public bool IsFinalStatus(string statusName) => ContainsCi(FinalStatuses, statusName);

	/// <summary>
	/// Parses comma-separated policy values into a config. Escalation stays the built-in
	/// convention (it is ConnectWise's "Escalate"/"Pending Escalation" naming, shared across
	/// workspaces, not a per-deployment policy).
	/// </summary>
	public static ServiceWatchStatusConfig FromPolicy(
		string missedCsv,
		string followUpCsv,
		string finalCsv)
	{
		return new ServiceWatchStatusConfig
		{
			MissedStatuses = Split(missedCsv),
			FollowUpStatuses = Split(followUpCsv),
			FinalStatuses = Split(finalCsv),
		};
	}

	/// <summary>
	/// A null or empty status never matches, even when a list contains an empty entry.
	/// </summary>
	private static bool ContainsCi(IEnumerable<string> statuses, string statusName)
	{
		return !string.IsNullOrEmpty(statusName)
			&& statuses.Contains(statusName, StringComparer.OrdinalIgnoreCase);
	}

	/// <summary>
	/// Entries are trimmed and blanks dropped. For example, " Waiting , ,Closed" becomes
	/// ["Waiting", "Closed"]. Null or whitespace input gives an empty array, which disables the
	/// matching watch.
	/// </summary>
	private static IReadOnlyCollection<string> Split(string csv)
	{
		return string.IsNullOrWhiteSpace(csv)
			? Array.Empty<string>()
			: csv.Split(
					new[] { ',' },
					StringSplitOptions.TrimEntries | StringSplitOptions.RemoveEmptyEntries)
				.ToArray();
	}
}

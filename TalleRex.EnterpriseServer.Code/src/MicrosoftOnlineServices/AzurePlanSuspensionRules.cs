using System;
using System.Globalization;

using TalleRex.Providers.Base.MicrosoftOnlineServices.PartnerCenter;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;

// Pure decisions used when an Azure Plan (MCA) reseller subscription is suspended or
// reactivated. Kept static and free of any reseller/Partner Center calls so the rules are
// the single source of truth and are testable without Partner Center credentials.
//
// Partner Center does not say why a subscription was suspended, so the Microsoft-driven
// suspend reasons are kept as a conservative named list.
internal static class AzurePlanSuspensionRules
{
	// Suspend reasons known to be performed by Microsoft itself. They drive the
	// "Suspended by Microsoft" wording on the subscriptions page.
	private static readonly string[] MicrosoftDrivenSuspensionReasons =
	{
		"PastDue",
		"FinancialFraud",
		"ServiceAbuse",
		"Eviction",
	};

	// What reactivation should do after re-reading a subscription from Partner Center.
	public enum ReactivationStep
	{
		Gone,          // deleted or null status - nothing to act on
		AlreadyActive, // verified Active - nothing to do
		Reactivate,    // anything else (Suspended, AutoSuspended, ...) - reactivate
	}

	// Microsoft rejects both the suspend and the reactivate of a subscription with
	// PartnerCenterError 900115 while it still hosts in-use Azure resources.
	public static bool IsAzurePlanStillInUse(Exception ex)
	{
		return HasPartnerCenterErrorCode(ex, 900115);
	}

	// Reactivate-only: PartnerCenterError 900337 ("Not allowed to activate an expired
	// subscription") - Partner Center refuses to reactivate while the subscription is still
	// Expired.
	public static bool IsEntitlementReactivationRefused(Exception ex)
	{
		return HasPartnerCenterErrorCode(ex, 900337);
	}

	// True when a message in the exception chain contains the given PartnerCenterError code
	// as a standalone token (not adjacent to other letters or digits). The code has to be
	// probed from the exception text.
	public static bool HasPartnerCenterErrorCode(Exception ex, int code)
	{
		// Lookarounds stop a match inside a longer number or identifier: for code 900115, "Error
		// 900115." matches, but "9001150" and "x900115" do not.
		var pattern = @"(?<![0-9A-Za-z])" + code.ToString(CultureInfo.InvariantCulture) + @"(?![0-9A-Za-z])";
		// Walks the whole InnerException chain, because the Partner Center code may sit only in a
		// wrapped inner exception; a null ex returns false.
		for (var current = ex; current != null; current = current.InnerException)
		{
			if (global::System.Text.RegularExpressions.Regex.IsMatch(current.Message, pattern))
			{
				return true;
			}
		}
		return false;
	}

	// The reason is deliberately not inspected; only the subscription status decides.
	public static bool ShouldDisableForSuspend(SubscriptionStatus status) => status == SubscriptionStatus.Active;

	/// <summary>
	/// Matching ignores case; null or unlisted reasons give false.
	/// </summary>
	public static bool IsSuspendedByMicrosoft(string suspensionReason) =>
		suspensionReason != null &&
		Array.Exists(MicrosoftDrivenSuspensionReasons, reason => string.Equals(reason, suspensionReason, StringComparison.OrdinalIgnoreCase));

	public static ReactivationStep GetReactivationStep(string partnerCenterStatus)
	{
		// Null is treated like a deletion, so reactivation does nothing instead of failing.
		if (partnerCenterStatus == null || string.Equals(partnerCenterStatus, "deleted", StringComparison.OrdinalIgnoreCase))
		{
			return ReactivationStep.Gone;
		}
		if (string.Equals(partnerCenterStatus, "active", StringComparison.OrdinalIgnoreCase))
		{
			return ReactivationStep.AlreadyActive;
		}
		// Any status other than deleted or active, including unknown values, leads to a reactivate
		// attempt.
		return ReactivationStep.Reactivate;
	}

	// Returns the earlier of the outer wait limit (now + waitLimit) and the worker deadline
	// (taskStart + maxExecutionSeconds - reserve). Without a task start or a positive
	// execution cap only the outer wait limit applies.
	public static DateTime GetDeadline(DateTime now, TimeSpan waitLimit, DateTime? taskStart, int maxExecutionSeconds, TimeSpan reserve)
	{
		var outerDeadline = now + waitLimit;
		// A zero or negative cap means no worker limit rather than an instant deadline.
		if (taskStart == null || maxExecutionSeconds <= 0)
		{
			return outerDeadline;
		}

		// Example: start 10:00:00, cap 600 s, reserve 30 s gives 10:09:30; with now 10:05:00 and
		// wait limit 10 min (10:15:00), the earlier 10:09:30 wins.
		var workerDeadline = taskStart.Value.AddSeconds(maxExecutionSeconds) - reserve;
		// The result can already be in the past when the task has used up its cap, so callers must
		// treat it as expired.
		return workerDeadline < outerDeadline ? workerDeadline : outerDeadline;
	}
}

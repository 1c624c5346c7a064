/*
 * Static rules for removing Azure entitlements when a subscription is cancelled. A caller first
 * checks that a cancellation was requested, then uses the per-batch cancel results to decide
 * whether the subscription may be closed. If it may not, the caller builds an error message from
 * those same results. IsLive counts only Suspended and Deactivated as not live.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.Providers.Base.MicrosoftOnlineServices.PartnerCenter;

namespace TalleRex.EnterpriseServer.Code.Ecommerce;

internal static class AzureRemovalRules
{
  public static bool IsLive(SubscriptionStatus status) =>
    status != SubscriptionStatus.Suspended && status != SubscriptionStatus.Deactivated;

  // The subscription may be closed only when every entitlement was cancelled
  // without a failure.
  public static bool MayCancelEcSubscription(
    IEnumerable<AzureEntitlementsCancelResult> results) =>
    results.All(r => r.Failed.Count == 0);

  public static void EnsureCancellationRequested(bool atEndOfPeriod, bool immediately)
  {
    // Throws only when neither flag is set; either flag alone is enough to pass.
    if (!atEndOfPeriod && !immediately)
      throw new ArgumentException("Azure is removed only when the subscription is being cancelled.");
  }

  public static string BuildFailureMessage(IEnumerable<AzureEntitlementsCancelResult> results)
  {
    // The results are materialized once because both queries below enumerate them.
    var aggregated = results.ToList();

    var errors = aggregated
      .SelectMany(r => r.Failed)
      .Select(e => $"'{e.FriendlyName}' ({e.EntitlementId}) of '{e.OrganizationName}': {e.Error}");

    var cancelled = aggregated
      .SelectMany(r => r.Accepted)
      .Select(e => $"'{e.FriendlyName}' ({e.EntitlementId}) of '{e.OrganizationName}'");

    var message = "Could not cancel these Azure subscriptions: " + string.Join("; ", errors) + ".";

    var cancelledList = string.Join("; ", cancelled);
    // The already-cancelled part is added only when at least one entitlement was accepted.
    if (cancelledList.Length > 0)
      message += " Already cancelled: " + cancelledList + ".";

    return message + " The subscription was not cancelled; fix the cause and try again.";
  }
}

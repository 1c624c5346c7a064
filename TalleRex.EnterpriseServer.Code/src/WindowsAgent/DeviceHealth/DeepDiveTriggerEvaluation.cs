/*
 * Immutable outcome of a deep-dive trigger check: a decision code and a reason, plus pending-band
 * details that only a hysteresis hold carries. The constructor is private, so every instance comes
 * from one of the static factories below.
 */
using System;
using TalleRex.EnterpriseServer.Base.WindowsAgent.DeviceHealth;
namespace TalleRex.EnterpriseServer.Code.WindowsAgent.DeviceHealth;
/// <summary>
/// Result of evaluating whether a device deep-dive collection should be triggered.
/// </summary>
public sealed class DeepDiveTriggerEvaluation
{
    /// <summary>
    /// The pending values default to null, so every factory except Hold leaves all three unset.
    /// </summary>
    private DeepDiveTriggerEvaluation(
        DeepDiveTriggerDecision decision,
        string reason,
        DexBand? pendingBand = null,
        DexBand? pendingFromBand = null,
        DateTime? pendingSinceUtc = null)
    {
        Decision = decision;
        Reason = reason;
        PendingBand = pendingBand;
        PendingFromBand = pendingFromBand;
        PendingSinceUtc = pendingSinceUtc;
    }
    public DeepDiveTriggerDecision Decision { get; }
    public string Reason { get; }
    public DexBand? PendingBand { get; }
    public DexBand? PendingFromBand { get; }
    public DateTime? PendingSinceUtc { get; }
    /// <summary>
    /// Only Collect yields true; hold, reuse and cap results all report false.
    /// </summary>
    public bool ShouldCollect => Decision == DeepDiveTriggerDecision.Collect;
    public static DeepDiveTriggerEvaluation Fire(string reason) =>
        new(DeepDiveTriggerDecision.Collect, reason);
    /// <summary>
    /// The only factory that fills PendingBand, PendingFromBand and PendingSinceUtc, taken from
    /// pending, from and sinceUtc in that order.
    /// </summary>
    public static DeepDiveTriggerEvaluation Hold(DexBand pending, DexBand from, DateTime sinceUtc, string reason) =>
        new(DeepDiveTriggerDecision.HoldForHysteresis, reason, pending, from, sinceUtc);
    public static DeepDiveTriggerEvaluation Reuse(string reason) =>
        new(DeepDiveTriggerDecision.ReuseRecentBundle, reason);
    public static DeepDiveTriggerEvaluation Capped(string reason) =>
        new(DeepDiveTriggerDecision.CapReached, reason);
    /// <summary>
    /// Passes any decision through unchanged, so ShouldCollect follows whatever value the caller
    /// supplies.
    /// </summary>
    public static DeepDiveTriggerEvaluation No(DeepDiveTriggerDecision decision, string reason) =>
        new(decision, reason);
}

using System;
using System.Globalization;
using TalleRex.EnterpriseServer.Base.WindowsAgent.DeviceHealth;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent.DeviceHealth
{
    /// <summary>
    /// The inputs one evaluation needs, gathered by the data layer: the organization's current
    /// level, whether the device has opted in, and the fleet's current automatic commitments.
    /// </summary>
    public sealed class DeepDiveTriggerInput
    {
        /// <summary>
        /// The reference moment for hysteresis, the cooldown and the rate caps. Both bands flow
        /// from one sample, so this is one instant per evaluation.
        /// </summary>
        public DateTime NowUtc { get; set; }

        /// <summary>Whether the device's <c>tbl_Devices.CollectSupportBundles</c> is on.</summary>
        public bool EnabledForDevice { get; set; }

        /// <summary>Whether the device carries the <c>do_not_auto_deep_dive</c> exclusion category.</summary>
        public bool Excluded { get; set; }

        /// <summary>The exclusion's note, for the description; null when it carries none.</summary>
        public string ExclusionDescription { get; set; }

        /// <summary>The organization's service level, null when it has none.</summary>
        public int? OrganizationServiceLevelId { get; set; }

        /// <summary>Its name, for the description; null when unknown.</summary>
        public string OrganizationServiceLevelName { get; set; }

        /// <summary>
        /// The band the device's previous sample recorded; null on a device's first sample, which
        /// is how the engine knows a score of Poor is a transition rather than a state.
        /// </summary>
        public DexBand? PreviousBand { get; set; }

        /// <summary>The band the trailing read window computed as of this sample.</summary>
        public DexBand NewBand { get; set; }

        /// <summary>The overall score the band came from, for the description.</summary>
        public int Score { get; set; }

        /// <summary>The sample's reason summary, carried into the description verbatim.</summary>
        public string ReasonSummary { get; set; }

        /// <summary>The band hysteresis is waiting on; null when no settle timer is running.</summary>
        public DexBand? PendingBand { get; set; }

        /// <summary>When the pending timer first read that band; null with <see cref="PendingBand"/>.</summary>
        public DateTime? PendingSinceUtc { get; set; }

        /// <summary>
        /// The pending timer's own starting band, so a recovery toward the previous band can be
        /// told apart from a move to a third band; null with <see cref="PendingBand"/>.
        /// </summary>
        public DexBand? PendingFromBand { get; set; }

        /// <summary>
        /// When this device's most recent collection was queued, automatic or manual; null when it
        /// never ran one.
        /// </summary>
        public DateTime? LastFiredUtc { get; set; }

        /// <summary>The age of this device's newest valid bundle, in hours; null when it has none.</summary>
        public double? NewestBundleAgeHours { get; set; }

        /// <summary>Automatic collections this organization queued in the last hour.</summary>
        public int AutomaticInLastHourForOrganization { get; set; }

        /// <summary>Automatic collections the whole platform queued in the last hour.</summary>
        public int AutomaticInLastHourPlatform { get; set; }

        /// <summary>Bundles this organization is awaiting or currently receiving.</summary>
        public int AutomaticInFlightForOrganization { get; set; }

        /// <summary>Bundles the platform is awaiting or currently receiving.</summary>
        public int AutomaticInFlightPlatform { get; set; }

        /// <summary>The effective policy. Defaults to shipped behaviour.</summary>
        public DeviceAutoDeepDivePolicy Policy { get; set; } = DeviceAutoDeepDivePolicy.Default();
    }

    /// <summary>
    /// Decides whether a <see cref="DeviceHealthScoringEngine"/> transition warrants taking a
    /// device deep-dive collection, and says why. Pure: no I/O, no clock, every input an explicit
    /// field.
    /// </summary>
    /// <remarks>
    /// <para>
    /// Default-deny, the gesture-consent rule: a collection uploads commandlines,
    /// network endpoints and driver inventory to a cloud AI model, under a legal base the customer
    /// must have given. Everything but enablement therefore defaults generously - no service-level
    /// button to find - while a device that has not opted in triggers nothing, and turning the
    /// agent's opt-in off immediately beats the commitments the control plane holds.
    /// </para>
    /// <para>
    /// Checks run cheapest and most final first, and the order is the contract: excluded, then
    /// service level, then enabled, then band transition, then hysteresis, then cooldown, then
    /// reuse, then the caps last. The caps last is deliberate - they are the one check whose
    /// answer changes while the other conditions hold, so putting one first would let an excluded
    /// device consume capacity and starve the fleet. And a cap is never silent: it returns
    /// <see cref="DeepDiveTriggerDecision.Capped"/>, which the caller records and retries, because
    /// a transition the engine deduplicates can never fire again and would otherwise be lost.
    /// </para>
    /// </remarks>
    public static class DeepDiveTriggerEvaluator
    {
        /// <summary>
        /// Evaluates the transition. <paramref name="input"/> carries the policy.
        /// </summary>
        public static DeepDiveTriggerEvaluation Evaluate(DeepDiveTriggerInput input)
        {
            // The policy is clamped before every comparison, so an out-of-range stored setting
            // cannot disable hysteresis or the caps.
            DeviceAutoDeepDivePolicy policy = input.Policy.Clamped();

            if (input.Excluded)
            {
                return DeepDiveTriggerEvaluation.No(DeepDiveTriggerDecision.Excluded, string.IsNullOrWhiteSpace(input.ExclusionDescription)
                    ? "Accepted problem - excluded from automatic diagnosis."
                    : input.ExclusionDescription);
            }
            if (!policy.Covers(input.OrganizationServiceLevelId))
            {
                return DeepDiveTriggerEvaluation.No(DeepDiveTriggerDecision.ServiceLevelNotCovered, input.OrganizationServiceLevelId.HasValue
                    ? string.Format(CultureInfo.InvariantCulture, "The organization's service level ({0}) does not include automatic deep dives.",
                        string.IsNullOrWhiteSpace(input.OrganizationServiceLevelName) ? "#" + input.OrganizationServiceLevelId.Value.ToString(CultureInfo.InvariantCulture) : input.OrganizationServiceLevelName)
                    : "The organization has no service level assigned, so automatic deep dives do not apply.");
            }
            if (!input.EnabledForDevice)
            {
                return DeepDiveTriggerEvaluation.No(DeepDiveTriggerDecision.NotEnabled, "Automatic deep-dive collection is not enabled for this device.");
            }
            if (!policy.Triggers(input.NewBand))
            {
                return DeepDiveTriggerEvaluation.No(DeepDiveTriggerDecision.BandNotConfigured, string.Format(CultureInfo.InvariantCulture, "The {0} band is not configured to trigger a collection.", input.NewBand));
            }

            // The transition, and when the band change that produced it began - the engine does not
            // record changes, so the persisted pending state supplies the start and the first
            // sample that reads the new band supplies it the rest of the time.
            DexBand fromBand;
            DateTime settledSinceUtc;
            if (input.PendingBand != null)
            {
                if (input.PendingFromBand == null || input.PendingSinceUtc == null)
                {
                    // A caller that cannot say where the pending run began has not met the
                    // contract; comparing against the recorded band instead would misread half an
                    // upward recovery as settled and fire on a band the device recovered to by day
                    // two. A downward run always starts from a real previous band, so none is a
                    // programming error, not a state.
                    throw new InvalidOperationException(
                        "A pending band transition carries no starting band or onset, so the engine cannot tell a recovery from the band the device had reached.");
                }
                // This assumes a higher DexBand value is a worse band. A new band at or above the
                // pending run's start is not a drop, so the pending run ends without firing.
                if (input.NewBand <= input.PendingFromBand.Value)
                {
                    return DeepDiveTriggerEvaluation.No(DeepDiveTriggerDecision.NotADownwardTransition, string.Format(CultureInfo.InvariantCulture, "Recovered to {0} while waiting on {1}; {2} to {0} is not a downward transition.", input.NewBand, input.PendingBand.Value, input.PendingFromBand.Value));
                }
                fromBand = input.PendingFromBand.Value;
                // A changed target is a new run, which restarts the clock; re-reading the pending
                // band keeps its original onset, so a later sample does not erase elapsed time.
                settledSinceUtc = input.PendingBand.Value == input.NewBand ? input.PendingSinceUtc.Value : input.NowUtc;
            }
            else if (input.PreviousBand == null)
            {
                return DeepDiveTriggerEvaluation.No(DeepDiveTriggerDecision.NoPreviousBand, "This is the first score recorded for the device, so there is no transition to act on. A machine that has always been degraded is not news.");
            }
            else if (input.NewBand <= input.PreviousBand.Value)
            {
                return DeepDiveTriggerEvaluation.No(DeepDiveTriggerDecision.NotADownwardTransition, string.Format(CultureInfo.InvariantCulture, "{0} to {1} is not a downward transition.", input.PreviousBand.Value, input.NewBand));
            }
            else
            {
                fromBand = input.PreviousBand.Value;
                // A new downward move starts its settle clock now. With a non-zero hysteresis, it
                // always returns Hold first.
                settledSinceUtc = input.NowUtc;
            }

            TimeSpan heldFor = input.NowUtc - settledSinceUtc;
            if (heldFor < TimeSpan.FromMinutes(policy.HysteresisMinutes))
            {
                // Hold carries the band, its origin and the onset, so that the caller can persist
                // the pending state for later samples.
                return DeepDiveTriggerEvaluation.Hold(input.NewBand, fromBand, settledSinceUtc, heldFor <= TimeSpan.Zero
                    ? string.Format(CultureInfo.InvariantCulture, "Waiting for {0} to hold for {1} minutes before collecting.", input.NewBand, policy.HysteresisMinutes)
                    : string.Format(CultureInfo.InvariantCulture, "{0} has held for {1:N0} of the {2} minutes required.", input.NewBand, heldFor.TotalMinutes, policy.HysteresisMinutes));
            }

            // LastFiredUtc includes manual collections, so a manual run also starts the cooldown.
            if (input.LastFiredUtc != null)
            {
                TimeSpan sinceLast = input.NowUtc - input.LastFiredUtc.Value;
                if (sinceLast < TimeSpan.FromHours(policy.CooldownHours))
                {
                    return DeepDiveTriggerEvaluation.No(DeepDiveTriggerDecision.Cooldown, string.Format(CultureInfo.InvariantCulture, "A collection was taken for this device {0:N1} hours ago; the cooldown is {1} hours.", sinceLast.TotalHours, policy.CooldownHours));
                }
            }

            // A reuse value of 0 turns reuse off. Otherwise, a bundle exactly at the limit still
            // counts as recent enough.
            if (policy.ReuseBundleHours > 0 && input.NewestBundleAgeHours != null && input.NewestBundleAgeHours.Value <= policy.ReuseBundleHours)
            {
                return DeepDiveTriggerEvaluation.Reuse(string.Format(CultureInfo.InvariantCulture, "A bundle collected {0:N1} hours ago is recent enough to analyse instead of collecting again.", input.NewestBundleAgeHours.Value));
            }

            // The caps use >=, so a cap of N allows N collections. Example: a cap of 5 with 5
            // already taken returns Capped.
            if (input.AutomaticInLastHourForOrganization >= policy.MaxPerHourPerOrganization)
            {
                return DeepDiveTriggerEvaluation.Capped(string.Format(CultureInfo.InvariantCulture, "This organization has already taken {0} automatic collections in the last hour, which is its cap.", input.AutomaticInLastHourForOrganization));
            }
            if (input.AutomaticInLastHourPlatform >= policy.MaxPerHourPlatform)
            {
                return DeepDiveTriggerEvaluation.Capped(string.Format(CultureInfo.InvariantCulture, "The platform has already taken {0} automatic collections in the last hour, which is its cap.", input.AutomaticInLastHourPlatform));
            }
            if (input.AutomaticInFlightForOrganization >= policy.MaxConcurrentPerOrganization)
            {
                return DeepDiveTriggerEvaluation.Capped(string.Format(CultureInfo.InvariantCulture, "{0} automatic collections are already in flight for this organization, which is its concurrent cap.", input.AutomaticInFlightForOrganization));
            }
            if (input.AutomaticInFlightPlatform >= policy.MaxConcurrentPlatform)
            {
                return DeepDiveTriggerEvaluation.Capped(string.Format(CultureInfo.InvariantCulture, "{0} automatic collections are already in flight across the platform, which is its concurrent cap.", input.AutomaticInFlightPlatform));
            }

            return DeepDiveTriggerEvaluation.Fire(BuildReason(input, fromBand));
        }

        private static string BuildReason(DeepDiveTriggerInput input, DexBand fromBand)
        {
            // The sample's own reason summary is carried verbatim, so the collection's reason says
            // why the machine was degraded and not only that it was.
            string reason = string.Format(CultureInfo.InvariantCulture, "Health band {0} to {1}, score {2}", fromBand, input.NewBand, input.Score);
            if (!string.IsNullOrWhiteSpace(input.ReasonSummary))
            {
                reason += ". Contributing: " + input.ReasonSummary;
            }
            return reason;
        }
    }
}

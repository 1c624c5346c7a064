using System;

namespace TalleRex.EnterpriseServer.Base.WindowsAgent.Base
{
    /// <summary>
    /// Effective-mode SLA rules for cloud-managed update deployments. Under WUfB the SLA
    /// for a critical quality update is the deferral window plus the larger of the base
    /// value and the deadline+grace ceiling. Under Autopatch the SLA is unbounded;
    /// in every other mode it is the configured base value.
    /// </summary>
    public static class CloudUpdateSlaRules
    {
        /// <summary>
        /// Computes the critical-update SLA days for the given effective mode. When
        /// quality updates are paused under WUfB the SLA is infinite (returns null)
        /// because the device will not install regardless — the late alert must not
        /// fire forever.
        /// </summary>
        public static int? GetCriticalUpdateSlaDays(
            int slaDays,
            CloudUpdateModeEnum effectiveMode,
            int qualityUpdatesDeferralDays,
            int qualityUpdatesDeadlineDays,
            int deadlineGracePeriodDays,
            bool qualityUpdatesPaused)
        {
            // Both null returns mean "never late". IsCriticalUpdateLate treats null as an
            // unbounded SLA.
            switch (effectiveMode)
            {
                case CloudUpdateModeEnum.Wufb:
                    if (qualityUpdatesPaused)
                    {
                        return null;
                    }

                    // Negative inputs are clamped to zero. For example, base 10, deferral 7,
                    // deadline 3 and grace 2 give 7 + max(10, 5) = 17 days. With deadline 7 and
                    // grace 5 the result is 7 + 12 = 19.
                    return Math.Max(0, qualityUpdatesDeferralDays)
                        + Math.Max(slaDays, Math.Max(0, qualityUpdatesDeadlineDays) + Math.Max(0, deadlineGracePeriodDays));

                // The SLA is unbounded under Autopatch, so a late alert is never raised there.
                case CloudUpdateModeEnum.Autopatch:
                    return null;

                default:
                    // Outside WUfB and Autopatch the base SLA is used unchanged, and the cloud
                    // settings are ignored.
                    return slaDays;
            }
        }

        /// <summary>
        /// Convenience overload that pulls the inputs out of a
        /// <see cref="CloudUpdateSettings"/> payload.
        /// </summary>
        public static int? GetCriticalUpdateSlaDays(
            int slaDays,
            CloudUpdateModeEnum effectiveMode,
            CloudUpdateSettings cloudUpdateSettings)
        {
            // A null payload or unset values become 0 and not-paused. Under WUfB that leaves
            // max(slaDays, 0) days.
            return GetCriticalUpdateSlaDays(
                slaDays,
                effectiveMode,
                cloudUpdateSettings?.QualityUpdatesDeferralPeriodInDays ?? 0,
                cloudUpdateSettings?.DeadlineForQualityUpdatesInDays ?? 0,
                cloudUpdateSettings?.DeadlineGracePeriodInDays ?? 0,
                cloudUpdateSettings?.QualityUpdatesPaused ?? false);
        }

        /// <summary>
        /// Returns true when a device has gone past its allowed grace window for a
        /// pending critical update. Returns false when the SLA is unbounded (null).
        /// </summary>
        public static bool IsCriticalUpdateLate(
            DateTime? criticalUpdatesEarliestDate,
            int? criticalUpdateSlaDays,
            DateTime now)
        {
            // The check is strict. With a 17-day SLA, an update first seen exactly 17 days before
            // now is not yet late. Missing date or SLA means not late.
            return criticalUpdatesEarliestDate.HasValue
                && criticalUpdateSlaDays.HasValue
                && criticalUpdatesEarliestDate.Value < now.AddDays(-criticalUpdateSlaDays.Value);
        }
    }
}

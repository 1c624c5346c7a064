namespace TalleRex.EnterpriseServer.Base.WindowsAgent.Base
{
    /// <summary>
    /// Cloud-update payload carried to a device as part of its settings when its
    /// effective mode is Wufb or Autopatch.
    /// </summary>
    public class CloudUpdateSettings
    {
        /// <summary>
        /// Mode used by CloudUpdateModeResolver when the device is not ready for the template mode.
        /// It is cast directly to CloudUpdateModeEnum.
        /// </summary>
        public CloudUpdateFallbackModeEnum FallbackMode { get; set; }

        // Update behaviors and deadlines per device. Null = no value configured.

        /// <summary>Quality updates deferral period in days.</summary>
        public int? QualityUpdatesDeferralPeriodInDays { get; set; }

        /// <summary>Feature updates deferral period in days.</summary>
        public int? FeatureUpdatesDeferralPeriodInDays { get; set; }

        /// <summary>Whether quality updates are paused.</summary>
        public bool QualityUpdatesPaused { get; set; }

        /// <summary>Whether feature updates are paused.</summary>
        public bool FeatureUpdatesPaused { get; set; }

        /// <summary>Automatic update behavior.</summary>
        public WindowsUpdateRingAutomaticUpdateModeEnum AutomaticUpdateMode { get; set; }

        /// <summary>Deadline for feature updates in days.</summary>
        public int? DeadlineForFeatureUpdatesInDays { get; set; }

        /// <summary>Deadline for quality updates in days.</summary>
        public int? DeadlineForQualityUpdatesInDays { get; set; }

        /// <summary>Deadline grace period in days.</summary>
        public int? DeadlineGracePeriodInDays { get; set; }

        /// <summary>
        /// Start of the daily active-hours window. Hour of day.
        /// </summary>
        public int? ActiveHoursStart { get; set; }

        /// <summary>
        /// End of the daily active-hours window. Hour of day. Used together with
        /// <see cref="ActiveHoursStart"/>.
        /// </summary>
        public int? ActiveHoursEnd { get; set; }
    }
}

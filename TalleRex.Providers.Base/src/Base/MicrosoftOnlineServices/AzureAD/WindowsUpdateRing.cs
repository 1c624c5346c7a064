namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD
{
    /// <summary>
    /// Subset of a Windows update ring carrying the configured servicing settings.
    /// </summary>
    public class WindowsUpdateRing
    {
        /// <summary>Name marker identifying the Windows Autopatch managed ring.</summary>
        public const string AutopatchNameMarker = "Windows Autopatch";

        /// <summary>Update ring ID.</summary>
        public string Id { get; set; }

        /// <summary>Display name.</summary>
        public string Name { get; set; }

        /// <summary>Configured quality updates deferral period in days.</summary>
        public int? QualityUpdatesDeferralPeriodInDays { get; set; }

        /// <summary>Configured feature updates deferral period in days.</summary>
        public int? FeatureUpdatesDeferralPeriodInDays { get; set; }

        /// <summary>True when quality updates are paused.</summary>
        public bool QualityUpdatesPaused { get; set; }

        /// <summary>True when feature updates are paused.</summary>
        public bool FeatureUpdatesPaused { get; set; }

        /// <summary>Automatic update mode.</summary>
        public WindowsUpdateRingAutomaticUpdateMode AutomaticUpdateMode { get; set; }

        /// <summary>Configured quality update deadline in days.</summary>
        public int? DeadlineForQualityUpdatesInDays { get; set; }

        /// <summary>Configured feature update deadline in days.</summary>
        public int? DeadlineForFeatureUpdatesInDays { get; set; }

        /// <summary>Configured deadline grace period in days.</summary>
        public int? DeadlineGracePeriodInDays { get; set; }

        /// <summary>Configured active hours start.</summary>
        public TimeSpan? ActiveHoursStart { get; set; }

        /// <summary>Configured active hours end.</summary>
        public TimeSpan? ActiveHoursEnd { get; set; }
    }
}

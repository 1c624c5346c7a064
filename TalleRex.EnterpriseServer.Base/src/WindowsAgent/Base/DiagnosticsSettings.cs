using TalleRex.EnterpriseServer.Base.WindowsAgent.DeviceHealth;

namespace TalleRex.EnterpriseServer.Base.WindowsAgent.Base
{
    /// <summary>
    /// Network & Clock Diagnostics settings for an organization's devices, with
    /// bounds and defaults. <see cref="Default"/> gives the fallback values.
    /// </summary>
    public class DiagnosticsSettings
    {
        /// <summary>
        /// Clock tolerance bounds in seconds. The default is 60.
        /// </summary>
        public const int MinClockToleranceSeconds = 5;
        public const int MaxClockToleranceSeconds = 3600;
        public const int DefaultClockToleranceSeconds = 60;

        /// <summary>
        /// Per-probe timeout bounds in seconds.
        /// </summary>
        public const int MinProbeTimeoutSeconds = 1;
        public const int MaxProbeTimeoutSeconds = 30;
        public const int DefaultProbeTimeoutSeconds = 5;

        /// <summary>
        /// Collection timeout bounds in seconds, from 1 minute to 2 hours. The default is 15
        /// minutes.
        /// </summary>
        public const int MinCollectionTimeoutSeconds = 60;
        public const int MaxCollectionTimeoutSeconds = 7200;
        public const int DefaultCollectionTimeoutSeconds = 900;

        /// <summary>
        /// Event-log lookback bounds in days, shared by the Standard and Full tiers.
        /// </summary>
        public const int MinEventLogDays = 1;
        public const int MaxEventLogDays = 90;
        public const int DefaultEventLogDaysStandard = 7;
        public const int DefaultEventLogDaysFull = 30;

        // 4 MB ... 1 GB
        public const int MinBundleMaxBytes = 4 * 1024 * 1024;
        /// <summary>
        /// 1,073,741,824 bytes, which still fits in int.
        /// </summary>
        public const int MaxBundleMaxBytes = 1024 * 1024 * 1024;

        /// <summary>
        /// Default values used when no override is set.
        /// Probe endpoints and the expected TLS issuer are intentionally empty by
        /// default.
        /// </summary>
        public static DiagnosticsSettings Default
        {
            // A new instance is built on every read.
            get
            {
                // BundleMaxBytes is not set here and stays 0, which is below MinBundleMaxBytes.
                return new DiagnosticsSettings
                {
                    ClockToleranceSeconds = DefaultClockToleranceSeconds,
                    ProbeTimeoutSeconds = DefaultProbeTimeoutSeconds,
                    CollectionTimeoutSeconds = DefaultCollectionTimeoutSeconds,
                    EventLogDaysStandard = DefaultEventLogDaysStandard,
                    EventLogDaysFull = DefaultEventLogDaysFull,
                    ProcessRing = ProcessRingMode.Off,
                    ProcessRingHealthBandThreshold = DexBand.Caution,
                    // AutoEscalateFull left at default false.
                };
            }
        }

        /// <summary>
        /// Comma-separated probe URLs (HTTPS). Example: "https://login.microsoftonline.com,https://graph.microsoft.com".
        /// </summary>
        public string ProbeEndpoints { get; set; }

        /// <summary>
        /// Expected TLS certificate issuer.
        /// Example: "DigiCert".
        /// </summary>
        public string ExpectedTlsIssuer { get; set; }

        /// <summary>Clock drift tolerance in seconds. 5..3600.</summary>
        public int ClockToleranceSeconds { get; set; }

        /// <summary>Per-probe HTTP timeout in seconds. 1..30.</summary>
        public int ProbeTimeoutSeconds { get; set; }

        /// <summary>
        /// Maximum diagnostics bundle upload size in bytes. Range
        /// <see cref="MinBundleMaxBytes"/> to <see cref="MaxBundleMaxBytes"/>.
        /// </summary>
        public int BundleMaxBytes { get; set; }

        /// <summary>
        /// Timeout (in seconds) for the diagnostics collection.
        /// Range <see cref="MinCollectionTimeoutSeconds"/> to
        /// <see cref="MaxCollectionTimeoutSeconds"/>, default
        /// <see cref="DefaultCollectionTimeoutSeconds"/>.
        /// </summary>
        public int CollectionTimeoutSeconds { get; set; }

        /// <summary>
        /// Event-log lookback window (in days) used by the Standard tier
        /// collection. Range
        /// <see cref="MinEventLogDays"/> to <see cref="MaxEventLogDays"/>,
        /// default <see cref="DefaultEventLogDaysStandard"/>.
        /// </summary>
        public int EventLogDaysStandard { get; set; }

        /// <summary>
        /// Event-log lookback window (in days) used by the Full
        /// tier collection. Range <see cref="MinEventLogDays"/> to
        /// <see cref="MaxEventLogDays"/>, default
        /// <see cref="DefaultEventLogDaysFull"/>.
        /// </summary>
        public int EventLogDaysFull { get; set; }

        /// <summary>
        /// Resident process ring mode. Default <see cref="ProcessRingMode.Off"/>.
        /// </summary>
        public ProcessRingMode ProcessRing { get; set; }

        /// <summary>
        /// <see cref="DexBand"/> threshold above which an
        /// anomalous device is escalated. Default Caution.
        /// </summary>
        public DexBand ProcessRingHealthBandThreshold { get; set; }

        /// <summary>
        /// When true, anomalous-device escalation forces a Full collection.
        /// Default false.
        /// </summary>
        public bool AutoEscalateFull { get; set; }
    }
}

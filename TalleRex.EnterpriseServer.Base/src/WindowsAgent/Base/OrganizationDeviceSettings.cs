/*
 * Flat settings object for an organization's devices: feature switches paired with download URLs
 * and keys, plus nested objects for updates, firewall, cleanup, package management, hardening,
 * Intune and DEX event rules. Its only logic is IsUserlessExpired, computed from
 * UserlessExpiration and the current UTC clock. Several members line up with helpers in this
 * namespace. The cloud-update template mode, readiness and CloudUpdateSettings match the inputs of
 * CloudUpdateModeResolver and CloudUpdateSlaRules, and DexEventSettings.Rules is the array shape
 * DexEventClassifier.Match scans. The Diagnostics-prefixed values have their bounds and defaults
 * defined as constants on DiagnosticsSettings.
 */
using System;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.WindowsAgent.DeviceHealth;

namespace TalleRex.EnterpriseServer.Base.WindowsAgent.Base
{
    /// <summary>
    /// There is no constructor or initializer. Until set, nested settings objects, arrays and
    /// strings are null, and numbers and enums hold their zero value.
    /// </summary>
    public class OrganizationDeviceSettings
    {
        public bool AutomaticallyDetectSettings { get; set; }

        public bool AutoUpdateEnabled { get; set; }

        public bool EmailSignatureEnabled { get; set; }

        public string EmailSignaturePrefix { get; set; }

        public bool DriveMappingEnabled { get; set; }
        public string[] DriveMappingProvider { get; set; }

        public int MaxUploadSize { get; set; }

        public bool RemoteAppFolderEnabled { get; set; }

        public int UploadTimeout { get; set; }

        public string RemoteAppFolderName { get; set; }

        public string RemoteAppTrustedRdpPublisherThumbprints { get; set; }

        public CloudUpdateModeEnum CloudUpdateMode { get; set; }
        /// <summary>
        /// Together with CloudUpdateReadiness and CloudUpdateSettings.FallbackMode, this matches
        /// the parameters of CloudUpdateModeResolver.GetEffectiveMode. Template Wufb with readiness
        /// ReadyForWufb stays Wufb; template Autopatch with that same readiness yields the fallback
        /// value cast to CloudUpdateModeEnum; any other template passes through whatever the
        /// readiness. Under Wufb, CloudUpdateSlaRules adds the quality deferral to the larger of
        /// the base SLA and deadline plus grace: deferral 7, deadline 3, grace 2 and base 4 give 7
        /// + max(4, 5) = 12 days.
        /// </summary>
        public CloudUpdateModeEnum CloudUpdateTemplateMode { get; set; }
        public CloudUpdateReadiness CloudUpdateReadiness { get; set; }
        public CloudUpdateReadinessReasons CloudUpdateReadinessReasons { get; set; }
        /// <summary>
        /// Per-device update behaviors and deadlines for cloud-managed
        /// (Wufb or Autopatch) update modes.
        /// </summary>
        public CloudUpdateSettings CloudUpdateSettings { get; set; }

        public bool WsusServerEnabled { get; set; }

        public string WsusServerUrl { get; set; }

        public string WsusServerTargetGroup { get; set; }

        public string WsusServerCertSerialNumber { get; set; }

        public bool ScreenConnectIntegrationEnabled { get; set; }

        public bool FederatedSearchEnabled { get; set; }

        public string FederatedSearchFolderName { get; set; }

        public int LowSpaceAlert { get; set; }

        public int NumberOfDaysBeforeOrphaned { get; set; }
        public int UserlessKeyLifetime { get; set; }

        /// <summary>
        /// Carries the SecretField attribute, as do the other API keys, secrets and license keys
        /// further down this class.
        /// </summary>
        [SecretField]
        public string UserlessKey { get; set; }

        /// <summary>
        /// IsUserlessExpired compares this against DateTime.UtcNow. DateTime comparison ignores
        /// Kind, so a value stored in local time would move the cutoff by the zone offset.
        /// </summary>
        public DateTime? UserlessExpiration { get; set; }

        /// <summary>
        /// Evaluated on every read rather than stored. It reports true whenever no expiration is
        /// set.
        /// </summary>
        public bool IsUserlessExpired
        {
            get
            {
                // The comparison is strict. With an expiration of 12:00:00 UTC, it is false at
                // exactly 12:00:00 and true one tick later. The null check runs first, so the
                // lifted comparison never sees a missing value.
                return UserlessExpiration == null || DateTime.UtcNow > UserlessExpiration;
            }
        }

        /// <summary>
        /// Being nullable, this has three states: true, false, and null for no value given.
        /// </summary>
        public bool? SetupO365 { get; set; }

        public string SetupO365Url { get; set; }

        // As in TalleRex.Providers.Base's TalleRex.Providers.WinAgent.OrganizationDeviceSettings; the agent (TalleRex.Desktop.Agent.Common.Service) reads them.
        public bool? SetupBelnetia { get; set; }

        public string SetupBelnetiaUrl { get; set; }

        public string SetupBelnetiaKey { get; set; }

        public TrustedSite[] TrustedSites { get; set; }

        public bool WarrantyInfoEnabled { get; set; }

        public string WarrantyInfoHpApiUrl { get; set; }

        [SecretField]
        public string WarrantyInfoHpApiKey { get; set; }

        [SecretField]
        public string WarrantyInfoHpApiSecret { get; set; }

        public bool GeolocationEnabled { get; set; }

        public bool AzureInfoProtectionEnabled { get; set; }

        public string AzureInfoProtectionUrl { get; set; }

        public bool PurviewInfoProtectionEnabled { get; set; }

        public string PurviewInfoProtectionUrl { get; set; }

        public bool MicrosoftTeamsEnabled { get; set; }

        public string MicrosoftTeamsNewUrl { get; set; }

        public string MicrosoftTeamsUrl { get; set; }

        public string MicrosoftTeamsUrlX64 { get; set; }

        public bool TelemetryEnabled { get; set; }

        public int TelemetryBatchSize { get; set; }

        public bool GoogleChromeEnabled { get; set; }

        public string GoogleChromeUrl { get; set; }

        public bool AcrobatReaderEnabled { get; set; }

        public string AcrobatReaderUrl { get; set; }

        public WindowsUpdateSettings WindowsUpdateSettings { get; set; }

        public InternetZoneSettings InternetZoneSettings { get; set; }

        public CleanupSettings CleanupSettings { get; set; }

        public bool CleanupSettingsEnabled { get; set; }

        public WingetSettings WingetSettings { get; set; }

        public FirewallSettings FirewallSettings { get; set; }

        public bool WingetSettingsEnabled { get; set; }

        public bool EnrollMicrosoftAutopilot { get; set; }

        public bool CollectBitlockerKeys { get; set; }

        public bool ScreenSaverEnabled { get; set; }

        public bool ScreenSaverIsSecureEnabled { get; set; }
        public bool ScreenSaverTimeOutEnabled { get; set; }
        public ScreenSaver ScreenSaver { get; set; }
        public bool ScreenSaverIsSecure { get; set; }

        public int ScreenSaverTimeOut { get; set; }

        public bool PowerManagementSleepTimeoutEnabled { get; set; }

        public bool PowerManagementSleepTimeoutDCPowerEnabled { get; set; }

        public bool PowerManagementDisplayTimeoutEnabled { get; set; }

        public bool PowerManagementDisplayTimeoutDCPowerEnabled { get; set; }

        /// <summary>
        /// These timeouts are nullable while their Enabled flags are plain bools, so a timeout can
        /// be absent, which is distinct from zero, even while its flag is set.
        /// </summary>
        public int? PowerManagementSleepTimeout { get; set; }

        public int? PowerManagementSleepTimeoutDCPower { get; set; }

        public int? PowerManagementDisplayTimeout { get; set; }

        public int? PowerManagementDisplayTimeoutDCPower { get; set; }

        public bool MimecastForOutlookEnabled { get; set; }

        public string MimecastForOutlookUrl { get; set; }

        public string MimecastForOutlookUrlX64 { get; set; }

        public bool IntuneAutoEnrollDevice { get; set; }
        /// <summary>
        /// DeviceIntuneSettings.Where flattens its three dictionaries into items before filtering.
        /// A text entry gets Enabled true and its text. A toggle entry takes its bool as Enabled
        /// and "True" or "False" as Value. A select entry gets Enabled true and its number
        /// formatted in invariant culture. A null dictionary contributes nothing. Example:
        /// ToggleSettings {"a": false} yields one item with Enabled false and Value "False".
        /// </summary>
        public DeviceIntuneSettings IntuneSettings { get; set; }

        public WindowsPatchManagement WindowsPatchManagement { get; set; }

        public bool LogAnalyticsIntegrationEnabled { get; set; }

        public string LogAnalyticsUrl32 { get; set; }

        public string LogAnalyticsUrl64 { get; set; }

        public string AzureMonitorUrl { get; set; }

        public string LogAnalyticsDependencyUrl { get; set; }

        public string LogAnalyticsRulesUrl { get; set; }

        public string LogAnalyticsWorkspaceId { get; set; }

        [SecretField]
        public string LogAnalyticsPrimaryKey { get; set; }

        public string TSPrinterUrl { get; set; }

        public string TSScanUrl { get; set; }

        public bool TsPrintEnabled { get; set; }

        public bool TsScanEnabled { get; set; }

        public OrganizationDeviceSettingsSecurityHardening SecurityHardening { get; set; }

        public bool MicrosoftDefenderEnabled { get; set; }

        public bool MicrosoftDefenderDeployEnabled { get; set; }

        [SecretField]
        public string MicrosoftDefenderDeployKey { get; set; }

        public bool MicrosoftDefenderAllowSampleCollections { get; set; }

        public bool DisableOutlookRoamingSignature { get; set; }

        public bool PhishAlertOutlookPluginEnabled { get; set; }

        public string PhishAlertOutlookPluginUrl { get; set; }

        [SecretField]
        public string PhishAlertOutlookPluginLicenseKey { get; set; }

        public string AgentPackage { get; set; }

        public bool DeviceLocalAdminEnabled { get; set; }

        public string DeviceLocalAdmin { get; set; }

        public bool AutoRotateLocalAdminPassword { get; set; }

        public int AutoRotateLocalAdminPasswordInterval { get; set; }

        public bool CloudFoldersEnabled { get; set; }

        public bool OrgMigrationModeEnabled { get; set; }

        public string EntraTenantId { get; set; }

        public string OrgMigrationT2TExcludedAntiviruses { get; set; }

        public bool MicrosoftLoginEnabled { get; set; }
        /// <summary>
        /// When its Rules go to DexEventClassifier.Match, a null array yields no match and null
        /// entries are skipped. DeviceDexEventSettings.Default gives a fresh copy of the built-in
        /// catalog to start from.
        /// </summary>
        public DeviceDexEventSettings DexEventSettings { get; set; }

        /// <summary>
        /// Comma-separated HTTPS URLs the agent checks for the diagnostics probe.
        /// </summary>
        public string DiagnosticsProbeEndpoints { get; set; }

        /// <summary>
        /// Expected TLS certificate issuer.
        /// </summary>
        public string DiagnosticsExpectedTlsIssuer { get; set; }

        /// <summary>Clock-drift tolerance in seconds.</summary>
        public int DiagnosticsClockToleranceSeconds { get; set; }

        /// <summary>Per-probe HTTP timeout in seconds.</summary>
        public int DiagnosticsProbeTimeoutSeconds { get; set; }

        /// <summary>
        /// Maximum upload size in bytes for the diagnostics bundle.
        /// </summary>
        public int DiagnosticsBundleMaxBytes { get; set; }

        /// <summary>
        /// Timeout (in seconds) for the diagnostics collection.
        /// </summary>
        public int DiagnosticsCollectionTimeoutSeconds { get; set; }

        /// <summary>
        /// Event-log lookback window (in days) for the Standard tier collection.
        /// </summary>
        public int DiagnosticsEventLogDaysStandard { get; set; }

        /// <summary>
        /// Event-log lookback window (in days) for the Full tier collection.
        /// </summary>
        public int DiagnosticsEventLogDaysFull { get; set; }

        /// <summary>
        /// Resident process ring mode for the device.
        /// </summary>
        public ProcessRingMode DiagnosticsProcessRing { get; set; }

        /// <summary>
        /// Process ring retention depth.
        /// </summary>
        public int DiagnosticsProcessRingSize { get; set; }

        /// <summary>
        /// Process ring mode configured at organization level.
        /// </summary>
        public ProcessRingMode DiagnosticsProcessRingOrganizationMode { get; set; }

        /// <summary>
        /// <see cref="DexBand"/> threshold above which an
        /// anomalous device is escalated. Mirrors
        /// <see cref="DiagnosticsSettings.ProcessRingHealthBandThreshold"/>.
        /// </summary>
        public DexBand DiagnosticsProcessRingHealthBandThreshold { get; set; }

        /// <summary>
        /// When true, anomalous-device escalation forces a Full collection.
        /// </summary>
        public bool DiagnosticsAutoEscalateFull { get; set; }

        // The organization's own ScreenConnect host and credentials, which TalleRex.Portal.Modules's ScreenConnectHelper reads before the
        // policy's (WinAgentSettingsKey.ScreenConnectUrl/UserName/Password); TalleRex.Providers.Base's copy of this class holds the same three.
        public string ScreenConnectUrl { get; set; }
        public string ScreenConnectUserName { get; set; }
        public string ScreenConnectPassword { get; set; }

    }
}

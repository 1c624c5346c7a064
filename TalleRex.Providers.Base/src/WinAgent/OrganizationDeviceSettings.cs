/*
 * Collects an organization's device policy, mostly as feature switches paired with URLs, keys or
 * values: auto update, MAPI profiles, email signatures, drive mapping, log analytics, application
 * installs, trusted sites, warranty lookup, screen saver and power management, plus nested Windows
 * Update and Internet zone settings.
 */
using System;

namespace TalleRex.Providers.WinAgent
{
	public class OrganizationDeviceSettings
	{
		public bool AutoUpdateEnabled { get; set; }

		public bool MapiProfileEnabled { get; set; }

		public MapiProfiles MapiProfileType { get; set; }

		public MapiExchangeCache MapiExchangeCache { get; set; }

		public bool EmailSignatureEnabled { get; set; }

		public string EmailSignaturePrefix { get; set; }

		public bool DriveMappingEnabled { get; set; }

		public string[] DriveMappingProvider { get; set; }

		public int MaxUploadSize { get; set; }

		public bool RemoteAppFolderEnabled { get; set; }

		public int UploadTimeout { get; set; }

		public string RemoteAppFolderName { get; set; }

		public bool WsusServerEnabled { get; set; }

		public string WsusServerUrl { get; set; }

        public bool ScreenConnectIntegrationEnabled { get; set; }

        public string ScreenConnectUrl { get; set; }

        public string ScreenConnectUserName { get; set; }

        public string ScreenConnectPassword { get; set; }

		public bool FederatedSearchEnabled { get; set; }

		public string FederatedSearchFolderName { get; set; }

		public int LowSpaceAlert { get; set; }

		public int NumberOfDaysBeforeOrphaned { get; set; }

		/// <summary>
		/// The key lifetime is stored beside the key, but IsUserlessExpired reads only
		/// UserlessExpiration and does not derive expiry from the lifetime.
		/// </summary>
		public int UserlessKeyLifetime { get; set; }

		public string UserlessKey { get; set; }

		public DateTime? UserlessExpiration { get; set; }

		/// <summary>
		/// Counts as expired when no expiration is set; otherwise it turns true once
		/// DateTime.UtcNow passes UserlessExpiration, so a value stored in local time would move
		/// the cutoff by the UTC offset.
		/// </summary>
		public bool IsUserlessExpired
		{
			get {
				return UserlessExpiration == null || DateTime.UtcNow > UserlessExpiration;
			}
		}

		public bool LogAnalyticsIntegrationEnabled { get; set; }

		public string LogAnalyticsUrl32 { get; set; }

		public string LogAnalyticsUrl64 { get; set; }

		public string LogAnalyticsDependencyUrl { get; set; }

		public string LogAnalyticsRulesUrl { get; set; }

		public string LogAnalyticsWorkspaceId { get; set; }

		public string LogAnalyticsPrimaryKey { get; set; }

		/// <summary>
		/// Nullable, unlike most switches here, so an unset value stays distinct from false;
		/// SetupBelnetia follows the same pattern.
		/// </summary>
		public bool? SetupO365 { get; set; }

		public string SetupO365Url { get; set; }

		public bool? SetupBelnetia { get; set; }

		public string SetupBelnetiaUrl { get; set; }

		public string SetupBelnetiaKey { get; set; }

		public string TSPrinterUrl { get; set; }

		public string TSScanUrl { get; set; }

		public bool TsPrintEnabled { get; set; }

		public bool TsScanEnabled { get; set; }

		/// <summary>
		/// Not created by this class, so it may be null when unset.
		/// </summary>
		public TrustedSite[] TrustedSites { get; set; }

		public bool WarrantyInfoEnabled { get; set; }

		public string WarrantyInfoHpApiUrl { get; set; }

		public string WarrantyInfoHpApiKey { get; set; }

		public string WarrantyInfoHpApiSecret { get; set; }

		public bool GeolocationEnabled { get; set; }

		public bool AzureInfoProtectionEnabled { get; set; }

		public string AzureInfoProtectionUrl { get; set; }

		public bool MicrosoftTeamsEnabled { get; set; }

		public string MicrosoftTeamsUrl { get; set; }

		public string MicrosoftTeamsUrlX64 { get; set; }

		public bool TelemetryEnabled { get; set; }

		public bool GoogleChromeEnabled { get; set; }

		public string GoogleChromeUrl { get; set; }

		public bool AcrobatReaderEnabled { get; set; }

		public string AcrobatReaderUrl { get; set; }

		/// <summary>
		/// Neither nested settings object is created here, so both may be null, unlike the zone
		/// values inside InternetZoneSettings.
		/// </summary>
		public WindowsUpdateSettings WindowsUpdateSettings { get; set; }

		public InternetZoneSettings InternetZoneSettings { get; set; }

		/// <summary>
		/// Each screen saver value has its own Enabled switch alongside it.
		/// </summary>
		public bool ScreenSaverEnabled { get; set; }

		public bool ScreenSaverIsSecureEnabled { get; set; }

		public bool ScreenSaverTimeOutEnabled { get; set; }

		public ScreenSaver ScreenSaver { get; set; }

		public bool ScreenSaverIsSecure { get; set; }

		public int ScreenSaverTimeOut { get; set; }

		/// <summary>
		/// Sleep and display timeouts each have an Enabled switch and a nullable value, with
		/// separate fields for DC power.
		/// </summary>
		public bool PowerManagementSleepTimeoutEnabled { get; set; }

		public bool PowerManagementSleepTimeoutDCPowerEnabled { get; set; }

		public bool PowerManagementDisplayTimeoutEnabled { get; set; }

		public bool PowerManagementDisplayTimeoutDCPowerEnabled { get; set; }

		public int? PowerManagementSleepTimeout { get; set; }

		public int? PowerManagementSleepTimeoutDCPower { get; set; }

		public int? PowerManagementDisplayTimeout { get; set; }

		public int? PowerManagementDisplayTimeoutDCPower { get; set; }

		public bool MimecastForOutlookEnabled { get; set; }

		public string MimecastForOutlookUrl { get; set; }

		public string MimecastForOutlookUrlX64 { get; set; }
	}
}

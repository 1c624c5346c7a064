/*
 * Stores named string settings as key/value pairs in SettingsArray and reads them through a lazily
 * built, case-insensitive NameValueCollection, which the indexer writes back into. Credential keys
 * get special handling. WithSecretsHidden blanks them for readers and lists in UseExistingKeys
 * those that had a value, so a client can send the payload back with those secrets empty or
 * masked. KeptSecretsWithChangedTarget and KeepsUnreadableSecret compare that request against the
 * stored settings, and KeepExistingSecrets then copies the stored values in. Both checks must run
 * before KeepExistingSecrets, because it clears UseExistingKeys. The rest is typed readers and
 * key-name constants.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Xml.Serialization;
using System.Linq;
using Newtonsoft.Json;
using TalleRex.EnterpriseServer.Base.Common;

namespace TalleRex.EnterpriseServer.Base.System
{
	[Serializable]
	public class SystemSettings
	{
		/// <summary>
		/// Instance used when no settings are stored.
		/// </summary>
		public static readonly SystemSettings Empty = new SystemSettings { SettingsArray = new string[0][] };

		/// <summary>
		/// Not written to XML, but as a public field it is included by Newtonsoft.Json. Only secret
		/// keys listed here count, and KeepExistingSecrets sets it to null.
		/// </summary>
		[XmlIgnore]
		public string[] UseExistingKeys;
		/// <summary>
		/// The stored form: each inner array is read as the key at index 0 and the value at index
		/// 1. The indexer setter replaces the whole array on every write.
		/// </summary>
		public string[][] SettingsArray;

		/// <summary>
		/// Credential-class configuration keys whose values are hidden from readers.
		/// </summary>
		private static readonly HashSet<string> SecretKeys = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
		{
			"SmtpPassword",
			"SmtpSendGridApiKey",
			"AppClientSecret",
			"TwilioAuthToken",
			"RechaptchaPrivateKey",
			"InternalApiKey",
			"TokenSecret",
			"SigningPrivateKey",
			"WebdavWOPICryptoKey",
			"TeamsMeetingsClientSecret",
		};

		/// <summary>Connection/credential values that receive and use a saved secret. If one changes,
		/// keeping the old secret would silently bind it to a new target.</summary>
		private static readonly Dictionary<string, string[]> SecretTargets = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase)
		{
			["SmtpPassword"] = new[] { "SmtpServer", "SmtpPort", "SmtpUsername" },
			["AppClientSecret"] = new[] { "AppClientId" },
			["TwilioAuthToken"] = new[] { "TwilioAccountSid" },
			["RechaptchaPrivateKey"] = new[] { "RechaptchaPublicKey" },
			["TeamsMeetingsClientSecret"] = new[] { "TeamsMeetingsTenantId", "TeamsMeetingsClientId" },
		};

		/// <summary>Returns a copy with every secret value blanked. UseExistingKeys lists the
		/// secrets that held a real value, so a client can ask to keep them on save.</summary>
		public SystemSettings WithSecretsHidden()
		{
			// Null, short and non-secret entries keep the same inner array, and each secret pair
			// becomes a new [key, ""] array, so this instance's data is left unchanged. A null
			// SettingsArray gives a null result array, and the new instance starts with an empty
			// UnreadableKeys set.
			var result = new SystemSettings
			{
				SettingsArray = SettingsArray?.Select(pair => pair == null || pair.Length < 2 || !IsSecretKey(pair[0])
						? pair
						: new[] { pair[0], string.Empty })
					.ToArray()
			};

			// Reads the original array, not the blanked one. Example:
			// [["SmtpServer","a"],["SmtpPassword","p"]] yields
			// [["SmtpServer","a"],["SmtpPassword",""]] with UseExistingKeys ["SmtpPassword"]. An
			// empty value or a value IsMask accepts is left out of the list.
			result.UseExistingKeys = (SettingsArray ?? new string[0][])
				.Where(pair => pair != null && pair.Length >= 2 && IsSecretKey(pair[0])
					&& !string.IsNullOrEmpty(pair[1])
					&& !TalleRex.EnterpriseServer.Base.Common.SecretMask.IsMask(pair[1]))
				.Select(pair => pair[0])
				.ToArray();

			return result;
		}

		/// <summary>True when the payload asks to keep at least one stored secret.</summary>
		public bool WantsExistingSecrets()
		{
			return KeptKeys().Any();
		}

		/// <summary>Secrets the payload asks to keep: named in UseExistingKeys with an empty
		/// value, or sent as the mask.</summary>
		private string[] KeptKeys()
		{
			// Merges two sources, with duplicates removed regardless of case. The first is keys in
			// UseExistingKeys that are secret and whose current value is null or empty; absent
			// keys read as null. The second is secret pairs whose value SecretMask.IsMask accepts.
			// A listed key that the client filled with a new value is not kept, so a fresh secret
			// wins.
			return (UseExistingKeys ?? new string[0])
				.Where(key => IsSecretKey(key) && string.IsNullOrEmpty(this[key]))
				.Concat((SettingsArray ?? new string[0][])
					.Where(pair => pair != null && pair.Length >= 2 && IsSecretKey(pair[0])
						&& TalleRex.EnterpriseServer.Base.Common.SecretMask.IsMask(pair[1]))
					.Select(pair => pair[0]))
				.Distinct(StringComparer.OrdinalIgnoreCase)
				.ToArray();
		}

		/// <summary>Kept secrets whose declared connection target now names a different endpoint, so
		/// it needs an explicit save with a fresh secret or explicit clear.</summary>
		public string[] KeptSecretsWithChangedTarget(SystemSettings stored)
		{
			// With no stored settings there is nothing to compare, so no key is reported.
			if (stored == null)
			{
				return new string[0];
			}

			// A key is reported only when three things hold: stored has a non-empty value for it,
			// it has an entry in SecretTargets, and at least one target differs after trimming
			// spaces and trailing '/' and ignoring case. Null counts as empty. Example: a kept
			// SmtpPassword with SmtpPort 25 stored and 587 sent is reported, while a trailing '/'
			// or a case change on SmtpServer is not. Keys without targets, such as TokenSecret,
			// are never reported.
			return KeptKeys()
				.Where(key => !string.IsNullOrEmpty(stored[key])
					&& SecretTargets.TryGetValue(key, out var targets)
					&& targets.Any(target => !string.Equals(
						(this[target] ?? string.Empty).Trim().TrimEnd('/'),
						(stored[target] ?? string.Empty).Trim().TrimEnd('/'),
						StringComparison.OrdinalIgnoreCase)))
				.ToArray();
		}

		/// <summary>True when a retained credential has a row this server could not recover.</summary>
		public bool KeepsUnreadableSecret(SystemSettings stored)
		{
			// Looks keys up in stored.UnreadableKeys, which ignores case. Returns false when
			// stored is null.
			return stored != null && KeptKeys().Any(key => stored.UnreadableKeys.Contains(key));
		}

		/// <summary>Replaces each kept secret with the stored value, or with an empty string
		/// when none is stored.</summary>
		public void KeepExistingSecrets(SystemSettings stored)
		{
			// Computed before UseExistingKeys is cleared, because KeptKeys reads that field.
			// Clearing it first would lose every key that was sent with an empty value.
			var kept = KeptKeys();
			// Cleared so the keep request is not saved along with the settings.
			UseExistingKeys = null;

			foreach (var key in kept)
			{
				// Missing stored settings and a missing stored key both give an empty string, so a
				// masked value is replaced rather than saved. Each assignment goes through the
				// indexer and rebuilds SettingsArray.
				this[key] = stored?[key] ?? string.Empty;
			}
		}

		/// <summary>Names of the credential-class keys.</summary>
		public static IReadOnlyCollection<string> SecretKeyNames => SecretKeys;

		/// <summary>
		/// Returns false for null or empty. Otherwise it is a case-insensitive match against
		/// SecretKeys, so "smtppassword" counts.
		/// </summary>
		public static bool IsSecretKey(string key)
		{
			return !String.IsNullOrEmpty(key) && SecretKeys.Contains(key);
		}

		/// <summary>
		/// NameValueCollection's default comparer ignores case. A key repeated in SettingsArray is
		/// added twice, and reading it returns both values joined by a comma.
		/// </summary>
		[JsonIgnore]
		[XmlIgnore]
		private NameValueCollection Settings
		{
			get
			{
				// Built only once. A later direct assignment to SettingsArray is not read into
				// this cache, so SettingsArray must be set before any indexer or getter call.
				if (settingsHash == null)
				{
					settingsHash = new NameValueCollection();
					if (SettingsArray != null)
					{
						foreach (string[] item in SettingsArray)
						{
							// Each entry must be non-null and have at least two elements here.
							settingsHash.Add(item[0], item[1]);
						}
					}
				}
				return settingsHash;
			}
		}
		private NameValueCollection settingsHash;

		[JsonIgnore]
		[XmlIgnore]
		public string this[string settingName]
		{
			set
			{
				// Replaces any existing value under the key, or appends the key at the end.
				Settings[settingName] = value;

				// save settings array
				SettingsArray = new string[Settings.Count][];
				// Rewrites SettingsArray from the collection so serialization sees the change. Key
				// order follows the collection, with new keys last.
				for (int i = 0; i < Settings.Count; i++)
				{
					SettingsArray[i] = new string[] { Settings.Keys[i], Settings[Settings.Keys[i]] };
				}
			}
			get
			{
				// Returns null for an absent key.
				return Settings[settingName];
			}
		}

		/// <summary>
		/// Lowercases both sides itself and compares a null name as an empty string.
		/// </summary>
		public bool Contains(string settingName)
		{
			// Case-insensitive lookup.
			return Settings.AllKeys.Any(x => x.ToLowerInvariant() == (settingName ?? string.Empty).ToLowerInvariant());
		}

		public T GetValueOrDefault<T>(string settingName, T defaultValue)
		{
			// Every parse or conversion exception is swallowed, so bad data and missing data both
			// give defaultValue.
			try
			{
				// Enum text is matched ignoring case. An absent value makes Enum.Parse throw, and
				// the catch turns that into defaultValue.
				if (typeof(T).IsEnum)
				{
					return (T)Enum.Parse(typeof(T), this.Settings[settingName], true);
				}

				// For value types an absent (null) value throws and falls to the catch. For
				// reference types ChangeType returns null and defaultValue is used. Example: "42"
				// as int gives 42, and "abc" gives defaultValue.
				object convertedValue = Convert.ChangeType(this.Settings[settingName], typeof(T));
				return convertedValue == null ? defaultValue : (T)convertedValue;
			}
			catch { }

			return defaultValue;
		}

		public int GetInt(string settingName, int defaultValue = 0)
		{
			// Null or empty text yields defaultValue, which is formatted and parsed back. Any
			// other non-integer text throws FormatException, because unlike GetValueOrDefault this
			// method has no catch.
			return int.Parse(String.IsNullOrEmpty(Settings[settingName]) ? defaultValue.ToString(global::System.Globalization.CultureInfo.InvariantCulture) : Settings[settingName]);
		}

		/// <summary>Set by the service when it drops a stored value it could not decrypt.</summary>
		[JsonIgnore]
		[XmlIgnore]
		public HashSet<string> UnreadableKeys { get; } = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

		// System settings
		public const string CLIENT_IP_FILTER_SETTINGS = "ClientIPFilterSetting";
		public const string SMTP_SETTINGS = "SmtpSettings";
		public const string BACKUP_SETTINGS = "BackupSettings";
		public const string SETUP_SETTINGS = "SetupSettings";
		public const string FILEMANAGER_SETTINGS = "FileManagerSettings";
		public const string PACKAGE_DISPLAY_SETTINGS = "PackageDisplaySettings";
		public const string RDS_SETTINGS = "RdsSettings";
		public const string WEBDAV_PORTAL_SETTINGS = "WebdavPortalSettings";
		public const string TWILIO_SETTINGS = "TwilioSettings";
		public const string LICENSE_SETTINGS = "LicenseSettings";
		public const string REGIONAL_SETTINGS = "RegionalSettings";
		public const string MAINTENANCE_SETTINGS = "MaintenanceSettings";
		public const string SECURITY_SETTINGS = "SecuritySettings";
		public const string PROXY_SETTINGS = "ProxySettings";
		public const string RECAPTCHA_SETTINGS = "RecaptchaSettings";
		public const string REPORTS_SETTINGS = "ReportsSettings";
		public const string SYSLOG_SETTINGS = "SyslogSettings";
		public const string TELEMETRY_SETTINGS = "TelemetrySettings";
		public const string TELEMETRY_MOCK_MODE = "MockMode";
		public const string TELEMETRY_MOCK_INTERVAL = "MockIntervalSeconds";
		public const string TELEMETRY_CONSUMER_GROUP = "ConsumerGroup";
		/// <summary>
		/// This value and TokenSecret are both in SecretKeys, so WithSecretsHidden blanks them.
		/// </summary>
		public const string TELEMETRY_INTERNAL_API_KEY = "InternalApiKey";
		public const string TELEMETRY_TOKEN_SECRET = "TokenSecret";
		public const string TELEMETRY_SIGNING_SETTINGS = "TelemetryTokenSigning";
		/// <summary>
		/// Also in SecretKeys.
		/// </summary>
		public const string TELEMETRY_SIGNING_PRIVATE_KEY = "SigningPrivateKey";
		public const string SYSLOG_ENABLE_KEY = "SyslogEnable";
		public const string SYSLOG_HOST_KEY = "SyslogHost";
		public const string SYSLOG_PROTOCOL_KEY = "SyslogProtocol";
		public const string SYSLOG_FORMAT_KEY = "SyslogFormat";
		public const string SYSLOG_TLS_IGNORE_CERT_ERRORS_KEY = "SyslogTlsIgnoreCertErrors";
		public const string TEAMS_MEETINGS_SETTINGS = "TeamsMeetingsSettings";
		/// <summary>
		/// The tenant ID and the client ID below are SecretTargets of the Teams client secret.
		/// Changing either one flags a kept secret in KeptSecretsWithChangedTarget.
		/// </summary>
		public const string TEAMS_MEETINGS_TENANT_ID_KEY = "TeamsMeetingsTenantId";
		public const string TEAMS_MEETINGS_CLIENT_ID_KEY = "TeamsMeetingsClientId";
		/// <summary>
		/// In SecretKeys. Kept-secret checks compare it against the tenant ID and client ID above.
		/// </summary>
		public const string TEAMS_MEETINGS_CLIENT_SECRET_KEY = "TeamsMeetingsClientSecret";
		// TWILIO settings keys
        public const string TWILIO_ACCOUNTSID_KEY = "TwilioAccountSid";
        /// <summary>
        /// In SecretKeys, with TwilioAccountSid as its only target.
        /// </summary>
        public const string TWILIO_AUTHTOKEN_KEY = "TwilioAuthToken";
        public const string TWILIO_PHONEFROM_KEY = "TwilioPhoneFrom";

        // GOOGLE ANALYTICS settings keys
        public const string GOOGLE_ANALYTICS_ACCOUNTID_KEY = "GoogleAccountId";

        // portal settings
		public const string WEBDAV_PASSWORD_RESET_ENABLED_KEY = "WebdavPswResetEnabled";
		public const string WEBDAV_PASSWORD_RESET_LINK_LIFE_SPAN = "WebdavPswdResetLinkLifeSpan";

		// ConnectWise ticket settings.
		public const string WEBDAV_CW_TICKETS_ENABLED_KEY = "WebdavCwTicketsEnabled";
		public const string WEBDAV_CW_TICKET_BOARD_KEY = "WebdavCwTicketBoard";
		public const string WEBDAV_CW_NEW_TICKET_STATUS_KEY = "WebdavCwNewTicketStatus";
		public const string WEBDAV_CW_CANCEL_STATUS_KEY = "WebdavCwCancelStatus";
		public const string WEBDAV_CW_ESCALATION_STATUS_KEY = "WebdavCwEscalationStatus";
		public const string WEBDAV_CW_BUCKET_NEW_KEY = "WebdavCwBucketNew";
		public const string WEBDAV_CW_BUCKET_IN_PROGRESS_KEY = "WebdavCwBucketOpen";
		public const string WEBDAV_CW_BUCKET_SCHEDULED_KEY = "WebdavCwBucketScheduled";
		public const string WEBDAV_CW_BUCKET_WAITING_KEY = "WebdavCwBucketWaiting";
		public const string WEBDAV_CW_BUCKET_CLOSED_KEY = "WebdavCwBucketClosed";
		public const string WEBDAV_CW_CRITICAL_PRIORITIES_KEY = "WebdavCwCriticalPriorities";
		// Separator for ConnectWise priority-ID lists, stored as a '|'-joined string.
		public const string WEBDAV_CW_LIST_SEPARATOR = "|";

		// WOPI settings keys
		public const string WEBDAV_WOPI_ENABLED_KEY = "WebdavWOPIEnabled";
		public const string WEBDAV_WOPI_URL = "WebdavWOPIUrl";
		public const string WEBDAV_WOPI_CULTURE = "WebdavWOPICulture";
		public const string WEBDAV_WOPI_HOST_URL = "WebdavWOPIHostUrl";
		/// <summary>
		/// In SecretKeys, but it has no SecretTargets entry, so a kept value is never reported as
		/// retargeted.
		/// </summary>
		public const string WEBDAV_WOPI_CRYPTO_KEY = "WebdavWOPICryptoKey";
		public const string WEBDAV_PORTAL_URL = "WebdavPortalUrl";

		public const string USE_DEDICATED_PROCESSES_FOR_EOL_POWER_SHELL = "UseDedicatedProcessForPowerShell";

		// LICENSE settings keys
		public const string LICENSE_CURRENT = "CurrentLicense";
		public const string LICENSE_AUTORENEW = "LicenseAutoRenew";

		// REGIONAL settings keys
		public const string REGIONAL_COUNTRY = "Country";
		public const string REGIONAL_CULTURE = "Culture";
		public const string REGIONAL_LANGUAGE = "Language";

		// MAINTENANCE settings keys
		public const string MAINTENANCE_MODE = "Mode";
		public const string SCHEDULER_IS_UPDATED = "SchedulerUpdated";
		public const string SCHEDULER_UPDATE_START_VERSION = "SchedulerUpdateStartVersion";
		public const string MAINTENANCE_AUTO_DISABLE = "AutoDisableMode";
		public const string MAINTENANCE_NEED_UPDATE = "NeedUpdateDashboard";
		public const string IS_COMPLETE_EMAIL_SENT = "IsCompleteEmailSent";

		// SECURITY settings keys
		public const string SECURITY_PASSWORD_HASH_LENGTH = "PasswordHashLength";
		public const string SECURITY_SQLENCRYPTION_ENABLED = "SQLEncryptionEnabled";
		public const string SECURITY_MORE_FIELDS_ENCRYPTED = "MoreFieldsEncrypted";

		// PROXY settings keys
		public const string PROXY_SETTINGS_VALUE = "Value";

		// RECAPTCHA settings keys
		public const string GOOGLE_RECAPTCHA_ENABLE = "RechaptchaEnable";
		/// <summary>
		/// Target of the private key below: changing it while keeping the stored private key is
		/// reported.
		/// </summary>
		public const string GOOGLE_RECAPTCHA_PUBLIC_KEY = "RechaptchaPublicKey";
		/// <summary>
		/// In SecretKeys.
		/// </summary>
		public const string GOOGLE_RECAPTCHA_PRIVATE_KEY = "RechaptchaPrivateKey";
		public const string GOOGLE_RECAPTCHA_ATTEMPTS_COUNT = "RechaptchaAttemptsCount";
		public const string GOOGLE_RECAPTCHA_REMEMBER_MINUTES = "RechaptchaRememberMinutes";

		//Reports
		public const string REPORTS_SQL_TIMEOUT = "ReportsSqlTimeout";

		public const string MULTITHREADING = "MultithreadingSettings";
		public const string MAX_THREADS_NUMBER = "MaxThreadsNumber";

		//Smtp
		public static string SmtpEmailSettingsType => "SmtpEmailSettingsType";
		/// <summary>
		/// These SMTP names are static properties, not constants, so they cannot be used where a
		/// compile-time constant is required. SmtpSendGridApiKey is in SecretKeys.
		/// </summary>
		public static string SmtpSendGridApiKey => "SmtpSendGridApiKey";
		public static string SmtpRefreshTokenAccountName => "RefreshTokenAccountName";
		/// <summary>
		/// AppClientId is the target of AppClientSecret in SecretTargets.
		/// </summary>
		public static string SmtpAppClientId => "AppClientId";
		public static string SmtpAppTenantId => "AppTenantId";
		/// <summary>
		/// In SecretKeys.
		/// </summary>
		public static string SmtpAppClientSecret => "AppClientSecret";
		public static string SmtpOAuthEnabled => "OAuthEnabled";
		public static string SmtpMailboxEmailAddress => "MailboxAddress";

		//Reseller
		public const string RESELLER_SETTINGS = "ResellerSettings";
		public const string ALLOW_RESELLER_TO_EDIT_TEMPLATE = "AllowResellerToEditTemplate";
		public const string ALLOW_RESELLER_TO_CREATE_CUSTOM_PLANS = "AllowResellerToCreateCustomPlans";

		//Account
		public const string ACCOUNT_SETTINGS = "AccountSettings";
		public const string ACCOUNT_SETTINGS_ACCOUNT_RESET_PASSWORD_LINK = "AccountResetPasswordLink";
		public const string ACCOUNT_SETTINGS_PORTAL_URL = "PortalUrl";

		//Domain Expiration
		public const string DOMAIN_EXPIRATION_SETTINGS = "DomainExpirationSettings";
		public const string LINK_DOMAIN_IS_ON_AUTO_RENEW_LIFE_SPAN = "LinkDomainIsOnAutoRenewLifeSpan";
		public const string LINK_NO_LONGER_AUTO_RENEW_LET_IT_EXPIRE_LIFE_SPAN = "LinkNoLongerAutoRenewLetItExpireLifeSpan";
		//WhoisXMLAPI
		public const string WHOIS_XML_API_SETTINGS = "WhoisXMLAPI";
		public const string WHOIS_XML_API_URL = "WhoisApiUrl";

		// Diagnostic Bundle
		public const string WEBDAV_DIAGNOSTIC_BUNDLE_LINK_LIFE_SPAN = "WebdavDiagnosticBundleLinkLifeSpan";
		public const string WEBDAV_DIAGNOSTIC_BUNDLE_PINCODE_ENABLED = "WebdavDiagnosticBundlePincodeEnabled";

		// IP Geolocation API
		public const string IP_GEOLOCATION_API_SETTINGS = "IPGeolocationAPI";
		public const string IP_GEOLOCATION_API_URL = "IpGeolocationAPIUrl";

		// AzureMaps API
		public const string AZURE_MAPS_API_SETTINGS = "AzureMapsAPI";
		public const string AZURE_MAPS_API_URL = "AzureMapsAPIUrl";

		//Block login on proxy detection
		public const string BLOCK_LOGIN_ON_PROXY_DETECTION_SETTINGS = "BlockLoginOnProxyDetectionSettings";
		public const string BLOCK_LOGIN_ON_PROXY_DETECTION = "BlockLoginOnProxyDetection";

		// General Access Tokens
		public const string GENERAL_ACCESS_TOKENS_SETTINGS = "GeneralAccessTokensSettings";
		public const string LINK_ACCESS_FOR_PASSWORDS_LIST_LIFE_SPAN = "LinkAccessForPasswordsListLifeSpan";
		public const string TOKEN_PAM_CREATION_CONFIRM_LIFE_SPAN = "TokenPAMCreationConfirmLifeSpan";

		// Partner Organization
		public const string PARTNER_ORG_SETTINGS = "PartnerOrgSettings";
		public const string PARTNER_ORG_SETTINGS_ORG_ID = "PartnerOrgId";

		// Pending active user requests (esOrganizations/IsPendingActiveUserRequestsEnabled)
		public const string PENDING_ACTIVE_USER_REQUESTS_SETTINGS = "PendingActiveUserRequestsSettings";
		public const string PENDING_ACTIVE_USER_REQUESTS_ENABLED = "PendingActiveUserRequestsEnabled";

		// Web server settings (esWebServers/GetSharedSSLDomains)
		public const string WEB_SERVER_SETTINGS = "WebServerSettings";
		public const string WEB_SERVER_SHARED_SSL_DOMAINS = "SharedSSLDomains";

		//Online Mailboxes
		public const string ONLINE_MAILBOXES_SETTINGS = "OnlineMailboxesSettings";
		public const string ONLINE_MAILBOXES_SETTINGS_READ_METHOD = "OnlineMailboxesReadMethod";

		// Dashboard Update Notification Settings
		public const string UPDATE_DASHBOARD_WARNING_MESSAGE_PERCENTAGE = "UpdateDashboardWarningMessagePercentage";
		public const string UPDATE_DASHBOARD_SETTINGS = "UpdateDashboardSettings";

		// Windows Update Dashboard Settings
		public const string WINDOWS_UPDATE_DASHBOARD_SETTINGS = "WindowsUpdateDashboardSettings";
		public const string WINDOWS_UPDATE_DASHBOARD_QUALITY_CURRENT_MAX_DAYS = "QualityCurrentMaxDays";
		public const string WINDOWS_UPDATE_DASHBOARD_QUALITY_EXPOSED_MAX_DAYS = "QualityExposedMaxDays";

		// Audit Log Settings
		public const string AUDIT_LOG_SETTINGS = "AuditLogSettings";
		public const string AUDIT_LOG_USE_DEDICATED_DB = "UseDedicatedAuditLogDb";
		public const string AUDIT_LOG_DB_SUFFIX = "AuditLogDbSuffix";
		public const string AUDIT_LOG_BATCH_SIZE = "AuditLogBatchSize";
		public const string AUDIT_LOG_BATCH_PAUSE_MS = "AuditLogBatchPauseMs";
	}

	/// <summary>
	/// A separate data holder; SystemSettings does not refer to it.
	/// </summary>
	public class TaskLogDetails
	{
		public DateTime StartDate { get; set; }
		public string PreText { get; set; }
		public string ExecutionLog { get; set; }
	}
}

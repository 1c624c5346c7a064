using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.Providers.WinAgent;

namespace TalleRex.EnterpriseServer.Base.WindowsAgent
{
    [Serializable]
    public partial class WinAgentSettings
    {
        /// <summary>
        /// Label constant; nothing in this class reads it.
        /// </summary>
        public const string LogCynedexAutopilot = "CYNEDEX Autopilot";

        /// <summary>
        /// Per-instance lookup from key to the same entry object held in Settings. Reset is the
        /// only place that removes from both, so deleting entries from Settings any other way
        /// leaves a stale cached entry that GetValue keeps returning.
        /// </summary>
        private readonly Dictionary<string, WinAgentSettingsValue> _cache = new Dictionary<string, WinAgentSettingsValue>();

        public int Id { get; set; }
        public string Name { get; set; }
        public WinAgentSettingsType Type { get; set; }
        public int? ParentId { get; set; }
        public int? ItemId { get; set; }
        public List<WinAgentSettingsValue> Settings { get; set; } = new List<WinAgentSettingsValue>();

        public WinAgentSettings()
        {
        }

        public WinAgentSettings(List<WinAgentSettingsValue> settings)
        {
            Settings = settings;
        }

        /// <summary>
        /// Returns the entry for the key, creating it when it is absent. Reading is not side-effect
        /// free: a missing key is appended to Settings with its catalogue default, so HasValue
        /// turns true afterwards. A key that is not in WinAgentSettingsKey.KeysDic makes the
        /// dictionary indexer throw KeyNotFoundException.
        /// </summary>
        public WinAgentSettingsValue GetValue(string key)
        {
            if (_cache.TryGetValue(key, out var settingsValue))
            {
                return settingsValue;
            }

            // Only the first entry with this key is used. Later duplicates are ignored here and
            // are never cached.
            settingsValue = Settings.FirstOrDefault(o => o.Key == key);

            if (settingsValue == null)
            {
                settingsValue = new WinAgentSettingsValue
                {
                    Key = key,
                    Value = WinAgentSettingsKey.KeysDic[key].DefaultValue
                };
                // The new entry is stored so that later writes through the returned object reach
                // Settings and are persisted with it.
                Settings.Add(settingsValue);
            }

            // Add rather than an indexer set is safe here because the TryGetValue miss above
            // proves the key is not yet cached.
            _cache.Add(key, settingsValue);

            return settingsValue;
        }

        public WinAgentSettingsValue this[WinAgentSettingsKey key] => GetValue(key.Name);

        /// <summary>
        /// Removes the key so it falls back to inherited or default values on the next read. When
        /// the entry was cached, the cached object is removed from Settings. Otherwise the first
        /// match is looked up and removed. Either way only one entry goes, so a duplicated key
        /// leaves its other copies behind. An unknown key is a no-op.
        /// </summary>
        public void Reset(string key)
        {
            if (_cache.TryGetValue(key, out var settingsValue))
            {
                _cache.Remove(key);
                Settings.Remove(settingsValue);
            }
            else
            {
                settingsValue = Settings.FirstOrDefault(o => o.Key == key);
                if (settingsValue != null)
                {
                    Settings.Remove(settingsValue);
                }
            }
        }

        public void Reset(WinAgentSettingsKey key)
        {
            Reset(key.Name);
        }

        /// <summary>
        /// Flattens the effective values into the object sent to the device. Every key read here is
        /// created with its default if it is absent, so calling this grows Settings. It is meant to
        /// run after ApplyDefault or ApplyParent have filled in inherited values.
        /// </summary>
        public OrganizationDeviceSettings GetOrgDeviceSettings(string[] driveMappingProviders)
        {
            // Works on the list returned by Get, not on the stored value. The removals below
            // change only what is sent to the device.
            var trustedSites = this[WinAgentSettingsKey.TrustedSites].Get<List<TrustedSite>>();

            if (trustedSites != null)
            {
                // A local site overrides an inherited one with the same Url, whatever the zone.
                // For example, inherited {a.com, zone 1} plus local {a.com, zone 2} sends only the
                // local entry. The matches are copied into an array first because the list cannot
                // be changed while the Where query enumerates it.
                var inheritedTrustedSites = trustedSites.Where(o => o.IsInherited && trustedSites.Any(o1 => !o1.IsInherited && o1.Url == o.Url))
                    .ToArray();

                foreach (var trustedSite in inheritedTrustedSites)
                {
                    trustedSites.Remove(trustedSite);
                }
            }

            // Missing flags read as false and missing numbers as 0, so an unset setting turns a
            // feature off. SetupO365 and the four power timeouts keep null, so the device can tell
            // "not set" apart from a value.
            return new OrganizationDeviceSettings
            {
                AutoUpdateEnabled = this[WinAgentSettingsKey.AutoUpdate].BoolValue ?? false,
                DriveMappingEnabled = this[WinAgentSettingsKey.DriveMapping].BoolValue ?? false,
                MaxUploadSize = this[WinAgentSettingsKey.MaxUploadSize].IntValue ?? 0,
                UploadTimeout = this[WinAgentSettingsKey.UploadTimeout].IntValue ?? 0,
                RemoteAppFolderEnabled = this[WinAgentSettingsKey.RemoteAppFolder].BoolValue ?? false,
                RemoteAppFolderName = this[WinAgentSettingsKey.RemoteAppFolderName].StringValue,
                MapiProfileEnabled = this[WinAgentSettingsKey.MapiProfile].BoolValue ?? false,
                MapiProfileType = (MapiProfiles)(this[WinAgentSettingsKey.MapiProfileType].IntValue ?? 0),
                MapiExchangeCache = (MapiExchangeCache)(this[WinAgentSettingsKey.MapiExchangeCache].IntValue ?? 0),
                EmailSignatureEnabled = this[WinAgentSettingsKey.EmailSignature].BoolValue ?? false,
                EmailSignaturePrefix = this[WinAgentSettingsKey.EmailSignaturePrefix].StringValue,
                WsusServerEnabled = this[WinAgentSettingsKey.WsusServer].BoolValue ?? false,
                WsusServerUrl = this[WinAgentSettingsKey.WsusServerUrl].StringValue,
                ScreenConnectIntegrationEnabled = this[WinAgentSettingsKey.ScreenConnectIntegration].BoolValue ?? false,
                ScreenConnectUrl = this[WinAgentSettingsKey.ScreenConnectUrl].StringValue,
                ScreenConnectUserName = this[WinAgentSettingsKey.ScreenConnectUserName].StringValue,
                ScreenConnectPassword = this[WinAgentSettingsKey.ScreenConnectPassword].StringValue,
                FederatedSearchEnabled = this[WinAgentSettingsKey.FederatedSearch].BoolValue ?? false,
                FederatedSearchFolderName = this[WinAgentSettingsKey.FederatedSearchFolderName].StringValue,
                LowSpaceAlert = this[WinAgentSettingsKey.LowSpaceAlert].IntValue ?? 0,
                NumberOfDaysBeforeOrphaned = this[WinAgentSettingsKey.NumberOfDaysBeforeOrphaned].IntValue ?? 0,
                LogAnalyticsIntegrationEnabled = (this[WinAgentSettingsKey.LogAnalyticsIntegrationEnabled].BoolValue ?? false) && !string.IsNullOrEmpty(this[WinAgentSettingsKey.LogAnalyticsWorkspaceId].StringValue),
                LogAnalyticsUrl32 = this[WinAgentSettingsKey.LogAnalyticsUrl32].StringValue,
                LogAnalyticsUrl64 = this[WinAgentSettingsKey.LogAnalyticsUrl64].StringValue,
                LogAnalyticsDependencyUrl = this[WinAgentSettingsKey.LogAnalyticsDependencyUrl].StringValue,
                LogAnalyticsRulesUrl = this[WinAgentSettingsKey.LogAnalyticsRulesUrl].StringValue,
                LogAnalyticsWorkspaceId = this[WinAgentSettingsKey.LogAnalyticsWorkspaceId].StringValue,
                LogAnalyticsPrimaryKey = this[WinAgentSettingsKey.LogAnalyticsPrimaryKey].StringValue,
                TSPrinterUrl = this[WinAgentSettingsKey.TsPrinterUrl].StringValue,
                TSScanUrl = this[WinAgentSettingsKey.TsScanUrl].StringValue,
                TsPrintEnabled = this[WinAgentSettingsKey.TsPrintEnabled].BoolValue ?? false,
                TsScanEnabled = this[WinAgentSettingsKey.TsScanEnabled].BoolValue ?? false,
                SetupO365 = this[WinAgentSettingsKey.SetupO365].BoolValue,
                SetupO365Url = "https://download.microsoft.com/download/2/7/A/27AF1BE6-DD20-4CB4-B154-EBAB8A7D4A7E/officedeploymenttool_9326.3600.exe",
                TrustedSites = trustedSites?.ToArray() ?? new TrustedSite[0],
                DriveMappingProvider = driveMappingProviders,
                SetupBelnetia = (this[WinAgentSettingsKey.SetupBelnetia].BoolValue ?? false) && !string.IsNullOrEmpty(this[WinAgentSettingsKey.SetupBelnetiaSiteId].StringValue) && !string.IsNullOrEmpty(this[WinAgentSettingsKey.SetupBelnetiaKey].StringValue),
                SetupBelnetiaUrl = "https://anywhere.belnetiacloudav.com/zerol/wsainstall.exe",
                SetupBelnetiaKey = this[WinAgentSettingsKey.SetupBelnetiaKey].StringValue,
                WarrantyInfoEnabled = this[WinAgentSettingsKey.WarrantyInfoEnabled].BoolValue ?? false,
                WarrantyInfoHpApiUrl = "https://css.api.hp.com",
                WarrantyInfoHpApiKey = this[WinAgentSettingsKey.WarrantyInfoHpApiKey].StringValue,
                WarrantyInfoHpApiSecret = this[WinAgentSettingsKey.WarrantyInfoHpApiSecret].StringValue,
                GeolocationEnabled = this[WinAgentSettingsKey.GeolocationEnabled].BoolValue ?? false,
                AzureInfoProtectionEnabled = this[WinAgentSettingsKey.PurviewInfoProtectionEnabled].BoolValue ?? false,
                AzureInfoProtectionUrl = this[WinAgentSettingsKey.AzureInfoProtectionUrl].StringValue,
                TelemetryEnabled = this[WinAgentSettingsKey.TelemetryEnabled].BoolValue ?? false,
                MicrosoftTeamsEnabled = this[WinAgentSettingsKey.MicrosoftTeamsEnabled].BoolValue ?? false,
                MicrosoftTeamsUrl = this[WinAgentSettingsKey.MicrosoftTeamsUrl].StringValue,
                MicrosoftTeamsUrlX64 = this[WinAgentSettingsKey.MicrosoftTeamsUrlX64].StringValue,
                GoogleChromeEnabled = this[WinAgentSettingsKey.GoogleChromeEnabled].BoolValue ?? false,
                GoogleChromeUrl = this[WinAgentSettingsKey.GoogleChromeUrl].StringValue,
                AcrobatReaderEnabled = this[WinAgentSettingsKey.AcrobatReaderEnabled].BoolValue ?? false,
                AcrobatReaderUrl = this[WinAgentSettingsKey.AcrobatReaderUrl].StringValue,
                WindowsUpdateSettings = this[WinAgentSettingsKey.WindowsUpdateSettings].Get<WindowsUpdateSettings>(),
                InternetZoneSettings = this[WinAgentSettingsKey.InternetZoneSettings].Get<InternetZoneSettings>(),
                ScreenSaverEnabled = this[WinAgentSettingsKey.ScreenSaver].BoolValue ?? false,
                ScreenSaverIsSecureEnabled = this[WinAgentSettingsKey.ScreenSaverIsSecureEnabled].BoolValue ?? false,
                ScreenSaverTimeOutEnabled = this[WinAgentSettingsKey.ScreenSaverTimeOutEnabled].BoolValue ?? false,
                ScreenSaver = (ScreenSaver)(this[WinAgentSettingsKey.UsedScreenSaver].IntValue ?? 0),
                ScreenSaverIsSecure = this[WinAgentSettingsKey.ScreenSaverIsSecure].BoolValue ?? false,
                ScreenSaverTimeOut = this[WinAgentSettingsKey.ScreenSaveTimeOut].IntValue ?? 0,
                PowerManagementSleepTimeoutEnabled = this[WinAgentSettingsKey.PowerManagementSleepTimeoutEnabled].BoolValue ?? false,
                PowerManagementSleepTimeoutDCPowerEnabled = this[WinAgentSettingsKey.PowerManagementSleepTimeoutDCPowerEnabled].BoolValue ?? false,
                PowerManagementDisplayTimeoutEnabled = this[WinAgentSettingsKey.PowerManagementDisplayTimeoutEnabled].BoolValue ?? false,
                PowerManagementDisplayTimeoutDCPowerEnabled = this[WinAgentSettingsKey.PowerManagementDisplayTimeoutDCPowerEnabled].BoolValue ?? false,
                PowerManagementSleepTimeout = this[WinAgentSettingsKey.PowerManagementSleepTimeout].IntValue,
                PowerManagementSleepTimeoutDCPower = this[WinAgentSettingsKey.PowerManagementSleepTimeoutDCPower].IntValue,
                PowerManagementDisplayTimeout = this[WinAgentSettingsKey.PowerManagementDisplayTimeout].IntValue,
                PowerManagementDisplayTimeoutDCPower = this[WinAgentSettingsKey.PowerManagementDisplayTimeoutDCPower].IntValue,
                MimecastForOutlookEnabled = this[WinAgentSettingsKey.MimecastForOutlookEnabled].BoolValue ?? false,
                MimecastForOutlookUrl = this[WinAgentSettingsKey.MimecastForOutlookUrl].StringValue,
                MimecastForOutlookUrlX64 = this[WinAgentSettingsKey.MimecastForOutlookUrlX64].StringValue,
            };
        }

        /// <summary>
        /// Tests only whether an entry exists in Settings, and unlike GetValue it never creates
        /// one. Because reads create entries, the answer depends on which keys were already read.
        /// </summary>
        public bool HasValue(string key)
        {
            return Settings.Any(o => o.Key == key);
        }

        public bool HasValue(WinAgentSettingsKey key)
        {
            return HasValue(key.Name);
        }

        /// <summary>
        /// Fills gaps from the default level and returns this for chaining. A null default, or this
        /// object being the default level itself, leaves everything untouched.
        /// </summary>
        public WinAgentSettings ApplyDefault(WinAgentSettings @default)
        {
            if (@default == null)
            {
                return this;
            }

            if (Type == WinAgentSettingsType.Default)
            {
                return this;
            }

            foreach (var def in @default.Settings)
            {
                // Trusted sites are merged instead of copied. Default sites are marked inherited
                // and come first, and local sites are appended unless a default already has the
                // same Url and Zone. For example, default {a.com,1} and local {a.com,1},{b.com,2}
                // give {a.com,1 inherited},{b.com,2}.
                if (def.Key == WinAgentSettingsKey.TrustedSites.Name)
                {
                    var trustedSites = @default[WinAgentSettingsKey.TrustedSites].Get<List<TrustedSite>>() ?? new List<TrustedSite>();
                    trustedSites.ForEach(o => o.IsInherited = true);
                    trustedSites.AddRange((this[WinAgentSettingsKey.TrustedSites].Get<List<TrustedSite>>() ?? new List<TrustedSite>()).Where(o => !trustedSites.Any(o1 => o1.Url == o.Url && o1.Zone == o.Zone)));
                    this[WinAgentSettingsKey.TrustedSites].Set(trustedSites);
                }
                else if (!HasValue(def.Key))
                {
                    GetValue(def.Key).Value = def.Value;
                }

                // A permission set locally wins. Only a null AllowUserControl takes the default
                // level's permission.
                if (!GetValue(def.Key).AllowUserControl.HasValue)
                {
                    GetValue(def.Key).AllowUserControl = def.AllowUserControl;
                }
            }

            return this;
        }

        /// <summary>
        /// Merges a parent level into this one and returns this. Keys missing here are filled from
        /// the parent. Then, for every setting the parent does not let users control, the parent
        /// value overwrites the local one. A null AllowUserControl counts as not allowed, because
        /// GetValueOrDefault yields false. Reading parent[...] can add default entries to the
        /// parent's own Settings.
        /// </summary>
        public WinAgentSettings ApplyParent(WinAgentSettings parent)
        {
            if (parent == null)
            {
                return this;
            }

            // This key is always taken from the parent, whatever the permission.
            this[WinAgentSettingsKey.AzureIoTHub].Value = parent[WinAgentSettingsKey.AzureIoTHub].Value;

            // Trusted sites are skipped here because they get their own merge near the end. The
            // filter runs lazily, so keys created by GetValue earlier in the same pass are already
            // counted by HasValue.
            foreach (var value in parent.Settings.Where(value => value.Key != WinAgentSettingsKey.TrustedSites.Name && !HasValue(value.Key)))
            {
                GetValue(value.Key).Value = value.Value;
            }

            // From here on, each block copies the parent value only when the parent forbids user
            // control. Related values move as a group with their flag, for example a URL with its
            // enabled switch, so a locked feature never pairs the parent's flag with a local URL.
            if (!parent[WinAgentSettingsKey.SetupO365].AllowUserControl.GetValueOrDefault())
            {
                this[WinAgentSettingsKey.SetupO365].Value = parent[WinAgentSettingsKey.SetupO365].Value;
            }

            if (!parent[WinAgentSettingsKey.AutomaticallyDetectSettings].AllowUserControl.GetValueOrDefault())
            {
                this[WinAgentSettingsKey.AutomaticallyDetectSettings].Value = parent[WinAgentSettingsKey.AutomaticallyDetectSettings].Value;
            }

            if (!parent[WinAgentSettingsKey.AutoUpdate].AllowUserControl.GetValueOrDefault())
            {
                this[WinAgentSettingsKey.AutoUpdate].Value = parent[WinAgentSettingsKey.AutoUpdate].Value;
            }

            if (!parent[WinAgentSettingsKey.MapiProfile].AllowUserControl.GetValueOrDefault())
            {
                this[WinAgentSettingsKey.MapiProfile].Value = parent[WinAgentSettingsKey.MapiProfile].Value;
                this[WinAgentSettingsKey.MapiProfileType].Value = parent[WinAgentSettingsKey.MapiProfileType].Value;
                this[WinAgentSettingsKey.MapiExchangeCache].Value = parent[WinAgentSettingsKey.MapiExchangeCache].Value;
            }

            if (!parent[WinAgentSettingsKey.EmailSignature].AllowUserControl.GetValueOrDefault())
            {
                this[WinAgentSettingsKey.EmailSignature].Value = parent[WinAgentSettingsKey.EmailSignature].Value;
                this[WinAgentSettingsKey.EmailSignaturePrefix].Value = parent[WinAgentSettingsKey.EmailSignaturePrefix].Value;
            }

            if (!parent[WinAgentSettingsKey.DriveMapping].AllowUserControl.GetValueOrDefault())
            {
                this[WinAgentSettingsKey.DriveMapping].Value = parent[WinAgentSettingsKey.DriveMapping].Value;
            }

            if (!parent[WinAgentSettingsKey.MaxUploadSize].AllowUserControl.GetValueOrDefault())
            {
                this[WinAgentSettingsKey.MaxUploadSize].Value = parent[WinAgentSettingsKey.MaxUploadSize].Value;
            }

            if (!parent[WinAgentSettingsKey.MaxUploadSize].AllowUserControl.GetValueOrDefault())
            {
                this[WinAgentSettingsKey.UploadTimeout].Value = parent[WinAgentSettingsKey.UploadTimeout].Value;
            }

            if (!parent[WinAgentSettingsKey.RemoteAppFolder].AllowUserControl.GetValueOrDefault())
            {
                this[WinAgentSettingsKey.RemoteAppFolder].Value = parent[WinAgentSettingsKey.RemoteAppFolder].Value;
                this[WinAgentSettingsKey.RemoteAppFolderName].Value = parent[WinAgentSettingsKey.RemoteAppFolderName].Value;
            }

            if (!parent[WinAgentSettingsKey.WsusServer].AllowUserControl.GetValueOrDefault())
            {
                this[WinAgentSettingsKey.WsusServer].Value = parent[WinAgentSettingsKey.WsusServer].Value;
                this[WinAgentSettingsKey.WsusServerUrl].Value = parent[WinAgentSettingsKey.WsusServerUrl].Value;
            }

            if (!parent[WinAgentSettingsKey.ScreenConnectIntegration].AllowUserControl.GetValueOrDefault())
            {
                this[WinAgentSettingsKey.ScreenConnectIntegration].Value = parent[WinAgentSettingsKey.ScreenConnectIntegration].Value;
                this[WinAgentSettingsKey.ScreenConnectUrl].Value = parent[WinAgentSettingsKey.ScreenConnectUrl].Value;
                this[WinAgentSettingsKey.ScreenConnectUserName].Value = parent[WinAgentSettingsKey.ScreenConnectUserName].Value;
                this[WinAgentSettingsKey.ScreenConnectPassword].Value = parent[WinAgentSettingsKey.ScreenConnectPassword].Value;
            }

            if (!parent[WinAgentSettingsKey.FederatedSearch].AllowUserControl.GetValueOrDefault())
            {
                this[WinAgentSettingsKey.FederatedSearch].Value = parent[WinAgentSettingsKey.FederatedSearch].Value;
                this[WinAgentSettingsKey.FederatedSearchFolderName].Value = parent[WinAgentSettingsKey.FederatedSearchFolderName].Value;
            }

            if (!parent[WinAgentSettingsKey.LowSpaceAlert].AllowUserControl.GetValueOrDefault())
            {
                this[WinAgentSettingsKey.LowSpaceAlert].Value = parent[WinAgentSettingsKey.LowSpaceAlert].Value;
            }

            if (!parent[WinAgentSettingsKey.NumberOfDaysBeforeOrphaned].AllowUserControl.GetValueOrDefault())
            {
                this[WinAgentSettingsKey.NumberOfDaysBeforeOrphaned].Value = parent[WinAgentSettingsKey.NumberOfDaysBeforeOrphaned].Value;
            }

            // The Log Analytics URLs always come from the parent. The workspace id and primary key
            // are not copied, so each level keeps its own credentials.
            this[WinAgentSettingsKey.LogAnalyticsIntegrationEnabled].Value = parent[WinAgentSettingsKey.LogAnalyticsIntegrationEnabled].Value;
            this[WinAgentSettingsKey.LogAnalyticsUrl32].Value = parent[WinAgentSettingsKey.LogAnalyticsUrl32].Value;
            this[WinAgentSettingsKey.LogAnalyticsUrl64].Value = parent[WinAgentSettingsKey.LogAnalyticsUrl64].Value;
            this[WinAgentSettingsKey.LogAnalyticsDependencyUrl].Value = parent[WinAgentSettingsKey.LogAnalyticsDependencyUrl].Value;
            this[WinAgentSettingsKey.LogAnalyticsRulesUrl].Value = parent[WinAgentSettingsKey.LogAnalyticsRulesUrl].Value;

            if (!parent[WinAgentSettingsKey.TsPrintEnabled].AllowUserControl.GetValueOrDefault())
            {
                this[WinAgentSettingsKey.TsPrintEnabled].Value = parent[WinAgentSettingsKey.TsPrintEnabled].Value;
                this[WinAgentSettingsKey.TsPrinterUrl].Value = parent[WinAgentSettingsKey.TsPrinterUrl].Value;
                this[WinAgentSettingsKey.TsPrintAgentUrl].Value = parent[WinAgentSettingsKey.TsPrintAgentUrl].Value;
            }

            if (!parent[WinAgentSettingsKey.TsScanEnabled].AllowUserControl.GetValueOrDefault())
            {
                this[WinAgentSettingsKey.TsScanEnabled].Value = parent[WinAgentSettingsKey.TsScanEnabled].Value;
                this[WinAgentSettingsKey.TsScanUrl].Value = parent[WinAgentSettingsKey.TsScanUrl].Value;
                this[WinAgentSettingsKey.TsScanAgentUrl].Value = parent[WinAgentSettingsKey.TsScanAgentUrl].Value;
            }

            // Parent sites are always kept and marked inherited. Local sites are added only when
            // the parent allows user control, and then only when no parent site shares their Url
            // and Zone. A locked parent therefore replaces the local list entirely.
            var trustedSites = parent[WinAgentSettingsKey.TrustedSites].Get<List<TrustedSite>>() ?? new List<TrustedSite>();
            trustedSites.ForEach(o => o.IsInherited = true);
            if (parent[WinAgentSettingsKey.TrustedSites].AllowUserControl.GetValueOrDefault())
            {
                trustedSites.AddRange((this[WinAgentSettingsKey.TrustedSites].Get<List<TrustedSite>>() ?? new List<TrustedSite>()).Where(o => !trustedSites.Any(o1 => o1.Url == o.Url && o1.Zone == o.Zone)));
            }

            this[WinAgentSettingsKey.TrustedSites].Set(trustedSites);

            // The Belnetia switch always follows the parent. The site id and key stay local.
            this[WinAgentSettingsKey.SetupBelnetia].Value = parent[WinAgentSettingsKey.SetupBelnetia].Value;

            if (!parent[WinAgentSettingsKey.WarrantyInfoEnabled].AllowUserControl.GetValueOrDefault())
            {
                this[WinAgentSettingsKey.WarrantyInfoEnabled].Value = parent[WinAgentSettingsKey.WarrantyInfoEnabled].Value;
                this[WinAgentSettingsKey.WarrantyInfoHpApiKey].Value = parent[WinAgentSettingsKey.WarrantyInfoHpApiKey].Value;
                this[WinAgentSettingsKey.WarrantyInfoHpApiSecret].Value = parent[WinAgentSettingsKey.WarrantyInfoHpApiSecret].Value;
            }

            if (!parent[WinAgentSettingsKey.GeolocationEnabled].AllowUserControl.GetValueOrDefault())
            {
                this[WinAgentSettingsKey.GeolocationEnabled].Value = parent[WinAgentSettingsKey.GeolocationEnabled].Value;
            }

            // The geolocation API key is always inherited and is not tied to the
            // GeolocationEnabled permission.
            this[WinAgentSettingsKey.GeolocationApiKey].Value = parent[WinAgentSettingsKey.GeolocationApiKey].Value;

            if (!parent[WinAgentSettingsKey.WindowsUpdateSettings].AllowUserControl.GetValueOrDefault())
            {
                this[WinAgentSettingsKey.WindowsUpdateSettings].Value = parent[WinAgentSettingsKey.WindowsUpdateSettings].Value;
            }

            if (!parent[WinAgentSettingsKey.InternetZoneSettings].AllowUserControl.GetValueOrDefault())
            {
                this[WinAgentSettingsKey.InternetZoneSettings].Value = parent[WinAgentSettingsKey.InternetZoneSettings].Value;
            }

            if (!parent[WinAgentSettingsKey.PurviewInfoProtectionEnabled].AllowUserControl.GetValueOrDefault())
            {
                this[WinAgentSettingsKey.PurviewInfoProtectionEnabled].Value = parent[WinAgentSettingsKey.PurviewInfoProtectionEnabled].Value;
            }

            if (!parent[WinAgentSettingsKey.TelemetryEnabled].AllowUserControl.GetValueOrDefault())
            {
                this[WinAgentSettingsKey.TelemetryEnabled].Value = parent[WinAgentSettingsKey.TelemetryEnabled].Value;
            }

            if (!parent[WinAgentSettingsKey.MicrosoftTeamsEnabled].AllowUserControl.GetValueOrDefault())
            {
                this[WinAgentSettingsKey.MicrosoftTeamsEnabled].Value = parent[WinAgentSettingsKey.MicrosoftTeamsEnabled].Value;
            }

            if (!parent[WinAgentSettingsKey.GoogleChromeEnabled].AllowUserControl.GetValueOrDefault())
            {
                this[WinAgentSettingsKey.GoogleChromeEnabled].Value = parent[WinAgentSettingsKey.GoogleChromeEnabled].Value;
            }

            if (!parent[WinAgentSettingsKey.AcrobatReaderEnabled].AllowUserControl.GetValueOrDefault())
            {
                this[WinAgentSettingsKey.AcrobatReaderEnabled].Value = parent[WinAgentSettingsKey.AcrobatReaderEnabled].Value;
            }

            if (!parent[WinAgentSettingsKey.ScreenSaver].AllowUserControl.GetValueOrDefault())
            {
                this[WinAgentSettingsKey.ScreenSaver].Value = parent[WinAgentSettingsKey.ScreenSaver].Value;
                this[WinAgentSettingsKey.UsedScreenSaver].Value = parent[WinAgentSettingsKey.UsedScreenSaver].Value;
            }

            if (!parent[WinAgentSettingsKey.ScreenSaverTimeOutEnabled].AllowUserControl.GetValueOrDefault())
            {
                this[WinAgentSettingsKey.ScreenSaverTimeOutEnabled].Value = parent[WinAgentSettingsKey.ScreenSaverTimeOutEnabled].Value;
                this[WinAgentSettingsKey.ScreenSaveTimeOut].Value = parent[WinAgentSettingsKey.ScreenSaveTimeOut].Value;
            }

            if (!parent[WinAgentSettingsKey.ScreenSaverIsSecureEnabled].AllowUserControl.GetValueOrDefault())
            {
                this[WinAgentSettingsKey.ScreenSaverIsSecureEnabled].Value = parent[WinAgentSettingsKey.ScreenSaverIsSecureEnabled].Value;
                this[WinAgentSettingsKey.ScreenSaverIsSecure].Value = parent[WinAgentSettingsKey.ScreenSaverIsSecure].Value;
            }

            if (!parent[WinAgentSettingsKey.PowerManagementSleepTimeoutEnabled].AllowUserControl.GetValueOrDefault())
            {
                this[WinAgentSettingsKey.PowerManagementSleepTimeoutEnabled].Value = parent[WinAgentSettingsKey.PowerManagementSleepTimeoutEnabled].Value;
                this[WinAgentSettingsKey.PowerManagementSleepTimeout].Value = parent[WinAgentSettingsKey.PowerManagementSleepTimeout].Value;
            }

            if (!parent[WinAgentSettingsKey.PowerManagementSleepTimeoutDCPowerEnabled].AllowUserControl.GetValueOrDefault())
            {
                this[WinAgentSettingsKey.PowerManagementSleepTimeoutDCPowerEnabled].Value = parent[WinAgentSettingsKey.PowerManagementSleepTimeoutDCPowerEnabled].Value;
                this[WinAgentSettingsKey.PowerManagementSleepTimeoutDCPower].Value = parent[WinAgentSettingsKey.PowerManagementSleepTimeoutDCPower].Value;
            }

            if (!parent[WinAgentSettingsKey.PowerManagementDisplayTimeoutEnabled].AllowUserControl.GetValueOrDefault())
            {
                this[WinAgentSettingsKey.PowerManagementDisplayTimeoutEnabled].Value = parent[WinAgentSettingsKey.PowerManagementDisplayTimeoutEnabled].Value;
                this[WinAgentSettingsKey.PowerManagementDisplayTimeout].Value = parent[WinAgentSettingsKey.PowerManagementDisplayTimeout].Value;
            }

            if (!parent[WinAgentSettingsKey.PowerManagementDisplayTimeoutDCPowerEnabled].AllowUserControl.GetValueOrDefault())
            {
                this[WinAgentSettingsKey.PowerManagementDisplayTimeoutDCPowerEnabled].Value = parent[WinAgentSettingsKey.PowerManagementDisplayTimeoutDCPowerEnabled].Value;
                this[WinAgentSettingsKey.PowerManagementDisplayTimeoutDCPower].Value = parent[WinAgentSettingsKey.PowerManagementDisplayTimeoutDCPower].Value;
            }

            return this;
        }

        /// <summary>
        /// Strips everything this level inherits, so that only genuine local overrides are stored.
        /// The order matters. Credentials are trimmed first. Then values equal to the parent's are
        /// dropped. Then every setting the parent locks is dropped, because ApplyParent would
        /// overwrite it anyway.
        /// </summary>
        public WinAgentSettings ApplyParentForSaving(WinAgentSettings parent)
        {
            // For an item-level record, per-setting permissions are cleared and the Log Analytics
            // URLs are removed, since ApplyParent always supplies those. Without an ItemId, the
            // Log Analytics and Belnetia credentials are removed instead.
            if (ItemId != null)
            {
                foreach (var setting in Settings)
                {
                    setting.AllowUserControl = null;
                }

                Reset(WinAgentSettingsKey.LogAnalyticsIntegrationEnabled);
                Reset(WinAgentSettingsKey.LogAnalyticsUrl32);
                Reset(WinAgentSettingsKey.LogAnalyticsUrl64);
                Reset(WinAgentSettingsKey.LogAnalyticsDependencyUrl);
                Reset(WinAgentSettingsKey.LogAnalyticsRulesUrl);
            }
            else
            {
                Reset(WinAgentSettingsKey.LogAnalyticsPrimaryKey);
                Reset(WinAgentSettingsKey.LogAnalyticsWorkspaceId);
                Reset(WinAgentSettingsKey.SetupBelnetiaSiteId);
                Reset(WinAgentSettingsKey.SetupBelnetiaKey);
            }

            if (parent != null)
            {
                // This key always comes from the parent, so storing it locally has no effect.
                Reset(WinAgentSettingsKey.AzureIoTHub);

                // A value is dropped when it matches the parent's value, so a later change at the
                // parent reaches this level. The comparison uses the == operator on Value. Trusted
                // sites are excluded because their list form carries inherited markers and is
                // handled separately below.
                foreach (var value in parent.Settings.Where(o => o.Key != WinAgentSettingsKey.TrustedSites.Name))
                {
                    var exValue = Settings.FirstOrDefault(o => o.Key == value.Key);
                    if (exValue != null && exValue.Value == value.Value)
                    {
                        Reset(value.Key);
                    }
                }

                // The workspace id and primary key are kept only while the parent has Log
                // Analytics turned on.
                if (!(parent[WinAgentSettingsKey.LogAnalyticsIntegrationEnabled].BoolValue ?? false))
                {
                    Reset(WinAgentSettingsKey.LogAnalyticsPrimaryKey);
                    Reset(WinAgentSettingsKey.LogAnalyticsWorkspaceId);
                }

                // From here on, a setting is stored only when the parent lets users control it.
                // The same key groups as in ApplyParent are removed together.
                if (!parent[WinAgentSettingsKey.TsPrintEnabled].AllowUserControl.GetValueOrDefault())
                {
                    Reset(WinAgentSettingsKey.TsPrintEnabled);
                    Reset(WinAgentSettingsKey.TsPrinterUrl);
                    Reset(WinAgentSettingsKey.TsPrintAgentUrl);
                }

                if (!parent[WinAgentSettingsKey.TsScanEnabled].AllowUserControl.GetValueOrDefault())
                {
                    Reset(WinAgentSettingsKey.TsScanEnabled);
                    Reset(WinAgentSettingsKey.TsScanUrl);
                    Reset(WinAgentSettingsKey.TsScanAgentUrl);
                }

                if (!parent[WinAgentSettingsKey.SetupO365].AllowUserControl.GetValueOrDefault())
                {
                    Reset(WinAgentSettingsKey.SetupO365);
                }

                if (!parent[WinAgentSettingsKey.AutomaticallyDetectSettings].AllowUserControl.GetValueOrDefault())
                {
                    Reset(WinAgentSettingsKey.AutomaticallyDetectSettings);
                }

                if (!parent[WinAgentSettingsKey.AutoUpdate].AllowUserControl.GetValueOrDefault())
                {
                    Reset(WinAgentSettingsKey.AutoUpdate);
                }

                if (!parent[WinAgentSettingsKey.MapiProfile].AllowUserControl.GetValueOrDefault())
                {
                    Reset(WinAgentSettingsKey.MapiProfile);
                    Reset(WinAgentSettingsKey.MapiProfileType);
                    Reset(WinAgentSettingsKey.MapiExchangeCache);
                }

                if (!parent[WinAgentSettingsKey.EmailSignature].AllowUserControl.GetValueOrDefault())
                {
                    Reset(WinAgentSettingsKey.EmailSignature);
                    Reset(WinAgentSettingsKey.EmailSignaturePrefix);
                }

                if (!parent[WinAgentSettingsKey.DriveMapping].AllowUserControl.GetValueOrDefault())
                {
                    Reset(WinAgentSettingsKey.DriveMapping);
                }

                if (!parent[WinAgentSettingsKey.MaxUploadSize].AllowUserControl.GetValueOrDefault())
                {
                    Reset(WinAgentSettingsKey.MaxUploadSize);
                }

                if (!parent[WinAgentSettingsKey.MaxUploadSize].AllowUserControl.GetValueOrDefault())
                {
                    Reset(WinAgentSettingsKey.UploadTimeout);
                }

                if (!parent[WinAgentSettingsKey.RemoteAppFolder].AllowUserControl.GetValueOrDefault())
                {
                    Reset(WinAgentSettingsKey.RemoteAppFolder);
                    Reset(WinAgentSettingsKey.RemoteAppFolderName);
                }

                if (!parent[WinAgentSettingsKey.WsusServer].AllowUserControl.GetValueOrDefault())
                {
                    Reset(WinAgentSettingsKey.WsusServer);
                    Reset(WinAgentSettingsKey.WsusServerUrl);
                }

                if (!parent[WinAgentSettingsKey.ScreenConnectIntegration].AllowUserControl.GetValueOrDefault())
                {
                    Reset(WinAgentSettingsKey.ScreenConnectIntegration);
                    Reset(WinAgentSettingsKey.ScreenConnectUrl);
                    Reset(WinAgentSettingsKey.ScreenConnectUserName);
                    Reset(WinAgentSettingsKey.ScreenConnectPassword);
                }

                if (!parent[WinAgentSettingsKey.FederatedSearch].AllowUserControl.GetValueOrDefault())
                {
                    Reset(WinAgentSettingsKey.FederatedSearch);
                    Reset(WinAgentSettingsKey.FederatedSearchFolderName);
                }

                if (!parent[WinAgentSettingsKey.LowSpaceAlert].AllowUserControl.GetValueOrDefault())
                {
                    Reset(WinAgentSettingsKey.LowSpaceAlert);
                }

                if (!parent[WinAgentSettingsKey.NumberOfDaysBeforeOrphaned].AllowUserControl.GetValueOrDefault())
                {
                    Reset(WinAgentSettingsKey.NumberOfDaysBeforeOrphaned);
                }

                // When sites are locked, nothing local is stored. Otherwise only local sites
                // survive, dropping inherited ones and any local copy that has the same Url and
                // Zone as an inherited site. For example, {a.com,1 inherited},{a.com,1},{b.com,2}
                // saves only {b.com,2}.
                if (!parent[WinAgentSettingsKey.TrustedSites].AllowUserControl.GetValueOrDefault())
                {
                    Reset(WinAgentSettingsKey.TrustedSites);
                }
                else
                {
                    var trustedSites = this[WinAgentSettingsKey.TrustedSites].Get<List<TrustedSite>>() ?? new List<TrustedSite>();
                    trustedSites = trustedSites.Where(o => !o.IsInherited && !trustedSites.Any(o1 => o1.IsInherited && o1.Url == o.Url && o1.Zone == o.Zone)).ToList();

                    // An empty result removes the key instead of storing an empty list. An absent
                    // key lets the default and parent merges run on the next load.
                    if (trustedSites.Count > 0)
                    {
                        this[WinAgentSettingsKey.TrustedSites].Set(trustedSites.ToArray());
                    }
                    else
                    {
                        Reset(WinAgentSettingsKey.TrustedSites);
                    }
                }

                // The Belnetia site id and key are stored only while the parent has Belnetia
                // switched on. This check reads BoolValue, not the permission.
                if (!parent[WinAgentSettingsKey.SetupBelnetia].BoolValue.GetValueOrDefault())
                {
                    Reset(WinAgentSettingsKey.SetupBelnetiaSiteId);
                    Reset(WinAgentSettingsKey.SetupBelnetiaKey);
                }

                if (!parent[WinAgentSettingsKey.WarrantyInfoEnabled].AllowUserControl.GetValueOrDefault())
                {
                    Reset(WinAgentSettingsKey.WarrantyInfoEnabled);
                    Reset(WinAgentSettingsKey.WarrantyInfoHpApiKey);
                    Reset(WinAgentSettingsKey.WarrantyInfoHpApiSecret);
                }

                if (!parent[WinAgentSettingsKey.GeolocationEnabled].AllowUserControl.GetValueOrDefault())
                {
                    Reset(WinAgentSettingsKey.GeolocationEnabled);
                }

                // The geolocation API key is always removed because ApplyParent always re-supplies
                // it from the parent.
                Reset(WinAgentSettingsKey.GeolocationApiKey);

                if (!parent[WinAgentSettingsKey.WindowsUpdateSettings].AllowUserControl.GetValueOrDefault())
                {
                    Reset(WinAgentSettingsKey.WindowsUpdateSettings);
                }

                if (!parent[WinAgentSettingsKey.InternetZoneSettings].AllowUserControl.GetValueOrDefault())
                {
                    Reset(WinAgentSettingsKey.InternetZoneSettings);
                }

                if (!parent[WinAgentSettingsKey.PurviewInfoProtectionEnabled].AllowUserControl.GetValueOrDefault())
                {
                    Reset(WinAgentSettingsKey.PurviewInfoProtectionEnabled);
                }

                if (!parent[WinAgentSettingsKey.TelemetryEnabled].AllowUserControl.GetValueOrDefault())
                {
                    Reset(WinAgentSettingsKey.TelemetryEnabled);
                }

                if (!parent[WinAgentSettingsKey.MicrosoftTeamsEnabled].AllowUserControl.GetValueOrDefault())
                {
                    Reset(WinAgentSettingsKey.MicrosoftTeamsEnabled);
                }

                if (!parent[WinAgentSettingsKey.GoogleChromeEnabled].AllowUserControl.GetValueOrDefault())
                {
                    Reset(WinAgentSettingsKey.GoogleChromeEnabled);
                }

                if (!parent[WinAgentSettingsKey.AcrobatReaderEnabled].AllowUserControl.GetValueOrDefault())
                {
                    Reset(WinAgentSettingsKey.AcrobatReaderEnabled);
                }

                if (!parent[WinAgentSettingsKey.ScreenSaver].AllowUserControl.GetValueOrDefault())
                {
                    Reset(WinAgentSettingsKey.ScreenSaver);
                    Reset(WinAgentSettingsKey.UsedScreenSaver);
                }

                if (!parent[WinAgentSettingsKey.ScreenSaverTimeOutEnabled].AllowUserControl.GetValueOrDefault())
                {
                    Reset(WinAgentSettingsKey.ScreenSaverTimeOutEnabled);
                    Reset(WinAgentSettingsKey.ScreenSaveTimeOut);
                }

                if (!parent[WinAgentSettingsKey.ScreenSaverIsSecureEnabled].AllowUserControl.GetValueOrDefault())
                {
                    Reset(WinAgentSettingsKey.ScreenSaverIsSecureEnabled);
                    Reset(WinAgentSettingsKey.ScreenSaverIsSecure);
                }

                if (!parent[WinAgentSettingsKey.PowerManagementSleepTimeoutEnabled].AllowUserControl.GetValueOrDefault())
                {
                    Reset(WinAgentSettingsKey.PowerManagementSleepTimeoutEnabled);
                    Reset(WinAgentSettingsKey.PowerManagementSleepTimeout);
                }

                if (!parent[WinAgentSettingsKey.PowerManagementSleepTimeoutDCPowerEnabled].AllowUserControl.GetValueOrDefault())
                {
                    Reset(WinAgentSettingsKey.PowerManagementSleepTimeoutDCPowerEnabled);
                    Reset(WinAgentSettingsKey.PowerManagementSleepTimeoutDCPower);
                }

                if (!parent[WinAgentSettingsKey.PowerManagementDisplayTimeoutEnabled].AllowUserControl.GetValueOrDefault())
                {
                    Reset(WinAgentSettingsKey.PowerManagementDisplayTimeoutEnabled);
                    Reset(WinAgentSettingsKey.PowerManagementDisplayTimeout);
                }

                if (!parent[WinAgentSettingsKey.PowerManagementDisplayTimeoutDCPowerEnabled].AllowUserControl.GetValueOrDefault())
                {
                    Reset(WinAgentSettingsKey.PowerManagementDisplayTimeoutDCPowerEnabled);
                    Reset(WinAgentSettingsKey.PowerManagementDisplayTimeoutDCPower);
                }
            }

            return this;
        }

        /// <summary>When the profile's row was last changed (WinAgentSettings.UpdatedAt); a cached copy older than this is read again.</summary>
        public DateTime? UpdatedAt { get; set; }

        /// <summary>The keys whose stored secret could not be decrypted when the profile was read.</summary>
        public List<string> UnreadableKeys { get; set; } = new List<string>();

        /// <summary>A copy with its own value list and unreadable keys, so changing it leaves this one as it was.</summary>
        public WinAgentSettings Clone()
        {
            var clone = (WinAgentSettings)MemberwiseClone();
            clone.Settings = Settings?.Select(o => new WinAgentSettingsValue { Key = o.Key, Value = o.Value, AllowUserControl = o.AllowUserControl }).ToList();
            clone.UnreadableKeys = UnreadableKeys == null ? new List<string>() : new List<string>(UnreadableKeys);
            return clone;
        }

        // The Entra ID groups MicrosoftOnlineServicesController.IntuneDevicesProfiles keeps for a template's devices running Windows Update
        // for Business and Microsoft Autopatch: named like the template's devices group ("<organizationId>-<template>"),
        // with a suffix as its profile is ("-Profile").
        public static string GetWufbDevicesGroupName(string organizationId, WinAgentSettings settings)
            => organizationId + "-" + settings.Name + "-WUfB";

        public static string GetAutopatchDevicesGroupName(string organizationId, WinAgentSettings settings)
            => organizationId + "-" + settings.Name + "-Autopatch";
    }
}

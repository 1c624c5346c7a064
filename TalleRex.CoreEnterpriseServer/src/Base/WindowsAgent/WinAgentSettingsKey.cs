/*
 * Defines a fixed catalogue of Windows agent setting keys as static readonly instances of one
 * struct. Each key carries a display name, two flags and a default value held as a string. When
 * the type is initialized, a reflection pass collects every public static field of the struct type
 * into KeysDic, keyed by Name, and the Keys array and the indexer both read from that dictionary.
 * Because the dictionary is built from the fields themselves, adding a key needs only a new field
 * declared above KeysDic with a Name that no other field uses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace TalleRex.CoreEnterpriseServer.Base.WindowsAgent
{
    /// <summary>
    /// Each value is immutable once built, because the properties are get-only and the constructor
    /// is private. Outside the struct, ordinary code can only produce default(WinAgentSettingsKey),
    /// which has a null Name, both flags false and a null DefaultValue.
    /// </summary>
    public struct WinAgentSettingsKey
    {
        /// <summary>
        /// Arguments run name, ConrolInheritance, ConrolBoolValue, DefaultValue. The name is the
        /// lookup string for KeysDic and can differ from the field identifier: the AutoUpdate field
        /// below is found under "Auto-Update Autopilot".
        /// </summary>
        public static readonly WinAgentSettingsKey AllowUseCredentialsForPeers = new WinAgentSettingsKey("Allow use credentials for peers", false, false, bool.FalseString);
        public static readonly WinAgentSettingsKey AutomaticallyDetectSettings = new WinAgentSettingsKey("Automatically detect settings", true, true, bool.FalseString);
        public static readonly WinAgentSettingsKey AutoUpdate = new WinAgentSettingsKey("Auto-Update Autopilot", true, true, bool.FalseString);
        /// <summary>
        /// A null default means the key has no built-in value, so callers reading DefaultValue must
        /// allow for null here and on every other key declared the same way.
        /// </summary>
        public static readonly WinAgentSettingsKey AzureIoTHub = new WinAgentSettingsKey("AzureIoTHub", false, false, null);
        public static readonly WinAgentSettingsKey DriveMapping = new WinAgentSettingsKey("Drive Mapping", true, true, bool.FalseString);
        public static readonly WinAgentSettingsKey FederatedSearch = new WinAgentSettingsKey("Federated Search", true, true, bool.FalseString);
        public static readonly WinAgentSettingsKey FederatedSearchFolderName = new WinAgentSettingsKey("Federated Search Folder Name", false, false, "Sytera");
        public static readonly WinAgentSettingsKey LogAnalyticsDependencyUrl = new WinAgentSettingsKey("LogAnalyticsDependencyUrl", false, false, "https://aka.ms/dependencyagentwindows");
        /// <summary>
        /// This is one of exactly three keys that set ConrolBoolValue true but ConrolInheritance
        /// false; the other two are SetupBelnetia and WarrantyInfoEnabled.
        /// </summary>
        public static readonly WinAgentSettingsKey LogAnalyticsIntegrationEnabled = new WinAgentSettingsKey("LogAnalyticsIntegrationEnabled", false, true, bool.FalseString);
        public static readonly WinAgentSettingsKey LogAnalyticsPrimaryKey = new WinAgentSettingsKey("LogAnalyticsPrimaryKey", false, false, null);
        public static readonly WinAgentSettingsKey LogAnalyticsRulesUrl = new WinAgentSettingsKey("LogAnalyticsRulesUrl", false, false, "https://gallery.technet.microsoft.com/OMS-Network-Performance-04a66634/file/156805/1/EnableRules.ps1");
        public static readonly WinAgentSettingsKey LogAnalyticsUrl32 = new WinAgentSettingsKey("LogAnalyticsUrl32", false, false, "https://go.microsoft.com/fwlink/?LinkId=828604");
        public static readonly WinAgentSettingsKey LogAnalyticsUrl64 = new WinAgentSettingsKey("LogAnalyticsUrl64", false, false, "https://go.microsoft.com/fwlink/?LinkId=828603");
        public static readonly WinAgentSettingsKey LogAnalyticsWorkspaceId = new WinAgentSettingsKey("LogAnalyticsWorkspaceId", false, false, null);
        /// <summary>
        /// Numeric defaults are stored as decimal strings ("20" here, "2048" and "0" next), so
        /// callers must parse DefaultValue before any arithmetic. This key and its two neighbours
        /// set ConrolInheritance without ConrolBoolValue, as TrustedSites, WindowsUpdateSettings
        /// and InternetZoneSettings do later.
        /// </summary>
        public static readonly WinAgentSettingsKey LowSpaceAlert = new WinAgentSettingsKey("Low Space Alert", true, false, "20");
        public static readonly WinAgentSettingsKey MaxUploadSize = new WinAgentSettingsKey("Max Upload Size", true, false, "2048");
        public static readonly WinAgentSettingsKey NumberOfDaysBeforeOrphaned = new WinAgentSettingsKey("Number of Days before Orphaned", true, false, "0");
        public static readonly WinAgentSettingsKey RemoteAppFolder = new WinAgentSettingsKey("RemoteApp Folder", true, true, bool.FalseString);
        public static readonly WinAgentSettingsKey RemoteAppFolderName = new WinAgentSettingsKey("RemoteApp Folder Name", false, false, "Sytera");
        public static readonly WinAgentSettingsKey ScreenConnectIntegration = new WinAgentSettingsKey("ScreenConnect Integration", true, true, bool.FalseString);
        public static readonly WinAgentSettingsKey ScreenConnectPassword = new WinAgentSettingsKey("ScreenConnect Password", false, false, null);
        public static readonly WinAgentSettingsKey ScreenConnectUrl = new WinAgentSettingsKey("ScreenConnect Url", false, false, null);
        public static readonly WinAgentSettingsKey ScreenConnectUserName = new WinAgentSettingsKey("ScreenConnect UserName", false, false, null);
        public static readonly WinAgentSettingsKey SetupO365 = new WinAgentSettingsKey("SetupO365", true, true, bool.FalseString);
        public static readonly WinAgentSettingsKey TsPrintAgentUrl = new WinAgentSettingsKey("TSPrint Agent Url", false, false, null);
        public static readonly WinAgentSettingsKey TsPrintEnabled = new WinAgentSettingsKey("TSPrintEnabled", true, true, bool.FalseString);
        public static readonly WinAgentSettingsKey TsPrinterUrl = new WinAgentSettingsKey("TSPrinterUrl", false, false, "https://www.terminalworks.com/downloads/tsprint/TSPrint_client.exe");
        public static readonly WinAgentSettingsKey TsScanAgentUrl = new WinAgentSettingsKey("TSScan Agent Url", false, false, null);
        public static readonly WinAgentSettingsKey TsScanEnabled = new WinAgentSettingsKey("TSScanEnabled", true, true, bool.FalseString);
        public static readonly WinAgentSettingsKey TsScanUrl = new WinAgentSettingsKey("TSScanUrl", false, false, "https://www.terminalworks.com/downloads/tsscan/TSScan_client.exe");
        public static readonly WinAgentSettingsKey UploadTimeout = new WinAgentSettingsKey("UploadTimeout", false, false, "1800");
        public static readonly WinAgentSettingsKey WsusServer = new WinAgentSettingsKey("Wsus Server", true, true, bool.FalseString);
        public static readonly WinAgentSettingsKey WsusServerUrl = new WinAgentSettingsKey("Wsus Server URL", false, false, null);
        public static readonly WinAgentSettingsKey MapiProfile = new WinAgentSettingsKey("MAPI Profile", true, true, bool.FalseString);
        public static readonly WinAgentSettingsKey MapiProfileType = new WinAgentSettingsKey("MAPI Profile Type", false, false, "0");
        public static readonly WinAgentSettingsKey MapiExchangeCache = new WinAgentSettingsKey("MAPI Exchange Cache", false, false, "0");
        public static readonly WinAgentSettingsKey EmailSignature = new WinAgentSettingsKey("EmailSignature", true, true, bool.FalseString);
        public static readonly WinAgentSettingsKey EmailSignaturePrefix = new WinAgentSettingsKey("EmailSignaturePrefix", false, false, "Sytera-");
        public static readonly WinAgentSettingsKey TrustedSites = new WinAgentSettingsKey("TrustedSites", true, false, null);
        public static readonly WinAgentSettingsKey SetupBelnetia = new WinAgentSettingsKey("SetupBelnetia", false, true, bool.FalseString);
        public static readonly WinAgentSettingsKey SetupBelnetiaSiteId = new WinAgentSettingsKey("SetupBelnetiaSiteId", false, false, null);
        public static readonly WinAgentSettingsKey SetupBelnetiaKey = new WinAgentSettingsKey("SetupBelnetiaKey", false, false, null);
        public static readonly WinAgentSettingsKey WarrantyInfoEnabled = new WinAgentSettingsKey("WarrantyInfoEnabled", false, true, bool.FalseString);
        public static readonly WinAgentSettingsKey WarrantyInfoHpApiKey = new WinAgentSettingsKey("WarrantyInfoHpApiKey", false, false, null);
        public static readonly WinAgentSettingsKey WarrantyInfoHpApiSecret = new WinAgentSettingsKey("WarrantyInfoHpApiSecret", false, false, null);
        public static readonly WinAgentSettingsKey GeolocationEnabled = new WinAgentSettingsKey("GeolocationEnabled", true, true, bool.FalseString);
        public static readonly WinAgentSettingsKey GeolocationApiKey = new WinAgentSettingsKey("GeolocationApiKey", false, false, null);
        public static readonly WinAgentSettingsKey AzureInfoProtectionEnabled = new WinAgentSettingsKey("AzureInfoProtectionEnabled", true, true, bool.FalseString);
        public static readonly WinAgentSettingsKey AzureInfoProtectionUrl = new WinAgentSettingsKey("AzureInfoProtectionUrl", false, false, "https://download.microsoft.com/download/4/9/1/491251F7-46BA-46EC-B2B5-099155DD3C27/AzInfoProtection_UL.exe");
        public static readonly WinAgentSettingsKey TelemetryEnabled = new WinAgentSettingsKey("TelemetryEnabled", true, true, bool.FalseString);
        public static readonly WinAgentSettingsKey MicrosoftTeamsEnabled = new WinAgentSettingsKey("MicrosoftTeamsEnabled", true, true, bool.FalseString);
        public static readonly WinAgentSettingsKey MicrosoftTeamsUrl = new WinAgentSettingsKey("MicrosoftTeamsUrl", false, false, "https://aka.ms/teams32bitmsi");
        public static readonly WinAgentSettingsKey MicrosoftTeamsUrlX64 = new WinAgentSettingsKey("MicrosoftTeamsUrlX64", false, false, "https://aka.ms/teams64bitmsi");
        public static readonly WinAgentSettingsKey GoogleChromeEnabled = new WinAgentSettingsKey("GoogleChromeEnabled", true, true, bool.FalseString);
        public static readonly WinAgentSettingsKey GoogleChromeUrl = new WinAgentSettingsKey("GoogleChromeUrl", false, false, "https://dl.google.com/chrome/install/375.126/chrome_installer.exe");

        public static readonly WinAgentSettingsKey AcrobatReaderEnabled = new WinAgentSettingsKey("AcrobatReaderEnabled", true, true, bool.FalseString);
        public static readonly WinAgentSettingsKey AcrobatReaderUrl = new WinAgentSettingsKey("AcrobatReaderUrl", false, false, "https://ardownload.adobe.com/pub/adobe/reader/win/AcrobatDC/1901020098/AcroRdrDC1901020098_en_US.exe");

        public static readonly WinAgentSettingsKey WindowsUpdateSettings = new WinAgentSettingsKey("WindowsUpdateSettings", true, false, null);
        public static readonly WinAgentSettingsKey InternetZoneSettings = new WinAgentSettingsKey("InternetZoneSettings", true, false, null);

        public static readonly WinAgentSettingsKey MimecastForOutlookEnabled = new WinAgentSettingsKey("MimecastForOutlookEnabled", true, true, bool.FalseString);
        public static readonly WinAgentSettingsKey MimecastForOutlookUrl = new WinAgentSettingsKey("MimecastForOutlookUrl", false, false, "https://601905.app.netsuite.com/core/media/media.nl?id=108824825&c=601905&h=63056e1929c72e9a3712&_xt=.zip");
        public static readonly WinAgentSettingsKey MimecastForOutlookUrlX64 = new WinAgentSettingsKey("MimecastForOutlookUrlX64", false, false, "https://601905.app.netsuite.com/core/media/media.nl?id=108824824&c=601905&h=6db694a72f4b33635ea2&_xt=.zip");
        public static readonly WinAgentSettingsKey ScreenSaver = new WinAgentSettingsKey("Screen Saver", true, true, bool.FalseString);
        public static readonly WinAgentSettingsKey ScreenSaverIsSecureEnabled = new WinAgentSettingsKey("ScreenSaverIsSecureEnabled", true, true, bool.FalseString);
        public static readonly WinAgentSettingsKey ScreenSaverTimeOutEnabled = new WinAgentSettingsKey("ScreenSaverTimeOutEnabled", true, true, bool.FalseString);
        public static readonly WinAgentSettingsKey UsedScreenSaver = new WinAgentSettingsKey("Used Screen Saver", false, false, "2");
        /// <summary>
        /// This key defaults to bool.FalseString even though ConrolBoolValue is false, so a "False"
        /// default does not by itself imply the bool flag. AllowUseCredentialsForPeers is declared
        /// the same way.
        /// </summary>
        public static readonly WinAgentSettingsKey ScreenSaverIsSecure = new WinAgentSettingsKey("ScreenSaverIsSecure", false, false, bool.FalseString);
        public static readonly WinAgentSettingsKey ScreenSaveTimeOut = new WinAgentSettingsKey("ScreenSaveTimeOut", false, false, "15");
        public static readonly WinAgentSettingsKey PowerManagementSleepTimeoutEnabled = new WinAgentSettingsKey("PowerManagementSleepTimeoutEnabled", true, true, bool.FalseString);
        public static readonly WinAgentSettingsKey PowerManagementSleepTimeoutDCPowerEnabled = new WinAgentSettingsKey("PowerManagementSleepTimeoutDCPowerEnabled", true, true, bool.FalseString);
        public static readonly WinAgentSettingsKey PowerManagementDisplayTimeoutEnabled = new WinAgentSettingsKey("PowerManagementDisplayTimeoutEnabled", true, true, bool.FalseString);
        public static readonly WinAgentSettingsKey PowerManagementDisplayTimeoutDCPowerEnabled = new WinAgentSettingsKey("PowerManagementDisplayTimeoutDCPowerEnabled", true, true, bool.FalseString);
        public static readonly WinAgentSettingsKey PowerManagementSleepTimeout = new WinAgentSettingsKey("PowerManagementSleepTimeout", false, false, "0");
        public static readonly WinAgentSettingsKey PowerManagementSleepTimeoutDCPower = new WinAgentSettingsKey("PowerManagementSleepTimeoutDCPower", false, false, "0");
        public static readonly WinAgentSettingsKey PowerManagementDisplayTimeout = new WinAgentSettingsKey("PowerManagementDisplayTimeout", false, false, "0");
        public static readonly WinAgentSettingsKey PowerManagementDisplayTimeoutDCPower = new WinAgentSettingsKey("PowerManagementDisplayTimeoutDCPower", false, false, "0");

        /// <summary>
        /// Built once, when the type is first used. Reflection takes every public static field
        /// whose type is this struct, reads it with GetValue(null) (null because the fields are
        /// static), unboxes it, and indexes it by Name with the default case-sensitive comparer.
        /// Static initializers run in declaration order, so this line must stay below every key
        /// field; a key declared after it would be read as a default struct with a null Name, and
        /// ToDictionary would throw. Two fields sharing a Name also make ToDictionary throw, and
        /// either failure surfaces as a TypeInitializationException on first use of the struct.
        /// </summary>
        public static Dictionary<string, WinAgentSettingsKey> KeysDic { get; } = typeof(WinAgentSettingsKey).GetFields(BindingFlags.Public | BindingFlags.Static).Where(o => o.FieldType == typeof(WinAgentSettingsKey)).Select(o => o.GetValue(null)).Cast<WinAgentSettingsKey>().ToDictionary(o => o.Name, o => o);

        /// <summary>
        /// Copies the dictionary values into a new array on every access, so callers may change the
        /// array freely but should cache it inside loops. The order follows Dictionary enumeration,
        /// which is not specified, so do not rely on declaration order.
        /// </summary>
        public static WinAgentSettingsKey[] Keys => KeysDic.Values.ToArray();

        /// <summary>
        /// The indexer ignores the instance it is called on and only looks up KeysDic, so any value
        /// works as the receiver, even a default struct. An unknown or differently cased name
        /// throws KeyNotFoundException, and a null name throws ArgumentNullException.
        /// </summary>
        public WinAgentSettingsKey this[string s] => KeysDic[s];

        /// <summary>
        /// This display-style string is also the KeysDic key. Renaming it changes how the key is
        /// looked up, while the field identifier stays the same.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// This is the second constructor argument. It is true on the enable switches and on a few
        /// valued keys such as Low Space Alert and TrustedSites, and false on plain value keys such
        /// as URLs, prefixes and timeouts.
        /// </summary>
        public bool ConrolInheritance { get; }

        /// <summary>
        /// This is the third constructor argument. Every key declared with it true has
        /// bool.FalseString as its default, so those switches start out as the text "False".
        /// </summary>
        public bool ConrolBoolValue { get; }

        /// <summary>
        /// Held as text whatever the setting's kind, and null when the key declares no default.
        /// </summary>
        public string DefaultValue { get; }

        /// <summary>
        /// As a struct member with no modifier this is private, so only the field initializers
        /// above call it. It copies its arguments without validation, so a null or duplicate name
        /// is caught only when KeysDic is built.
        /// </summary>
        WinAgentSettingsKey(string name, bool conrolInheritance, bool conrolBoolValue, string defaultValue)
        {
            Name = name;
            ConrolInheritance = conrolInheritance;
            ConrolBoolValue = conrolBoolValue;
            DefaultValue = defaultValue;
        }
    }
}

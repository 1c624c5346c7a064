/*
 * Lists the device settings as enum members and attaches to each one, through attributes, where
 * its value lives. Most members map to a named value under the SOFTWARE\TalleRex\DeviceSettings
 * registry path, in either the LocalMachine or the CurrentUser hive. AdSyncCredentials and ApiKey
 * instead map to Generic credential entries that are identified by a target name. The Encrypted,
 * LocalOnly and LocalAndAzure marker attributes each tag a separate subset of members, and one
 * member has no attribute at all. Nothing here reads or writes a value; the members and their
 * attribute arguments make up the whole file.
 */
using Microsoft.Win32;
using TalleRex.Desktop.Agent.Common.Model;
using TalleRex.Desktop.Agent.Common.Settings;
using TalleRex.Desktop.Agent.Common.Settings.Local;
using System;

namespace TalleRex.Desktop.Agent.Common.Service.Setting
{
    /// <summary>
    /// Members take implicit integer values in declaration order, so DeviceGuid is 0 and
    /// AdSyncEnabled is 1. Inserting a member between them would make AdSyncEnabled 2. Add new
    /// members at the end, and never reorder, wherever these numbers are stored or compared.
    /// </summary>
    public enum DeviceSettingKeys
    {
        /// <summary>
        /// The device identifier is LocalOnly and machine-wide in LocalMachine, so all users on the
        /// device share one value. The stored name "TalleRexDeviceGuid" differs from the member
        /// name.
        /// </summary>
        [LocalSettingsRegistryMap(Root = RegistryRoot.LocalMachine, Path = @"SOFTWARE\TalleRex\DeviceSettings", Key = @"TalleRexDeviceGuid")]
        [LocalOnly]
        DeviceGuid,

        /// <summary>
        /// Has no LocalOnly or LocalAndAzure marker, unlike DeviceGuid above. Many members below
        /// share that state, so adding or removing a marker is a separate choice for each member.
        /// </summary>
        [LocalSettingsRegistryMap(Root = RegistryRoot.LocalMachine, Path = @"SOFTWARE\TalleRex\DeviceSettings", Key = @"AdSyncEnabled")]
        AdSyncEnabled,

        /// <summary>
        /// Shares the machine-wide path with AdSyncEnabled, so the two values sit side by side
        /// under the same LocalMachine key.
        /// </summary>
        [LocalSettingsRegistryMap(Root = RegistryRoot.LocalMachine, Path = @"SOFTWARE\TalleRex\DeviceSettings", Key = @"AdLdapsEnabled")]
        AdLdapsEnabled,

        /// <summary>
        /// Uses a credential map, not a registry map, so no hive or registry path applies here. The
        /// entry is found by its Generic type and the target string, which differs from the member
        /// name. ApiKey is the only other member mapped this way.
        /// </summary>
        [Encrypted]
        [LocalSettingsCredentialMap(Type = CredentialTypeModel.Generic, Target = "SyteraAdSync")]
        AdSyncCredentials,

        /// <summary>
        /// Sets Type and RegistryValueKind explicitly. DriveMappingProvider is the only other
        /// member to do so; every other registry map leaves both arguments unset.
        /// </summary>
        [LocalSettingsRegistryMap(Root = RegistryRoot.LocalMachine, Path = @"SOFTWARE\TalleRex\DeviceSettings", Key = @"FileSizeLimitInBytes", Type = typeof(Int64), RegistryValueKind = RegistryValueKind.DWord)]
        [LocalOnly]
        FileSizeLimitInBytes,

        /// <summary>
        /// The member name and the stored name differ: this member is stored under "TalleRexID".
        /// It lives in the CurrentUser hive, so each Windows user has a separate copy. A process
        /// running under another account reads that account's hive, not the interactive user's.
        /// </summary>
        [LocalSettingsRegistryMap(Root = RegistryRoot.CurrentUser, Path = @"SOFTWARE\TalleRex\DeviceSettings", Key = @"TalleRexID")]
        [LocalAndAzure]
        ScreenConnectId,

        /// <summary>
        /// The stored name adds "Integration" to the member name. Like ScreenConnectId, it sits in
        /// the CurrentUser hive, so each Windows account holds its own copy.
        /// </summary>
        [LocalSettingsRegistryMap(Root = RegistryRoot.CurrentUser, Path = @"SOFTWARE\TalleRex\DeviceSettings", Key = @"ScreenConnectIntegrationEnabled")]
        [LocalAndAzure]
        ScreenConnectEnabled,

        /// <summary>
        /// Belongs to the same ScreenConnect group as ScreenConnectId and ScreenConnectEnabled, but
        /// uses LocalMachine rather than CurrentUser. Related ScreenConnect values are therefore
        /// split across two hives.
        /// </summary>
        [LocalSettingsRegistryMap(Root = RegistryRoot.LocalMachine, Path = @"SOFTWARE\TalleRex\DeviceSettings", Key = @"ScreenConnectGroupName")]
        [LocalOnly]
        ScreenConnectGroupName,

        [LocalSettingsRegistryMap(Root = RegistryRoot.LocalMachine, Path = @"SOFTWARE\TalleRex\DeviceSettings", Key = @"ScreenConnectClientName")]
        [LocalOnly]
        ScreenConnectClientName,

        /// <summary>
        /// The stored name carries a Utc suffix, as do several LocalOnly timestamps further down.
        /// Any value written here should stay in the same form as the others.
        /// </summary>
        [LocalSettingsRegistryMap(Root = RegistryRoot.LocalMachine, Path = @"SOFTWARE\TalleRex\DeviceSettings", Key = @"ScreenConnectLastInstallAttemptUtc")]
        [LocalOnly]
        ScreenConnectLastInstallAttemptUtc,

        /// <summary>
        /// The first of nine members mapped to CurrentUser; each other registry member uses
        /// LocalMachine. Writes under LocalMachine usually need administrative rights, while a user
        /// can write to their own CurrentUser hive.
        /// </summary>
        [LocalSettingsRegistryMap(Root = RegistryRoot.CurrentUser, Path = @"SOFTWARE\TalleRex\DeviceSettings", Key = @"AutoUpdateEnabled")]
        AutoUpdateEnabled,

        /// <summary>
        /// One of the six members marked LocalAndAzure. The others are ScreenConnectId,
        /// ScreenConnectEnabled, DriveMappingEnabled, RemoteAppEnabled and ApiKey.
        /// </summary>
        [LocalSettingsRegistryMap(Root = RegistryRoot.CurrentUser, Path = @"SOFTWARE\TalleRex\DeviceSettings", Key = @"EmailSignatureEnabled")]
        [LocalAndAzure]
        EmailSignatureEnabled,

        /// <summary>
        /// Stored per user in CurrentUser, with no LocalOnly or LocalAndAzure marker.
        /// </summary>
        [LocalSettingsRegistryMap(Root = RegistryRoot.CurrentUser, Path = @"SOFTWARE\TalleRex\DeviceSettings", Key = @"DisableOutlookRoamingSignature")]
        DisableOutlookRoamingSignature,

        /// <summary>
        /// Shares the CurrentUser path with EmailSignatureEnabled, so both values belong to the
        /// same Windows account.
        /// </summary>
        [LocalSettingsRegistryMap(Root = RegistryRoot.CurrentUser, Path = @"SOFTWARE\TalleRex\DeviceSettings", Key = @"EmailSignaturePrefix")]
        EmailSignaturePrefix,

        /// <summary>
        /// Per-user and marked LocalAndAzure. DriveMappingProvider is machine-wide and LocalOnly,
        /// so the two drive mapping members differ in both hive and marker.
        /// </summary>
        [LocalSettingsRegistryMap(Root = RegistryRoot.CurrentUser, Path = @"SOFTWARE\TalleRex\DeviceSettings", Key = @"DriveMappingEnabled")]
        [LocalAndAzure]
        DriveMappingEnabled,

        [LocalSettingsRegistryMap(Root = RegistryRoot.CurrentUser, Path = @"SOFTWARE\TalleRex\DeviceSettings", Key = @"RemoteAppEnabled")]
        [LocalAndAzure]
        RemoteAppEnabled,

        [LocalSettingsRegistryMap(Root = RegistryRoot.CurrentUser, Path = @"SOFTWARE\TalleRex\DeviceSettings", Key = @"WsusServerEnabled")]
        WsusServerEnabled,

        /// <summary>
        /// The registry path string is verbatim, so its backslash is a literal separator between
        /// the SOFTWARE and TalleRex subkeys.
        /// </summary>
        [LocalSettingsRegistryMap(Root = RegistryRoot.LocalMachine, Path = @"SOFTWARE\TalleRex\DeviceSettings", Key = @"InstallO365")]
        [LocalOnly]
        InstallO365,

        /// <summary>
        /// The stored name "LogAnalyticsIntegrationEnabled" is longer than the member name.
        /// Searching the registry for the member name will not find it.
        /// </summary>
        [LocalSettingsRegistryMap(Root = RegistryRoot.LocalMachine, Path = @"SOFTWARE\TalleRex\DeviceSettings", Key = @"LogAnalyticsIntegrationEnabled")]
        LogAnalyticsEnabled,

        [LocalSettingsRegistryMap(Root = RegistryRoot.LocalMachine, Path = @"SOFTWARE\TalleRex\DeviceSettings", Key = @"LogAnalyticsWorkspaceId")]
        LogAnalyticsWorkspaceId,

        /// <summary>
        /// Encrypted and LocalMachine, yet unlike SystemLevelCredential it carries no LocalOnly
        /// marker.
        /// </summary>
        [Encrypted]
        [LocalSettingsRegistryMap(Root = RegistryRoot.LocalMachine, Path = @"SOFTWARE\TalleRex\DeviceSettings", Key = @"LogAnalyticsPrimaryKey")]
        LogAnalyticsPrimaryKey,

        /// <summary>
        /// Stores the base sleep timeout. The DCPower and Enabled variants further down are each a
        /// separate registry value, so setting one never changes another.
        /// </summary>
        [LocalSettingsRegistryMap(Root = RegistryRoot.LocalMachine, Path = @"SOFTWARE\TalleRex\DeviceSettings", Key = @"PowerManagementSleepTimeout")]
        PowerManagementSleepTimeout,

        /// <summary>
        /// The second credential-mapped member, and the only one that is also marked LocalAndAzure.
        /// Its Generic target differs from the member name.
        /// </summary>
        [Encrypted]
        [LocalSettingsCredentialMap(Type = CredentialTypeModel.Generic, Target = "SyteraApiKey")]
        [LocalAndAzure]
        ApiKey,

        /// <summary>
        /// The first of five consecutive Encrypted registry members in the LocalMachine hive.
        /// Together with AdSyncCredentials, LogAnalyticsPrimaryKey, ApiKey and
        /// SystemLevelCredential, it is one of nine Encrypted members in total.
        /// </summary>
        [Encrypted]
        [LocalSettingsRegistryMap(Root = RegistryRoot.LocalMachine, Path = @"SOFTWARE\TalleRex\DeviceSettings", Key = @"VeeamConnectionString")]
        VeeamConnectionString,

        [Encrypted]
        [LocalSettingsRegistryMap(Root = RegistryRoot.LocalMachine, Path = @"SOFTWARE\TalleRex\DeviceSettings", Key = @"VeeamO365Url")]
        VeeamO365Url,

        [Encrypted]
        [LocalSettingsRegistryMap(Root = RegistryRoot.LocalMachine, Path = @"SOFTWARE\TalleRex\DeviceSettings", Key = @"VeeamO365Login")]
        VeeamO365Login,

        [Encrypted]
        [LocalSettingsRegistryMap(Root = RegistryRoot.LocalMachine, Path = @"SOFTWARE\TalleRex\DeviceSettings", Key = @"VeeamO365Pass")]
        VeeamO365Pass,

        /// <summary>
        /// Marked Encrypted even though the name suggests a date. VeeamBackupDateTime further down
        /// is not marked Encrypted.
        /// </summary>
        [Encrypted]
        [LocalSettingsRegistryMap(Root = RegistryRoot.LocalMachine, Path = @"SOFTWARE\TalleRex\DeviceSettings", Key = @"VeeamO365SyncDate")]
        VeeamO365SyncDate,

        /// <summary>
        /// Combines Encrypted with LocalOnly and is the only member to do so.
        /// </summary>
        [Encrypted]
        [LocalSettingsRegistryMap(Root = RegistryRoot.LocalMachine, Path = @"SOFTWARE\TalleRex\DeviceSettings", Key = @"SystemLevelCredential")]
        [LocalOnly]
        SystemLevelCredential,

        /// <summary>
        /// Begins a group of machine-wide LocalOnly values, so every account on the device sees the
        /// same value.
        /// </summary>
        [LocalSettingsRegistryMap(Root = RegistryRoot.LocalMachine, Path = @"SOFTWARE\TalleRex\DeviceSettings", Key = @"IsUserlessInstallation")]
        [LocalOnly]
        IsUserlessInstallation,

        [LocalSettingsRegistryMap(Root = RegistryRoot.LocalMachine, Path = @"SOFTWARE\TalleRex\DeviceSettings", Key = @"UserlessDomainName")]
        [LocalOnly]
        UserlessDomainName,

        /// <summary>
        /// LocalOnly and machine-wide like the members around it. Its stored name matches the
        /// member name.
        /// </summary>
        [LocalSettingsRegistryMap(Root = RegistryRoot.LocalMachine, Path = @"SOFTWARE\TalleRex\DeviceSettings", Key = @"EnvironmentVersion")]
        [LocalOnly]
        EnvironmentVersion,

        /// <summary>
        /// Stored under a name matching the member, in the LocalMachine hive, and marked LocalOnly.
        /// </summary>
        [LocalSettingsRegistryMap(Root = RegistryRoot.LocalMachine, Path = @"SOFTWARE\TalleRex\DeviceSettings", Key = @"HeartbeatCache")]
        [LocalOnly]
        HeartbeatCache,

        /// <summary>
        /// The member name and the stored name differ: this member is stored under
        /// "AuthForwardServerList". It is declared as a string array with the MultiString registry
        /// kind, so the value holds a list of strings.
        /// </summary>
        [LocalSettingsRegistryMap(Root = RegistryRoot.LocalMachine, Path = @"SOFTWARE\TalleRex\DeviceSettings", Key = @"AuthForwardServerList", Type = typeof(String[]), RegistryValueKind = RegistryValueKind.MultiString)]
        [LocalOnly]
        DriveMappingProvider,

        /// <summary>
        /// Carries no attribute of any kind. Nothing in this enum ties it to a registry path, a
        /// credential target or any marker.
        /// </summary>
        SoftwareInstallationStatusFlag,

        /// <summary>
        /// Machine-wide and LocalOnly, with a stored name matching the member.
        /// </summary>
        [LocalSettingsRegistryMap(Root = RegistryRoot.LocalMachine, Path = @"SOFTWARE\TalleRex\DeviceSettings", Key = @"FirstHeartbeat")]
        [LocalOnly]
        FirstHeartbeat,

        [LocalSettingsRegistryMap(Root = RegistryRoot.LocalMachine, Path = @"SOFTWARE\TalleRex\DeviceSettings", Key = @"InstallationTimeUtc")]
        [LocalOnly]
        InstallationTimeUtc,

        [LocalSettingsRegistryMap(Root = RegistryRoot.LocalMachine, Path = @"SOFTWARE\TalleRex\DeviceSettings", Key = @"AzureIotDisabled")]
        [LocalOnly]
        AzureIotDisabled,

        /// <summary>
        /// Begins a run of LocalMachine members with no LocalOnly or LocalAndAzure marker.
        /// </summary>
        [LocalSettingsRegistryMap(Root = RegistryRoot.LocalMachine, Path = @"SOFTWARE\TalleRex\DeviceSettings", Key = @"WarrantyInfoEnabled")]
        WarrantyInfoEnabled,

        [LocalSettingsRegistryMap(Root = RegistryRoot.LocalMachine, Path = @"SOFTWARE\TalleRex\DeviceSettings", Key = @"GeolocationEnabled")]
        GeolocationEnabled,

        [LocalSettingsRegistryMap(Root = RegistryRoot.LocalMachine, Path = @"SOFTWARE\TalleRex\DeviceSettings", Key = @"TelemetryEnabled")]
        TelemetryEnabled,

        /// <summary>
        /// Declares no Type or RegistryValueKind, the same as the boolean-looking members next to
        /// it.
        /// </summary>
        [LocalSettingsRegistryMap(Root = RegistryRoot.LocalMachine, Path = @"SOFTWARE\TalleRex\DeviceSettings", Key = @"TelemetryBatchSize")]
        TelemetryBatchSize,

        /// <summary>
        /// The eight power management members after PowerManagementSleepTimeout each pair a
        /// timeout, sleep or display, with AC or DCPower. Each is mapped to its own registry value.
        /// </summary>
        [LocalSettingsRegistryMap(Root = RegistryRoot.LocalMachine, Path = @"SOFTWARE\TalleRex\DeviceSettings", Key = @"PowerManagementSleepTimeoutDCPower")]
        PowerManagementSleepTimeoutDCPower,

        [LocalSettingsRegistryMap(Root = RegistryRoot.LocalMachine, Path = @"SOFTWARE\TalleRex\DeviceSettings", Key = @"PowerManagementDisplayTimeout")]
        PowerManagementDisplayTimeout,

        [LocalSettingsRegistryMap(Root = RegistryRoot.LocalMachine, Path = @"SOFTWARE\TalleRex\DeviceSettings", Key = @"PowerManagementDisplayTimeoutDCPower")]
        PowerManagementDisplayTimeoutDCPower,

        [LocalSettingsRegistryMap(Root = RegistryRoot.LocalMachine, Path = @"SOFTWARE\TalleRex\DeviceSettings", Key = @"PowerManagementSleepTimeoutEnabled")]
        PowerManagementSleepTimeoutEnabled,

        [LocalSettingsRegistryMap(Root = RegistryRoot.LocalMachine, Path = @"SOFTWARE\TalleRex\DeviceSettings", Key = @"PowerManagementSleepTimeoutDCPowerEnabled")]
        PowerManagementSleepTimeoutDCPowerEnabled,

        [LocalSettingsRegistryMap(Root = RegistryRoot.LocalMachine, Path = @"SOFTWARE\TalleRex\DeviceSettings", Key = @"PowerManagementDisplayTimeoutEnabled")]
        PowerManagementDisplayTimeoutEnabled,

        [LocalSettingsRegistryMap(Root = RegistryRoot.LocalMachine, Path = @"SOFTWARE\TalleRex\DeviceSettings", Key = @"PowerManagementDisplayTimeoutDCPowerEnabled")]
        PowerManagementDisplayTimeoutDCPowerEnabled,

        /// <summary>
        /// LocalOnly and machine-wide, with a stored name matching the member.
        /// </summary>
        [LocalSettingsRegistryMap(Root = RegistryRoot.LocalMachine, Path = @"SOFTWARE\TalleRex\DeviceSettings", Key = @"DeviceName")]
        [LocalOnly]
        DeviceName,

        [LocalSettingsRegistryMap(Root = RegistryRoot.LocalMachine, Path = @"SOFTWARE\TalleRex\DeviceSettings", Key = @"IntuneDeviceOwnershipEnabled")]
        IntuneDeviceOwnershipEnabled,

        /// <summary>
        /// Not Encrypted, unlike VeeamO365SyncDate and the other Veeam entries above.
        /// </summary>
        [LocalSettingsRegistryMap(Root = RegistryRoot.LocalMachine, Path = @"SOFTWARE\TalleRex\DeviceSettings", Key = @"VeeamBackupDateTime")]
        VeeamBackupDateTime,

        /// <summary>
        /// One of three LocalOnly CheckingVersionDate members, each with its own registry value.
        /// </summary>
        [LocalSettingsRegistryMap(Root = RegistryRoot.LocalMachine, Path = @"SOFTWARE\TalleRex\DeviceSettings", Key = @"TsPrintCheckingVersionDate")]
        [LocalOnly]
        TsPrintCheckingVersionDate,

        [LocalSettingsRegistryMap(Root = RegistryRoot.LocalMachine, Path = @"SOFTWARE\TalleRex\DeviceSettings", Key = @"TsScanCheckingVersionDate")]
        [LocalOnly]
        TsScanCheckingVersionDate,

        [LocalSettingsRegistryMap(Root = RegistryRoot.LocalMachine, Path = @"SOFTWARE\TalleRex\DeviceSettings", Key = @"LogAnalyticsCheckingVersionDate")]
        [LocalOnly]
        LogAnalyticsCheckingVersionDate,

        /// <summary>
        /// Shares the machine-wide path and has no marker.
        /// </summary>
        [LocalSettingsRegistryMap(Root = RegistryRoot.LocalMachine, Path = @"SOFTWARE\TalleRex\DeviceSettings", Key = @"AutomaticallyDetectSettings")]
        AutomaticallyDetectSettings,

        /// <summary>
        /// The stored name includes UtcTime, and the member is LocalOnly.
        /// </summary>
        [LocalSettingsRegistryMap(Root = RegistryRoot.LocalMachine, Path = @"SOFTWARE\TalleRex\DeviceSettings", Key = @"LatestRepairSettingsUtcTime")]
        [LocalOnly]
        LatestRepairSettingsUtcTime,

        /// <summary>
        /// Machine-wide, whereas WsusServerEnabled is mapped to CurrentUser, so the two WSUS values
        /// sit in different hives.
        /// </summary>
        [LocalSettingsRegistryMap(Root = RegistryRoot.LocalMachine, Path = @"SOFTWARE\TalleRex\DeviceSettings", Key = @"WsusServerCertSerialNumber")]
        WsusServerCertSerialNumber,

        [LocalSettingsRegistryMap(Root = RegistryRoot.LocalMachine, Path = @"SOFTWARE\TalleRex\DeviceSettings", Key = @"DataCollectionRuleAssociationId")]
        DataCollectionRuleAssociationId,

        [LocalSettingsRegistryMap(Root = RegistryRoot.LocalMachine, Path = @"SOFTWARE\TalleRex\DeviceSettings", Key = @"DataCollectionRuleObjectId")]
        DataCollectionRuleObjectId,

        [LocalSettingsRegistryMap(Root = RegistryRoot.LocalMachine, Path = @"SOFTWARE\TalleRex\DeviceSettings", Key = @"DataCollectionRuleAssociationName")]
        DataCollectionRuleAssociationName,

        /// <summary>
        /// ExternalIp and ExternalIpV6 are separate values, so updating one leaves the other
        /// unchanged.
        /// </summary>
        [LocalSettingsRegistryMap(Root = RegistryRoot.LocalMachine, Path = @"SOFTWARE\TalleRex\DeviceSettings", Key = @"ExternalIp")]
        ExternalIp,

        [LocalSettingsRegistryMap(Root = RegistryRoot.LocalMachine, Path = @"SOFTWARE\TalleRex\DeviceSettings", Key = @"ExternalIpV6")]
        ExternalIpV6,

        /// <summary>
        /// Machine-wide with no marker, like most of the device description members near it.
        /// </summary>
        [LocalSettingsRegistryMap(Root = RegistryRoot.LocalMachine, Path = @"SOFTWARE\TalleRex\DeviceSettings", Key = @"DeviceLocalAdmin")]
        DeviceLocalAdmin,

        [LocalSettingsRegistryMap(Root = RegistryRoot.LocalMachine, Path = @"SOFTWARE\TalleRex\DeviceSettings", Key = @"Windows11Compatible")]
        Windows11Compatible,

        [LocalSettingsRegistryMap(Root = RegistryRoot.LocalMachine, Path = @"SOFTWARE\TalleRex\DeviceSettings", Key = @"WindowsAutopilotState")]
        WindowsAutopilotState,

        /// <summary>
        /// Begins a block of LocalOnly members that runs to the end of the enum.
        /// </summary>
        [LocalSettingsRegistryMap(Root = RegistryRoot.LocalMachine, Path = @"SOFTWARE\TalleRex\DeviceSettings", Key = @"BitLockerRecoveryKeyHash")]
        [LocalOnly]
        BitLockerRecoveryKeyHash,

        [LocalSettingsRegistryMap(Root = RegistryRoot.LocalMachine, Path = @"SOFTWARE\TalleRex\DeviceSettings", Key = @"BitLockerLastSyncTimeUtc")]
        [LocalOnly]
        BitLockerLastSyncTimeUtc,

        /// <summary>
        /// The first of eight LocalOnly members prefixed Wu, each stored under its own registry
        /// value name.
        /// </summary>
        [LocalSettingsRegistryMap(Root = RegistryRoot.LocalMachine, Path = @"SOFTWARE\TalleRex\DeviceSettings", Key = @"WuHealthStatus")]
        [LocalOnly]
        WuHealthStatus,

        [LocalSettingsRegistryMap(Root = RegistryRoot.LocalMachine, Path = @"SOFTWARE\TalleRex\DeviceSettings", Key = @"WuHealthLastCheckUtc")]
        [LocalOnly]
        WuHealthLastCheckUtc,

        [LocalSettingsRegistryMap(Root = RegistryRoot.LocalMachine, Path = @"SOFTWARE\TalleRex\DeviceSettings", Key = @"WuHealthRemediationAttempted")]
        [LocalOnly]
        WuHealthRemediationAttempted,

        [LocalSettingsRegistryMap(Root = RegistryRoot.LocalMachine, Path = @"SOFTWARE\TalleRex\DeviceSettings", Key = @"WuHealthLastError")]
        [LocalOnly]
        WuHealthLastError,

        /// <summary>
        /// LocalOnly, with its stored name matching the member.
        /// </summary>
        [LocalSettingsRegistryMap(Root = RegistryRoot.LocalMachine, Path = @"SOFTWARE\TalleRex\DeviceSettings", Key = @"WuRebootPendingAfterUpdate")]
        [LocalOnly]
        WuRebootPendingAfterUpdate,

        [LocalSettingsRegistryMap(Root = RegistryRoot.LocalMachine, Path = @"SOFTWARE\TalleRex\DeviceSettings", Key = @"WuLastFailedUpdates")]
        [LocalOnly]
        WuLastFailedUpdates,

        [LocalSettingsRegistryMap(Root = RegistryRoot.LocalMachine, Path = @"SOFTWARE\TalleRex\DeviceSettings", Key = @"WuLastAutoScanUtc")]
        [LocalOnly]
        WuLastAutoScanUtc,

        [LocalSettingsRegistryMap(Root = RegistryRoot.LocalMachine, Path = @"SOFTWARE\TalleRex\DeviceSettings", Key = @"WuSlaNotificationLastShownUtc")]
        [LocalOnly]
        WuSlaNotificationLastShownUtc,

        /// <summary>
        /// LocalOnly, with a UtcTime suffix in its stored name.
        /// </summary>
        [LocalSettingsRegistryMap(Root = RegistryRoot.LocalMachine, Path = @"SOFTWARE\TalleRex\DeviceSettings", Key = @"DexLastSyncUtcTime")]
        [LocalOnly]
        DexLastSyncUtcTime,

        /// <summary>
        /// The last member, so it has the highest implicit value. New members added after it keep
        /// every existing number unchanged.
        /// </summary>
        [LocalSettingsRegistryMap(Root = RegistryRoot.LocalMachine, Path = @"SOFTWARE\TalleRex\DeviceSettings", Key = @"UserCredentialResetRequired")]
        [LocalOnly]
        UserCredentialResetRequired,
    }
}

using TalleRex.Desktop.Agent.Common.Model;
using TalleRex.Desktop.Agent.Common.Settings;
using TalleRex.Desktop.Agent.Common.Settings.Local;

namespace TalleRex.Desktop.Agent.Common.User.Setting
{
    /// <summary>
    /// The user's own settings: plain values in the user's registry hive, sign-in secrets in the
    /// credential store (encrypted).
    /// </summary>
    public enum UserSettingKeys
    {
        [LocalSettingsRegistryMap(Root = RegistryRoot.CurrentUser, Path = @"SOFTWARE\TalleRex\UserSettings", Key = @"TalleRexApi")]
        TalleRexApi,

        [Encrypted]
        [LocalSettingsCredentialMap(Type = CredentialTypeModel.Generic, Target = "SyteraMapDriveClient")]
        TalleRexCredentias,

        [Encrypted]
        [LocalSettingsCredentialMap(Type = CredentialTypeModel.Generic, Target = "SyteraMigrationCredentials")]
        MigrationCredentials,

        [Encrypted]
        [LocalSettingsCredentialMap(Type = CredentialTypeModel.Generic, Target = "SyteraUserJwtToken")]
        UserJwtToken,

        [LocalSettingsRegistryMap(Root = RegistryRoot.CurrentUser, Path = @"SOFTWARE\TalleRex\UserSettings", Key = @"UserDeviceGuid")]
        UserDeviceGuid,

        [LocalSettingsRegistryMap(Root = RegistryRoot.CurrentUser, Path = @"SOFTWARE\TalleRex\UserSettings", Key = @"MappedDrives")]
        MappedDrives,

        [LocalSettingsRegistryMap(Root = RegistryRoot.CurrentUser, Path = @"SOFTWARE\TalleRex\UserSettings", Key = @"MappedDrivesCloudFolders")]
        MappedDrivesCloudFolders,

        [LocalSettingsRegistryMap(Root = RegistryRoot.CurrentUser, Path = @"SOFTWARE\TalleRex\UserSettings", Key = @"TrustedSites")]
        TrustedSites,

        [LocalSettingsRegistryMap(Root = RegistryRoot.CurrentUser, Path = @"SOFTWARE\TalleRex\UserSettings", Key = @"FederatedSearchFolderName")]
        FederatedSearchFolderName
    }
}

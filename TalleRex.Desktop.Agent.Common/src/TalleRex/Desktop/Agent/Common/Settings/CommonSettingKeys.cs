/*
 * Names the keys for the common agent settings as one enum whose members take implicit values,
 * counting up from zero in declaration order.
 */
namespace TalleRex.Desktop.Agent.Common.Settings
{
    /// <summary>
    /// AzureAdMigrationStatus here is the key for the stored migration status setting.
    /// </summary>
    public enum CommonSettingKeys
    {
        /// <summary>
        /// DeviceGuid is 0 and ProfileType is 19, so inserting or reordering members shifts the
        /// value of every later key.
        /// </summary>
        DeviceGuid,
        EmailSignatureEnabled,
        DisableOutlookRoamingSignature,
        EmailSignaturePrefix,
        DriveMappingEnabled,
        RemoteAppEnabled,
        DriveMappingProvider,
        AutomaticallyDetectSettings,
        AzureAdMigrationStatus,
        ComputerGuid,
        AutomaticOutlookSignatureEnabled,
        AutomaticOutlookSignatureDisableRoaming,
        AutomaticOutlookSignaturePrefix,
        DriveMappingProviderWebDavDomains,
        /// <summary>
        /// EntraMigrationStatus is a separate key from AzureAdMigrationStatus, so each has its own
        /// value.
        /// </summary>
        EntraMigrationStatus,
        ExchangeCache,
        ExcludedCloudFoldersProviders,
        MapDrivesEnabled,
        MapiProfileEnabled,
        ProfileType
    }
}

/*
 * Deserializes an Azure Backup vault listing with Newtonsoft.Json: each vault's storage, security
 * and resource-guard state, plus resource guard proxies and the critical operations they cover.
 * Nested security settings are surfaced through JsonIgnore shortcut properties on
 * AzureBackupVaultProperties. AzureBackupVaultConfig pairs those properties with a separately read
 * proxy list, so both travel as one object.
 */
using Newtonsoft.Json;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.DataProtection
{
    /// <summary>Azure Backup Vault inventory for one resource group.</summary>
    public class AzureBackupVaults
    {
        [JsonProperty("value")]
        public AzureBackupVaultItem[] Items { get; set; }
    }

    public class AzureBackupVaultProperties
    {
        [JsonProperty("provisioningState")]
        public string ProvisioningState { get; set; }

        [JsonProperty("storageSettings")]
        public AzureBackupVaultStorageSetting[] StorageSettings { get; set; }

        [JsonProperty("securitySettings")]
        public AzureBackupVaultSecuritySettings SecuritySettings { get; set; }

        /// <summary>
        /// Nullable, so a response without this flag reads as null rather than false, which keeps
        /// "unknown" apart from "not protected".
        /// </summary>
        [JsonProperty("isVaultProtectedByResourceGuard")]
        public bool? IsVaultProtectedByResourceGuard { get; set; }

        /// <summary>
        /// Each shortcut walks the nested settings with ?. and returns null as soon as any level is
        /// missing, so callers need no null checks of their own. JsonIgnore keeps the shortcuts out
        /// of serialized output.
        /// </summary>
        [JsonIgnore]
        public string ImmutabilityState => SecuritySettings?.ImmutabilitySettings?.State;

        [JsonIgnore]
        public string SoftDeleteState => SecuritySettings?.SoftDeleteSettings?.State;

        /// <summary>
        /// Typed double? to match RetentionDurationInDays; it is null when the soft-delete settings
        /// or the duration are absent.
        /// </summary>
        [JsonIgnore]
        public double? SoftDeleteRetentionDays => SecuritySettings?.SoftDeleteSettings?.RetentionDurationInDays;
    }

    public class AzureBackupVaultStorageSetting
    {
        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("datastoreType")]
        public string DatastoreType { get; set; }
    }

    public class AzureBackupVaultSecuritySettings
    {
        [JsonProperty("immutabilitySettings")]
        public AzureBackupVaultImmutabilitySettings ImmutabilitySettings { get; set; }

        [JsonProperty("softDeleteSettings")]
        public AzureBackupVaultSoftDeleteSettings SoftDeleteSettings { get; set; }
    }

    public class AzureBackupVaultImmutabilitySettings
    {
        [JsonProperty("state")]
        public string State { get; set; }
    }

    public class AzureBackupVaultSoftDeleteSettings
    {
        [JsonProperty("state")]
        public string State { get; set; }

        [JsonProperty("retentionDurationInDays")]
        public double? RetentionDurationInDays { get; set; }
    }

    /// <summary>A vault's own properties plus its resource guard proxies, bundled into one payload.</summary>
    public class AzureBackupVaultConfig
    {
        /// <summary>
        /// This bundle has no JsonProperty attributes, so it serializes with its C# property names,
        /// unlike the ARM-mapped types around it.
        /// </summary>
        public AzureBackupVaultProperties Properties { get; set; }

        public AzureBackupResourceGuardProxyItem[] ResourceGuardProxies { get; set; }
    }

    public class AzureBackupResourceGuardProxies
    {
        [JsonProperty("value")]
        public AzureBackupResourceGuardProxyItem[] Items { get; set; }
    }

    public class AzureBackupResourceGuardProxyProperties
    {
        [JsonProperty("resourceGuardResourceId")]
        public string ResourceGuardResourceId { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("resourceGuardOperationDetails")]
        public AzureBackupResourceGuardOperationDetail[] ResourceGuardOperationDetails { get; set; }
    }

    public class AzureBackupResourceGuardOperationDetail
    {
        [JsonProperty("vaultCriticalOperation")]
        public string VaultCriticalOperation { get; set; }

        [JsonProperty("requestResourceType")]
        public string RequestResourceType { get; set; }
    }
}

/*
 * Declares Newtonsoft.Json data shapes for storage-account responses: list envelopes, account and
 * container settings, blob service data-protection settings and lifecycle management policies,
 * plus a request for creating an account. Each JsonProperty attribute binds a property to a
 * camelCase JSON field, so deserialization fills only the fields present in the payload and leaves
 * the rest null. Nullable bools and ints let callers tell an absent setting from an explicit false
 * or zero. The list classes wrap the "value" array, and the management policy nests properties,
 * then policy, then rules. The creation request pairs two plain names with a body that is
 * serialized under its own field names.
 */
using Newtonsoft.Json;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AzureStorageAccounts
{
    /// <summary>
    /// Class for AzureStorageAccounts
    /// </summary>
    public class AzureStorageAccounts
    {
        /// <summary>
        /// Items stays null, not empty, when the payload has no "value" field, so enumerating it
        /// needs a null check first.
        /// </summary>
        [JsonProperty("value")]
        public AzureStorageAccountsItem[] Items { get; set; }
    }
    /// <summary>
    /// Class for AzureStorageAccountNetworkAcls
    /// </summary>
    public class AzureStorageAccountNetworkAcls
    {
        /// <summary>
        /// Kept as the raw service string, and no set of allowed values is enforced here.
        /// </summary>
        [JsonProperty("defaultAction")]
        public string DefaultAction { get; set; }
    }
    /// <summary>
    /// Class for AzureStorageAccountEncryption
    /// </summary>
    public class AzureStorageAccountEncryption
    {
        [JsonProperty("keySource")]
        public string KeySource { get; set; }

        /// <summary>
        /// Null means the field was absent, which is different from an explicit false.
        /// </summary>
        [JsonProperty("requireInfrastructureEncryption")]
        public bool? RequireInfrastructureEncryption { get; set; }
    }
    /// <summary>
    /// Properties strongly typed class for AzureStorageAccountProperties
    /// </summary>
    public class AzureStorageAccountProperties
    {
        [JsonProperty("allowBlobPublicAccess")]
        public bool? AllowBlobPublicAccess { get; set; }

        /// <summary>
        /// Held as the service's text rather than parsed, so any ordering of versions is left to
        /// callers.
        /// </summary>
        [JsonProperty("minimumTlsVersion")]
        public string MinimumTlsVersion { get; set; }

        [JsonProperty("publicNetworkAccess")]
        public string PublicNetworkAccess { get; set; }

        [JsonProperty("supportsHttpsTrafficOnly")]
        public bool? SupportsHttpsTrafficOnly { get; set; }

        [JsonProperty("allowSharedKeyAccess")]
        public bool? AllowSharedKeyAccess { get; set; }

        [JsonProperty("allowCrossTenantReplication")]
        public bool? AllowCrossTenantReplication { get; set; }

        /// <summary>
        /// NetworkAcls and Encryption are nested objects, and either is null when its field is
        /// missing, so reads such as NetworkAcls.DefaultAction need null-conditional access.
        /// </summary>
        [JsonProperty("networkAcls")]
        public AzureStorageAccountNetworkAcls NetworkAcls { get; set; }

        [JsonProperty("encryption")]
        public AzureStorageAccountEncryption Encryption { get; set; }

        [JsonProperty("accessTier")]
        public string AccessTier { get; set; }

        [JsonProperty("isHnsEnabled")]
        public bool? IsHnsEnabled { get; set; }

        /// <summary>
        /// CreationTime is kept as a string, so its original format is preserved and no date
        /// parsing happens during deserialization.
        /// </summary>
        [JsonProperty("creationTime")]
        public string CreationTime { get; set; }

        [JsonProperty("provisioningState")]
        public string ProvisioningState { get; set; }

        [JsonProperty("primaryLocation")]
        public string PrimaryLocation { get; set; }
    }

    /// <summary>
    /// Class for AzureStorageContainers
    /// </summary>
    public class AzureStorageContainers
    {
        /// <summary>
        /// Same envelope pattern as the account list: Items is null when "value" is absent.
        /// </summary>
        [JsonProperty("value")]
        public AzureStorageContainerItem[] Items { get; set; }
    }
    /// <summary>
    /// Properties strongly typed class for AzureStorageContainerProperties
    /// </summary>
    public class AzureStorageContainerProperties
    {
        [JsonProperty("publicAccess")]
        public string PublicAccess { get; set; }

        [JsonProperty("lastModifiedTime")]
        public string LastModifiedTime { get; set; }

        [JsonProperty("hasImmutabilityPolicy")]
        public bool? HasImmutabilityPolicy { get; set; }

        [JsonProperty("hasLegalHold")]
        public bool? HasLegalHold { get; set; }

        [JsonProperty("leaseState")]
        public string LeaseState { get; set; }

        [JsonProperty("leaseStatus")]
        public string LeaseStatus { get; set; }
    }

    /// <summary>
    /// Class for AzureStorageDataProtection
    /// </summary>
    public class AzureStorageDataProtection
    {
        /// <summary>
        /// Has no JsonProperty attributes, so Newtonsoft uses the C# names as they stand; it reuses
        /// the detail type that AzureStorageBlobServiceProperties.Properties holds.
        /// </summary>
        public AzureStorageBlobServicePropertiesDetail BlobService { get; set; }

        /// <summary>
        /// Unlike the nullable fields elsewhere, these two cannot express "unknown": an unset
        /// instance reads as no policy and zero rules.
        /// </summary>
        public bool LifecyclePolicyExists { get; set; }

        public int LifecycleRuleCount { get; set; }
    }
    /// <summary>
    /// Class for AzureStorageBlobServiceProperties
    /// </summary>
    public class AzureStorageBlobServiceProperties
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("properties")]
        public AzureStorageBlobServicePropertiesDetail Properties { get; set; }
    }
    /// <summary>
    /// Class for AzureStorageBlobServicePropertiesDetail
    /// </summary>
    public class AzureStorageBlobServicePropertiesDetail
    {
        [JsonProperty("deleteRetentionPolicy")]
        public AzureStorageRetentionPolicy DeleteRetentionPolicy { get; set; }

        [JsonProperty("containerDeleteRetentionPolicy")]
        public AzureStorageRetentionPolicy ContainerDeleteRetentionPolicy { get; set; }

        [JsonProperty("isVersioningEnabled")]
        public bool? IsVersioningEnabled { get; set; }

        /// <summary>
        /// RestorePolicy reuses the enabled/days retention shape, so only those two fields of the
        /// restore policy are read.
        /// </summary>
        [JsonProperty("restorePolicy")]
        public AzureStorageRetentionPolicy RestorePolicy { get; set; }
    }
    /// <summary>
    /// Class for AzureStorageRetentionPolicy
    /// </summary>
    public class AzureStorageRetentionPolicy
    {
        [JsonProperty("enabled")]
        public bool? Enabled { get; set; }

        /// <summary>
        /// Days stays null when the field is absent, independently of Enabled.
        /// </summary>
        [JsonProperty("days")]
        public int? Days { get; set; }
    }
    /// <summary>
    /// Class for AzureStorageManagementPolicy
    /// </summary>
    public class AzureStorageManagementPolicy
    {
        /// <summary>
        /// Reaching the rules array means walking Properties.Policy.Rules, and any of those three
        /// levels may be null.
        /// </summary>
        [JsonProperty("properties")]
        public AzureStorageManagementPolicyProperties Properties { get; set; }
    }
    /// <summary>
    /// Class for AzureStorageManagementPolicyProperties
    /// </summary>
    public class AzureStorageManagementPolicyProperties
    {
        [JsonProperty("policy")]
        public AzureStorageManagementPolicySchema Policy { get; set; }
    }
    /// <summary>
    /// Class for AzureStorageManagementPolicySchema
    /// </summary>
    public class AzureStorageManagementPolicySchema
    {
        [JsonProperty("rules")]
        public AzureStorageLifecycleRule[] Rules { get; set; }
    }
    /// <summary>
    /// Input/request object for CreateStorageAccount
    /// </summary>
    public class CreateStorageAccountRequest
    {
        /// <summary>
        /// AccountName and ResourceGroupName carry no JsonProperty attributes, while Body's members
        /// do, so only Body has a defined JSON field layout in this file.
        /// </summary>
        public string AccountName { get; set; }

        public string ResourceGroupName { get; set; }

        public CreateStorageAccountRequestBody Body { get; set; }
    }
    /// <summary>
    /// Request body for CreateStorageAccount
    /// </summary>
    public class CreateStorageAccountRequestBody
    {
        /// <summary>
        /// Sku, Kind and Location serialize as "sku", "kind" and "location"; unset members are
        /// written as null by default unless the serializer settings ignore nulls.
        /// </summary>
        [JsonProperty("sku")]
        public CreateStorageAccountRequestSku Sku { get; set; }

        [JsonProperty("kind")]
        public string Kind { get; set; }

        [JsonProperty("location")]
        public string Location { get; set; }
    }
}

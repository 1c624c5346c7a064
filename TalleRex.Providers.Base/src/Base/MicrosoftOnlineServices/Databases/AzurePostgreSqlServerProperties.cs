/*
 * Declares Newtonsoft.Json shapes for database responses: PostgreSQL server properties with
 * network, authentication and encryption sub-objects, firewall rule lists, and Cosmos DB account
 * lists and settings. Each JsonProperty attribute binds a property to a camelCase field, and
 * absent fields leave properties null. The Cosmos DB properties class adds two JsonIgnore getters
 * that read through the backup policy, so callers need not walk it themselves.
 */
using System;
using Newtonsoft.Json;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Compute;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.Databases
{
    /// <summary>
    /// Properties strongly typed class for AzurePostgreSqlServerProperties
    /// </summary>
    public class AzurePostgreSqlServerProperties
    {
        /// <summary>
        /// Server settings stay as raw strings; none is parsed or checked against allowed values
        /// here.
        /// </summary>
        [JsonProperty("administratorLogin")]
        public string AdministratorLogin { get; set; }

        [JsonProperty("version")]
        public string Version { get; set; }

        [JsonProperty("state")]
        public string State { get; set; }

        [JsonProperty("fullyQualifiedDomainName")]
        public string FullyQualifiedDomainName { get; set; }

        [JsonProperty("network")]
        public AzureDbNetwork Network { get; set; }

        [JsonProperty("authConfig")]
        public AzurePostgreSqlAuthConfig AuthConfig { get; set; }

        [JsonProperty("dataEncryption")]
        public AzureDbDataEncryption DataEncryption { get; set; }
    }
    /// <summary>
    /// Class for AzurePostgreSqlAuthConfig
    /// </summary>
    public class AzurePostgreSqlAuthConfig
    {
        /// <summary>
        /// The two authentication modes are separate strings, so each is reported independently,
        /// and either is null when missing.
        /// </summary>
        [JsonProperty("activeDirectoryAuth")]
        public string ActiveDirectoryAuth { get; set; }

        [JsonProperty("passwordAuth")]
        public string PasswordAuth { get; set; }
    }
    /// <summary>
    /// Class for AzureDbNetwork
    /// </summary>
    public class AzureDbNetwork
    {
        [JsonProperty("publicNetworkAccess")]
        public string PublicNetworkAccess { get; set; }
    }
    /// <summary>
    /// Class for AzureDbDataEncryption
    /// </summary>
    public class AzureDbDataEncryption
    {
        [JsonProperty("type")]
        public string Type { get; set; }
    }
    /// <summary>
    /// Class for AzureDbFirewallRules
    /// </summary>
    public class AzureDbFirewallRules
    {
        /// <summary>
        /// Items is null, not empty, when the payload has no "value" field.
        /// </summary>
        [JsonProperty("value")]
        public AzureDbFirewallRuleItem[] Items { get; set; }
    }
    /// <summary>
    /// Properties strongly typed class for AzureDbFirewallRuleProperties
    /// </summary>
    public class AzureDbFirewallRuleProperties
    {
        /// <summary>
        /// Both ends of the range are kept as text; neither is parsed, and no ordering between them
        /// is checked here.
        /// </summary>
        [JsonProperty("startIpAddress")]
        public string StartIpAddress { get; set; }

        [JsonProperty("endIpAddress")]
        public string EndIpAddress { get; set; }
    }

    /// <summary>
    /// Class for AzureCosmosDbAccounts
    /// </summary>
    public class AzureCosmosDbAccounts
    {
        [JsonProperty("value")]
        public AzureCosmosDbAccountItem[] Items { get; set; }
    }
    /// <summary>
    /// Properties strongly typed class for AzureCosmosDbAccountProperties
    /// </summary>
    public class AzureCosmosDbAccountProperties
    {
        [JsonProperty("publicNetworkAccess")]
        public string PublicNetworkAccess { get; set; }

        /// <summary>
        /// Nullable, so an absent field can be told apart from false.
        /// </summary>
        [JsonProperty("disableLocalAuth")]
        public bool? DisableLocalAuth { get; set; }

        [JsonProperty("disableKeyBasedMetadataWriteAccess")]
        public bool? DisableKeyBasedMetadataWriteAccess { get; set; }

        [JsonProperty("isVirtualNetworkFilterEnabled")]
        public bool? IsVirtualNetworkFilterEnabled { get; set; }

        [JsonProperty("minimalTlsVersion")]
        public string MinimalTlsVersion { get; set; }

        [JsonProperty("networkAclBypass")]
        public string NetworkAclBypass { get; set; }

        /// <summary>
        /// IpRules is null, not empty, when the field is missing, and each entry holds one address
        /// or range string.
        /// </summary>
        [JsonProperty("ipRules")]
        public AzureCosmosDbIpRule[] IpRules { get; set; }

        [JsonProperty("backupPolicy")]
        public AzureCosmosDbBackupPolicy BackupPolicy { get; set; }

        /// <summary>
        /// Returns BackupPolicy.Type, or null when the policy is absent; JsonIgnore keeps this
        /// getter and the tier getter out of serialized output.
        /// </summary>
        [JsonIgnore]
        public string BackupType => BackupPolicy?.Type;

        /// <summary>
        /// Reads only the continuous-mode object, so it is null for any policy whose
        /// continuousModeProperties is absent, such as one carrying only periodic settings.
        /// </summary>
        [JsonIgnore]
        public string ContinuousBackupTier => BackupPolicy?.ContinuousModeProperties?.Tier;
    }
    /// <summary>
    /// Class for AzureCosmosDbBackupPolicy
    /// </summary>
    public class AzureCosmosDbBackupPolicy
    {
        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("continuousModeProperties")]
        public AzureCosmosDbContinuousModeProperties ContinuousModeProperties { get; set; }

        /// <summary>
        /// Continuous and periodic settings are separate optional objects, and the policy's Type
        /// string tells which one applies.
        /// </summary>
        [JsonProperty("periodicModeProperties")]
        public AzureCosmosDbPeriodicModeProperties PeriodicModeProperties { get; set; }
    }
    /// <summary>
    /// Class for AzureCosmosDbContinuousModeProperties
    /// </summary>
    public class AzureCosmosDbContinuousModeProperties
    {
        [JsonProperty("tier")]
        public string Tier { get; set; }
    }
    /// <summary>
    /// Class for AzureCosmosDbPeriodicModeProperties
    /// </summary>
    public class AzureCosmosDbPeriodicModeProperties
    {
        /// <summary>
        /// Interval, retention and redundancy are optional, and missing ints stay null rather than
        /// zero.
        /// </summary>
        [JsonProperty("backupIntervalInMinutes")]
        public int? BackupIntervalInMinutes { get; set; }

        [JsonProperty("backupRetentionIntervalInHours")]
        public int? BackupRetentionIntervalInHours { get; set; }

        [JsonProperty("backupStorageRedundancy")]
        public string BackupStorageRedundancy { get; set; }
    }
    /// <summary>
    /// Class for AzureCosmosDbIpRule
    /// </summary>
    public class AzureCosmosDbIpRule
    {
        /// <summary>
        /// A single string holds either an address or a range, unparsed.
        /// </summary>
        [JsonProperty("ipAddressOrRange")]
        public string IpAddressOrRange { get; set; }
    }
}

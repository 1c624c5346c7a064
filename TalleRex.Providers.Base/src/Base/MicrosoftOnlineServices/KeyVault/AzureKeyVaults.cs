/*
 * Maps a JSON list of Azure key vaults onto classes. The "value" array becomes Items, and each
 * AzureKeyVaultItem carries id, name, type and location, with a properties block that nests the
 * SKU, network rules and access policies. JsonProperty attributes bind the camelCase keys, so the
 * C# names can change freely while the JSON names must stay as written.
 */
using Newtonsoft.Json;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.KeyVault
{
    public class AzureKeyVaults
    {
        [JsonProperty("value")]
        public AzureKeyVaultItem[] Items { get; set; }
    }

    public class AzureKeyVaultItem
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("location")]
        public string Location { get; set; }

        [JsonProperty("properties")]
        public AzureKeyVaultProperties Properties { get; set; }
    }

    public class AzureKeyVaultProperties
    {
        [JsonProperty("vaultUri")]
        public string VaultUri { get; set; }

        [JsonProperty("tenantId")]
        public string TenantId { get; set; }

        [JsonProperty("sku")]
        public AzureKeyVaultSku Sku { get; set; }

        /// <summary>
        /// The bool and int settings are nullable, so a setting missing from the response is told
        /// apart from one that is explicitly false or zero. For example, vault JSON without
        /// softDeleteRetentionInDays leaves that property null.
        /// </summary>
        [JsonProperty("enableSoftDelete")]
        public bool? EnableSoftDelete { get; set; }

        [JsonProperty("softDeleteRetentionInDays")]
        public int? SoftDeleteRetentionInDays { get; set; }

        [JsonProperty("enablePurgeProtection")]
        public bool? EnablePurgeProtection { get; set; }

        [JsonProperty("enableRbacAuthorization")]
        public bool? EnableRbacAuthorization { get; set; }

        [JsonProperty("enabledForDeployment")]
        public bool? EnabledForDeployment { get; set; }

        [JsonProperty("enabledForDiskEncryption")]
        public bool? EnabledForDiskEncryption { get; set; }

        [JsonProperty("enabledForTemplateDeployment")]
        public bool? EnabledForTemplateDeployment { get; set; }

        /// <summary>
        /// Kept as a raw string with no enum check, so any value in the JSON is accepted.
        /// </summary>
        [JsonProperty("publicNetworkAccess")]
        public string PublicNetworkAccess { get; set; }

        [JsonProperty("networkAcls")]
        public AzureKeyVaultNetworkAcls NetworkAcls { get; set; }

        /// <summary>
        /// Only tenantId and objectId of each policy are bound; any other keys in a policy entry
        /// are skipped by the deserializer's default handling.
        /// </summary>
        [JsonProperty("accessPolicies")]
        public AzureKeyVaultAccessPolicy[] AccessPolicies { get; set; }
    }

    public class AzureKeyVaultSku
    {
        [JsonProperty("family")]
        public string Family { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }
    }

    public class AzureKeyVaultNetworkAcls
    {
        [JsonProperty("defaultAction")]
        public string DefaultAction { get; set; }

        [JsonProperty("bypass")]
        public string Bypass { get; set; }
    }

    public class AzureKeyVaultAccessPolicy
    {
        [JsonProperty("tenantId")]
        public string TenantId { get; set; }

        [JsonProperty("objectId")]
        public string ObjectId { get; set; }
    }
}

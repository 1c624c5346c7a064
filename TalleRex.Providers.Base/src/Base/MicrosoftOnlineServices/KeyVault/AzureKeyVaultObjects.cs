/*
 * Maps a JSON list of Key Vault objects onto classes: the top-level "value" array becomes Items,
 * and each item nests properties and then attributes. JsonProperty names match the camelCase JSON
 * keys, so renaming a C# property does not change the wire format.
 */
using Newtonsoft.Json;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.KeyVault
{
    public class AzureKeyVaultObjects
    {
        [JsonProperty("value")]
        public AzureKeyVaultObjectItem[] Items { get; set; }
    }

    public class AzureKeyVaultObjectItem
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("properties")]
        public AzureKeyVaultObjectProperties Properties { get; set; }
    }

    public class AzureKeyVaultObjectProperties
    {
        [JsonProperty("contentType")]
        public string ContentType { get; set; }

        [JsonProperty("attributes")]
        public AzureKeyVaultObjectAttributes Attributes { get; set; }
    }

    public class AzureKeyVaultObjectAttributes
    {
        /// <summary>
        /// Every attribute is nullable, so keys absent from the JSON stay null instead of false or
        /// 0. The time fields stay raw numbers, with no DateTime conversion here.
        /// </summary>
        [JsonProperty("enabled")]
        public bool? Enabled { get; set; }

        [JsonProperty("exp")]
        public long? Expires { get; set; }

        [JsonProperty("nbf")]
        public long? NotBefore { get; set; }

        [JsonProperty("created")]
        public long? Created { get; set; }

        [JsonProperty("updated")]
        public long? Updated { get; set; }
    }
}

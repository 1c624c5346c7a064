/*
 * Log Analytics workspace as read from JSON; StringEnumConverter reads the provisioning state and
 * SKU enums from their string names.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using TalleRex.Providers.MicrosoftOnlineServices.AzureRM;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureRM;

namespace TalleRex.Providers.o365.Api.Entities.AzureRestApi.LogAnalytics
{
    public class Workspace
    {
        [JsonProperty("id")]
        public string Id { get; set; }
        [JsonProperty("location")]
        public string LocationName { get; set; }
        [JsonProperty("type")]
        public string Type { get; set; }
        [JsonProperty("name")]
        public string Name { get; set; }
        [JsonProperty("properties")]
        public WorkspaceProperties Properties { get; set; }

        /// <summary>
        /// Not serialized; it is taken from the resource id by position. For
        /// "/subscriptions/S/resourceGroups/RG/providers/..." the split gives "", "subscriptions",
        /// "S", "resourceGroups", "RG", so index 4 is "RG". A null Id gives null, and an Id with
        /// fewer than five segments throws IndexOutOfRangeException.
        /// </summary>
        [JsonIgnore]
        public string ResourceGroup => Id?.Split('/')[4];
    }

    public class WorkspaceProperties
    {
        [JsonProperty("source")]
        public string Source { get; set; }
        [JsonProperty("customerId")]
        public string CustomerId { get; set; }
        [JsonProperty("portalUrl")]
        public string PortalUrl { get; set; }
        [JsonProperty("provisioningState")]
        [JsonConverter(typeof(StringEnumConverter))]
        public EntityStatus ProvisioningState { get; set; }
        [JsonProperty("sku")]
        public WorkspaceSku Sku { get; set; }
        [JsonProperty("retentionInDays")]
        public int RetentionInDays { get; set; }
    }

    public class WorkspaceSku
    {
        [JsonProperty("name")]
        [JsonConverter(typeof(StringEnumConverter))]
        public SkuNameEnum Name { get;set; }
    }
}

/*
 * Binds a plan's name, product, promotion code, publisher and version, all kept as strings from
 * the matching camelCase keys.
 */
using Newtonsoft.Json;
using System;

namespace TalleRex.Providers.o365.Api.Entities.AzureRestApi
{
    public class Plan
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("product")]
        public string Product { get; set; }

        [JsonProperty("promotionCode")]
        public string PromotionCode { get; set; }

        [JsonProperty("publisher")]
        public string Publisher { get; set; }

        /// <summary>
        /// Version stays a string, so no parsing or comparison happens here.
        /// </summary>
        [JsonProperty("version")]
        public string Version { get; set; }
    }
}

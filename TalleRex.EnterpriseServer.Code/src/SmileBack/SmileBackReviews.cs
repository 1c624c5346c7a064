/*
 * Plain data classes that Newtonsoft.Json maps to snake_case JSON: paged review lists, NPS score
 * results, an access token, and a report summary. They hold no logic; they link only by nesting,
 * as a review page holds reviews that each hold a company.
 */
using System;
using Newtonsoft.Json;

namespace TalleRex.EnterpriseServer.Code.SmileBack
{
    public class SmileBackNpsResponses
    {
        [JsonProperty("results")]
        public SmileBackNpsResponse[] Responses { get; set; }
    }

    public class SmileBackNpsResponse
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("score")]
        public double Score { get; set; }
    }

    /// <summary>
    /// Without JsonProperty attributes, Json.NET uses these property names unchanged.
    /// </summary>
    public class SmileBackReportData
    {
        public double Score { get; set; }
        public double RatedPercentage { get; set; }

        public int RatedReviewsCount { get; set; }

        public int TotalReviewsCount { get; set; }
    }

    public class SmileBackReviews
    {
        [JsonProperty("count")]
        public int Count { get; set; }

        /// <summary>
        /// Next and Previous become null when their JSON value is null or absent.
        /// </summary>
        [JsonProperty("next")]
        public string Next { get; set; }

        [JsonProperty("previous")]
        public string Previous { get; set; }

        [JsonProperty("results")]
        public SmileBackReview[] Reviews { get; set; }
    }

    public class SmileBackReview
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("rating")]
        public string Rating { get; set; }

        [JsonProperty("company")]
        public SmileBackCompany Company { get; set; }

        [JsonProperty("last_modified")]
        public DateTimeOffset LastModifiedBy { get; set; }

        /// <summary>
        /// Nullable, so a JSON null here deserializes cleanly, whereas a null for the non-nullable
        /// LastModifiedBy throws.
        /// </summary>
        [JsonProperty("rated_on")]
        public DateTimeOffset? RatedOn { get; set; }
    }

    public class SmileBackCompany
    {
        [JsonProperty("name")]
        public string Name { get; set; }
    }

    public class SmileBackToken
    {
        [JsonProperty("access_token")]
        public string AccessToken { get; set; }
    }
}

/*
 * Holds one advisor recommendation: category, impact, the impacted field and value, short
 * description, metadata and extended properties.
 */
namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAdvisor
{
    // Model based on https://docs.microsoft.com/en-us/rest/api/advisor/recommendations/list-by-subscription
    public class Recommendation
    {
        public string Category { get; set; } = null;
        public string Impact { get; set; } = null;
        public string ImpactedField { get; set; } = null;
        public string ImpactedValue { get; set; } = null;
        public DateTime LastUpdated { get; set; }
        public ShortDescription ShortDescription { get; set; } = null;
        public string PotentialBenefits { get; set; } = null;
        public ResourceMetadata ResourceMetadata { get; set; } = null;
        /// <summary>
        /// Computed, not stored: ImpactedField and ImpactedValue joined with a slash; a null part
        /// becomes empty, so null and vm1 yield /vm1.
        /// </summary>
        public string ResourceName { get { return ImpactedField + "/" + ImpactedValue; } }
        public Dictionary<string,string> ExtendedProperties { get; set; } = null;
    }
}

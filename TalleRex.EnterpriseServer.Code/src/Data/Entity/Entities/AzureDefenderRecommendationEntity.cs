using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of AzureDefenderRecommendation (columns as TalleRex.EnterpriseServer.DataBase's migrations create them).
    /// </summary>
    public partial class AzureDefenderRecommendationEntity
    {
        [Key]
        public string Id { get; set; }
        public string Vendor { get; set; }
        public string RecommendedProgram { get; set; }
        public string RecommendedVendor { get; set; }
        public string RecommendationCategory { get; set; }
        public string SubCategory { get; set; }
        public double SeverityScore { get; set; }
        public bool ActiveAlert { get; set; }
        public string RemediationType { get; set; }
        public string Status { get; set; }
        public double ConfigScoreImpact { get; set; }
        public double ExposureImpact { get; set; }
        public long NonProductivityImpactedAssets { get; set; }

        [global::System.ComponentModel.DataAnnotations.Schema.ForeignKey(nameof(AzureDefenderRecommendationThreatsEntity.RecommendationId))]
        public virtual global::System.Collections.Generic.ICollection<AzureDefenderRecommendationThreatsEntity> AzureDefenderRecommendationThreats { get; set; } = new global::System.Collections.Generic.List<AzureDefenderRecommendationThreatsEntity>();
    }
}

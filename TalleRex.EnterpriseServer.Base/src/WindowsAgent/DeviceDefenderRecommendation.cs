/*
 * Flat record of one recommendation: product and vendor names, recommended version, program and
 * vendor, category, subcategory, status, remediation type, exploit and alert flags, plus counts
 * and scores.
 */
namespace TalleRex.EnterpriseServer.Base.WindowsAgent;

public class DeviceDefenderRecommendation
{
    public string ProductName { get; set; }
    public string RecommendationName { get; set; }
    /// <summary>
    /// Weaknesses, the machine counts and NonProductivityImpactedAssets are longs, while the score
    /// and impact fields are doubles.
    /// </summary>
    public long Weaknesses { get; set; }
    public string RecommendedVersion { get; set; }
    public bool PublicExploit { get; set; }
    public long TotalMachineCount { get; set; }
    public long ExposedMachinesCount { get; set; }
    public string RelatedComponent { get; set; }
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
}

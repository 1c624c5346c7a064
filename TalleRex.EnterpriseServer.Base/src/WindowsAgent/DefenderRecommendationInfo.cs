/*
 * Flat record for one recommendation: machine counts as longs, product and recommendation names,
 * and two double scores.
 */
namespace TalleRex.EnterpriseServer.Base.WindowsAgent;

public class DefenderRecommendationInfo
{
    public long TotalMachineCount { get; set; }
    public long ExposedMachinesCount { get; set; }
    public string ProductName { get; set; }
    public string RecommendationName { get; set; }
    public double ExposureImpact { get; set; }
    public double SeverityScore { get; set; }
}

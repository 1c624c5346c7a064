/*
 * Counts of recommendations and weaknesses, a string exposure level and a nullable criticality
 * level.
 */
namespace TalleRex.EnterpriseServer.Base.WindowsAgent;

public class DeviceDefenderStats
{
    public int RecommendationsCount { get; set; }
    public int WeaknessesCount { get; set; }
    public string ExposureLevel { get; set; }
    public DeviceDefenderCriticalityLevel? CriticalityLevel { get; set; }
}

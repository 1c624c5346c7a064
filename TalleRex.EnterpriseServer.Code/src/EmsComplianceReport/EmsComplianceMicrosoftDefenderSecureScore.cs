/*
 * Carries two secure-score averages as doubles; the Excel data class stores them as strings.
 */
namespace TalleRex.EnterpriseServer.Code.EmsComplianceReport;

public class EmsComplianceMicrosoftDefenderSecureScore
{
    public double ScoreAverage { get; set; }
    public double IdentityScoreAverage { get; set; }
}

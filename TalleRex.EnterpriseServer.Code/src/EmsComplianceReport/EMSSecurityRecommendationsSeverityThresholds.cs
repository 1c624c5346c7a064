/*
 * Holds optional score cut-offs for the High, Medium and Low severity bands. A null value means
 * that cut-off is not set.
 */
namespace TalleRex.EnterpriseServer.Code.EmsComplianceReport
{
    public class EMSSecurityRecommendationsSeverityThresholds
    {
        public double? High { get; set; }
        public double? Medium { get; set; }
        public double? Low { get; set; }
    }
}

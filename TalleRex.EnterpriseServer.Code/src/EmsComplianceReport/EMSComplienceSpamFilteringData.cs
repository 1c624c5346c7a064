/*
 * Carries a single flag telling whether spam filtering is configured.
 */
namespace TalleRex.EnterpriseServer.Code.EmsComplianceReport
{
    public class EMSComplienceSpamFilteringData
    {
        public bool IsConfigured { get; set; }
    }
}

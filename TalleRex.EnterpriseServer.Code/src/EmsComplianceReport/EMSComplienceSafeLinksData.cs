/*
 * Pairs a Safe Links policy name with a flag telling whether that policy is configured.
 */
namespace TalleRex.EnterpriseServer.Code.EmsComplianceReport
{
    public class EMSComplienceSafeLinksData
    {
        public string PolicyName { get; set; }
        public bool IsConfigured { get; set; }
    }
}

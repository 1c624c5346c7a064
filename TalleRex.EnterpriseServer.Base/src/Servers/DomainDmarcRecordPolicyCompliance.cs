/*
 * DMARC policy check result: Compliant 0 (the default), NonCompliant 1, Missing 2.
 */
namespace TalleRex.EnterpriseServer.Base.Servers
{
    public enum DomainDmarcRecordPolicyCompliance
    {
        Compliant,
        NonCompliant,
        Missing
    }
}

/*
 * Kinds of misconfiguration issue, valued 1 to 3; the default zero matches no member.
 */
namespace TalleRex.EnterpriseServer.Base.PBX
{
    public enum PbxMisconfigurationIssueType
    {
        OutboundCallerIdMismatch = 1,
        DidNotInTenant = 2,
        DidNotRoutedHere = 3,
    }
}

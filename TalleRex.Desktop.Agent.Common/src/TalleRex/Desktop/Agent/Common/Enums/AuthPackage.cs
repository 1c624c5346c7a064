/*
 * Authentication choices numbered from 0, so Ntlm is 2 and BasicAuthentication is 5.
 */
namespace TalleRex.Desktop.Agent.Common.Enums
{
    public enum AuthPackage
    {
        NegotiateAuthentication = 0,
        KerberosPasswordAuthentication,
        Ntlm,
        InsertSmartCard,
        AnonymousAuthentication,
        BasicAuthentication
    }
}

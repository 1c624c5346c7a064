/*
 * DNSSEC check state, from Unknown 0 by default to Bogus 4.
 */
namespace TalleRex.EnterpriseServer.Base.DnsServers
{
    public enum DnssecState
    {
        Unknown = 0,
        Unsigned = 1,
        SignedAndValidated = 2,
        SignedNotValidated = 3,
        Bogus = 4
    }
}

/*
 * Domain kind: Domain 0 (the default), then SubDomain, ProviderSubDomain and DomainPointer (3).
 */
namespace TalleRex.EnterpriseServer.Base.Servers
{
    public enum DomainType
    {
        Domain = 0,
        SubDomain,
        ProviderSubDomain,
        DomainPointer
    }
}

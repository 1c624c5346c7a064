/*
 * Domain status: None 0 (the default), Active 1, Pending 2.
 */
namespace TalleRex.EnterpriseServer.Base.Servers
{
    public enum DomainStatus
    {
        None = 0,
        Active,
        Pending
    }
}

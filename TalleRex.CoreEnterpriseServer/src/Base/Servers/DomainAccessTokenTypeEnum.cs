/*
 * Domain token purposes: keep auto-renew (1) or let the domain expire (2).
 */
namespace TalleRex.CoreEnterpriseServer.Base.Servers
{
	public enum DomainAccessTokenTypeEnum
	{
		DomainIsOnAutoRenew = 1,
		NoLongerAutoRenewLetItExpire = 2
	}
}

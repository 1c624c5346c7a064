/*
 * Action a domain access token carries; the values equal the first two of DomainAccessTypeEnum.
 */
namespace TalleRex.EnterpriseServer.Base.Servers;

public enum DomainAccessTokenTypeEnum
{
    DomainIsOnAutoRenew = 1,
    NoLongerAutoRenewLetItExpire = 2,
}

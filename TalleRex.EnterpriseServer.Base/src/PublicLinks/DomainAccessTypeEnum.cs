namespace TalleRex.EnterpriseServer.Base.PublicLinks;

/// <summary>
/// Same names and values, 1 and 2, as DomainAccessTokenTypeEnum.
/// </summary>
public enum DomainAccessTypeEnum
{
    DomainIsOnAutoRenew = 1,
    NoLongerAutoRenewLetItExpire = 2,

    // The customer-level domain expiration letter's links (DomainExpirationTask).
    Summary = 3,
    Billing = 4,
}

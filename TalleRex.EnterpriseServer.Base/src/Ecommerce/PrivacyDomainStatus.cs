namespace TalleRex.EnterpriseServer.Base.Ecommerce
{
    /// <summary>
    /// DomainRegistrarDomains.Privacy as EcommerceDataProvider compares it; the old layer's same query reads
    /// d.Privacy=1 for a domain with privacy ordered. Only the member a caller names.
    /// </summary>
    public enum PrivacyDomainStatus
    {
        Enable = 1
    }
}

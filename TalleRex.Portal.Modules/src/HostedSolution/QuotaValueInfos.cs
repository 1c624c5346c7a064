namespace TalleRex.Portal.HostedSolution
{
    /// <summary>
    /// A row of the organization users screen's Office 365 offer quotas (repO365Offers): an offer's allocation, use and
    /// what is left in this organization (OrganizationUsers.BindO365OffersStats).
    /// </summary>
    public class O365OfferQuotaValueInfo
    {
        public string QuotaName { get; set; }
        public string QuotaDescription { get; set; }
        public int QuotaTypeId { get; set; }
        public int QuotaValue { get; set; }
        public int QuotaUsedValue { get; set; }
        public int QuotaAvailable { get; set; }
    }

    /// <summary>
    /// A row of the screen's service level quotas (dlServiceLevelQuotas): as above, with the use of the space's other
    /// organizations (OrganizationUsers.BindServiceLevelsStats).
    /// </summary>
    public class ServiceLevelQuotaValueInfo : O365OfferQuotaValueInfo
    {
        public int QuotaUsedOthersValue { get; set; }
    }
}

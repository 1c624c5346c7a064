namespace TalleRex.EnterpriseServer.Base.Packages
{
    public class QuotaInfo
    {
        public int QuotaId { get; set; }
        public int GroupId { get; set; }
        public string QuotaName { get; set; }
        public string GroupName { get; set; }
        public string QuotaDescription { get; set; }
        public int QuotaTypeId { get; set; }
    }

    public class HostingPlanQuotaInfo
    {
        public int QuotaId { get; set; }
        public int QuotaValue { get; set; }
    }
}

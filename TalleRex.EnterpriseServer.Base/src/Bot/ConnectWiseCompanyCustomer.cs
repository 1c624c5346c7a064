namespace TalleRex.EnterpriseServer.Base.Bot
{
    /// <summary>
    /// A panel customer matched to a ConnectWise company by identifier or name.
    /// </summary>
    public class ConnectWiseCompanyCustomer
    {
        public int UserId { get; set; }
        public string CompanyName { get; set; }
        public string ConnectWiseCompanyId { get; set; }
    }
}

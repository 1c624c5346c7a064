namespace TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices
{
    /// <summary>
    /// A customer tenant that an Azure application is linked to.
    /// </summary>
    public class AzureApplicationCustomerInfo
    {
        public int ItemId { get; set; }

        public string CustomerName { get; set; }

        /// <summary>
        /// An AzureAppLinkStatus value.
        /// </summary>
        public int Status { get; set; }

        public bool AdminConsented { get; set; }
    }
}

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Models
{
    /// <summary>
    /// The ConnectWise opportunity raised for a mailbox that needs a licence (TalleRex.EnterpriseServer.Code's
    /// Office365LicensesController.SetMailboxLicenseOpportunityAsync); empty in test mode.
    /// </summary>
    public class MailboxLicenseOpportunityInfo
    {
        public int OpportunityId { get; set; }
        public string SalesRep { get; set; }
        public string Status { get; set; }
    }
}

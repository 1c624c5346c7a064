namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    public partial class HostingPlansEntity
    {
        // Whether the plan is an add-on plan (MicrosoftOnlineServicesController.O365Offers lists the offers add-on plans grant).
        public bool? IsAddon { get; set; }
    }
}

namespace TalleRex.Portal.ExchangeOnline.DistributionGroups.UserControls {
    
    
    /// <summary>
    /// EoEmailAddressesList, Auto-generated class.
    /// </summary>
    public partial class EoEmailAddressesList {
        
        protected global::System.Web.UI.WebControls.Label lblAddEmail;
        
        protected global::System.Web.UI.WebControls.Localize locAccount;
        
        protected global::TalleRex.Portal.ExchangeServer.UserControls.EmailAddress email;
        
        protected global::System.Web.UI.WebControls.CustomValidator valEmailAddress;
        
        protected global::TalleRex.Portal.SkinControls.SimpleButton btnAddEmail;
        
        protected CollapsiblePanel secExistingAddresses;
        
        protected global::System.Web.UI.WebControls.Panel ExistingAddresses;
        
        protected global::TalleRex.Portal.SkinControls.SimpleButton btnSetAsPrimary;
        
        protected global::TalleRex.Portal.SkinControls.SimpleButton btnDeleteAddresses;
        
        protected global::System.Web.UI.WebControls.GridView gvEmails;
        
        protected global::System.Web.UI.WebControls.Localize locTotal;
        
        protected global::System.Web.UI.WebControls.Label lblTotal;
    }
}

namespace TalleRex.Portal.ExchangeOnline.DistributionGroups {
    
    
    /// <summary>
    /// ExchangeOnlineDistributionListCreate, Auto-generated class.
    /// </summary>
    public partial class ExchangeOnlineDistributionListCreate {
        
        protected EnableAsyncTasksSupport asyncTasks;
        
        protected global::System.Web.UI.WebControls.Image Image1;
        
        protected global::System.Web.UI.WebControls.Localize locTitle;
        
        protected global::TalleRex.Portal.UserControls.SimpleMessageBox messageBox;
        
        protected global::System.Web.UI.WebControls.Localize locDisplayName;
        
        protected global::System.Web.UI.WebControls.TextBox txtDisplayName;
        
        protected global::System.Web.UI.WebControls.RequiredFieldValidator valRequireDisplayName;
        
        protected global::System.Web.UI.WebControls.Localize locAccount;
        
        protected global::TalleRex.Portal.ExchangeServer.UserControls.EmailAddress email;
        
        protected global::System.Web.UI.WebControls.Localize Localize1;
        
        protected global::TalleRex.Portal.ExchangeOnline.UserControls.ExchangeOnlineAccountSelector eoManager;
        
        protected global::System.Web.UI.WebControls.CustomValidator valManager;
        
        protected global::TalleRex.Portal.SkinControls.SimpleButton btnCreate;
        
        protected global::System.Web.UI.WebControls.ValidationSummary ValidationSummary1;
    }
}

namespace TalleRex.Portal.ExchangeOnline.DistributionGroups {
    
    
    /// <summary>
    /// ExchangeOnlineDistributionGroups, Auto-generated class.
    /// </summary>
    public partial class ExchangeOnlineDistributionGroups {
        
        protected EnableAsyncTasksSupport asyncTasks;
        
        protected global::TalleRex.Portal.UserControls.SimpleMessageBox messageBox;
        
        protected global::TalleRex.Portal.SkinControls.CynedexDataTable Table;
        
        protected global::System.Web.UI.WebControls.Localize Localize1;
        
        protected global::TalleRex.Portal.SkinControls.BootstrapDropDownList FilterColumn;
        
        protected global::TalleRex.Portal.SkinControls.SimpleButton btnCreateList;
        
        protected global::TalleRex.Portal.ExchangeOnline.UserControls.DistributionListsImport btnDistributionListsImport;
        
        protected global::System.Web.UI.WebControls.HiddenField EditUrlValue;
    }
}

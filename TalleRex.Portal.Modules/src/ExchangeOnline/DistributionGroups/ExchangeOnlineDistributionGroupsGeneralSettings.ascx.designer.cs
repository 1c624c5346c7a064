namespace TalleRex.Portal.ExchangeOnline.DistributionGroups {
    
    
    /// <summary>
    /// ExchangeOnlineDistributionGroupsGeneralSettings, Auto-generated class.
    /// </summary>
    public partial class ExchangeOnlineDistributionGroupsGeneralSettings {
        
        protected EnableAsyncTasksSupport asyncTasks;
        
        protected global::TalleRex.Portal.UserControls.JQueryLockScreenMessage lockScreenMessage;
        
        protected global::System.Web.UI.WebControls.Image Image1;
        
        protected global::System.Web.UI.WebControls.Localize locTitle;
        
        protected global::System.Web.UI.WebControls.Literal litDisplayName;
        
        protected global::TalleRex.Portal.ExchangeOnline.DistributionGroups.UserControls.EoDistributionListTabs tabs;
        
        protected global::TalleRex.Portal.UserControls.SimpleMessageBox messageBox;
        
        protected global::System.Web.UI.WebControls.Localize locDisplayName;
        
        protected global::System.Web.UI.WebControls.TextBox txtDisplayName;
        
        protected global::System.Web.UI.WebControls.RequiredFieldValidator valRequireDisplayName;
        
        protected global::TalleRex.Portal.SkinControls.SimpleCheckBox chkHideAddressBook;
        
        protected global::System.Web.UI.WebControls.Localize locManager;
        
        protected global::TalleRex.Portal.ExchangeOnline.UserControls.ExchangeOnlineAccountSelector eoManager;
        
        protected global::System.Web.UI.WebControls.CustomValidator valManager;
        
        protected global::System.Web.UI.WebControls.Localize locMembers;
        
        protected global::TalleRex.Portal.ExchangeOnline.UserControls.ExchangeOnlineAccountList Members;
        
        protected global::System.Web.UI.WebControls.Localize locNotes;
        
        protected global::System.Web.UI.WebControls.TextBox txtNotes;
        
        protected ItemButtonPanel buttonPanel;
        
        protected global::System.Web.UI.WebControls.ValidationSummary ValidationSummary1;
    }
}

namespace TalleRex.Portal.ExchangeOnline
{
    public partial class ExchangeOnlineMailboxFeatures
    {
        protected EnableAsyncTasksSupport asyncTasks;
        protected global::System.Web.UI.WebControls.Image Image1;
        protected global::System.Web.UI.WebControls.Localize locTitle;
        protected global::System.Web.UI.WebControls.Literal litDisplayName;
        protected global::System.Web.UI.WebControls.Image imgVipUser;
        protected global::System.Web.UI.WebControls.Label litServiceLevel;
        protected global::TalleRex.Portal.ExchangeOnline.UserControls.ExchangeOnlineMailboxTabs tabs;
        protected global::TalleRex.Portal.UserControls.SimpleMessageBox messageBox;
        protected global::System.Web.UI.UpdatePanel FeaturesUpdatePanels;
        protected global::System.Web.UI.WebControls.Panel FeaturesPanel;
        protected global::System.Web.UI.WebControls.Label lblHideFromAdressBook;
        protected global::TalleRex.Portal.SkinControls.SimpleCheckBox chkHideFromAdressBook;
        protected global::System.Web.UI.WebControls.Label lblEnabledForwarding;
        protected global::TalleRex.Portal.SkinControls.SimpleCheckBox chkEnabledForwarding;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl ForwardSettingsPanel;
        protected global::System.Web.UI.WebControls.Localize locForwardTo;
        protected global::TalleRex.Portal.ExchangeOnline.UserControls.ExchangeOnlineAccountSelector eoForwarding;
        protected global::TalleRex.Portal.SkinControls.SimpleCheckBox chkDoNotDeleteOnForward;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl emailSecurityRow;
        protected global::System.Web.UI.WebControls.Label lblEmailSecurity;
        protected global::TalleRex.Portal.SkinControls.SimpleCheckBox cbEmailSecurity;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl dailyJournalEmailRow;
        protected global::System.Web.UI.WebControls.Label lblDailyJournalEmail;
        protected global::TalleRex.Portal.SkinControls.SimpleCheckBox cbDailyJournalEmail;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl rowEmailProtectionReportFrequency;
        protected global::System.Web.UI.WebControls.Label locEmailProtectionReportFrequency;
        protected global::TalleRex.Portal.SkinControls.BootstrapDropDownList ddlEmailProtectionReportFrequency;
        protected global::System.Web.UI.WebControls.Localize locMailboxType;
        protected global::System.Web.UI.WebControls.Literal litMailboxType;
        protected global::System.Web.UI.WebControls.LinkButton btnChangeMailboxTypePopup;
        protected global::System.Web.UI.WebControls.Label lblRoleAssignmentPolicy;
        protected global::TalleRex.Portal.SkinControls.BootstrapDropDownList ddlRoleAssignmentPolicy;
        protected global::System.Web.UI.WebControls.Label lblRetentionPolicy;
        protected global::TalleRex.Portal.SkinControls.BootstrapDropDownList ddlRetentionPolicy;
        protected global::System.Web.UI.WebControls.Label lblAddressBookPolicy;
        protected global::TalleRex.Portal.SkinControls.BootstrapDropDownList ddlAddressBookPolicy;
        protected global::System.Web.UI.WebControls.Label lblEmailSignature;
        protected global::TalleRex.Portal.SkinControls.BootstrapDropDownList ddlEmailSignatures;
        protected global::TalleRex.Portal.ExchangeOnline.UserControls.ExchangeOnlineUm umPolicySelector;
        protected global::TalleRex.Portal.ExchangeOnline.UserControls.ExchangeOnlineToggle toOwa;
        protected global::TalleRex.Portal.ExchangeOnline.UserControls.ExchangeOnlineToggle toImap;
        protected global::TalleRex.Portal.ExchangeOnline.UserControls.ExchangeOnlineToggle toPop;
        protected global::TalleRex.Portal.ExchangeOnline.UserControls.ExchangeOnlineToggle toMapi;
        protected global::TalleRex.Portal.ExchangeOnline.UserControls.ExchangeOnlineToggle toLitigationHold;
        protected global::TalleRex.Portal.ExchangeOnline.UserControls.ExchangeOnlineToggle toArchiving;
        protected global::System.Web.UI.WebControls.Panel MainPanel;
        protected global::System.Web.UI.WebControls.Label lblMobileDevices;
        protected global::System.Web.UI.WebControls.LinkButton lnkActiveSync;
        protected global::System.Web.UI.WebControls.LinkButton lnkOwaForDevice;
        protected global::System.Web.UI.WebControls.Panel ChangeMailboxTypePanel;
        protected global::System.Web.UI.WebControls.Localize locConvertMailboxHeader;
        protected global::System.Web.UI.WebControls.Literal litConvertMailbox;
        protected global::TalleRex.Portal.ExchangeOnline.UserControls.ExchangeOnlineMailboxTypeSelector selMailboxType;
        protected global::TalleRex.Portal.SkinControls.SimpleButton btnConvertMailbox;
        protected global::TalleRex.Portal.SkinControls.SimpleButton btnConvertMailboxCancel;
        protected global::AjaxControlToolkit.ModalPopupExtender ChangeMailboxTypeModal;
        protected ItemButtonPanel buttonPanel;
    }
}

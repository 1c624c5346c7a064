namespace TalleRex.Portal.Mailchimp
{
    public partial class SettingsMailchimpPolicy
    {
        protected global::TalleRex.Portal.UserControls.JQueryLockScreenMessage lockScreenMessage;
        protected global::System.Web.UI.UpdatePanel MailChimpPolicyPanel;
        protected global::TalleRex.Portal.UserControls.SimpleMessageBox wspMessageBox;
        protected CollapsiblePanel secPanelSettings;
        protected global::System.Web.UI.WebControls.Panel PanelSettingsPanel;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl tblSettings;
        protected global::System.Web.UI.WebControls.Localize locApiKey;
        protected global::TalleRex.Portal.UserControls.PasswordControl txtApiKey;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator reqApiUserName;
        protected global::System.Web.UI.WebControls.Localize locMembersList1;
        protected global::TalleRex.Portal.SkinControls.SimpleCheckBox chkUseMemberList1;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divMailList1;
        protected global::System.Web.UI.WebControls.TextBox txtMembersListId1;
        protected global::System.Web.UI.WebControls.TextBox txtMembersListName1;
        protected global::System.Web.UI.WebControls.Localize locMembersList2;
        protected global::TalleRex.Portal.SkinControls.SimpleCheckBox chkUseMemberList2;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divMailList2;
        protected global::System.Web.UI.WebControls.TextBox txtMembersListId2;
        protected global::System.Web.UI.WebControls.TextBox txtMembersListName2;
        protected global::System.Web.UI.WebControls.Localize locMembersList3;
        protected global::TalleRex.Portal.SkinControls.SimpleCheckBox chkUseMemberList3;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divMailList3;
        protected global::System.Web.UI.WebControls.TextBox txtMembersListId3;
        protected global::System.Web.UI.WebControls.TextBox txtMembersListName3;
    }
}

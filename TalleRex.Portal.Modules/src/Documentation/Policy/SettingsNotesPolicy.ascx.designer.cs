namespace TalleRex.Portal.Documentation.Policy
{
    public partial class SettingsNotesPolicy
    {
        protected global::TalleRex.Portal.UserControls.SimpleMessageBox messageBox;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl Settings;
        protected global::System.Web.UI.WebControls.Label lblEnableNotes;
        protected global::TalleRex.Portal.SkinControls.SimpleCheckBox chkEnableNotes;
    }
}

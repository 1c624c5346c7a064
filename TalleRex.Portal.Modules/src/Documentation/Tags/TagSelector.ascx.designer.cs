namespace TalleRex.Portal.Documentation.Tags
{
    public partial class TagSelector
    {
        protected global::TalleRex.Portal.UserControls.SimpleMessageBox messageBox;
        protected global::System.Web.UI.UpdatePanel tagSelectorUpdatePanel;
        protected global::TalleRex.Portal.Documentation.Tags.TagSelectorField tagSelectorField;
    }
}

namespace TalleRex.Portal.Documentation.Tags
{
    public partial class TagSelectorField
    {
        protected global::System.Web.UI.UpdatePanel TagItemModelsUpdatePanel;
        protected global::System.Web.UI.WebControls.ListBox ddlTagItemModels;
    }
}

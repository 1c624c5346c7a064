namespace TalleRex.Portal.UserControls
{
    public partial class O365OfferResourceGroupsEditor
    {
        protected global::TalleRex.Portal.UserControls.CollapsiblePanel colGroupsPanel;
        protected global::System.Web.UI.WebControls.Panel GroupsPanel;
        protected global::System.Web.UI.WebControls.Repeater repGroups;
    }
}

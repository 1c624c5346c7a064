namespace TalleRex.Portal
{
    public partial class TalleRexModuleBase
    {
        /// <summary>
        /// For modules that draw their own heading: hides the page's module title ("lblModuleTitle", the label
        /// ModuleTitleName fills).
        /// </summary>
        protected void HideModuleHeader()
        {
            var label = Page == null ? null : Utils.FindControlRecursive(Page, "lblModuleTitle");
            if (label != null)
                label.Visible = false;
        }
    }
}

namespace TalleRex.Portal.VPS2016.UserControls
{
    public partial class VmActions
    {
        protected global::TalleRex.Portal.SkinControls.BootstrapDropDownList ddlVmActions;
        protected global::TalleRex.Portal.SkinControls.SimpleButton btnApply;
    }
}

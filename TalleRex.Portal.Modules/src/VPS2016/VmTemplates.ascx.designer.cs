namespace TalleRex.Portal.VPS2016
{
    public partial class VmTemplates
    {
        protected global::TalleRex.Portal.UserControls.SimpleMessageBox messageBox;
        protected global::TalleRex.Portal.SkinControls.CynedexDataTable tableVmTemplates;
        protected global::TalleRex.Portal.SkinControls.SimpleButton btnAdd;
    }
}

namespace TalleRex.Portal
{
    public partial class ServerMachinesDropDownList
    {
        protected global::System.Web.UI.UpdatePanel ServerMachinesUpdatePanel;

        protected global::TalleRex.Portal.ServerMachineField ServerMachineField;
    }
}

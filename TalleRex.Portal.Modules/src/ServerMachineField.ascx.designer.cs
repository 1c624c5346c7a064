namespace TalleRex.Portal
{
    public partial class ServerMachineField
    {
        protected global::System.Web.UI.UpdatePanel ServerMachinesMainUpdatePanel;

        protected global::System.Web.UI.WebControls.ListBox ddlServerMachines;

        protected global::System.Web.UI.WebControls.RequiredFieldValidator listServersMachinsRequiredFieldValidator;

        protected global::System.Web.UI.WebControls.HiddenField hidError;
    }
}

namespace TalleRex.Portal.ExchangeServer.UserControls
{
    public partial class StateSelector
    {
        protected global::TalleRex.Portal.SkinControls.BootstrapDropDownList ddlStates;
        protected global::System.Web.UI.WebControls.TextBox txtState;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator valReqState;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator valReqStateDropDown;
    }
}

namespace TalleRex.Portal.ExchangeServer.UserControls
{
    public partial class LocationSelector
    {
        protected global::TalleRex.Portal.SkinControls.BootstrapDropDownList ddlLocation;
    }
}

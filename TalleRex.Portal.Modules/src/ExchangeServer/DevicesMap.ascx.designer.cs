namespace TalleRex.Portal.ExchangeServer
{
    public partial class DevicesMap
    {
        protected global::TalleRex.Portal.ExchangeServer.UserControls.GeoLocationViewer geolocation;
    }
}

namespace TalleRex.Portal.ExchangeServer
{
    public partial class DevicesSettings : TalleRexModuleBase
    {
    }
}

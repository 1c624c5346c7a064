/*
 * Two item limits, both 300, fixed as compile-time constants.
 */
namespace TalleRex.CoreEnterpriseServer.Base.ExchangeServer
{
    public class ExchangeSettings
    {
        public const int BadItemLimit = 300;
        public const int LargeItemLimit = 300;
    }
}

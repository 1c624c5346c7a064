/*
 * Two compile-time limits of 300 each. Because they are constants, their values are copied into
 * the code that uses them.
 */
namespace TalleRex.EnterpriseServer.Base.ExchangeServer
{
    public class ExchangeSettings
    {
        public const int BadItemLimit = 300;
        public const int LargeItemLimit = 300;
    }
}

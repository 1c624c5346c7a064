/*
 * Holds two feed addresses, a main one and a second one, as public string constants.
 */
namespace TalleRex.EnterpriseServer.Base.Common
{
    public class WebPlatformInstaller
    {
        public const string MAIN_FEED_URL = "https://go.microsoft.com/?linkid=9842185";
        public const string ZOO_FEED =
            "http://www.helicontech.com"
            + "/zoo/feed-wsp21.xml";
    }
}

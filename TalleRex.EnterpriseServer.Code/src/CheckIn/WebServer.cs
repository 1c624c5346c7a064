/*
 * Exposes one shared base URL as a writable static field, not a constant.
 */
namespace TalleRex.EnterpriseServer.Code.CheckIn
{
    public static class WebServer
    {
        public static string URL = "https://controlpanel.provider.example";
    }
}

/*
 * URL and key pair, accepted by IServiceManager.SetupApiKey.
 */
namespace TalleRex.Desktop.Agent.Common.Model
{
    public class ApiKeyModel
    {
        public string Url { get; set; }
        public string Key { get; set; }
    }
}

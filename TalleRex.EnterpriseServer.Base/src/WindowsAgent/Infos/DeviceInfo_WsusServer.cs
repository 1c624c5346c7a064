/*
 * Whether a WSUS server is configured, and its URL as text.
 */
namespace TalleRex.EnterpriseServer.Base.WindowsAgent.Infos
{
    public class DeviceInfo_WsusServer : DeviceInfo_Data
    {
        public bool IsWsusServerUsed { get; set; }

        public string WsusServerUrl { get; set; }
    }
}

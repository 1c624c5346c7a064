/*
 * Records whether a WSUS server is used and its URL, and compares that URL with a given one.
 */
namespace TalleRex.CoreEnterpriseServer.Base.WindowsAgent.DevicesReport
{
    public class DeviceReportWsusServer
    {
        public bool IsWsusServerUsed { get; set; }
        public string WsusServerUrl { get; set; }

        /// <summary>
        /// Returns "No" when no server is used, a not-installed message for a null or empty
        /// argument, "Yes" for a case-insensitive match, and null otherwise. For example, stored
        /// "Wsus01" against "wsus01" gives "Yes".
        /// </summary>
        public string GetWsusServerInfo(string wsusServerUrl)
        {
            if (!this.IsWsusServerUsed)
            {
                return "No";
            }

            if (string.IsNullOrEmpty(wsusServerUrl))
            {
                return "Wsus server isn't installed.";
            }

            if (wsusServerUrl.ToLower() == this.WsusServerUrl.ToLower())
            {
                return "Yes";
            }

            return null;
        }
    }
}

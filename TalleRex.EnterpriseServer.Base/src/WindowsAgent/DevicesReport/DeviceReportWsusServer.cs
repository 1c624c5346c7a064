/*
 * Holds whether WSUS is used and the expected server URL; GetWsusServerInfo compares a given URL
 * against that expected one, ignoring case.
 */
namespace TalleRex.EnterpriseServer.Base.WindowsAgent.DevicesReport
{
	public class DeviceReportWsusServer
	{
		public bool IsWsusServerUsed { get; set; }

		public string WsusServerUrl { get; set; }

		public string GetWsusServerInfo(string wsusServerUrl)
		{
			if (!IsWsusServerUsed)
			{
				return "No";
			}

			if (string.IsNullOrEmpty(wsusServerUrl))
			{
				return "Wsus server isn't installed.";
			}

			// A URL that differs returns null, not "No".
			return wsusServerUrl.ToLower() == WsusServerUrl.ToLower() ? "Yes" : null;
		}
	}
}

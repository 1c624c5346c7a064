/*
 * Holds the display name of one logged-on account for the users list.
 */
namespace TalleRex.EnterpriseServer.Base.WindowsAgent.DevicesReport
{
    public class DeviceReportUserInfo
    {
        public string AccountDisplayName { get; set; }
    }
}

/*
 * One user entry, holding only the account's display name.
 */
namespace TalleRex.CoreEnterpriseServer.Base.WindowsAgent.DevicesReport
{
    public class DeviceReportUserInfo
    {
        public string AccountDisplayName { get; set; }
    }
}

/*
 * Wraps the list of logged-on users, which starts empty so entries can be added without a null
 * check.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace TalleRex.EnterpriseServer.Base.WindowsAgent.DevicesReport
{
    public class DeviceReportUsers
    {
        public DeviceReportUsers()
        {
            UsersInfo = new List<DeviceReportUserInfo>();
        }

        [DisplayName("Logged Users")]
        public List<DeviceReportUserInfo> UsersInfo { get; set; }
    }
}

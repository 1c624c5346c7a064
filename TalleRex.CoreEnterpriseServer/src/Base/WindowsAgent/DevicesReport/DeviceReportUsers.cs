/*
 * Holds user entries under the "Logged Users" label, starting as an empty list so a fresh instance
 * never has it null.
 */
using System.Collections.Generic;

namespace TalleRex.CoreEnterpriseServer.Base.WindowsAgent.DevicesReport
{
    public class DeviceReportUsers
    {
        public DeviceReportUsers()
        {
           this.UsersInfo = new List<DeviceReportUserInfo>();
        }

        [System.ComponentModel.DisplayName("Logged Users")]
        public List<DeviceReportUserInfo> UsersInfo { get; set; }
    }
}

/*
 * Records one application update's outcome: id, name, whether a reboot is needed, an offset-aware
 * date, and status and error details as plain strings.
 */
using System;

namespace TalleRex.EnterpriseServer.Base.WindowsAgent.Infos
{
    public class DeviceInfo_AppUpdateInfo
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public bool RebootRequired { get; set; }
        public DateTimeOffset UpdateDate { get; set; }
        public string Status { get; set; }
        public string ErrorCode { get; set; }
        public string Error { get; set; }
    }
}

/*
 * Describes one Windows update. LastDeploymentChangeTime is a non-nullable DateTime, so a missing
 * value reads as DateTime.MinValue.
 */
using System;

namespace TalleRex.EnterpriseServer.Base.WindowsAgent.DevicesReport
{
    public class DeviceReportUpdate
    {
        public string Title { get; set; }
        public string Description { get; set; }
        public string UpdateType { get; set; }
        public bool IsOptional { get; set; }
        public DateTime LastDeploymentChangeTime { get; set; }
    }
}

/*
 * A single Windows update: title, description, type text, optional flag and its last deployment
 * change time.
 */
using System;

namespace TalleRex.EnterpriseServer.Base.WindowsAgent.Infos
{
    public class DeviceInfo_Update
    {
        public string Title { get; set; }

        public string Description { get; set; }

        public string UpdateType { get; set; }

        public bool IsOptional { get; set; }

        public DateTime LastDeploymentChangeTime { get; set; }
    }
}

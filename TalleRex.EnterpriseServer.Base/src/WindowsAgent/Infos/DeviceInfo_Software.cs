/*
 * Installed apps in a list created empty, plus AppUpdates, which starts null. ToString serializes
 * only Apps, so AppUpdates, Log and timing never reach that string.
 */
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.WindowsAgent.Infos
{
    public class DeviceInfo_Software : DeviceInfo_Data
    {
        public DeviceInfo_Software()
        {
            this.Apps = new List<DeviceInfo_App>();
        }

        public List<DeviceInfo_App> Apps { get; set; }
        public List<DeviceInfo_AppUpdateInfo> AppUpdates { get; set; }

        public override string ToString() => ToString(Apps.ConvertAll(l => (object)l));
    }
}

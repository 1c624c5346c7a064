/*
 * Sorts a device's updates into ten category lists plus failed ones, and keeps the last update
 * date. It has no ToString override, so the inherited one serializes every list, Log and timing
 * together.
 */
using System;
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.WindowsAgent.Infos
{
    public class DeviceInfo_Updates : DeviceInfo_Data
    {
        /// <summary>
        /// Creating every list empty lets collectors add items without null checks; the date starts
        /// null until it is set.
        /// </summary>
        public DeviceInfo_Updates()
        {
            this.CriticalUpdates = new List<DeviceInfo_Update>();
            this.DefinitionUpdates = new List<DeviceInfo_Update>();
            this.Drivers = new List<DeviceInfo_Update>();
            this.FeaturePacks = new List<DeviceInfo_Update>();
            this.SecurityUpdates = new List<DeviceInfo_Update>();
            this.ServicePacks = new List<DeviceInfo_Update>();
            this.Tools = new List<DeviceInfo_Update>();
            this.UpdateRollups = new List<DeviceInfo_Update>();
            this.Updates = new List<DeviceInfo_Update>();
            this.FailedUpdates = new List<DeviceInfo_Update>();
            this.DateOfLastWindowsUpdate = null;
        }

        public List<DeviceInfo_Update> CriticalUpdates { get; set; }
        public List<DeviceInfo_Update> DefinitionUpdates { get; set; }
        public List<DeviceInfo_Update> Drivers { get; set; }
        public List<DeviceInfo_Update> FeaturePacks { get; set; }
        public List<DeviceInfo_Update> SecurityUpdates { get; set; }
        public List<DeviceInfo_Update> ServicePacks { get; set; }
        public List<DeviceInfo_Update> Tools { get; set; }
        public List<DeviceInfo_Update> UpdateRollups { get; set; }
        public List<DeviceInfo_Update> Updates { get; set; }
        public List<DeviceInfo_Update> FailedUpdates { get; set; }
        public DateTime? DateOfLastWindowsUpdate { get; set; }

    }
}

using System;
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.Servers
{
    /// <summary>
    /// Devices info linked to Peer IP Address of the Location
    /// </summary>
    public class LocationsIPAddressesDeviceInfo
    {
        public string ExternalIP { get; set; }
        public string InternalIP { get; set; }
        public string DeviceName { get; set; }
        /// <summary>
        /// Null means no heartbeat has been recorded.
        /// </summary>
        public DateTime? LastHeartbeat { get; set; }
        public bool IsDeleted { get; set; }
        /// <summary>
        /// Stored separately from AssociatedDevices.Count; this class does not keep the two in
        /// step.
        /// </summary>
        public int NumberOfDevices { get; set; }
        public List<string> AssociatedDevices { get; set; }
        public int CommentId { get; set; }
        public string Comments { get; set; }

        /// <summary>
        /// Starts the list empty so callers can add without a null check.
        /// </summary>
        public LocationsIPAddressesDeviceInfo()
        {
            AssociatedDevices = new List<string>();
        }
    }
}

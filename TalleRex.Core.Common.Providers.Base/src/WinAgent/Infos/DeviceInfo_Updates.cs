/*
 * Available updates grouped into nine categories, each a list of DeviceInfo_Update. There is no
 * ToString override, so the base JSON covers every list plus TimeTaken_Seconds.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using TalleRex.Core.Common.Attributes;
using TalleRex.Core.Common.Helpers;

namespace TalleRex.Core.Common.Providers.Base.WinAgent.Infos
{
    [AutoDataContract]
    public class DeviceInfo_Updates : DeviceInfo_Data
    {
        [DataMember]
        public List<DeviceInfo_Update> CriticalUpdates { get; set; }

        [DataMember]
        public List<DeviceInfo_Update> DefinitionUpdates { get; set; }

        [DataMember]
        public List<DeviceInfo_Update> Drivers { get; set; }

        [DataMember]
        public List<DeviceInfo_Update> FeaturePacks { get; set; }

        [DataMember]
        public List<DeviceInfo_Update> SecurityUpdates { get; set; }

        [DataMember]
        public List<DeviceInfo_Update> ServicePacks { get; set; }

        [DataMember]
        public List<DeviceInfo_Update> Tools { get; set; }

        [DataMember]
        public List<DeviceInfo_Update> UpdateRollups { get; set; }

        [DataMember]
        public List<DeviceInfo_Update> Updates { get; set; }

        /// <summary>
        /// Creating all nine lists up front lets callers Add without null checks, and an empty
        /// category serializes as [] rather than null; a device with only two security updates
        /// yields SecurityUpdates with two entries and eight empty arrays.
        /// </summary>
        public DeviceInfo_Updates()
        {
            CriticalUpdates = new List<DeviceInfo_Update>();
            DefinitionUpdates = new List<DeviceInfo_Update>();
            Drivers = new List<DeviceInfo_Update>();
            FeaturePacks = new List<DeviceInfo_Update>();
            SecurityUpdates = new List<DeviceInfo_Update>();
            ServicePacks = new List<DeviceInfo_Update>();
            Tools = new List<DeviceInfo_Update>();
            UpdateRollups = new List<DeviceInfo_Update>();
            Updates = new List<DeviceInfo_Update>();
        }
    }
}

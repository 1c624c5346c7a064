/*
 * Describes the motherboard as a DeviceInfo_Data subclass of ten string members; ToString gives
 * JSON of them plus TimeTaken_Seconds.
 */
using System;
using System.Runtime.Serialization;
using TalleRex.Providers.WinAgent.Infos;

namespace TalleRex.Providers.WinAgent.Infos
{
    [AutoDataContract]
    [DataContract]
    public class DeviceInfo_Motherboard : DeviceInfo_Data
    {
        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Caption { get; set; }

        [DataMember]
        public string Description { get; set; }

        /// <summary>
        /// A raw string, so no date format or parsing is applied, and an absent value simply stays
        /// null.
        /// </summary>
        [DataMember]
        public string InstallDate { get; set; }

        [DataMember]
        public string Manufacturer { get; set; }

        [DataMember]
        public string Model { get; set; }

        [DataMember]
        public string Product { get; set; }

        [DataMember]
        public string Status { get; set; }

        [DataMember]
        public string Version { get; set; }

        [DataMember]
        public string SerialNumber { get; set; }
    }
}

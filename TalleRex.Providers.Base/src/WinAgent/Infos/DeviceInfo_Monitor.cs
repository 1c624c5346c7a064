/*
 * Describes a display as a DeviceInfo_Data subclass; its JSON ToString covers these members plus
 * TimeTaken_Seconds.
 */
using System.Runtime.Serialization;
using TalleRex.Providers.WinAgent.Infos;

namespace TalleRex.Providers.WinAgent.Infos
{
    [AutoDataContract]
    [DataContract]
    public class DeviceInfo_Monitor : DeviceInfo_Data
    {
        [DataMember]
        public string Caption { get; set; }

        [DataMember]
        public string Description { get; set; }

        [DataMember]
        public string DeviceID { get; set; }

        [DataMember]
        public string MonitorManufacturer { get; set; }

        [DataMember]
        public string Name { get; set; }

        /// <summary>
        /// Height and width are plain ints with no range check; unset values stay 0.
        /// </summary>
        [DataMember]
        public int ScreenHeight { get; set; }

        [DataMember]
        public int ScreenWidth { get; set; }

        [DataMember]
        public string VideoAdapterName { get; set; }
    }
}

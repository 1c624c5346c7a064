/*
 * Describes a processor as a DeviceInfo_Data subclass; ToString gives JSON of these members and
 * TimeTaken_Seconds.
 */
using System.Runtime.Serialization;
using TalleRex.Providers.WinAgent.Infos;

namespace TalleRex.Providers.WinAgent.Infos
{
    [AutoDataContract]
    [DataContract]
    public class DeviceInfo_CPU : DeviceInfo_Data
    {
        [DataMember]
        public string Caption { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public int NumberOfCores { get; set; }

        [DataMember]
        public string ProcessorId { get; set; }

        [DataMember]
        public int Revision { get; set; }

        [DataMember]
        public string Status { get; set; }

        [DataMember]
        public string Family { get; set; }

        /// <summary>
        /// Stored as a string rather than a number, so neither unit nor range is checked.
        /// </summary>
        [DataMember]
        public string MaxClockSpeed { get; set; }
    }
}

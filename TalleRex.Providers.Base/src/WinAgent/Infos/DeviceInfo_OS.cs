/*
 * Describes the operating system as a DeviceInfo_Data subclass of ten string members; ToString
 * emits them as JSON together with TimeTaken_Seconds.
 */
using System;
using System.Runtime.Serialization;
using TalleRex.Providers.WinAgent.Infos;

namespace TalleRex.Providers.WinAgent.Infos
{
    [AutoDataContract]
    [DataContract]
    public class DeviceInfo_OS : DeviceInfo_Data
    {
        [DataMember]
        public string Caption { get; set; }

        [DataMember]
        public string MachineName { get; set; }

        /// <summary>
        /// Build number, version and install date are strings, so ordering them compares text, not
        /// numbers: ordinally "9" sorts after "10".
        /// </summary>
        [DataMember]
        public string BuildNumber { get; set; }

        [DataMember]
        public string Architecture { get; set; }

        [DataMember]
        public string WindowsDirectory { get; set; }

        [DataMember]
        public string Version { get; set; }

        [DataMember]
        public string ServicePack { get; set; }

        [DataMember]
        public string SerialNumber { get; set; }

        [DataMember]
        public string InstallDate { get; set; }

        [DataMember]
        public string WindowsActivationStatus { get; set; }
    }
}

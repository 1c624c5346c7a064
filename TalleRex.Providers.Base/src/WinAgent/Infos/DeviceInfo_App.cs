/*
 * Describes one installed application as a data contract of eight string members. It does not
 * derive from DeviceInfo_Data, so it has no TimeTaken_Seconds field.
 */
using System;
using System.Runtime.Serialization;

namespace TalleRex.Providers.WinAgent.Infos
{
    [DataContract]
    [AutoDataContract]
    public class DeviceInfo_App
    {
        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Caption { get; set; }

        [DataMember]
        public string Description { get; set; }

        [DataMember]
        public string Version { get; set; }

        [DataMember]
        public string Vendor { get; set; }

        [DataMember]
        public string ProductID { get; set; }

        [DataMember]
        public string InstallDate { get; set; }

        /// <summary>
        /// A second install date kept beside InstallDate; both are raw strings, so no date format
        /// is enforced.
        /// </summary>
        [DataMember]
        public string InstallDate2 { get; set; }
    }
    
}

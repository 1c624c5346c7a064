using System.Runtime.Serialization;

namespace TalleRex.EnterpriseServer.Base.WindowsAgent.Infos
{
    /// <summary>
    /// The device's TPM as the agent reports it; the device report shows the same fields
    /// (DeviceReportTpm), and nullable flags keep "not reported" apart from false.
    /// </summary>
    [AutoDataContract]
    [DataContract]
    public class DeviceInfo_Tpm : DeviceInfo_Data
    {
        [DataMember]
        public bool? TpmPresent { get; set; }

        [DataMember]
        public bool? TpmReady { get; set; }

        [DataMember]
        public bool? TpmEnabled { get; set; }

        [DataMember]
        public bool? TpmActivated { get; set; }

        [DataMember]
        public string ManufacturerIdTxt { get; set; }

        [DataMember]
        public string ManufacturerVersion { get; set; }

        [DataMember]
        public string ManufacturerVersionFull20 { get; set; }
    }
}

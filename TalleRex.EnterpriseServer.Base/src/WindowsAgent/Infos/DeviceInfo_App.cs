// The enterprise server's copy of the agent inventory class of the same name in TalleRex.Providers.Base
// (TalleRex.Providers.WinAgent.Infos), as the other DeviceInfo_* classes of this folder are.
using System;
using System.Runtime.Serialization;

namespace TalleRex.EnterpriseServer.Base.WindowsAgent.Infos
{
    [DataContract]
    [AutoDataContract]
    public class DeviceInfo_App
    {
        /// <summary>
        /// Name of the agent setting (WinAgentSettingsKey.Name) that installs this app, when the agent
        /// manages it (TalleRex.Desktop.Agent.Common.Service sets it; empty for other apps).
        /// </summary>
        [DataMember]
        public string WinAgentSettingsKey { get; set; }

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

        [DataMember]
        public string InstallDate2 { get; set; }
    }
    
}

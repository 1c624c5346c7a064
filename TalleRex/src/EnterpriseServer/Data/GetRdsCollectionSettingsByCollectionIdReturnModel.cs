using System;
using System.CodeDom.Compiler;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace TalleRex.EnterpriseServer.Data
{
    // GetRdsCollectionSettingsByCollectionId
    [GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0"), DataContract]
    public class GetRdsCollectionSettingsByCollectionIdReturnModel
    {
        [DataMember(Order = 1, IsRequired = true)]
        public int ID { get; set; }
        [DataMember(Order = 2, IsRequired = true)]
        public int RdsCollectionID { get; set; }
        [DataMember(Order = 3, IsRequired = false)]
        public Int32? DisconnectedSessionLimitMin { get; set; }
        [DataMember(Order = 4, IsRequired = false)]
        public Int32? ActiveSessionLimitMin { get; set; }
        [DataMember(Order = 5, IsRequired = false)]
        public Int32? IdleSessionLimitMin { get; set; }
        [DataMember(Order = 6, IsRequired = true)]
        public string BrokenConnectionAction { get; set; }
        [DataMember(Order = 7, IsRequired = false)]
        public Boolean? AutomaticReconnectionEnabled { get; set; }
        [DataMember(Order = 8, IsRequired = false)]
        public Boolean? TemporaryFoldersDeletedOnExit { get; set; }
        [DataMember(Order = 9, IsRequired = false)]
        public Boolean? TemporaryFoldersPerSession { get; set; }
        [DataMember(Order = 10, IsRequired = true)]
        public string ClientDeviceRedirectionOptions { get; set; }
        [DataMember(Order = 11, IsRequired = false)]
        public Boolean? ClientPrinterRedirected { get; set; }
        [DataMember(Order = 12, IsRequired = false)]
        public Boolean? ClientPrinterAsDefault { get; set; }
        [DataMember(Order = 13, IsRequired = false)]
        public Boolean? RDEasyPrintDriverEnabled { get; set; }
        [DataMember(Order = 14, IsRequired = false)]
        public Int32? MaxRedirectedMonitors { get; set; }
    }
}

using System;
using System.CodeDom.Compiler;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace TalleRex.EnterpriseServer.Data
{
    // GetRdsCollectionCustomSettingsByCollectionId
    [GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0"), DataContract]
    public class GetRdsCollectionCustomSettingsByCollectionIdReturnModel
    {
        [DataMember(Order = 1, IsRequired = false)]
        public Int32? ID { get; set; }
        [DataMember(Order = 2, IsRequired = true)]
        public int RdpSettingId { get; set; }
        [DataMember(Order = 3, IsRequired = true)]
        public int RdpSettingCode { get; set; }
        [DataMember(Order = 4, IsRequired = true)]
        public string RdpSettingType { get; set; }
        [DataMember(Order = 5, IsRequired = false)]
        public Int32? RdsCollectionID { get; set; }
        [DataMember(Order = 6, IsRequired = true)]
        public string RdpSettingName { get; set; }
        [DataMember(Order = 7, IsRequired = true)]
        public string Value { get; set; }
        [DataMember(Order = 8, IsRequired = true)]
        public string RdpSettingDefaultValue { get; set; }
        [DataMember(Order = 9, IsRequired = true)]
        public bool RdpSettingHideSetting { get; set; }
    }
}

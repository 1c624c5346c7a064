using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace TalleRex.EnterpriseServer.Data
{
    // GetRdpSettings
    [GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0"), DataContract]
    public class GetRdpSettingsReturnModel
    {
        [DataMember(Order = 1, IsRequired = true)]
        public int ID { get; set; }
        [DataMember(Order = 2, IsRequired = true)]
        public int Code { get; set; }
        [DataMember(Order = 3, IsRequired = true)]
        public string Type { get; set; }
        [DataMember(Order = 4, IsRequired = true)]
        public string Name { get; set; }
        [DataMember(Order = 5, IsRequired = true)]
        public string DefaultValue { get; set; }
        [DataMember(Order = 6, IsRequired = true)]
        public bool HideSetting { get; set; }
    }
}

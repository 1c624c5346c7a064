using System;
using System.CodeDom.Compiler;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace TalleRex.EnterpriseServer.Data
{
    // GetPendingSslForWebsite
    [GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0"), DataContract]
    public class GetPendingSslForWebsiteReturnModel
    {
        [DataMember(Order = 1, IsRequired = true)]
        public int ID { get; set; }
        [DataMember(Order = 2, IsRequired = true)]
        public int UserID { get; set; }
        [DataMember(Order = 3, IsRequired = true)]
        public int SiteID { get; set; }
        [DataMember(Order = 4, IsRequired = true)]
        public string Hostname { get; set; }
        [DataMember(Order = 5, IsRequired = true)]
        public string CSR { get; set; }
        [DataMember(Order = 6, IsRequired = true)]
        public string Certificate { get; set; }
        [DataMember(Order = 7, IsRequired = true)]
        public string Hash { get; set; }
        [DataMember(Order = 8, IsRequired = false)]
        public Boolean? Installed { get; set; }
    }
}

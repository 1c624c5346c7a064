using System;
using System.CodeDom.Compiler;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace TalleRex.EnterpriseServer.Data
{
    // GetRdsCertificateByServiceId
    [GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0"), DataContract]
    public class GetRdsCertificateByServiceIdReturnModel
    {
        [DataMember(Order = 1, IsRequired = true)]
        public int ID { get; set; }
        [DataMember(Order = 2, IsRequired = true)]
        public int ServiceId { get; set; }
        [DataMember(Order = 3, IsRequired = true)]
        public string Content { get; set; }
        [DataMember(Order = 4, IsRequired = true)]
        public string Hash { get; set; }
        [DataMember(Order = 5, IsRequired = true)]
        public string FileName { get; set; }
        [DataMember(Order = 6, IsRequired = false)]
        public DateTime? ValidFrom { get; set; }
        [DataMember(Order = 7, IsRequired = false)]
        public DateTime? ExpiryDate { get; set; }
    }
}

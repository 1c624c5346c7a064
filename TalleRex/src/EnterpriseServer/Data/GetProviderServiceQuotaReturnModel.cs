using System;
using System.CodeDom.Compiler;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace TalleRex.EnterpriseServer.Data
{
    // GetProviderServiceQuota
    [GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0"), DataContract]
    public class GetProviderServiceQuotaReturnModel
    {
        [DataMember(Order = 1, IsRequired = true)]
        public int QuotaID { get; set; }
        [DataMember(Order = 2, IsRequired = true)]
        public int GroupID { get; set; }
        [DataMember(Order = 3, IsRequired = true)]
        public string QuotaName { get; set; }
        [DataMember(Order = 4, IsRequired = true)]
        public string QuotaDescription { get; set; }
        [DataMember(Order = 5, IsRequired = true)]
        public int QuotaTypeID { get; set; }
        [DataMember(Order = 6, IsRequired = false)]
        public Boolean? ServiceQuota { get; set; }
    }
}

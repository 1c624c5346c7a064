using System.CodeDom.Compiler;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace TalleRex.EnterpriseServer.Data
{
    // GetQuotas
    [GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0"), DataContract]
    public class GetQuotasReturnModel
    {
        [DataMember(Order = 1, IsRequired = true)]
        public int GroupID { get; set; }
        [DataMember(Order = 2, IsRequired = true)]
        public int QuotaID { get; set; }
        [DataMember(Order = 3, IsRequired = true)]
        public string QuotaName { get; set; }
        [DataMember(Order = 4, IsRequired = true)]
        public string GroupName { get; set; }
        [DataMember(Order = 5, IsRequired = true)]
        public string QuotaDescription { get; set; }
        [DataMember(Order = 6, IsRequired = true)]
        public int QuotaTypeID { get; set; }
    }
}

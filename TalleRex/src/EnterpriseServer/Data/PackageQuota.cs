using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;
using System.CodeDom.Compiler;
using System.Runtime.Serialization;

namespace TalleRex.EnterpriseServer.Data
{
    [DataContract]
    [GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
    public class PackageQuota
    {
        [DataMember(Order = 1, IsRequired = true)]
        [Required()]
        [Key()]
        [Display(Name="Package ID")]
        public int PackageId { get; set; }

        [DataMember(Order = 2, IsRequired = true)]
        [Required()]
        [Key()]
        [Display(Name="Quota ID")]
        public int QuotaId { get; set; }

        [DataMember(Order = 3, IsRequired = true)]
        [Required()]
        [Display(Name="Quota value")]
        public int QuotaValue { get; set; }

        [JsonIgnore]
        public virtual Package Package { get; set; }

        [JsonIgnore]
        public virtual Quota Quota { get; set; }
    }
}

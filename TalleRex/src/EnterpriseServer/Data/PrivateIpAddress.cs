using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;
using System.CodeDom.Compiler;
using System.Runtime.Serialization;

namespace TalleRex.EnterpriseServer.Data
{
    [DataContract]
    [GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
    public class PrivateIpAddress
    {
        [DataMember(Order = 1, IsRequired = true)]
        [Required()]
        [Key()]
        [Display(Name="Private address ID")]
        public int PrivateAddressId { get; set; }

        [DataMember(Order = 2, IsRequired = true)]
        [Required()]
        [Display(Name="Item ID")]
        public int ItemId { get; set; }

        [DataMember(Order = 3, IsRequired = true)]
        [Required()]
        [StringLength(15)]
        [MaxLength(15)]
        [Display(Name="Ipa ddress")]
        public string IpAddress { get; set; }

        [DataMember(Order = 4, IsRequired = true)]
        [Required()]
        [Display(Name="Is primary")]
        public bool IsPrimary { get; set; }

        [JsonIgnore]
        public virtual ServiceItem ServiceItem { get; set; }
    }
}

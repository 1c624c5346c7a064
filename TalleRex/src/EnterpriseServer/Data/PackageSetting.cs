using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;
using System.CodeDom.Compiler;
using System.Runtime.Serialization;

namespace TalleRex.EnterpriseServer.Data
{
    [DataContract]
    [GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
    public class PackageSetting
    {
        [DataMember(Order = 1, IsRequired = true)]
        [Required()]
        [Key()]
        [Display(Name="Package ID")]
        public int PackageId { get; set; }

        [DataMember(Order = 2, IsRequired = true)]
        [Required()]
        [Key()]
        [StringLength(50)]
        [MaxLength(50)]
        [Display(Name="Settings name")]
        public string SettingsName { get; set; }

        [DataMember(Order = 3, IsRequired = true)]
        [Required()]
        [Key()]
        [StringLength(50)]
        [MaxLength(50)]
        [Display(Name="Property name")]
        public string PropertyName { get; set; }

        [DataMember(Order = 4, IsRequired = false)]
        [MaxLength()]
        [Display(Name="Property value")]
        public string PropertyValue { get; set; }
    }
}

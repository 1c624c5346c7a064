using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace TalleRex.EnterpriseServer.Data
{
    /// <summary>
    /// ServiceDefaultProperty
    /// </summary>
    [DataContract]
    [System.CodeDom.Compiler.GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
    public class ServiceDefaultProperty
    {
        [DataMember(Order=1, IsRequired=true)]
        [Required]
        [Key]
        [Display(Name="Provider ID")]
        public int ProviderId { get; set; } // ProviderID (Primary key)

        [DataMember(Order=2, IsRequired=true)]
        [Required]
        [MaxLength(50)]
        [StringLength(50)]
        [Key]
        [Display(Name="Property name")]
        public string PropertyName { get; set; } // PropertyName (Primary key)

        [DataMember(Order=3, IsRequired=false)]
        [MaxLength(1000)]
        [StringLength(1000)]
        [Display(Name="Property value")]
        public string PropertyValue { get; set; } // PropertyValue
        
        [JsonIgnore]
        public virtual Provider Provider { get; set; }
    }

}

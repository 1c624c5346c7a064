using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace TalleRex.EnterpriseServer.Data
{
    /// <summary>
    /// SenderBasedRoutingDomain
    /// </summary>
    [DataContract]
    [System.CodeDom.Compiler.GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
    public class SenderBasedRoutingDomain
    {
        [DataMember(Order=1, IsRequired=true)]
        [Required]
        [Key]
        [Display(Name="Id")]
        public int Id { get; set; } // ID (Primary key)

        [DataMember(Order=2, IsRequired=true)]
        [Required]
        [Display(Name="Domain ID")]
        public int DomainId { get; set; } // DomainID

        [DataMember(Order=3, IsRequired=true)]
        [Required]
        [Display(Name="Route ID")]
        public int RouteId { get; set; } // RouteID
        
        [JsonIgnore]
        public virtual Domain Domain { get; set; }
        
        [JsonIgnore]
        public virtual EmailSecurityRoute EmailSecurityRoute { get; set; }
    }

}

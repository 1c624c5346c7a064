using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data;
using System.Runtime.Serialization;
using TalleRex.EnterpriseServer.Data.Interfaces;
using Newtonsoft.Json;
using EntityState = Microsoft.EntityFrameworkCore.EntityState;

namespace TalleRex.EnterpriseServer.Data
{
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

[DataContract]
[System.CodeDom.Compiler.GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
public class VirtualService
{
    [DataMember(Order = 1, IsRequired = true)]
    [Required]
    [Key]
    [Display(Name = "Virtual service ID")]
    public int VirtualServiceId { get; set; }

    [DataMember(Order = 2, IsRequired = true)]
    [Required]
    [Display(Name = "Server ID")]
    public int ServerId { get; set; }

    [DataMember(Order = 3, IsRequired = true)]
    [Required]
    [Display(Name = "Service ID")]
    public int ServiceId { get; set; }

    [JsonIgnore]
    public virtual Server Server { get; set; }

    [JsonIgnore]
    public virtual Service Service { get; set; }
}

}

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
public class UserSetting
{
    [DataMember(Order = 1, IsRequired = true)]
    [Required]
    [Key]
    [Display(Name = "User ID")]
    public int UserId { get; set; }

    [DataMember(Order = 2, IsRequired = true)]
    [StringLength(50)]
    [Required]
    [Key]
    [MaxLength(50)]
    [Display(Name = "Settings name")]
    public string SettingsName { get; set; }

    [DataMember(Order = 3, IsRequired = true)]
    [StringLength(50)]
    [Required]
    [Key]
    [MaxLength(50)]
    [Display(Name = "Property name")]
    public string PropertyName { get; set; }

    [DataMember(Order = 4, IsRequired = false)]
    [Display(Name = "Property value")]
    [MaxLength]
    public string PropertyValue { get; set; }

    [JsonIgnore]
    public virtual User User { get; set; }
}

}

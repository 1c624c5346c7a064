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
public class WebDavPortalUsersSetting
{
    [DataMember(Order = 1, IsRequired = true)]
    [Required]
    [Key]
    [Display(Name = "Id")]
    public int Id { get; set; }

    [DataMember(Order = 2, IsRequired = true)]
    [Required]
    [Display(Name = "Account ID")]
    public int AccountId { get; set; }

    [DataMember(Order = 3, IsRequired = false)]
    [Display(Name = "Settings")]
    public string Settings { get; set; }

    [JsonIgnore]
    public virtual ExchangeAccount ExchangeAccount { get; set; }
}

}

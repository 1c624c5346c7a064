using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data;
using System.Runtime.Serialization;
using TalleRex.EnterpriseServer.Data.Interfaces;
using Newtonsoft.Json;
using EntityState = Microsoft.EntityFrameworkCore.EntityState;

namespace TalleRex.EnterpriseServer.Data
{
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

[DataContract]
[System.CodeDom.Compiler.GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
public class WebDavAccessToken
{
    [DataMember(Order = 1, IsRequired = true)]
    [Required]
    [Key]
    [Display(Name = "Id")]
    public int Id { get; set; }

    [DataMember(Order = 2, IsRequired = true)]
    [Required]
    [Display(Name = "File path")]
    public string FilePath { get; set; }

    [DataMember(Order = 3, IsRequired = true)]
    [Required]
    [Display(Name = "Auth data")]
    public string AuthData { get; set; }

    [DataMember(Order = 4, IsRequired = true)]
    [Required]
    [Display(Name = "Access token")]
    public Guid AccessToken { get; set; }

    [DataMember(Order = 5, IsRequired = true)]
    [Required]
    [Display(Name = "Expiration date")]
    public DateTime ExpirationDate { get; set; }

    [DataMember(Order = 6, IsRequired = true)]
    [Required]
    [Display(Name = "Account ID")]
    public int AccountId { get; set; }

    [DataMember(Order = 7, IsRequired = true)]
    [Required]
    [Display(Name = "Item ID")]
    public int ItemId { get; set; }

    [JsonIgnore]
    public virtual ExchangeAccount ExchangeAccount { get; set; }
}

}

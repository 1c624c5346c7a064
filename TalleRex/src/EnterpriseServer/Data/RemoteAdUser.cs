using System.CodeDom.Compiler;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace TalleRex.EnterpriseServer.Data
{
	[GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
	[DataContract]
	public class RemoteAdUser
	{
		[DataMember(Order = 1, IsRequired = true)] [Required] [Key][Display(Name = "Id")] public int Id { get; set; } 
		[DataMember(Order = 2, IsRequired = true)] [Required] [Display(Name = "Device ID")]  public int DeviceId { get; set; } 
		[DataMember(Order = 3, IsRequired = false)] [MaxLength(500)] [StringLength(500)] [Display(Name = "Display name")]  public string DisplayName { get; set; } 
		[DataMember(Order = 4, IsRequired = true)] [Required] [MaxLength(500)] [StringLength(500)] [Display(Name = "User principal name")]  public string UserPrincipalName { get; set; } 
		[DataMember(Order = 5, IsRequired = false)] [Display(Name = "Is imported")]  public bool? IsImported { get; set; } 
		[DataMember(Order = 6, IsRequired = false)] [Display(Name = "Mapped account ID")]  public int? MappedAccountId { get; set; } 
		[DataMember(Order = 7, IsRequired = true)] [Required] [Display(Name = "Info")]  public string Info { get; set; } 
		[JsonIgnore]public virtual Device Device { get; set; } 
		[JsonIgnore]public virtual ExchangeAccount ExchangeAccount { get; set; } 
	}
}

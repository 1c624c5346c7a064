using System.CodeDom.Compiler;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace TalleRex.EnterpriseServer.Data
{
	[GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
	[DataContract]
	public class RemoteAdUsersDecrypted
	{
		[DataMember(Order = 1, IsRequired = true)] [Required] [Key][Display(Name = "Id")] public int Id { get; set; } 
		[DataMember(Order = 2, IsRequired = true)] [Required] [Key][Display(Name = "Device ID")] public int DeviceId { get; set; } 
		[DataMember(Order = 3, IsRequired = false)] [Display(Name = "Display name")]  public string DisplayName { get; set; } 
		[DataMember(Order = 4, IsRequired = false)] [Display(Name = "User principal name")]  public string UserPrincipalName { get; set; } 
		[DataMember(Order = 5, IsRequired = false)] [Display(Name = "Mapped account ID")]  public int? MappedAccountId { get; set; } 
		[DataMember(Order = 6, IsRequired = false)] [Display(Name = "Is imported")]  public bool? IsImported { get; set; } 
		[DataMember(Order = 7, IsRequired = false)] [Display(Name = "Info")]  public string Info { get; set; } 
	}
}

using System;
using System.CodeDom.Compiler;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace TalleRex.EnterpriseServer.Data
{
	[GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
	[DataContract]
	public class RdsServerApplication
	{
		[DataMember(Order = 1, IsRequired = true)] [Required] [Key][Display(Name = "Id")] public int Id { get; set; } 
		[DataMember(Order = 2, IsRequired = true)] [Required] [Display(Name = "Server ID")]  public int ServerId { get; set; } 
		[DataMember(Order = 3, IsRequired = true)] [Required] [Display(Name = "Package ID")]  public int PackageId { get; set; } 
		[DataMember(Order = 4, IsRequired = false)] [MaxLength(128)] [StringLength(128)] [Display(Name = "Version")]  public string Version { get; set; } 
		[JsonIgnore]public virtual ChocoSourcePackage ChocoSourcePackage { get; set; } 
		[JsonIgnore]public virtual RdsServer RdsServer { get; set; } 
	}
}

using System;
using System.CodeDom.Compiler;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace TalleRex.EnterpriseServer.Data
{
	[GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
	[DataContract]
	public class RdsMessage
	{
		[DataMember(Order = 1, IsRequired = true)] [Required] [Key][Display(Name = "Id")] public int Id { get; set; } 
		[DataMember(Order = 2, IsRequired = true)] [Required] [Display(Name = "Rds collection ID")]  public int RdsCollectionId { get; set; } 
		[DataMember(Order = 3, IsRequired = true)] [Required] [MaxLength] [Display(Name = "Message text")]  public string MessageText { get; set; } 
		[DataMember(Order = 4, IsRequired = true)] [Required] [MaxLength(250)] [StringLength(250)] [DataType(DataType.Text)] [Display(Name = "Username")]  public string Username { get; set; } 
		[DataMember(Order = 5, IsRequired = true)] [Required] [Display(Name = "Date")]  public System.DateTime Date { get; set; } 
	}
}

using System.CodeDom.Compiler;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace TalleRex.EnterpriseServer.Data
{
	[GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
	[DataContract]
	public class ScheduleParameter
	{
		[DataMember(Order = 1, IsRequired = true)] [Required] [Key][Display(Name = "Schedule ID")] public int ScheduleId { get; set; } 
		[DataMember(Order = 2, IsRequired = true)] [Required] [MaxLength(100)] [StringLength(100)] [Key][Display(Name = "Parameter ID")] public string ParameterId { get; set; } 
		[DataMember(Order = 3, IsRequired = false)] [Display(Name = "Parameter value")]  public string ParameterValue { get; set; } 
		[JsonIgnore]public virtual Schedule Schedule { get; set; } 
	}
}

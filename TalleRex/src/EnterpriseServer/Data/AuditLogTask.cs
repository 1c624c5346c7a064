#pragma warning disable
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using System.CodeDom.Compiler;

namespace TalleRex.EnterpriseServer.Data {
	[DataContract()]
	[GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
	public partial class AuditLogTask {
		[DataMember(Order = 1, IsRequired = true)]
		[Required]
		[MaxLength(100), StringLength(100)]
		[Key]
		[Display(Name="Source name")]
		public string SourceName { get; set; } // SourceName (Primary key) (varchar(100), not null)
		[DataMember(Order = 2, IsRequired = true)]
		[Required]
		[MaxLength(100), StringLength(100)]
		[Key]
		[Display(Name="Task name")]
		public string TaskName { get; set; } // TaskName (Primary key) (varchar(100), not null)
		[DataMember(Order = 3, IsRequired = false)]
		[MaxLength(100), StringLength(100)]
		[Display(Name="Task description")]
		public string TaskDescription { get; set; } // TaskDescription (varchar(100), null)
	}

}
// </auto-generated>

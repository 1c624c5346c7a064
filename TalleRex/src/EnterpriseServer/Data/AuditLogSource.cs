#pragma warning disable
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using System.CodeDom.Compiler;

namespace TalleRex.EnterpriseServer.Data {
	[DataContract()]
	[GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
	public partial class AuditLogSource {
		[DataMember(Order = 1, IsRequired = true)]
		[Required]
		[MaxLength(100), StringLength(100)]
		[Key]
		[Display(Name="Source name")]
		public string SourceName { get; set; } // SourceName (Primary key) (varchar(100), not null)
	}

}
// </auto-generated>

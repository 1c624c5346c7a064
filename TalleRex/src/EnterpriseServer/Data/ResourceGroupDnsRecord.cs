using System.CodeDom.Compiler;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace TalleRex.EnterpriseServer.Data
{
	[GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
	[DataContract]
	public class ResourceGroupDnsRecord
	{
        public ResourceGroupDnsRecord()
        {
            RecordOrder = 1;
        }

		[DataMember(Order = 1, IsRequired = true)] [Required] [Key][Display(Name = "Record ID")] public int RecordId { get; set; } 
		[DataMember(Order = 2, IsRequired = true)] [Required] [Display(Name = "Record order")]  public int RecordOrder { get; set; } 
		[DataMember(Order = 3, IsRequired = true)] [Required] [Display(Name = "Group ID")]  public int GroupId { get; set; } 
		[DataMember(Order = 4, IsRequired = true)] [Required] [MaxLength(50)] [StringLength(50)] [Display(Name = "Record type")]  public string RecordType { get; set; } 
		[DataMember(Order = 5, IsRequired = true)] [Required] [MaxLength(50)] [StringLength(50)] [Display(Name = "Record name")]  public string RecordName { get; set; } 
		[DataMember(Order = 6, IsRequired = true)] [Required] [MaxLength(200)] [StringLength(200)] [Display(Name = "Record data")]  public string RecordData { get; set; } 
		[DataMember(Order = 7, IsRequired = false)] [Display(Name = "Mxp riority")]  public int? MxPriority { get; set; } 
		[JsonIgnore]public virtual ResourceGroup ResourceGroup { get; set; } 
	}

}

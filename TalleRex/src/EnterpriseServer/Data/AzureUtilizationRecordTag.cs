namespace TalleRex.EnterpriseServer.Data
{
    using System.ComponentModel.DataAnnotations;
    using System.Runtime.Serialization;
    using Newtonsoft.Json;

    [DataContract]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("EF.Reverse.POCO.Generator", "2.28.0.0")]
    public class AzureUtilizationRecordTag
    {
        [DataMember(Order = 1, IsRequired = true)]
        [Required]
        [Display(Name = "Utilization record ID")]
        [Key]
        public long UtilizationRecordId { get; set; } // Utilization_record_id (Primary key)

        [DataMember(Order = 2, IsRequired = true)]
        [Required]
        [MaxLength(50)]
        [StringLength(50)]
        [Display(Name = "Name")]
        [Key]
        public string Name { get; set; } // Name (Primary key) (length: 50)

        [DataMember(Order = 3, IsRequired = true)]
        [Required]
        [MaxLength(50)]
        [StringLength(50)]
        [Display(Name = "Value")]
        public string Value { get; set; } // Value (length: 50)

        [JsonIgnore]
        public virtual AzureUtilizationRecord AzureUtilizationRecord { get; set; } // Core.Azure_utilization_record_tags_Utilization_record_id_Id
    }
}

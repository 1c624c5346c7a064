namespace TalleRex.EnterpriseServer.Data
{
    using System.ComponentModel.DataAnnotations;
    using System.Runtime.Serialization;
    using Newtonsoft.Json;

    [DataContract]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("EF.Reverse.POCO.Generator", "2.28.0.0")]
    public class AzureRateCardMeterTag
    {
        [DataMember(Order = 1, IsRequired = true)]
        [Required]
        [Display(Name = "Meter ID")]
        [Key]
        public long MeterId { get; set; } // Meter_id (Primary key)

        [DataMember(Order = 2, IsRequired = true)]
        [Required]
        [MaxLength(50)]
        [StringLength(50)]
        [Display(Name = "Tag")]
        [Key]
        public string Tag { get; set; } // Tag (Primary key) (length: 50)

        [JsonIgnore]
        public virtual AzureRateCardMeter AzureRateCardMeter { get; set; }
    }
}

namespace TalleRex.EnterpriseServer.Data
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.Runtime.Serialization;
    using Newtonsoft.Json;

    [DataContract]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("EF.Reverse.POCO.Generator", "2.28.0.0")]
    public class AzureRateCardMetersWithEffectiveDateRegion
    {
        [DataMember(Order = 1, IsRequired = true)]
        [Required]
        [Display(Name = "Rate card ID")]
        [Key]
        public int RateCardId { get; set; } // Rate_card_id (Primary key)

        [DataMember(Order = 2, IsRequired = true)]
        [Required]
        [MaxLength(36)]
        [StringLength(36)]
        [Display(Name = "Resource ID")]
        [Key]
        public string ResourceId { get; set; } // Resource_id (Primary key) (length: 36)

        [DataMember(Order = 3, IsRequired = true)]
        [Required]
        [Display(Name = "Included quantity")]
        [Key]
        public double IncludedQuantity { get; set; } // Included_quantity (Primary key)

        [DataMember(Order = 4, IsRequired = true)]
        [Required]
        [Display(Name = "Id")]
        [Key]
        public long Id { get; set; } // Id (Primary key)

        [DataMember(Order = 5, IsRequired = true)]
        [Required]
        [Display(Name = "Start effective date")]
        [Key]
        public System.DateTime StartEffectiveDate { get; set; } // Start_effective_date (Primary key)

        [DataMember(Order = 6, IsRequired = true)]
        [Required]
        [Display(Name = "End effective date")]
        [Key]
        public System.DateTime EndEffectiveDate { get; set; } // End_effective_date (Primary key)
    }
}

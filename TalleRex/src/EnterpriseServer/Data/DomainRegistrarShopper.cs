namespace TalleRex.EnterpriseServer.Data {
    using System.CodeDom.Compiler;
    using System.ComponentModel.DataAnnotations;
    using System.Runtime.CompilerServices;
    using System.Runtime.Serialization;
    using Newtonsoft.Json;


    // DOMAIN_REGISTRAR_SHOPPER
    [DataContract]
    [GeneratedCodeAttribute("EF.Reverse.POCO.Generator", "2.28.0.0")]
    public partial class DomainRegistrarShopper
    {
        [DataMember(Order = 1, IsRequired = true)]
        [Required]
        [Key]
        [Display(Name = "User ID")]
        public int UserId { get; set; } // user_id (Primary key)

        [DataMember(Order = 2, IsRequired = true)]
        [Required]
        [Key]
        [Display(Name = "Service ID")]
        public int ServiceId { get; set; } // service_id (Primary key)

        [DataMember(Order = 3, IsRequired = true)]
        [Required]
        [MaxLength(128)]
        [StringLength(128)]
        [Display(Name = "Shopper ID")]
        public string ShopperId { get; set; } // shopper_id (length: 128)

        // Foreign keys

        /// <summary>
        /// Parent Service pointed by [DOMAIN_REGISTRAR_SHOPPER].([ServiceId]) (FK__DOMAIN_RE__servi__05D8E0BE)
        /// </summary>
        [JsonIgnore]
        public virtual Service Service { get; set; } // FK__DOMAIN_RE__servi__05D8E0BE

        /// <summary>
        /// Parent User pointed by [DOMAIN_REGISTRAR_SHOPPER].([UserId]) (FK__DOMAIN_RE__user___04E4BC85)
        /// </summary>
        [JsonIgnore]
        public virtual User User { get; set; } // FK__DOMAIN_RE__user___04E4BC85
    }

}

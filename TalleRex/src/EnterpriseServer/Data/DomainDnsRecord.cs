namespace TalleRex.EnterpriseServer.Data {
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel.DataAnnotations;
    using System.Runtime.CompilerServices;
    using System.Runtime.Serialization;
    using Newtonsoft.Json;


    // DOMAIN_DNS_RECORD
    [DataContract]
    [GeneratedCodeAttribute("EF.Reverse.POCO.Generator", "2.28.0.0")]
    public partial class DomainDnsRecord
    {
        [DataMember(Order = 1, IsRequired = true)]
        [Required]
        [Key]
        [Display(Name = "Id")]
        public int Id { get; set; } // id (Primary key)

        [DataMember(Order = 2, IsRequired = true)]
        [Required]
        [Display(Name = "Domain ID")]
        public int DomainId { get; set; } // domain_id

        [DataMember(Order = 3, IsRequired = true)]
        [Required]
        [Display(Name = "Record type")]
        public int RecordType { get; set; } // record_type

        [DataMember(Order = 4, IsRequired = false)]
        [MaxLength(255)]
        [StringLength(255)]
        [Display(Name = "Dns server")]
        public string DnsServer { get; set; } // dns_server (length: 255)

        [DataMember(Order = 5, IsRequired = false)]
        [MaxLength(255)]
        [StringLength(255)]
        [Display(Name = "Value")]
        public string Value { get; set; } // value (length: 255)

        [DataMember(Order = 6, IsRequired = false)]
        [Display(Name = "Date")]
        public DateTime? Date { get; set; } // date

        // Foreign keys

        /// <summary>
        /// Parent Domain pointed by [DOMAIN_DNS_RECORD].([DomainId]) (FK__DOMAIN_DN__domai__318D26C0)
        /// </summary>
        [JsonIgnore]
        public virtual Domain Domain { get; set; } // FK__DOMAIN_DN__domai__318D26C0
    }

}

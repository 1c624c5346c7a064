namespace TalleRex.EnterpriseServer.Data {
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel.DataAnnotations;
    using System.Runtime.CompilerServices;
    using System.Runtime.Serialization;
    using Newtonsoft.Json;


    // DOMAIN_REGISTRAR_DOMAIN
    [DataContract]
    [GeneratedCodeAttribute("EF.Reverse.POCO.Generator", "2.28.0.0")]
    public partial class DomainRegistrarDomain
    {
        public DomainRegistrarDomain()
        {
            DnsRefreshed = false;
        }

        [DataMember(Order = 1, IsRequired = true)]
        [Required]
        [Key]
        [Display(Name = "Id")]
        public int Id { get; set; } // id (Primary key)

        [DataMember(Order = 2, IsRequired = true)]
        [Required]
        [Display(Name = "Package ID")]
        public int PackageId { get; set; } // package_id

        [DataMember(Order = 3, IsRequired = false)]
        [MaxLength(256)]
        [StringLength(256)]
        [Display(Name = "Domain ID")]
        public string DomainId { get; set; } // domain_id (length: 256)

        [DataMember(Order = 4, IsRequired = true)]
        [Required]
        [MaxLength(256)]
        [StringLength(256)]
        [Display(Name = "Name")]
        public string Name { get; set; } // name (length: 256)

        [DataMember(Order = 5, IsRequired = false)]
        [MaxLength(256)]
        [StringLength(256)]
        [Display(Name = "Status")]
        public string Status { get; set; } // status (length: 256)

        [DataMember(Order = 6, IsRequired = false)]
        [Display(Name = "Expires")]
        public DateTime? Expires { get; set; } // expires

        [DataMember(Order = 7, IsRequired = false)]
        [Display(Name = "Expiration protected")]
        public bool? ExpirationProtected { get; set; } // expiration_protected

        [DataMember(Order = 8, IsRequired = false)]
        [Display(Name = "Hold registrar")]
        public bool? HoldRegistrar { get; set; } // hold_registrar

        [DataMember(Order = 9, IsRequired = false)]
        [Display(Name = "Locked")]
        public bool? Locked { get; set; } // locked

        [DataMember(Order = 10, IsRequired = false)]
        [Display(Name = "Privacy")]
        public bool? Privacy { get; set; } // privacy

        [DataMember(Order = 11, IsRequired = false)]
        [Display(Name = "Renew auto")]
        public bool? RenewAuto { get; set; } // renew_auto

        [DataMember(Order = 12, IsRequired = false)]
        [Display(Name = "Renewable")]
        public bool? Renewable { get; set; } // renewable

        [DataMember(Order = 13, IsRequired = false)]
        [Display(Name = "Renew deadline")]
        public DateTime? RenewDeadline { get; set; } // renew_deadline

        [DataMember(Order = 14, IsRequired = false)]
        [Display(Name = "Transfer protected")]
        public bool? TransferProtected { get; set; } // transfer_protected

        [DataMember(Order = 15, IsRequired = false)]
        [Display(Name = "Created at")]
        public DateTime? CreatedAt { get; set; } // created_at

        [DataMember(Order = 16, IsRequired = false)]
        [MaxLength(256)]
        [StringLength(256)]
        [Display(Name = "Auth code")]
        public string AuthCode { get; set; } // auth_code (length: 256)

        [DataMember(Order = 17, IsRequired = false)]
        [MaxLength(1024)]
        [StringLength(1024)]
        [Display(Name = "Name servers")]
        public string NameServers { get; set; } // name_servers (length: 1024)

        [DataMember(Order = 18, IsRequired = true)]
        [Required]
        [Display(Name = "Active")]
        public bool Active { get; set; } // active

        [DataMember(Order = 19, IsRequired = true)]
        [Required]
        [Display(Name = "Period years")]
        public int PeriodYears { get; set; } // period_years

        [DataMember(Order = 20, IsRequired = true)]
        [Required]
        [MaxLength(256)]
        [StringLength(256)]
        [Display(Name = "Order ID")]
        public string OrderId { get; set; } // order_id (length: 256)

        [DataMember(Order = 21, IsRequired = false)]
        [MaxLength(256)]
        [StringLength(256)]
        [Display(Name = "Privacy order ID")]
        public string PrivacyOrderId { get; set; } // privacy_order_id (length: 256)

        [DataMember(Order = 22, IsRequired = false)]
        [MaxLength(256)]
        [StringLength(256)]
        [Display(Name = "Contact address 1")]
        public string ContactAddress1 { get; set; } // contact_address1 (length: 256)

        [DataMember(Order = 23, IsRequired = false)]
        [MaxLength(256)]
        [StringLength(256)]
        [Display(Name = "Contact address 2")]
        public string ContactAddress2 { get; set; } // contact_address2 (length: 256)

        [DataMember(Order = 24, IsRequired = false)]
        [MaxLength(256)]
        [StringLength(256)]
        [Display(Name = "Contact city")]
        public string ContactCity { get; set; } // contact_city (length: 256)

        [DataMember(Order = 25, IsRequired = false)]
        [MaxLength(256)]
        [StringLength(256)]
        [Display(Name = "Contact country")]
        public string ContactCountry { get; set; } // contact_country (length: 256)

        [DataMember(Order = 26, IsRequired = false)]
        [MaxLength(256)]
        [StringLength(256)]
        [Display(Name = "Contact email")]
        public string ContactEmail { get; set; } // contact_email (length: 256)

        [DataMember(Order = 27, IsRequired = false)]
        [MaxLength(256)]
        [StringLength(256)]
        [Display(Name = "Contact fax")]
        public string ContactFax { get; set; } // contact_fax (length: 256)

        [DataMember(Order = 28, IsRequired = false)]
        [MaxLength(256)]
        [StringLength(256)]
        [Display(Name = "Contact first name")]
        public string ContactFirstName { get; set; } // contact_first_name (length: 256)

        [DataMember(Order = 29, IsRequired = false)]
        [MaxLength(256)]
        [StringLength(256)]
        [Display(Name = "Contact last name")]
        public string ContactLastName { get; set; } // contact_last_name (length: 256)

        [DataMember(Order = 30, IsRequired = false)]
        [MaxLength(256)]
        [StringLength(256)]
        [Display(Name = "Contact org")]
        public string ContactOrg { get; set; } // contact_org (length: 256)

        [DataMember(Order = 31, IsRequired = false)]
        [MaxLength(256)]
        [StringLength(256)]
        [Display(Name = "Contact phone")]
        public string ContactPhone { get; set; } // contact_phone (length: 256)

        [DataMember(Order = 32, IsRequired = false)]
        [MaxLength(256)]
        [StringLength(256)]
        [Display(Name = "Contact state")]
        public string ContactState { get; set; } // contact_state (length: 256)

        [DataMember(Order = 33, IsRequired = false)]
        [MaxLength(256)]
        [StringLength(256)]
        [Display(Name = "Contact zip")]
        public string ContactZip { get; set; } // contact_zip (length: 256)

        [DataMember(Order = 34, IsRequired = true)]
        [Required]
        [Display(Name = "Auto renew")]
        public bool AutoRenew { get; set; } // auto_renew

        [DataMember(Order = 35, IsRequired = false)]
        [MaxLength(256)]
        [StringLength(256)]
        [Display(Name = "Contact job title")]
        public string ContactJobTitle { get; set; } // contact_job_title (length: 256)

        [DataMember(Order = 36, IsRequired = false)]
        [MaxLength(256)]
        [StringLength(256)]
        [Display(Name = "Contact middle name")]
        public string ContactMiddleName { get; set; } // contact_middle_name (length: 256)

        [DataMember(Order = 37, IsRequired = true)]
        [Required]
        [Display(Name = "Dns refreshed")]
        public bool DnsRefreshed { get; set; } // DnsRefreshed

        // Foreign keys

        /// <summary>
        /// Parent Package pointed by [DOMAIN_REGISTRAR_DOMAIN].([PackageId]) (FK__DOMAIN_RE__packa__00A9B823)
        /// </summary>
        [JsonIgnore]
        public virtual Package Package { get; set; } // FK__DOMAIN_RE__packa__00A9B823
    }

}

namespace TalleRex.EnterpriseServer.Data {
    using System;
    using System.Collections.Generic;
    using System.CodeDom.Compiler;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel;
    using System.Runtime.CompilerServices;
    using System.Runtime.Serialization;
    using Newtonsoft.Json;


    // EC_CUSTOMER
    [DataContract]
    [GeneratedCodeAttribute("EF.Reverse.POCO.Generator", "2.28.0.0")]
    public partial class EcCustomer
    {
        [DataMember(Order = 1, IsRequired = true)]
        [Required]
        [Key]
        [Display(Name = "Merchant customer ID")]
        public int MerchantCustomerId { get; set; } // merchant_customer_id (Primary key)

        [DataMember(Order = 2, IsRequired = true)]
        [Required]
        [MaxLength(256)]
        [StringLength(256)]
        [Display(Name = "Customer profile ID")]
        public string CustomerProfileId { get; set; } // customer_profile_id (length: 256)

        [DataMember(Order = 3, IsRequired = false)]
        [MaxLength(256)]
        [StringLength(256)]
        [Display(Name = "Description")]
        public string Description { get; set; } // description (length: 256)

        [DataMember(Order = 4, IsRequired = false)]
        [MaxLength(256)]
        [StringLength(256)]
        [EmailAddress]
        [Display(Name = "Email")]
        public string Email { get; set; } // email (length: 256)

        // Foreign keys

        /// <summary>
        /// Parent User pointed by [EC_CUSTOMER].([MerchantCustomerId]) (FK__EC_CUSTOM__merch__3308E12C)
        /// </summary>
        [JsonIgnore]
        public virtual User User { get; set; } // FK__EC_CUSTOM__merch__3308E12C
    }

    // EC_INVOICE
    [DataContract]
    [GeneratedCodeAttribute("EF.Reverse.POCO.Generator", "2.28.0.0")]
    public partial class EcInvoice
    {
        public EcInvoice()
        {
            CreatedAt = System.DateTime.Now;
            AzureEcInvoices = new List<AzureEcInvoice>();
            EcInvoiceItems = new List<EcInvoiceItem>();
        }

        [DataMember(Order = 1, IsRequired = true)]
        [Required]
        [Key]
        [Display(Name = "Id")]
        public int Id { get; set; } // id (Primary key)

        [DataMember(Order = 2, IsRequired = true)]
        [Required]
        [Key]
        [Display(Name = "User ID")]
        public int UserId { get; set; } // user_id (Primary key)

        [DataMember(Order = 3, IsRequired = false)]
        [Display(Name = "Subscription ID")]
        public int? SubscriptionId { get; set; } // subscription_id

        [DataMember(Order = 4, IsRequired = true)]
        [Required]
        [Display(Name = "Created at")]
        public DateTime CreatedAt { get; set; } // created_at

        [DataMember(Order = 5, IsRequired = true)]
        [Required]
        [Display(Name = "Is azure")]
        public bool IsAzure { get; set; } // IsAzure

        [DataMember(Order = 6, IsRequired = false)]
        [Display(Name = "Amount")]
        public decimal? Amount { get; set; } // amount

        [DataMember(Order = 7, IsRequired = false)]
        [MaxLength(256)]
        [StringLength(256)]
        [Display(Name = "Comment")]
        public string Comment { get; set; } // comment (length: 256)

        // Reverse navigation

        /// <summary>
        /// Child AzureEcInvoices where [AZURE_EC_INVOICE].([InvoiceId]) point to this entity (FK_AZURE_EC_INVOICE_EcInvoices)
        /// </summary>
        [JsonIgnore]
        public virtual ICollection<AzureEcInvoice> AzureEcInvoices { get; set; } // AZURE_EC_INVOICE.FK_AZURE_EC_INVOICE_EcInvoices

        /// <summary>
        /// Child EcInvoiceItems where [EC_INVOICE_ITEM].([InvoiceId]) point to this entity (FK__EC_INVOIC__invoi__0697FACD)
        /// </summary>
        [JsonIgnore]
        public virtual ICollection<EcInvoiceItem> EcInvoiceItems { get; set; } // EC_INVOICE_ITEM.FK__EC_INVOIC__invoi__0697FACD

        // Foreign keys

        /// <summary>
        /// Parent EcSubscription pointed by [EC_INVOICE].([UserId], [SubscriptionId]) (FK_ECInvoice_ECSubscription)
        /// </summary>
        [JsonIgnore]
        public virtual EcSubscription EcSubscription { get; set; } // FK_ECInvoice_ECSubscription
    }

    // EC_INVOICE_ITEM
    [DataContract]
    [GeneratedCodeAttribute("EF.Reverse.POCO.Generator", "2.28.0.0")]
    public partial class EcInvoiceItem
    {
        [DataMember(Order = 1, IsRequired = true)]
        [Required]
        [Key]
        [Display(Name = "Id")]
        public int Id { get; set; } // id (Primary key)

        [DataMember(Order = 2, IsRequired = true)]
        [Required]
        [Key]
        [Display(Name = "User ID")]
        public int UserId { get; set; } // user_id (Primary key)

        [DataMember(Order = 3, IsRequired = true)]
        [Required]
        [Display(Name = "Invoice ID")]
        public int InvoiceId { get; set; } // invoice_id

        [DataMember(Order = 4, IsRequired = true)]
        [Required]
        [Display(Name = "Transaction ID")]
        public int TransactionId { get; set; } // transaction_id

        [DataMember(Order = 5, IsRequired = true)]
        [Required]
        [Display(Name = "Quantity")]
        public int Quantity { get; set; } // quantity

        [DataMember(Order = 6, IsRequired = false)]
        [MaxLength(256)]
        [StringLength(256)]
        [Display(Name = "Name")]
        public string Name { get; set; } // name (length: 256)

        [DataMember(Order = 7, IsRequired = false)]
        [MaxLength(512)]
        [StringLength(512)]
        [Display(Name = "Description")]
        public string Description { get; set; } // description (length: 512)

        [DataMember(Order = 8, IsRequired = true)]
        [Required]
        [Display(Name = "Amount")]
        public decimal Amount { get; set; } // amount

        // Foreign keys

        /// <summary>
        /// Parent EcInvoice pointed by [EC_INVOICE_ITEM].([UserId], [InvoiceId]) (FK__EC_INVOIC__invoi__0697FACD)
        /// </summary>
        [JsonIgnore]
        public virtual EcInvoice EcInvoice { get; set; } // FK__EC_INVOIC__invoi__0697FACD

        /// <summary>
        /// Parent EcTransaction pointed by [EC_INVOICE_ITEM].([UserId], [TransactionId]) (FK__EC_INVOIC__trans__07890F06)
        /// </summary>
        [JsonIgnore]
        public virtual EcTransaction EcTransaction { get; set; } // FK__EC_INVOIC__trans__07890F06
    }

}

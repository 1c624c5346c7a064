using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace TalleRex.EnterpriseServer.Data
{
    [DataContract]
    [GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
    //ec_transaction
    public partial class EcTransaction
    {
        public EcTransaction()
        {
            this.SubscriptionId = (1);
            this.StartBalance = (decimal.Zero);
            this.EndBalance = (decimal.Zero);
            this.AzureEcInvoices = new List<AzureEcInvoice>();
            this.EcInvoiceItems = new List<EcInvoiceItem>();
            this.EcTransactionAttachments = new List<EcTransactionAttachment>();
            PostInitialize();
        }

        [Key]
        [DataMember(Order = 1, IsRequired = true)]
        [Required]
        [Display(Name="Id")]
        public int Id { get; set; } // id (Primary key)

        [Key]
        [DataMember(Order = 2, IsRequired = true)]
        [Required]
        [Display(Name="User ID")]
        public int UserId { get; set; } // user_id (Primary key)

        [DataMember(Order = 3, IsRequired = false)]
        [MaxLength(256)]
        [StringLength(256)]
        [Display(Name="Transaction ID")]
        public string TransactionId { get; set; } // transaction_id

        [DataMember(Order = 4, IsRequired = true)]
        [Required]
        [Display(Name="Amount")]
        public decimal Amount { get; set; } // amount

        [DataMember(Order = 5, IsRequired = true)]
        [Required]
        [Display(Name="Transaction type")]
        public int TransactionType { get; set; } // transaction_type

        [DataMember(Order = 6, IsRequired = false)]
        [Display(Name="Payment profile ID")]
        public int? PaymentProfileId { get; set; } // payment_profile_id

        [DataMember(Order = 7, IsRequired = true)]
        [Required]
        [Display(Name="Created at")]
        public DateTime CreatedAt { get; set; } // created_at

        [DataMember(Order = 8, IsRequired = true)]
        [Required]
        [Display(Name="Subscription ID")]
        public int SubscriptionId { get; set; } // subscription_id

        [DataMember(Order = 9, IsRequired = true)]
        [Required]
        [Display(Name="Start balance")]
        public decimal StartBalance { get; set; } // start_balance

        [DataMember(Order = 10, IsRequired = true)]
        [Required]
        [Display(Name="End balance")]
        public decimal EndBalance { get; set; } // end_balance

        [DataMember(Order = 11, IsRequired = false)]
        [MaxLength(256)]
        [StringLength(256)]
        [Display(Name="Comment")]
        public string Comment { get; set; } // comment

        [JsonIgnore]
        public virtual ICollection<AzureEcInvoice> AzureEcInvoices { get; set; } // azure_ec_invoice.FK_azure_ec_invoice_ec_transaction_transaction_id
        [JsonIgnore]
        public virtual ICollection<EcInvoiceItem> EcInvoiceItems { get; set; } // ec_invoice_item.FK_ec_invoice_item_ec_transaction_transaction_id
        [JsonIgnore]
        public virtual ICollection<EcTransactionAttachment> EcTransactionAttachments { get; set; } // ec_transaction_attachment.FK_ec_transaction_attachment_ec_transaction_transaction_id

        // Foreign keys
        [JsonIgnore]
        public virtual EcPaymentProfile EcPaymentProfile { get; set; } // FK_ec_transaction_ec_payment_profile_payment_profile_id
        [JsonIgnore]
        public virtual EcSubscription EcSubscription { get; set; } // FK_ec_transaction_ec_subscription_subscription_id
        [JsonIgnore]
        public virtual User User { get; set; } // FK_ec_transaction_user_user_id

        partial void PostInitialize();
    }
}

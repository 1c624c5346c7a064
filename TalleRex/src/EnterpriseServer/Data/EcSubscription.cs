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
    // EcSubscription
    public partial class EcSubscription
    {
        public EcSubscription()
        {
            this.CancelAtEndOfPeriod = (false);
            this.EcInvoices = new List<EcInvoice>();
            this.EcPaymentProfileTransactions = new List<EcPaymentProfileTransaction>();
            this.EcSubscriptions = new List<EcSubscription>();
            this.EcTransactions = new List<EcTransaction>();
            PostInitialize();
        }

        [DataMember(Order = 1, IsRequired = false)]
        [Display(Name="Package ID")]
        public int? PackageId { get; set; } // package_id

        [Key]
        [DataMember(Order = 2, IsRequired = true)]
        [Required]
        [Display(Name="User ID")]
        public int UserId { get; set; } // user_id (Primary key)

        [DataMember(Order = 3, IsRequired = true)]
        [Required]
        [Display(Name="Price ID")]
        public int PriceId { get; set; } // price_id

        [DataMember(Order = 4, IsRequired = false)]
        [Display(Name="Payment profile ID")]
        public int? PaymentProfileId { get; set; } // payment_profile_id

        [DataMember(Order = 5, IsRequired = false)]
        [Display(Name="Archived at")]
        public DateTime? ArchivedAt { get; set; } // archived_at

        [DataMember(Order = 6, IsRequired = true)]
        [Required]
        [Display(Name="Created at")]
        public DateTime CreatedAt { get; set; } // created_at

        [DataMember(Order = 7, IsRequired = true)]
        [Required]
        [Display(Name="Next billing at")]
        public DateTime NextBillingAt { get; set; } // next_billing_at

        [DataMember(Order = 8, IsRequired = false)]
        [Display(Name="Canceled at")]
        public DateTime? CanceledAt { get; set; } // canceled_at

        [DataMember(Order = 9, IsRequired = true)]
        [Required]
        [Display(Name="Cancel at end of period")]
        public bool CancelAtEndOfPeriod { get; set; } // cancel_at_end_of_period

        [Key]
        [DataMember(Order = 10, IsRequired = true)]
        [Required]
        [Display(Name="Id")]
        public int Id { get; set; } // id (Primary key)

        [DataMember(Order = 11, IsRequired = false)]
        [Display(Name="Package addon ID")]
        public int? PackageAddonId { get; set; } // package_addon_id

        [DataMember(Order = 12, IsRequired = false)]
        [Display(Name="Parent ID")]
        public int? ParentId { get; set; } // parent_id

        [DataMember(Order = 13, IsRequired = false)]
        [Display(Name="First failed payment date")]
        public DateTime? FirstFailedPaymentDate { get; set; } // first_failed_payment_date

        [JsonIgnore]
        public virtual ICollection<EcInvoice> EcInvoices { get; set; } // ec_invoice.FK_ec_invoice_ec_subscription_subscription_id
        [JsonIgnore]
        public virtual ICollection<EcPaymentProfileTransaction> EcPaymentProfileTransactions { get; set; } // ec_payment_profile_transaction.FK_ec_payment_profile_transaction_ec_subscription_subscription_id
        [JsonIgnore]
        public virtual ICollection<EcSubscription> EcSubscriptions { get; set; } // ec_subscription.FK_ec_subscription_ec_subscription_id
        [JsonIgnore]
        public virtual ICollection<EcTransaction> EcTransactions { get; set; } // ec_transaction.FK_ec_transaction_ec_subscription_subscription_id

        // Foreign keys
        [JsonIgnore]
        public virtual EcPaymentProfile EcPaymentProfile { get; set; } // FK_ec_subscription_ec_payment_profile_payment_profile_id
        [JsonIgnore]
        public virtual EcProductPrice EcProductPrice { get; set; } // FK_ec_subscription_ec_product_price_price_id
        [JsonIgnore]
        public virtual EcSubscription Parent { get; set; } // FK_ec_subscription_ec_subscription_id
        [JsonIgnore]
        public virtual Package Package { get; set; } // FK_ec_subscription_package_package_id
        [JsonIgnore]
        public virtual PackageAddon PackageAddon { get; set; } // FK_ec_subscription_package_addon_package_addon_id
        [JsonIgnore]
        public virtual User User { get; set; } // FK_ec_subscription_user_user_id

        partial void PostInitialize();
    }
}

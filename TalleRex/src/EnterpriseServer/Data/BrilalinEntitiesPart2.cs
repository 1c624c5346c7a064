using System;
using System.Collections.Generic;
using System.CodeDom.Compiler;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace TalleRex.EnterpriseServer.Data
{
    [GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0"), DataContract()]
    public class EcPaidInvoice
    {
        [DataMember(Order = 1, IsRequired = true), Required, Key, Display(Name = "Id")]
        public int Id { get; set; }

        [DataMember(Order = 2, IsRequired = true), Required, Key, Display(Name = "User ID")]
        public int UserId { get; set; }
    }

    [GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0"), DataContract()]
    public class EcPaidInvoiceItem
    {
        [DataMember(Order = 1, IsRequired = true), Required, Key, Display(Name = "Id")]
        public int Id { get; set; }

        [DataMember(Order = 2, IsRequired = true), Required, Key, Display(Name = "User ID")]
        public int UserId { get; set; }
    }

    [GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0"), DataContract()]
    public class EcPaymentProfile
    {
        [DataMember(Order = 1, IsRequired = true), Required, Key, Display(Name = "User ID")]
        public int UserId { get; set; }

        [DataMember(Order = 2, IsRequired = false), MaxLength(256), StringLength(256), Display(Name = "Customer payment profile ID")]
        public string CustomerPaymentProfileId { get; set; }

        [DataMember(Order = 3, IsRequired = true), Required, Display(Name = "Customer type")]
        public int CustomerType { get; set; }

        [DataMember(Order = 4, IsRequired = false), MaxLength(256), StringLength(256), Display(Name = "First name")]
        public string FirstName { get; set; }

        [DataMember(Order = 5, IsRequired = false), MaxLength(256), StringLength(256), Display(Name = "Last name")]
        public string LastName { get; set; }

        [DataMember(Order = 6, IsRequired = false), MaxLength(256), StringLength(256), Display(Name = "Company")]
        public string Company { get; set; }

        [DataMember(Order = 7, IsRequired = false), MaxLength(256), StringLength(256), Display(Name = "Address")]
        public string Address { get; set; }

        [DataMember(Order = 8, IsRequired = false), MaxLength(256), StringLength(256), Display(Name = "City")]
        public string City { get; set; }

        [DataMember(Order = 9, IsRequired = false), MaxLength(256), StringLength(256), Display(Name = "State")]
        public string State { get; set; }

        [DataMember(Order = 10, IsRequired = false), MaxLength(256), StringLength(256), Display(Name = "Zip")]
        public string Zip { get; set; }

        [DataMember(Order = 11, IsRequired = false), MaxLength(256), StringLength(256), Display(Name = "Country")]
        public string Country { get; set; }

        [DataMember(Order = 12, IsRequired = false), MaxLength(256), StringLength(256), Phone, Display(Name = "Phone")]
        public string Phone { get; set; }

        [DataMember(Order = 13, IsRequired = false), MaxLength(256), StringLength(256), Display(Name = "Fax")]
        public string Fax { get; set; }

        [DataMember(Order = 14, IsRequired = false), MaxLength(256), StringLength(256), Display(Name = "Card number")]
        public string CardNumber { get; set; }

        [DataMember(Order = 15, IsRequired = false), Display(Name = "Expiration date year")]
        public int? ExpirationDateYear { get; set; }

        [DataMember(Order = 16, IsRequired = false), Display(Name = "Expiration date month")]
        public int? ExpirationDateMonth { get; set; }

        [DataMember(Order = 17, IsRequired = false), MaxLength(256), StringLength(256), Display(Name = "Card code")]
        public string CardCode { get; set; }

        [DataMember(Order = 18, IsRequired = false), MaxLength(256), StringLength(256), Display(Name = "Name on account")]
        public string NameOnAccount { get; set; }

        [DataMember(Order = 19, IsRequired = false), Display(Name = "Account type")]
        public int? AccountType { get; set; }

        [DataMember(Order = 20, IsRequired = false), MaxLength(256), StringLength(256), Display(Name = "Aba routing number")]
        public string AbaRoutingNumber { get; set; }

        [DataMember(Order = 21, IsRequired = false), MaxLength(256), StringLength(256), Display(Name = "Account number")]
        public string AccountNumber { get; set; }

        [DataMember(Order = 22, IsRequired = false), MaxLength(256), StringLength(256), Display(Name = "Bank name")]
        public string BankName { get; set; }

        [DataMember(Order = 23, IsRequired = false), Display(Name = "Archived at")]
        public DateTime? ArchivedAt { get; set; }

        [DataMember(Order = 24, IsRequired = true), Required, Key, Display(Name = "Id")]
        public int Id { get; set; }

        [DataMember(Order = 25, IsRequired = false), MaxLength(256), StringLength(256), Display(Name = "Credit account name")]
        public string CreditAccountName { get; set; }

        [JsonIgnore]
        public virtual ICollection<EcPaymentProfileTransaction> PaymentProfile { get; set; }
        [JsonIgnore]
        public virtual ICollection<EcPaymentProfileTransaction> TransactionPaymentProfile { get; set; }
        [JsonIgnore]
        public virtual ICollection<EcSubscription> EcSubscriptions { get; set; }
        [JsonIgnore]
        public virtual ICollection<EcTransaction> EcTransactions { get; set; }
        [JsonIgnore]
        public virtual User User { get; set; }

        public EcPaymentProfile()
        {
            PaymentProfile = new System.Collections.Generic.List<EcPaymentProfileTransaction>();
            TransactionPaymentProfile = new System.Collections.Generic.List<EcPaymentProfileTransaction>();
            EcSubscriptions = new System.Collections.Generic.List<EcSubscription>();
            EcTransactions = new System.Collections.Generic.List<EcTransaction>();
        }
    }

    [GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0"), DataContract()]
    public class EcPaymentProfileTransaction
    {
        [DataMember(Order = 1, IsRequired = true), Required, Key, Display(Name = "Id")]
        public int Id { get; set; }

        [DataMember(Order = 2, IsRequired = true), Required, Key, Display(Name = "User ID")]
        public int UserId { get; set; }

        [DataMember(Order = 3, IsRequired = true), Required, Display(Name = "Payment profile ID")]
        public int PaymentProfileId { get; set; }

        [DataMember(Order = 4, IsRequired = false), MaxLength(256), StringLength(256), Display(Name = "Transaction ID")]
        public string TransactionId { get; set; }

        [DataMember(Order = 5, IsRequired = false), Display(Name = "Transaction payment profile ID")]
        public int? TransactionPaymentProfileId { get; set; }

        [DataMember(Order = 6, IsRequired = false), Display(Name = "Subscription ID")]
        public int? SubscriptionId { get; set; }

        [DataMember(Order = 7, IsRequired = true), Required, Display(Name = "Amount")]
        public decimal Amount { get; set; }

        [DataMember(Order = 8, IsRequired = true), Required, Display(Name = "Transaction type")]
        public int TransactionType { get; set; }

        [DataMember(Order = 9, IsRequired = true), Required, Display(Name = "Created at")]
        public DateTime CreatedAt { get; set; }

        [DataMember(Order = 10, IsRequired = true), Required, Display(Name = "Start balance")]
        public decimal StartBalance { get; set; }

        [DataMember(Order = 11, IsRequired = true), Required, Display(Name = "End balance")]
        public decimal EndBalance { get; set; }

        [DataMember(Order = 12, IsRequired = false), MaxLength(256), StringLength(256), Display(Name = "Comment")]
        public string Comment { get; set; }

        [JsonIgnore]
        public virtual ICollection<EcPaymentProfileTransactionAttachment> EcPaymentProfileTransactionAttachments { get; set; }
        [JsonIgnore]
        public virtual EcPaymentProfile PaymentProfile { get; set; }
        [JsonIgnore]
        public virtual EcPaymentProfile TransactionPaymentProfile { get; set; }
        [JsonIgnore]
        public virtual EcSubscription EcSubscription { get; set; }
        [JsonIgnore]
        public virtual User User { get; set; }

        public EcPaymentProfileTransaction()
        {
            StartBalance = 0m;
            EndBalance = 0m;
            EcPaymentProfileTransactionAttachments = new System.Collections.Generic.List<EcPaymentProfileTransactionAttachment>();
        }
    }

    [GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0"), DataContract()]
    public class EcPaymentProfileTransactionAttachment
    {
        [DataMember(Order = 1, IsRequired = true), Required, Key, Display(Name = "Id")]
        public int Id { get; set; }

        [DataMember(Order = 2, IsRequired = true), Required, Key, Display(Name = "User ID")]
        public int UserId { get; set; }

        [DataMember(Order = 3, IsRequired = true), Required, Display(Name = "Transaction ID")]
        public int TransactionId { get; set; }

        [DataMember(Order = 4, IsRequired = true), Required, Display(Name = "File ID")]
        public int FileId { get; set; }

        [JsonIgnore]
        public virtual EcPaymentProfileTransaction EcPaymentProfileTransaction { get; set; }
        [JsonIgnore]
        public virtual File File { get; set; }
    }

    [GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0"), DataContract()]
    public class EcProduct
    {
        [DataMember(Order = 1, IsRequired = true), Required, Key, Display(Name = "Plan ID")]
        public int PlanId { get; set; }

        [DataMember(Order = 2, IsRequired = false), Display(Name = "Image ID")]
        public int? ImageId { get; set; }

        [DataMember(Order = 3, IsRequired = true), Required, MaxLength(256), StringLength(256), Display(Name = "Name")]
        public string Name { get; set; }

        [DataMember(Order = 4, IsRequired = false), MaxLength(512), StringLength(512), Display(Name = "Description")]
        public string Description { get; set; }

        [DataMember(Order = 5, IsRequired = false), Display(Name = "Cost")]
        public decimal? Cost { get; set; }

        [DataMember(Order = 6, IsRequired = false), Display(Name = "Category ID")]
        public int? CategoryId { get; set; }

        [DataMember(Order = 7, IsRequired = false), Display(Name = "Product info")]
        public string ProductInfo { get; set; }

        [DataMember(Order = 8, IsRequired = false), Display(Name = "Popular")]
        public bool? Popular { get; set; }

        [JsonIgnore]
        public virtual EcProductCategory EcProductCategory { get; set; }
        [JsonIgnore]
        public virtual File File { get; set; }
        [JsonIgnore]
        public virtual HostingPlan HostingPlan { get; set; }

        public EcProduct()
        {
            Popular = false;
        }
    }

    [GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0"), DataContract()]
    public class EcProductCategory
    {
        [DataMember(Order = 1, IsRequired = true), Required, Key, Display(Name = "Id")]
        public int Id { get; set; }

        [DataMember(Order = 2, IsRequired = true), Required, Display(Name = "User ID")]
        public int UserId { get; set; }

        [DataMember(Order = 3, IsRequired = false), Display(Name = "Image ID")]
        public int? ImageId { get; set; }

        [DataMember(Order = 4, IsRequired = true), Required, MaxLength(256), StringLength(256), Display(Name = "Name")]
        public string Name { get; set; }

        [DataMember(Order = 5, IsRequired = false), MaxLength(512), StringLength(512), Display(Name = "Description")]
        public string Description { get; set; }

        [DataMember(Order = 6, IsRequired = false), Display(Name = "Parent ID")]
        public int? ParentId { get; set; }

        [JsonIgnore]
        public virtual EcProductCategory EcProductCategory1 { get; set; }
        [JsonIgnore]
        public virtual ICollection<EcProduct> EcProducts { get; set; }
        [JsonIgnore]
        public virtual EcProductCategory EcProductCategory_Id { get; set; }
        [JsonIgnore]
        public virtual File File { get; set; }
        [JsonIgnore]
        public virtual User User { get; set; }

        public EcProductCategory()
        {
            EcProducts = new System.Collections.Generic.List<EcProduct>();
        }
    }

    [GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0"), DataContract()]
    public class EcProductPrice
    {
        [DataMember(Order = 1, IsRequired = true), Required, Key, Display(Name = "Price ID")]
        public int PriceId { get; set; }

        [DataMember(Order = 2, IsRequired = true), Required, Display(Name = "Plan ID")]
        public int PlanId { get; set; }

        [DataMember(Order = 3, IsRequired = true), Required, MaxLength(256), StringLength(256), Display(Name = "Name")]
        public string Name { get; set; }

        [DataMember(Order = 4, IsRequired = false), Display(Name = "Price")]
        public decimal? Price { get; set; }

        [DataMember(Order = 5, IsRequired = true), Required, Display(Name = "Interval unit")]
        public int IntervalUnit { get; set; }

        [DataMember(Order = 6, IsRequired = true), Required, Display(Name = "Interval")]
        public int Interval { get; set; }

        [DataMember(Order = 7, IsRequired = false), Display(Name = "Archived at")]
        public DateTime? ArchivedAt { get; set; }

        [DataMember(Order = 8, IsRequired = true), Required, Display(Name = "Pricing scheme")]
        public int PricingScheme { get; set; }

        [JsonIgnore]
        public virtual ICollection<EcProductPriceQuantityInterval> EcProductPriceQuantityIntervals { get; set; }
        [JsonIgnore]
        public virtual ICollection<EcSubscription> EcSubscriptions { get; set; }
        [JsonIgnore]
        public virtual HostingPlan HostingPlan { get; set; }

        public EcProductPrice()
        {
            PricingScheme = 0;
            EcProductPriceQuantityIntervals = new System.Collections.Generic.List<EcProductPriceQuantityInterval>();
            EcSubscriptions = new System.Collections.Generic.List<EcSubscription>();
        }
    }

    [GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0"), DataContract()]
    public class EcProductPriceQuantityInterval
    {
        [DataMember(Order = 1, IsRequired = true), Required, Key, Display(Name = "Interval ID")]
        public int IntervalId { get; set; }

        [DataMember(Order = 2, IsRequired = true), Required, Display(Name = "Price ID")]
        public int PriceId { get; set; }

        [DataMember(Order = 3, IsRequired = false), Display(Name = "Starting quantity")]
        public int? StartingQuantity { get; set; }

        [DataMember(Order = 4, IsRequired = false), Display(Name = "Ending quantity")]
        public int? EndingQuantity { get; set; }

        [DataMember(Order = 5, IsRequired = true), Required, Display(Name = "Price")]
        public decimal Price { get; set; }

        [JsonIgnore]
        public virtual EcProductPrice EcProductPrice { get; set; }
    }
}

#pragma warning disable
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using System.CodeDom.Compiler;

namespace TalleRex.EnterpriseServer.Data {
	// AzureEcInvoice
	[DataContract()]
	[GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
	public partial class AzureEcInvoice {
		[DataMember(Order = 1, IsRequired = true)]
		[Required]
		[Key]
		[Display(Name="Id")]
		public int Id { get; set; } // id (Primary key) (int, not null)
		[DataMember(Order = 2, IsRequired = true)]
		[Required]
		[Display(Name="User ID")]
		public int UserId { get; set; } // user_id (int, not null)
		[DataMember(Order = 3, IsRequired = true)]
		[Required]
		[Display(Name="Organization item ID")]
		public int OrganizationItemId { get; set; } // organization_item_id (int, not null)
		[DataMember(Order = 4, IsRequired = true)]
		[Required]
		[Display(Name="Amount")]
		public decimal Amount { get; set; } // amount (money, not null)
		[DataMember(Order = 5, IsRequired = true)]
		[Required]
		[MaxLength(10), StringLength(10)]
		[Display(Name="Currency")]
		public string Currency { get; set; } // currency (varchar(10), not null)
		[DataMember(Order = 6, IsRequired = false)]
		[Display(Name="Transaction ID")]
		public int? TransactionId { get; set; } // transaction_id (int, null)
		[DataMember(Order = 7, IsRequired = false)]
		[MaxLength(256), StringLength(256)]
		[Display(Name="Comment")]
		public string Comment { get; set; } // comment (varchar(256), null)
		[DataMember(Order = 8, IsRequired = true)]
		[Required]
		[Display(Name="Adding time")]
		public System.DateTime AddingTime { get; set; } // adding_time (datetime, not null)
		[DataMember(Order = 9, IsRequired = true)]
		[Required]
		[Display(Name="Ec invoice ID")]
		public int EcInvoiceId { get; set; } // ec_invoice_id (int, not null)

		// Reverse navigation
		[JsonIgnore]
		/// <summary>
		/// Child AzureEcInvoiceItems where [azure_ec_invoice_item].[invoice_id] point to this entity (FK_azure_ec_invoice_item_azure_ec_invoice)
		/// </summary>
		public virtual System.Collections.Generic.ICollection<AzureEcInvoiceItem> AzureEcInvoiceItems { get; set; } // azure_ec_invoice_item.FK_azure_ec_invoice_item_azure_ec_invoice
		[JsonIgnore]
		/// <summary>
		/// Child AzureUtilizationRecordAccountsDatas where [azure_utilization_record_accounts_data].[azure_ec_invoice_id] point to this entity (FK_azure_utilization_record_accounts_data_azure_ec_invoice)
		/// </summary>
		public virtual System.Collections.Generic.ICollection<AzureUtilizationRecordAccountsData> AzureUtilizationRecordAccountsDatas { get; set; } // azure_utilization_record_accounts_data.FK_azure_utilization_record_accounts_data_azure_ec_invoice_Inverse

		// Foreign keys
		/// <summary>
		/// Parent EcInvoice pointed by [azure_ec_invoice].([ec_invoice_id]) (FK_azure_ec_invoice_azure_ec_invoice)
		/// </summary>
		[JsonIgnore]
		public virtual EcInvoice EcInvoice { get; set; } // FK_azure_ec_invoice_azure_ec_invoice
		/// <summary>
		/// Parent EcTransaction pointed by [azure_ec_invoice].([transaction_id]) (FK_azure_ec_invoice_ec_transaction)
		/// </summary>
		[JsonIgnore]
		public virtual EcTransaction EcTransaction { get; set; } // FK_azure_ec_invoice_ec_transaction

		public AzureEcInvoice()
		{
			AddingTime = System.DateTime.Now;
			EcInvoiceId = 0;
			AzureEcInvoiceItems = new System.Collections.Generic.List<AzureEcInvoiceItem>();
			AzureUtilizationRecordAccountsDatas = new System.Collections.Generic.List<AzureUtilizationRecordAccountsData>();
		}
	}

}
// </auto-generated>

#pragma warning disable
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using System.CodeDom.Compiler;

namespace TalleRex.EnterpriseServer.Data {
	[DataContract()]
	[GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
	public partial class AzureEcInvoiceItem {
		[DataMember(Order = 1, IsRequired = true)]
		[Required]
		[Key]
		[Display(Name="Invoice ID")]
		public int InvoiceId { get; set; } // invoice_id (Primary key) (int, not null)
		[DataMember(Order = 2, IsRequired = true)]
		[Required]
		[MaxLength(36), StringLength(36)]
		[Key]
		[Display(Name="Resource ID")]
		public string ResourceId { get; set; } // resourceid (Primary key) (varchar(36), not null)
		[DataMember(Order = 3, IsRequired = true)]
		[Required]
		[MaxLength(256), StringLength(256)]
		[Key]
		[Display(Name="Resource uri")]
		public string ResourceUri { get; set; } // resourceuri (Primary key) (varchar(256), not null)
		[DataMember(Order = 4, IsRequired = true)]
		[Required]
		[MaxLength(256), StringLength(256)]
		[Display(Name="Resource name")]
		public string ResourceName { get; set; } // resourcename (varchar(256), not null)
		[DataMember(Order = 5, IsRequired = true)]
		[Required]
		[MaxLength(256), StringLength(256)]
		[Display(Name="Resource category")]
		public string ResourceCategory { get; set; } // resourcecategory (varchar(256), not null)
		[DataMember(Order = 6, IsRequired = true)]
		[Required]
		[MaxLength(256), StringLength(256)]
		[Display(Name="Resource subcategory")]
		public string ResourceSubcategory { get; set; } // resourcesubcategory (varchar(256), not null)
		[DataMember(Order = 7, IsRequired = true)]
		[Required]
		[MaxLength(50), StringLength(50)]
		[Display(Name="Unit")]
		public string Unit { get; set; } // unit (varchar(50), not null)
		[DataMember(Order = 8, IsRequired = true)]
		[Required]
		[Display(Name="Consumed billable")]
		public double ConsumedBillable { get; set; } // consumedbillable (float, not null)
		[DataMember(Order = 9, IsRequired = true)]
		[Required]
		[MaxLength(10), StringLength(10)]
		[Display(Name="Currency")]
		public string Currency { get; set; } // currency (varchar(10), not null)
		[DataMember(Order = 10, IsRequired = true)]
		[Required]
		[Display(Name="Cost rounded")]
		public decimal CostRounded { get; set; } // costrounded (money, not null)
		[DataMember(Order = 11, IsRequired = true)]
		[Required]
		[Display(Name="Start date time")]
		public System.DateTime StartDateTime { get; set; } // startdatetime (datetime, not null)
		[DataMember(Order = 12, IsRequired = true)]
		[Required]
		[Display(Name="End date time")]
		public System.DateTime EndDateTime { get; set; } // enddatetime (datetime, not null)

		// Foreign keys
		/// <summary>
		/// Parent AzureEcInvoice pointed by [azure_ec_invoice_item].([invoice_id]) (FK_azure_ec_invoice_item_azure_ec_invoice)
		/// </summary>
		[JsonIgnore]
		public virtual AzureEcInvoice AzureEcInvoice { get; set; } // FK_azure_ec_invoice_item_azure_ec_invoice
	}

}
// </auto-generated>

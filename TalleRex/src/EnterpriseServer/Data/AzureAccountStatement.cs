#pragma warning disable
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using System.CodeDom.Compiler;

namespace TalleRex.EnterpriseServer.Data {
	// AzureAccountStatement
	[DataContract()]
	[GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
	public partial class AzureAccountStatement {
		[DataMember(Order = 1, IsRequired = true)]
		[Required]
		[Key]
		[Display(Name="Id")]
		public int Id { get; set; } // id (Primary key) (int, not null)
		[DataMember(Order = 2, IsRequired = true)]
		[Required]
		[Display(Name="Organization item ID")]
		public int OrganizationItemId { get; set; } // organization_item_id (int, not null)
		[DataMember(Order = 3, IsRequired = true)]
		[Required]
		[Display(Name="Billing period start date")]
		public System.DateTime BillingPeriodStartDate { get; set; } // billing_period_start_date (date, not null)
		[DataMember(Order = 4, IsRequired = true)]
		[Required]
		[Display(Name="Billing period end date")]
		public System.DateTime BillingPeriodEndDate { get; set; } // billing_period_end_date (date, not null)
		[DataMember(Order = 5, IsRequired = true)]
		[Required]
		[Display(Name="Amount")]
		public decimal Amount { get; set; } // amount (money, not null)
		[DataMember(Order = 6, IsRequired = true)]
		[Required]
		[MaxLength(10), StringLength(10)]
		[Display(Name="Currency")]
		public string Currency { get; set; } // currency (varchar(10), not null)
		[DataMember(Order = 7, IsRequired = true)]
		[Required]
		[Display(Name="Is closed")]
		public bool IsClosed { get; set; } // is_closed (bit, not null)
		[DataMember(Order = 8, IsRequired = true)]
		[Required]
		[Display(Name="Adding time")]
		public System.DateTime AddingTime { get; set; } // adding_time (datetime, not null)

		// Reverse navigation
		[JsonIgnore]
		/// <summary>
		/// Child AzureUtilizationRecordAccountsDatas where [azure_utilization_record_accounts_data].[id] point to this entity (unidirectional association)
		/// </summary>
		public virtual System.Collections.Generic.ICollection<AzureUtilizationRecordAccountsData> AzureUtilizationRecordAccountsDatas { get; set; } // azure_utilization_record_accounts_data.FK_azure_utilization_record_accounts_data_azure_account_statement
		public AzureAccountStatement()
		{
			IsClosed = false;
			AddingTime = System.DateTime.Now;
			AzureUtilizationRecordAccountsDatas = new System.Collections.Generic.List<AzureUtilizationRecordAccountsData>();
		}
	}

}
// </auto-generated>

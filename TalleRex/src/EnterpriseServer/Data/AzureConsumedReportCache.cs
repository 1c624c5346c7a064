#pragma warning disable
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using System.CodeDom.Compiler;

namespace TalleRex.EnterpriseServer.Data {
	[DataContract()]
	[GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
	public partial class AzureConsumedReportCache {
		[DataMember(Order = 1, IsRequired = true)]
		[Required]
		[Key]
		[Display(Name="User ID")]
		public int UserId { get; set; } // user_id (Primary key) (int, not null)
		[DataMember(Order = 2, IsRequired = true)]
		[Required]
		[Key]
		[Display(Name="Organization item ID")]
		public int OrganizationItemId { get; set; } // organization_item_id (Primary key) (int, not null)
		[DataMember(Order = 3, IsRequired = true)]
		[Required]
		[Key]
		[Display(Name="Billing year")]
		public int BillingYear { get; set; } // billing_year (Primary key) (int, not null)
		[DataMember(Order = 4, IsRequired = true)]
		[Required]
		[Key]
		[Display(Name="Billing month")]
		public int BillingMonth { get; set; } // billing_month (Primary key) (int, not null)
		[DataMember(Order = 5, IsRequired = true)]
		[Required]
		[Key]
		[Display(Name="Day")]
		public int Day { get; set; } // day (Primary key) (int, not null)
		[DataMember(Order = 6, IsRequired = true)]
		[Required]
		[Display(Name="External cost")]
		public double ExternalCost { get; set; } // external_cost (float, not null)
		[DataMember(Order = 7, IsRequired = true)]
		[Required]
		[Display(Name="External price")]
		public double ExternalPrice { get; set; } // external_price (float, not null)
		[DataMember(Order = 8, IsRequired = true)]
		[Required]
		[Display(Name="Margin")]
		public double Margin { get; set; } // margin (float, not null)
		[DataMember(Order = 9, IsRequired = true)]
		[Required]
		[Display(Name="Billing period start date")]
		public System.DateTime BillingPeriodStartDate { get; set; } // billing_period_start_date (date, not null)
	}

}
// </auto-generated>

#pragma warning disable
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using System.CodeDom.Compiler;

namespace TalleRex.EnterpriseServer.Data {
	// AzureRateCardMeterRate
	[DataContract()]
	[GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
	public partial class AzureRateCardMeterRate {
		[DataMember(Order = 1, IsRequired = true)]
		[Required]
		[Key]
		[Display(Name="Meter ID")]
		public long MeterId { get; set; } // meter_id (Primary key) (bigint, not null)
		[DataMember(Order = 2, IsRequired = true)]
		[Required]
		[Key]
		[Display(Name="Minimum value")]
		public decimal MinimumValue { get; set; } // minimum_value (Primary key) (money, not null)
		[DataMember(Order = 3, IsRequired = true)]
		[Required]
		[Display(Name="Price")]
		public double Price { get; set; } // price (float, not null)

		// Foreign keys
		/// <summary>
		/// Parent AzureRateCardMeter pointed by [azure_rate_card_meter_rate].([meter_id]) (FK_azure_rate_card_meter_rate_azure_rate_card_meter)
		/// </summary>
		[JsonIgnore]
		public virtual AzureRateCardMeter AzureRateCardMeter { get; set; } // FK_azure_rate_card_meter_rate_azure_rate_card_meter
	}

}
// </auto-generated>

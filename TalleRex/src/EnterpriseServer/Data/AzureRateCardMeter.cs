#pragma warning disable
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using System.CodeDom.Compiler;

namespace TalleRex.EnterpriseServer.Data {
	// AzureRateCardMeter
	[DataContract()]
	[GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
	public partial class AzureRateCardMeter {
		[DataMember(Order = 1, IsRequired = true)]
		[Required]
		[Key]
		[Display(Name="Id")]
		public long Id { get; set; } // id (Primary key) (bigint, not null)
		[DataMember(Order = 2, IsRequired = true)]
		[Required]
		[MaxLength(36), StringLength(36)]
		[Display(Name="Resource ID")]
		public string ResourceId { get; set; } // resource_id (varchar(36), not null)
		[DataMember(Order = 3, IsRequired = true)]
		[Required]
		[Display(Name="Effective date")]
		public System.DateTime EffectiveDate { get; set; } // effective_date (datetime, not null)
		[DataMember(Order = 4, IsRequired = true)]
		[Required]
		[MaxLength(256), StringLength(256)]
		[Display(Name="Name")]
		public string Name { get; set; } // name (varchar(256), not null)
		[DataMember(Order = 5, IsRequired = true)]
		[Required]
		[MaxLength(256), StringLength(256)]
		[Display(Name="Category")]
		public string Category { get; set; } // category (varchar(256), not null)
		[DataMember(Order = 6, IsRequired = true)]
		[Required]
		[MaxLength(256), StringLength(256)]
		[Display(Name="Subcategory")]
		public string Subcategory { get; set; } // subcategory (varchar(256), not null)
		[DataMember(Order = 7, IsRequired = true)]
		[Required]
		[MaxLength(50), StringLength(50)]
		[Display(Name="Region")]
		public string Region { get; set; } // region (varchar(50), not null)
		[DataMember(Order = 8, IsRequired = true)]
		[Required]
		[MaxLength(50), StringLength(50)]
		[Display(Name="Unit")]
		public string Unit { get; set; } // unit (varchar(50), not null)
		[DataMember(Order = 9, IsRequired = true)]
		[Required]
		[Display(Name="Included quantity")]
		public double IncludedQuantity { get; set; } // included_quantity (float, not null)
		[DataMember(Order = 10, IsRequired = true)]
		[Required]
		[Display(Name="Rate card ID")]
		public int RateCardId { get; set; } // rate_card_id (int, not null)
		[DataMember(Order = 11, IsRequired = true)]
		[Required]
		[Display(Name="Enabled")]
		public bool Enabled { get; set; } // enabled (bit, not null)
		[DataMember(Order = 12, IsRequired = true)]
		[Required]
		[Display(Name="Adding time")]
		public System.DateTime AddingTime { get; set; } // adding_time (datetime, not null)

		// Reverse navigation
		[JsonIgnore]
		/// <summary>
		/// Child AzureRateCardMeterRates where [azure_rate_card_meter_rate].[meter_id] point to this entity (unidirectional association)
		/// </summary>
		public virtual System.Collections.Generic.ICollection<AzureRateCardMeterRate> AzureRateCardMeterRates { get; set; } // azure_rate_card_meter_rate.FK_azure_rate_card_meter_rate_azure_rate_card_meter
		[JsonIgnore]
		/// <summary>
		/// Child AzureRateCardMeterTags where [azure_rate_card_meter_tag].[meter_id] point to this entity (FK_azure_rate_card_meter_tag_azure_rate_card_meter)
		/// </summary>
		public virtual System.Collections.Generic.ICollection<AzureRateCardMeterTag> AzureRateCardMeterTags { get; set; } // azure_rate_card_meter_tag.FK_azure_rate_card_meter_tag_azure_rate_card_meter

		// Foreign keys
		/// <summary>
		/// Parent AzureRateCard pointed by [azure_rate_card_meter].([rate_card_id]) (FK_azure_rate_card_meter_azure_rate_card)
		/// </summary>
		[JsonIgnore]
		public virtual AzureRateCard AzureRateCard { get; set; } // FK_azure_rate_card_meter_azure_rate_card
		public AzureRateCardMeter()
		{
			Enabled = true;
			AddingTime = System.DateTime.Now;
			AzureRateCardMeterRates = new System.Collections.Generic.List<AzureRateCardMeterRate>();
			AzureRateCardMeterTags = new System.Collections.Generic.List<AzureRateCardMeterTag>();
		}
	}

}
// </auto-generated>

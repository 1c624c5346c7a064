#pragma warning disable
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using System.CodeDom.Compiler;

namespace TalleRex.EnterpriseServer.Data {
	[DataContract()]
	[GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
	public partial class AzureRateCard {
		[DataMember(Order = 1, IsRequired = true)]
		[Required]
		[Key]
		[Display(Name="Id")]
		public int Id { get; set; } // id (Primary key) (int, not null)
		[DataMember(Order = 2, IsRequired = true)]
		[Required]
		[MaxLength(10), StringLength(10)]
		[Display(Name="Currency")]
		public string Currency { get; set; } // currency (varchar(10), not null)
		[DataMember(Order = 3, IsRequired = true)]
		[Required]
		[MaxLength(10), StringLength(10)]
		[Display(Name="Region")]
		public string Region { get; set; } // region (varchar(10), not null)

		// Reverse navigation
		[JsonIgnore]
		/// <summary>
		/// Child AzureRateCardMeters where [azure_rate_card_meter].[rate_card_id] point to this entity (FK_azure_rate_card_meter_azure_rate_card)
		/// </summary>
		public virtual System.Collections.Generic.ICollection<AzureRateCardMeter> AzureRateCardMeters { get; set; } // azure_rate_card_meter.FK_azure_rate_card_meter_azure_rate_card
		public AzureRateCard()
		{
			AzureRateCardMeters = new System.Collections.Generic.List<AzureRateCardMeter>();
		}
	}

}
// </auto-generated>

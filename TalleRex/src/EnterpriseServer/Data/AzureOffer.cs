#pragma warning disable
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using System.CodeDom.Compiler;

namespace TalleRex.EnterpriseServer.Data {
	[DataContract()]
	[GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
	public partial class AzureOffer {
		[DataMember(Order = 1, IsRequired = true)]
		[Required]
		[MaxLength(200), StringLength(200)]
		[Key]
		[Display(Name="Offer ID")]
		public string OfferId { get; set; } // OfferId (Primary key) (varchar(200), not null)
		[DataMember(Order = 2, IsRequired = true)]
		[Required]
		[MaxLength(300), StringLength(300)]
		[Display(Name="Display name")]
		public string DisplayName { get; set; } // DisplayName (varchar(300), not null)
		[DataMember(Order = 3, IsRequired = true)]
		[Required]
		[MaxLength(500), StringLength(500)]
		[Display(Name="Offer url")]
		public string OfferUrl { get; set; } // OfferUrl (varchar(500), not null)
		[DataMember(Order = 4, IsRequired = true)]
		[Required]
		[Display(Name="Updated")]
		public bool Updated { get; set; } // Updated (bit, not null)
		public AzureOffer()
		{
			Updated = false;
		}
	}

}
// </auto-generated>

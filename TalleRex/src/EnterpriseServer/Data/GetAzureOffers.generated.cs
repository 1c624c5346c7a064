namespace TalleRex.EnterpriseServer.Data
{
	using System.ComponentModel;
	using System.ComponentModel.DataAnnotations;
	using System.ComponentModel.DataAnnotations.Schema;
	using System.Runtime.Serialization;
	using System.Xml.Serialization;

	[DataContract]
	[System.CodeDom.Compiler.GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
	public class GetAzureOffersReturnModel
	{
		[DataMember(Order = 1, IsRequired = true)]
		public string OfferId { get; set; }

		[DataMember(Order = 2, IsRequired = true)]
		public string DisplayName { get; set; }

		[DataMember(Order = 3, IsRequired = true)]
		public string OfferUrl { get; set; }
	}
}

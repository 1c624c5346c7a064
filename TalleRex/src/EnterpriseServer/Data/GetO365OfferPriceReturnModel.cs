namespace TalleRex.EnterpriseServer.Data
{
	using System.Collections.Generic; // Used for reverse engineering
	using System.CodeDom.Compiler;
	using System.Runtime.Serialization;
	using System.Data.SqlClient;

	[DataContract]
	[GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
	public class GetO365OfferPriceReturnModel
	{
		[DataMember(IsRequired = true, Order = 1)]
		public int ID { get; set; }

		[DataMember(IsRequired = true, Order = 2)]
		public string OfferId { get; set; }

		[DataMember(IsRequired = true, Order = 3)]
		public string Currency { get; set; }

		[DataMember(IsRequired = false, Order = 4)]
		public double? ListPrice { get; set; }

		[DataMember(IsRequired = false, Order = 5)]
		public double? ErpPrice { get; set; }

	}
}

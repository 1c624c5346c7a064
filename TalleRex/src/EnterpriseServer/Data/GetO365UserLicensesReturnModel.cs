namespace TalleRex.EnterpriseServer.Data
{
	using System;
	using System.Collections.Generic; // Used for reverse engineering
	using System.CodeDom.Compiler;
	using System.Runtime.Serialization;
	using System.Data.SqlClient;

	[DataContract]
	[GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
	public class GetO365UserLicensesReturnModel
	{
		[DataMember(IsRequired = true, Order = 1)]
		public int ID { get; set; }

		[DataMember(IsRequired = true, Order = 2)]
		public string OfferId { get; set; }

		[DataMember(IsRequired = true, Order = 3)]
		public int ItemID { get; set; }

		[DataMember(IsRequired = true, Order = 4)]
		public int AccountID { get; set; }

		[DataMember(IsRequired = true, Order = 5)]
		public Guid SkuId { get; set; }

	}
}

namespace TalleRex.EnterpriseServer.Data
{
	using System.Collections.Generic; // Used for reverse engineering
	using System.CodeDom.Compiler;
	using System.Runtime.Serialization;
	using System.Data.SqlClient;

	[DataContract]
	[GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
	public class GetOrganizationEmailSignaturesReturnModel
	{
		[DataMember(IsRequired = true, Order = 1)]
		public int ID { get; set; }

		[DataMember(IsRequired = true, Order = 2)]
		public int ItemID { get; set; }

		[DataMember(IsRequired = true, Order = 3)]
		public string Name { get; set; }

		[DataMember(IsRequired = true, Order = 4)]
		public string Text { get; set; }

	}
}

namespace TalleRex.EnterpriseServer.Data
{
	using System.Collections.Generic; // Used for reverse engineering
	using System.CodeDom.Compiler;
	using System.Runtime.Serialization;
	using System.Data.SqlClient;

	[DataContract]
	[GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
	public class GetOrganizationLocationsReturnModel
	{
		[DataMember(IsRequired = true, Order = 1)]
		public int ID { get; set; }

		[DataMember(IsRequired = true, Order = 2)]
		public int ItemID { get; set; }

		[DataMember(IsRequired = true, Order = 3)]
		public string LocationName { get; set; }

		[DataMember(IsRequired = true, Order = 4)]
		public string LocationId { get; set; }

		[DataMember(IsRequired = false, Order = 5)]
		public int? ManagerAccountId { get; set; }

	}
}

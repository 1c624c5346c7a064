namespace TalleRex.EnterpriseServer.Data
{
	using System.Collections.Generic; // Used for reverse engineering
	using System.CodeDom.Compiler;
	using System.Runtime.Serialization;
	using System.Data.SqlClient;

	[DataContract]
	[GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
	public class GetOrganizationObjectsByDomainReturnModel
	{
		[DataMember(IsRequired = true, Order = 1)]
		public string ObjectName { get; set; }

		[DataMember(IsRequired = false, Order = 2)]
		public int? ObjectID { get; set; }

		[DataMember(IsRequired = false, Order = 3)]
		public int? ObjectType { get; set; }

		[DataMember(IsRequired = true, Order = 4)]
		public string DisplayName { get; set; }

		[DataMember(IsRequired = false, Order = 5)]
		public int? OwnerID { get; set; }

	}
}

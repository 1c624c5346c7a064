namespace TalleRex.EnterpriseServer.Data
{
	using System.Collections.Generic; // Used for reverse engineering
	using System.CodeDom.Compiler;
	using System.Runtime.Serialization;
	using System.Data.SqlClient;

	[DataContract]
	[GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
	public class GetO365UserRolesReturnModel
	{
		[DataMember(IsRequired = true, Order = 1)]
		public int ID { get; set; }

		[DataMember(IsRequired = true, Order = 2)]
		public int ItemID { get; set; }

		[DataMember(IsRequired = true, Order = 3)]
		public int AccountID { get; set; }

		[DataMember(IsRequired = true, Order = 4)]
		public int O365UserRole { get; set; }

	}
}

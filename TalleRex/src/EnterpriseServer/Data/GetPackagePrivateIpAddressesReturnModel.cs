namespace TalleRex.EnterpriseServer.Data
{
	using System.Collections.Generic; // Used for reverse engineering
	using System.CodeDom.Compiler;
	using System.Runtime.Serialization;
	using System.Data.SqlClient;

	[DataContract]
	[GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
	public class GetPackagePrivateIpAddressesReturnModel
	{
		[DataMember(IsRequired = true, Order = 1)]
		public int PrivateAddressID { get; set; }

		[DataMember(IsRequired = true, Order = 2)]
		public string IPAddress { get; set; }

		[DataMember(IsRequired = true, Order = 3)]
		public int ItemID { get; set; }

		[DataMember(IsRequired = true, Order = 4)]
		public string ItemName { get; set; }

		[DataMember(IsRequired = true, Order = 5)]
		public bool IsPrimary { get; set; }

	}
}

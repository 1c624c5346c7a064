namespace TalleRex.EnterpriseServer.Data
{
	using System.Collections.Generic; // Used for reverse engineering
	using System.CodeDom.Compiler;
	using System.Runtime.Serialization;
	using System.Data.SqlClient;

	[DataContract]
	[GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
	public class GetPackageIpAddressReturnModel
	{
		[DataMember(IsRequired = true, Order = 1)]
		public int PackageAddressID { get; set; }

		[DataMember(IsRequired = true, Order = 2)]
		public int AddressID { get; set; }

		[DataMember(IsRequired = true, Order = 3)]
		public string ExternalIP { get; set; }

		[DataMember(IsRequired = true, Order = 4)]
		public string InternalIP { get; set; }

		[DataMember(IsRequired = true, Order = 5)]
		public string SubnetMask { get; set; }

		[DataMember(IsRequired = true, Order = 6)]
		public string DefaultGateway { get; set; }

		[DataMember(IsRequired = false, Order = 7)]
		public int? ItemID { get; set; }

		[DataMember(IsRequired = true, Order = 8)]
		public string ItemName { get; set; }

		[DataMember(IsRequired = true, Order = 9)]
		public int PackageID { get; set; }

		[DataMember(IsRequired = true, Order = 10)]
		public string PackageName { get; set; }

		[DataMember(IsRequired = true, Order = 11)]
		public int UserID { get; set; }

		[DataMember(IsRequired = true, Order = 12)]
		public string Username { get; set; }

		[DataMember(IsRequired = false, Order = 13)]
		public bool? IsPrimary { get; set; }

	}
}

namespace TalleRex.EnterpriseServer.Data
{
	using System;
	using System.Collections.Generic; // Used for reverse engineering
	using System.CodeDom.Compiler;
	using System.Runtime.Serialization;
	using System.Data.SqlClient;

	[DataContract]
	[GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
	public class GetPackagePackagesReturnModel
	{
		[DataMember(IsRequired = true, Order = 1)]
		public int PackageID { get; set; }

		[DataMember(IsRequired = false, Order = 2)]
		public int? ParentPackageID { get; set; }

		[DataMember(IsRequired = true, Order = 3)]
		public string PackageName { get; set; }

		[DataMember(IsRequired = true, Order = 4)]
		public int StatusID { get; set; }

		[DataMember(IsRequired = false, Order = 5)]
		public DateTime? PurchaseDate { get; set; }

		[DataMember(IsRequired = false, Order = 6)]
		public int? ServerID { get; set; }

		[DataMember(IsRequired = true, Order = 7)]
		public string ServerName { get; set; }

		[DataMember(IsRequired = true, Order = 8)]
		public string ServerComments { get; set; }

		[DataMember(IsRequired = false, Order = 9)]
		public bool? VirtualServer { get; set; }

		[DataMember(IsRequired = false, Order = 10)]
		public int? PlanID { get; set; }

		[DataMember(IsRequired = true, Order = 11)]
		public string PlanName { get; set; }

		[DataMember(IsRequired = true, Order = 12)]
		public int UserID { get; set; }

		[DataMember(IsRequired = true, Order = 13)]
		public string Username { get; set; }

		[DataMember(IsRequired = true, Order = 14)]
		public string FirstName { get; set; }

		[DataMember(IsRequired = true, Order = 15)]
		public string LastName { get; set; }

		[DataMember(IsRequired = true, Order = 16)]
		public int RoleID { get; set; }

		[DataMember(IsRequired = true, Order = 17)]
		public string Email { get; set; }

	}
}

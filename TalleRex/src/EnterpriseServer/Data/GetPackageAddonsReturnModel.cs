namespace TalleRex.EnterpriseServer.Data
{
	using System;
	using System.Collections.Generic; // Used for reverse engineering
	using System.CodeDom.Compiler;
	using System.Runtime.Serialization;
	using System.Data.SqlClient;

	[DataContract]
	[GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
	public class GetPackageAddonsReturnModel
	{
		[DataMember(IsRequired = true, Order = 1)]
		public int PackageAddonID { get; set; }

		[DataMember(IsRequired = false, Order = 2)]
		public int? PackageID { get; set; }

		[DataMember(IsRequired = false, Order = 3)]
		public int? PlanID { get; set; }

		[DataMember(IsRequired = false, Order = 4)]
		public int? Quantity { get; set; }

		[DataMember(IsRequired = false, Order = 5)]
		public DateTime? PurchaseDate { get; set; }

		[DataMember(IsRequired = false, Order = 6)]
		public int? StatusID { get; set; }

		[DataMember(IsRequired = true, Order = 7)]
		public string Comments { get; set; }

		[DataMember(IsRequired = true, Order = 8)]
		public string PlanName { get; set; }

		[DataMember(IsRequired = true, Order = 9)]
		public string PlanDescription { get; set; }

		[DataMember(IsRequired = false, Order = 10)]
		public bool? IsEcommerceManaged { get; set; }

	}
}

namespace TalleRex.EnterpriseServer.Data
{
	using System.Collections.Generic; // Used for reverse engineering
	using System.CodeDom.Compiler;
	using System.Runtime.Serialization;
	using System.Data.SqlClient;

	[DataContract]
	[GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
	public class GetPackageExceedingQuotasReturnModel
	{
		[DataMember(IsRequired = false, Order = 1)]
		public int? QuotaID { get; set; }

		[DataMember(IsRequired = true, Order = 2)]
		public string QuotaName { get; set; }

		[DataMember(IsRequired = false, Order = 3)]
		public int? QuotaValue { get; set; }

	}
}

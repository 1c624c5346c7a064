namespace TalleRex.EnterpriseServer.Data
{
	using System.Collections.Generic; // Used for reverse engineering
	using System.CodeDom.Compiler;
	using System.Runtime.Serialization;
	using System.Data.SqlClient;

	[DataContract]
	[GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
	public class GetOrganizationStatisticsReturnModel
	{
		[DataMember(IsRequired = false, Order = 1)]
		public int? CreatedUsers { get; set; }

		[DataMember(IsRequired = false, Order = 2)]
		public int? CreatedDomains { get; set; }

		[DataMember(IsRequired = false, Order = 3)]
		public int? CreatedGroups { get; set; }

		[DataMember(IsRequired = false, Order = 4)]
		public int? DeletedUsers { get; set; }

		[DataMember(IsRequired = false, Order = 5)]
		public int? CreatedDevices { get; set; }

		[DataMember(IsRequired = false, Order = 6)]
		public int? CreatedAdSyncUsers { get; set; }

		[DataMember(IsRequired = false, Order = 7)]
		public int? CreatedSbrDomains { get; set; }

	}
}

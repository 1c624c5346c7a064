namespace TalleRex.EnterpriseServer.Data
{
	using System.Collections.Generic; // Used for reverse engineering
	using System.CodeDom.Compiler;
	using System.Runtime.Serialization;
	using System.Data.SqlClient;

	[DataContract]
	[GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
	public class GetOrgUserRemoteUsersReturnModel
	{
		[DataMember(IsRequired = true, Order = 1)]
		public int ID { get; set; }

		[DataMember(IsRequired = true, Order = 2)]
		public int DeviceId { get; set; }

		[DataMember(IsRequired = true, Order = 3)]
		public string DisplayName { get; set; }

		[DataMember(IsRequired = true, Order = 4)]
		public string UserPrincipalName { get; set; }

		[DataMember(IsRequired = false, Order = 5)]
		public int? MappedAccountId { get; set; }

		[DataMember(IsRequired = false, Order = 6)]
		public bool? IsImported { get; set; }

		[DataMember(IsRequired = true, Order = 7)]
		public string Info { get; set; }

	}
}

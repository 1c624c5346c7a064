namespace TalleRex.EnterpriseServer.Data
{
	using System;
	using System.Collections.Generic; // Used for reverse engineering
	using System.CodeDom.Compiler;
	using System.Runtime.Serialization;
	using System.Data.SqlClient;

	[DataContract]
	[GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
	public class GetOrganizationDeletedUserReturnModel
	{
		[DataMember(IsRequired = true, Order = 1)]
		public int AccountID { get; set; }

		[DataMember(IsRequired = true, Order = 2)]
		public int OriginAT { get; set; }

		[DataMember(IsRequired = false, Order = 3)]
		public DateTime? DeletedOn { get; set; }

		[DataMember(IsRequired = false, Order = 4)]
		public int? DeletedBy { get; set; }

	}
}

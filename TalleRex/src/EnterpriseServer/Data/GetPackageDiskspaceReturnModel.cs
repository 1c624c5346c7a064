namespace TalleRex.EnterpriseServer.Data
{
	using System.Collections.Generic; // Used for reverse engineering
	using System.CodeDom.Compiler;
	using System.Runtime.Serialization;
	using System.Data.SqlClient;

	[DataContract]
	[GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
	public class GetPackageDiskspaceReturnModel
	{
		[DataMember(IsRequired = true, Order = 1)]
		public int GroupID { get; set; }

		[DataMember(IsRequired = true, Order = 2)]
		public string GroupName { get; set; }

		[DataMember(IsRequired = false, Order = 3)]
		public double? Diskspace { get; set; }

		[DataMember(IsRequired = false, Order = 4)]
		public long? DiskspaceBytes { get; set; }

	}
}

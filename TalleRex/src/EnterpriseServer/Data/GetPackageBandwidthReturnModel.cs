namespace TalleRex.EnterpriseServer.Data
{
	using System.Collections.Generic; // Used for reverse engineering
	using System.CodeDom.Compiler;
	using System.Runtime.Serialization;
	using System.Data.SqlClient;

	[DataContract]
	[GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
	public class GetPackageBandwidthReturnModel
	{
		[DataMember(IsRequired = true, Order = 1)]
		public int GroupID { get; set; }

		[DataMember(IsRequired = true, Order = 2)]
		public string GroupName { get; set; }

		[DataMember(IsRequired = false, Order = 3)]
		public double? MegaBytesSent { get; set; }

		[DataMember(IsRequired = false, Order = 4)]
		public double? MegaBytesReceived { get; set; }

		[DataMember(IsRequired = false, Order = 5)]
		public double? MegaBytesTotal { get; set; }

		[DataMember(IsRequired = false, Order = 6)]
		public long? BytesSent { get; set; }

		[DataMember(IsRequired = false, Order = 7)]
		public long? BytesReceived { get; set; }

		[DataMember(IsRequired = false, Order = 8)]
		public long? BytesTotal { get; set; }

	}
}

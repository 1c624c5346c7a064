namespace TalleRex.EnterpriseServer.Data
{
	using System.Collections.Generic; // Used for reverse engineering
	using System.CodeDom.Compiler;
	using System.Runtime.Serialization;
	using System.Data.SqlClient;

	[DataContract]
	[GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
	public class GetOrganizationStoragSpaceFoldersReturnModel
	{
		[DataMember(IsRequired = true, Order = 1)]
		public int ID { get; set; }

		[DataMember(IsRequired = true, Order = 2)]
		public string Name { get; set; }

		[DataMember(IsRequired = true, Order = 3)]
		public int StorageSpaceId { get; set; }

		[DataMember(IsRequired = true, Order = 4)]
		public string Path { get; set; }

		[DataMember(IsRequired = true, Order = 5)]
		public string UncPath { get; set; }

		[DataMember(IsRequired = true, Order = 6)]
		public bool IsShared { get; set; }

		[DataMember(IsRequired = true, Order = 7)]
		public int FsrmQuotaType { get; set; }

		[DataMember(IsRequired = true, Order = 8)]
		public long FsrmQuotaSizeBytes { get; set; }

	}
}

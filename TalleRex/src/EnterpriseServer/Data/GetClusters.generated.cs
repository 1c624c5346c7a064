namespace TalleRex.EnterpriseServer.Data
{
	using System.ComponentModel.DataAnnotations;
	using System.ComponentModel.DataAnnotations.Schema;
	using System.Runtime.Serialization;
	using System.Xml.Serialization;

	[DataContract]
	[System.CodeDom.Compiler.GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
	public class GetClustersReturnModel
	{
		[DataMember(Order = 1, IsRequired = true)]
		public int ClusterID { get; set; }

		[DataMember(Order = 2, IsRequired = true)]
		public string ClusterName { get; set; }
	}
}

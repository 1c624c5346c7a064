namespace TalleRex.EnterpriseServer.Data
{
	using System.ComponentModel.DataAnnotations;
	using System.ComponentModel.DataAnnotations.Schema;
	using System.Runtime.Serialization;
	using System.Xml.Serialization;

	[DataContract]
	[System.CodeDom.Compiler.GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
	public class GetBackgroundTaskParamsReturnModel
	{
		[DataMember(Order = 1, IsRequired = true)]
		public int ParameterID { get; set; }

		[DataMember(Order = 2, IsRequired = true)]
		public int TaskID { get; set; }

		[DataMember(Order = 3, IsRequired = true)]
		public string Name { get; set; }

		[DataMember(Order = 4, IsRequired = true)]
		public string SerializerValue { get; set; }

		[DataMember(Order = 5, IsRequired = true)]
		public string TypeName { get; set; }
	}
}

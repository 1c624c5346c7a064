namespace TalleRex.EnterpriseServer.Data
{
	using System.ComponentModel.DataAnnotations;
	using System.ComponentModel.DataAnnotations.Schema;
	using System.Runtime.Serialization;
	using System.Xml.Serialization;

	[DataContract]
	[System.CodeDom.Compiler.GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
	public class GetBlackBerryUsersCountReturnModel
	{
		[DataMember(Order = 1, IsRequired = false)]
		public int? Column1 { get; set; }
	}
}

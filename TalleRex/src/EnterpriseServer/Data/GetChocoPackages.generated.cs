namespace TalleRex.EnterpriseServer.Data
{
	using System;
	using System.ComponentModel;
	using System.ComponentModel.DataAnnotations;
	using System.ComponentModel.DataAnnotations.Schema;
	using System.Runtime.Serialization;
	using System.Xml.Serialization;

	[DataContract]
	[System.CodeDom.Compiler.GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
	public class GetChocoPackagesReturnModel
	{
		[DataMember(Order = 1, IsRequired = true)]
		public int ID { get; set; }

		[DataMember(Order = 2, IsRequired = true)]
		public int SourceID { get; set; }

		[DataMember(Order = 3, IsRequired = true)]
		public string Name { get; set; }

		[DataMember(Order = 4, IsRequired = true)]
		public string Title { get; set; }

		[DataMember(Order = 5, IsRequired = true)]
		public string Version { get; set; }

		[DataMember(Order = 6, IsRequired = false)]
		public System.DateTime? PublishedDate { get; set; }

		[DataMember(Order = 7, IsRequired = true)]
		public string Description { get; set; }

		[DataMember(Order = 8, IsRequired = true)]
		public int Status { get; set; }
	}
}

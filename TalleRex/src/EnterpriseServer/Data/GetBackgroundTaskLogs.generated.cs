namespace TalleRex.EnterpriseServer.Data
{
	using System;
	using System.ComponentModel.DataAnnotations;
	using System.ComponentModel.DataAnnotations.Schema;
	using System.Runtime.Serialization;
	using System.Xml.Serialization;

	[DataContract]
	[System.CodeDom.Compiler.GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
	public class GetBackgroundTaskLogsReturnModel
	{
		[DataMember(Order = 1, IsRequired = true)]
		public int LogID { get; set; }

		[DataMember(Order = 2, IsRequired = true)]
		public int TaskID { get; set; }

		[DataMember(Order = 3, IsRequired = false)]
		public System.DateTime? Date { get; set; }

		[DataMember(Order = 4, IsRequired = true)]
		public string ExceptionStackTrace { get; set; }

		[DataMember(Order = 5, IsRequired = false)]
		public int? InnerTaskStart { get; set; }

		[DataMember(Order = 6, IsRequired = false)]
		public int? Severity { get; set; }

		[DataMember(Order = 7, IsRequired = true)]
		public string Text { get; set; }

		[DataMember(Order = 8, IsRequired = true)]
		public string XmlParameters { get; set; }
	}
}

namespace TalleRex.EnterpriseServer.Data
{
	using System;
	using System.ComponentModel.DataAnnotations;
	using System.ComponentModel.DataAnnotations.Schema;
	using System.Runtime.Serialization;
	using System.Xml.Serialization;

	[DataContract]
	[System.CodeDom.Compiler.GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
	public class GetBackgroundTaskReturnModel
	{
		[DataMember(Order = 1, IsRequired = true)]
		public int ID { get; set; }

		[DataMember(Order = 2, IsRequired = true)]
		public System.Guid Guid { get; set; }

		[DataMember(Order = 3, IsRequired = true)]
		public string TaskID { get; set; }

		[DataMember(Order = 4, IsRequired = true)]
		public int ScheduleID { get; set; }

		[DataMember(Order = 5, IsRequired = true)]
		public int PackageID { get; set; }

		[DataMember(Order = 6, IsRequired = true)]
		public int UserID { get; set; }

		[DataMember(Order = 7, IsRequired = true)]
		public int EffectiveUserID { get; set; }

		[DataMember(Order = 8, IsRequired = true)]
		public string TaskName { get; set; }

		[DataMember(Order = 9, IsRequired = false)]
		public int? ItemID { get; set; }

		[DataMember(Order = 10, IsRequired = true)]
		public string ItemName { get; set; }

		[DataMember(Order = 11, IsRequired = true)]
		public System.DateTime StartDate { get; set; }

		[DataMember(Order = 12, IsRequired = false)]
		public System.DateTime? FinishDate { get; set; }

		[DataMember(Order = 13, IsRequired = true)]
		public int IndicatorCurrent { get; set; }

		[DataMember(Order = 14, IsRequired = true)]
		public int IndicatorMaximum { get; set; }

		[DataMember(Order = 15, IsRequired = true)]
		public int MaximumExecutionTime { get; set; }

		[DataMember(Order = 16, IsRequired = true)]
		public string Source { get; set; }

		[DataMember(Order = 17, IsRequired = true)]
		public int Severity { get; set; }

		[DataMember(Order = 18, IsRequired = false)]
		public bool? Completed { get; set; }

		[DataMember(Order = 19, IsRequired = false)]
		public bool? NotifyOnComplete { get; set; }

		[DataMember(Order = 20, IsRequired = true)]
		public int Status { get; set; }
	}
}

namespace TalleRex.EnterpriseServer.Data
{
	using System;
	using System.ComponentModel.DataAnnotations;
	using System.ComponentModel.DataAnnotations.Schema;
	using System.Runtime.Serialization;
	using System.Xml.Serialization;

	[DataContract]
	[System.CodeDom.Compiler.GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
	public class GetAzureConsumedDataReturnModel
	{
		[DataMember(Order = 1, IsRequired = false)]
		public System.DateTime? StartDateTimeUtc { get; set; }

		[DataMember(Order = 2, IsRequired = false)]
		public System.DateTime? EndDateTimeUtc { get; set; }

		[DataMember(Order = 3, IsRequired = true)]
		public string ResourceId { get; set; }

		[DataMember(Order = 4, IsRequired = true)]
		public string ResourceCategory { get; set; }

		[DataMember(Order = 5, IsRequired = true)]
		public string ResourceSubcategory { get; set; }

		[DataMember(Order = 6, IsRequired = true)]
		public string ResourceName { get; set; }

		[DataMember(Order = 7, IsRequired = true)]
		public string ResourceUri { get; set; }

		[DataMember(Order = 8, IsRequired = true)]
		public long MeterId { get; set; }

		[DataMember(Order = 9, IsRequired = true)]
		public string Unit { get; set; }

		[DataMember(Order = 10, IsRequired = false)]
		public double? Consumed { get; set; }

		[DataMember(Order = 11, IsRequired = true)]
		public double IncludedQuantity { get; set; }

		[DataMember(Order = 12, IsRequired = true)]
		public string Currency { get; set; }

		[DataMember(Order = 13, IsRequired = true)]
		public decimal PriceLevelMinValue { get; set; }

		[DataMember(Order = 14, IsRequired = false)]
		public decimal? PriceLevelMaxValue { get; set; }

		[DataMember(Order = 15, IsRequired = true)]
		public double Price { get; set; }
	}
}

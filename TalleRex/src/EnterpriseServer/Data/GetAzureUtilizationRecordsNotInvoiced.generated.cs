namespace TalleRex.EnterpriseServer.Data
{
	using System;
	using System.ComponentModel.DataAnnotations;
	using System.ComponentModel.DataAnnotations.Schema;
	using System.Runtime.Serialization;
	using System.Xml.Serialization;

	[DataContract]
	[System.CodeDom.Compiler.GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
	public class GetAzureUtilizationRecordsNotInvoicedReturnModel
	{
		[DataMember(Order = 1, IsRequired = true)]
		public long Id { get; set; }

		[DataMember(Order = 2, IsRequired = true)]
		public int OrganizationItemId { get; set; }

		[DataMember(Order = 3, IsRequired = true)]
		public System.DateTime UsageStartTimeUtc { get; set; }

		[DataMember(Order = 4, IsRequired = true)]
		public System.DateTime UsageEndTimeUtc { get; set; }

		[DataMember(Order = 5, IsRequired = true)]
		public double OriginTimeOffset { get; set; }

		[DataMember(Order = 6, IsRequired = true)]
		public string ResourceId { get; set; }

		[DataMember(Order = 7, IsRequired = true)]
		public string ResourceName { get; set; }

		[DataMember(Order = 8, IsRequired = true)]
		public string ResourceCategory { get; set; }

		[DataMember(Order = 9, IsRequired = true)]
		public string ResourceSubcategory { get; set; }

		[DataMember(Order = 10, IsRequired = true)]
		public double Quantity { get; set; }

		[DataMember(Order = 11, IsRequired = true)]
		public string Unit { get; set; }

		[DataMember(Order = 12, IsRequired = true)]
		public string ResourceUri { get; set; }

		[DataMember(Order = 13, IsRequired = true)]
		public string Location { get; set; }

		[DataMember(Order = 14, IsRequired = true)]
		public string PartNumber { get; set; }

		[DataMember(Order = 15, IsRequired = true)]
		public string OrderNumber { get; set; }

		[DataMember(Order = 16, IsRequired = true)]
		public string AttributesObjectType { get; set; }

		[DataMember(Order = 17, IsRequired = false)]
		public System.DateTime? BillingPeriodStartDate { get; set; }

		[DataMember(Order = 18, IsRequired = false)]
		public System.DateTime? BillingPeriodEndDate { get; set; }
	}
}

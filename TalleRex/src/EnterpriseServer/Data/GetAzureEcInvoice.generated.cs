namespace TalleRex.EnterpriseServer.Data
{
	using System;
	using System.ComponentModel.DataAnnotations;
	using System.ComponentModel.DataAnnotations.Schema;
	using System.Runtime.Serialization;
	using System.Xml.Serialization;

	[DataContract]
	[System.CodeDom.Compiler.GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
	public class GetAzureEcInvoiceReturnModel
	{
		[DataMember(Order = 1, IsRequired = true)]
		public int Id { get; set; }

		[DataMember(Order = 2, IsRequired = true)]
		public int UserId { get; set; }

		[DataMember(Order = 3, IsRequired = true)]
		public int OrganizationItemId { get; set; }

		[DataMember(Order = 4, IsRequired = true)]
		public decimal Amount { get; set; }

		[DataMember(Order = 5, IsRequired = true)]
		public string Currency { get; set; }

		[DataMember(Order = 6, IsRequired = false)]
		public int? TransactionId { get; set; }

		[DataMember(Order = 7, IsRequired = true)]
		public string Comment { get; set; }

		[DataMember(Order = 8, IsRequired = true)]
		public System.DateTime AddingTime { get; set; }
	}
}

namespace TalleRex.EnterpriseServer.Data
{
	using System;
	using System.ComponentModel.DataAnnotations;
	using System.ComponentModel.DataAnnotations.Schema;
	using System.Runtime.Serialization;
	using System.Xml.Serialization;

	[DataContract]
	[System.CodeDom.Compiler.GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
	public class GetCertificatesForSiteReturnModel
	{
		[DataMember(Order = 1, IsRequired = true)]
		public int ID { get; set; }

		[DataMember(Order = 2, IsRequired = true)]
		public int UserID { get; set; }

		[DataMember(Order = 3, IsRequired = true)]
		public int SiteID { get; set; }

		[DataMember(Order = 4, IsRequired = true)]
		public string FriendlyName { get; set; }

		[DataMember(Order = 5, IsRequired = true)]
		public string Hostname { get; set; }

		[DataMember(Order = 6, IsRequired = true)]
		public string DistinguishedName { get; set; }

		[DataMember(Order = 7, IsRequired = true)]
		public string CSR { get; set; }

		[DataMember(Order = 8, IsRequired = false)]
		public int? CSRLength { get; set; }

		[DataMember(Order = 9, IsRequired = true)]
		public string Certificate { get; set; }

		[DataMember(Order = 10, IsRequired = true)]
		public string Hash { get; set; }

		[DataMember(Order = 11, IsRequired = false)]
		public bool? Installed { get; set; }

		[DataMember(Order = 12, IsRequired = false)]
		public bool? IsRenewal { get; set; }

		[DataMember(Order = 13, IsRequired = false)]
		public System.DateTime? ValidFrom { get; set; }

		[DataMember(Order = 14, IsRequired = false)]
		public System.DateTime? ExpiryDate { get; set; }

		[DataMember(Order = 15, IsRequired = true)]
		public string SerialNumber { get; set; }

		[DataMember(Order = 16, IsRequired = false)]
		public int? PreviousId { get; set; }

		[DataMember(Order = 17, IsRequired = true)]
		public bool IsLetsEncryptCertificate { get; set; }

		[DataMember(Order = 18, IsRequired = true)]
		public string SAN { get; set; }
	}
}

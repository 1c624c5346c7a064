using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using EnterpriseServerBase;
using EnterpriseServerBase.ORM;

namespace TalleRex.EnterpriseServer.Data
{
    [System.Runtime.Serialization.DataContract]
	[System.CodeDom.Compiler.GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
	public class GetResellerDomainsReturnModel
    {
        [System.Runtime.Serialization.DataMember(Order = 1, IsRequired = true)]
		public int DomainID { get; set; } // DomainID

        [System.Runtime.Serialization.DataMember(Order = 2, IsRequired = true)]
		public int PackageID { get; set; } // PackageID

        [System.Runtime.Serialization.DataMember(Order = 3, IsRequired = false)]
		public int? ZoneItemID { get; set; } // ZoneItemID

        [System.Runtime.Serialization.DataMember(Order = 4, IsRequired = true)]
		public string DomainName { get; set; } // DomainName

        [System.Runtime.Serialization.DataMember(Order = 5, IsRequired = true)]
		public bool HostingAllowed { get; set; } // HostingAllowed

        [System.Runtime.Serialization.DataMember(Order = 6, IsRequired = false)]
		public int? WebSiteID { get; set; } // WebSiteID

        [System.Runtime.Serialization.DataMember(Order = 7, IsRequired = true)]
		public string ItemName { get; set; } // ItemName

        [System.Runtime.Serialization.DataMember(Order = 8, IsRequired = false)]
		public int? MailDomainID { get; set; } // MailDomainID

        [System.Runtime.Serialization.DataMember(Order = 9, IsRequired = true)]
		public string ItemName1 { get; set; } // ItemName1

	}

}

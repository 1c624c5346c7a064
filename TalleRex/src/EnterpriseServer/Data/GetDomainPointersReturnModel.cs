namespace TalleRex.EnterpriseServer.Data
{
    using Microsoft.EntityFrameworkCore;
    using System.Runtime.Serialization;

    [DataContract]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("EF.Reverse.POCO.Generator", "2.28.0.0")]
    public class GetDomainPointersReturnModel
    {
        [DataMember(Order = 1, IsRequired = true)]
        public int DomainID { get; set; } // int (not null)

        [DataMember(Order = 2, IsRequired = true)]
        public string DomainName { get; set; } // nvarchar(100) (not null)

        [DataMember(Order = 3, IsRequired = false)]
        public int? WebSiteID { get; set; } // int

        [DataMember(Order = 4, IsRequired = true)]
        public string WebSiteName { get; set; } // nvarchar(100) (not null)

    }
}

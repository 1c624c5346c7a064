namespace TalleRex.EnterpriseServer.Data
{
    using Microsoft.EntityFrameworkCore;
    using System.Runtime.Serialization;

    [DataContract]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("EF.Reverse.POCO.Generator", "2.28.0.0")]
    public class GetDomainReturnModel
    {
        [DataMember(Order = 1, IsRequired = true)]
        public int DomainID { get; set; } // int (not null)

        [DataMember(Order = 2, IsRequired = true)]
        public int PackageID { get; set; } // int (not null)

        [DataMember(Order = 3, IsRequired = false)]
        public int? ZoneItemID { get; set; } // int

        [DataMember(Order = 4, IsRequired = false)]
        public int? DomainItemID { get; set; } // int

        [DataMember(Order = 5, IsRequired = true)]
        public string DomainName { get; set; } // nvarchar(100) (not null)

        [DataMember(Order = 6, IsRequired = true)]
        public bool HostingAllowed { get; set; } // bit (not null)

        [DataMember(Order = 7, IsRequired = false)]
        public int? WebSiteID { get; set; } // int

        [DataMember(Order = 8, IsRequired = true)]
        public string WebSiteName { get; set; } // nvarchar(100) (not null)

        [DataMember(Order = 9, IsRequired = false)]
        public int? MailDomainID { get; set; } // int

        [DataMember(Order = 10, IsRequired = true)]
        public string MailDomainName { get; set; } // nvarchar(100) (not null)

        [DataMember(Order = 11, IsRequired = true)]
        public string ZoneName { get; set; } // varchar (not null)

        [DataMember(Order = 12, IsRequired = true)]
        public bool IsSubDomain { get; set; } // bit (not null)

        [DataMember(Order = 13, IsRequired = true)]
        public bool IsInstantAlias { get; set; } // bit (not null)

        [DataMember(Order = 14, IsRequired = true)]
        public bool IsDomainPointer { get; set; } // bit (not null)

    }
}

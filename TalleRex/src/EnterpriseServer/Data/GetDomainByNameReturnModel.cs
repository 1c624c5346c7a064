using System.Collections.Generic;
using System.CodeDom.Compiler;
using System.Runtime.Serialization;
using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Data
{
    [GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
    [DataContract]
    public class GetDomainByNameReturnModel
    {
        [DataMember(Order = 1, IsRequired = true)]
        public List<ResultSetModel1> ResultSet1;
        [GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
        public class ResultSetModel1
        {
            [DataMember(Order = 1, IsRequired = true)]
            public int DomainID { get; set; } // DomainID
            [DataMember(Order = 2, IsRequired = true)]
            public int PackageID { get; set; } // PackageID
            [DataMember(Order = 3, IsRequired = false)]
            public int? ZoneItemID { get; set; } // ZoneItemID
            [DataMember(Order = 4, IsRequired = false)]
            public int? DomainItemID { get; set; } // DomainItemID
            [DataMember(Order = 5, IsRequired = true)]
            public string DomainName { get; set; } // DomainName (length: 128)
            [DataMember(Order = 6, IsRequired = true)]
            public bool HostingAllowed { get; set; } // HostingAllowed
            [DataMember(Order = 7, IsRequired = false)]
            public int? WebSiteID { get; set; } // WebSiteID
            [DataMember(Order = 8, IsRequired = true)]
            public string WebSiteName { get; set; } // WebSiteName (length: 256)
            [DataMember(Order = 9, IsRequired = false)]
            public int? MailDomainID { get; set; } // MailDomainID
            [DataMember(Order = 10, IsRequired = true)]
            public string MailDomainName { get; set; } // MailDomainName (length: 256)
            [DataMember(Order = 11, IsRequired = true)]
            public string ZoneName { get; set; } // ZoneName (length: 256)
            [DataMember(Order = 12, IsRequired = true)]
            public bool IsSubDomain { get; set; } // IsSubDomain
            [DataMember(Order = 13, IsRequired = true)]
            public bool IsInstantAlias { get; set; } // IsInstantAlias
            [DataMember(Order = 14, IsRequired = true)]
            public bool IsDomainPointer { get; set; } // IsDomainPointer
        }
        [DataMember(Order = 2, IsRequired = true)]
        public List<ResultSetModel2> ResultSet2;
        [GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
        public class ResultSetModel2
        {
            [DataMember(Order = 1, IsRequired = true)]
            public int DomainID { get; set; } // DomainID
            [DataMember(Order = 2, IsRequired = true)]
            public int PackageID { get; set; } // PackageID
            [DataMember(Order = 3, IsRequired = false)]
            public int? ZoneItemID { get; set; } // ZoneItemID
            [DataMember(Order = 4, IsRequired = false)]
            public int? DomainItemID { get; set; } // DomainItemID
            [DataMember(Order = 5, IsRequired = true)]
            public string DomainName { get; set; } // DomainName (length: 128)
            [DataMember(Order = 6, IsRequired = true)]
            public bool HostingAllowed { get; set; } // HostingAllowed
            [DataMember(Order = 7, IsRequired = false)]
            public int? WebSiteID { get; set; } // WebSiteID
            [DataMember(Order = 8, IsRequired = true)]
            public string WebSiteName { get; set; } // WebSiteName (length: 256)
            [DataMember(Order = 9, IsRequired = false)]
            public int? MailDomainID { get; set; } // MailDomainID
            [DataMember(Order = 10, IsRequired = true)]
            public string MailDomainName { get; set; } // MailDomainName (length: 256)
            [DataMember(Order = 11, IsRequired = true)]
            public string ZoneName { get; set; } // ZoneName (length: 256)
            [DataMember(Order = 12, IsRequired = true)]
            public bool IsSubDomain { get; set; } // IsSubDomain
            [DataMember(Order = 13, IsRequired = true)]
            public bool IsInstantAlias { get; set; } // IsInstantAlias
            [DataMember(Order = 14, IsRequired = true)]
            public bool IsDomainPointer { get; set; } // IsDomainPointer
        }
    }
}

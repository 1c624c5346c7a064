namespace TalleRex.EnterpriseServer.Data
{
    using Microsoft.EntityFrameworkCore;
    using System.Runtime.Serialization;

    [DataContract]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("EF.Reverse.POCO.Generator", "2.28.0.0")]
    public class GetEmailSecurityRoutesReturnModel
    {
        [DataMember(Order = 1, IsRequired = true)]
        public int ID { get; set; } // int (not null)

        [DataMember(Order = 2, IsRequired = false)]
        public int? UserID { get; set; } // int

        [DataMember(Order = 3, IsRequired = true)]
        public string Name { get; set; } // nvarchar max (not null)

        [DataMember(Order = 4, IsRequired = true)]
        public string Route { get; set; } // nvarchar max (not null)

        [DataMember(Order = 5, IsRequired = true)]
        public string Username { get; set; } // nvarchar max (not null)

        [DataMember(Order = 6, IsRequired = false)]
        public int? RouteType { get; set; } // int

        [DataMember(Order = 7, IsRequired = false)]
        public int? SmartHostAuthMechanism { get; set; } // int

        [DataMember(Order = 8, IsRequired = false)]
        public bool? RequireTls { get; set; } // bit

        [DataMember(Order = 9, IsRequired = true)]
        public string AuthUsername { get; set; } // nvarchar max (not null)

        [DataMember(Order = 10, IsRequired = true)]
        public string AuthPassword { get; set; } // nvarchar max (not null)

        [DataMember(Order = 11, IsRequired = false)]
        public int? Port { get; set; } // int

        [DataMember(Order = 12, IsRequired = false)]
        public int? MaxMessageSize { get; set; } // int

    }
}

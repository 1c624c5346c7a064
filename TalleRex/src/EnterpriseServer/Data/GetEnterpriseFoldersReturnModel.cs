namespace TalleRex.EnterpriseServer.Data
{
    using Microsoft.EntityFrameworkCore;
    using System.Runtime.Serialization;

    [DataContract]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("EF.Reverse.POCO.Generator", "2.28.0.0")]
    public class GetEnterpriseFoldersReturnModel
    {
        [DataMember(Order = 1, IsRequired = true)]
        public string LocationDrive { get; set; } // varchar(50) (not null)

        [DataMember(Order = 2, IsRequired = true)]
        public string HomeFolder { get; set; } // varchar(128) (not null)

        [DataMember(Order = 3, IsRequired = true)]
        public string Domain { get; set; } // nvarchar(200) (not null)

    }
}

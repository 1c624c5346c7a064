using System.CodeDom.Compiler;
using System.Runtime.Serialization;
using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Data
{
    [GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
    [DataContract]
    public class GetCrmOrganizationUsersReturnModel
    {
        [DataMember(Order = 1, IsRequired = true)]
        public int AccountID { get; set; } // AccountID
        [DataMember(Order = 2, IsRequired = true)]
        public int ItemID { get; set; } // ItemID
        [DataMember(Order = 3, IsRequired = true)]
        public string AccountName { get; set; } // AccountName (length: 256)
        [DataMember(Order = 4, IsRequired = true)]
        public string DisplayName { get; set; } // DisplayName (length: 256)
        [DataMember(Order = 5, IsRequired = true)]
        public string PrimaryEmailAddress { get; set; } // PrimaryEmailAddress (length: 256)
        [DataMember(Order = 6, IsRequired = true)]
        public string SamAccountName { get; set; } // SamAccountName (length: 256)
    }
}

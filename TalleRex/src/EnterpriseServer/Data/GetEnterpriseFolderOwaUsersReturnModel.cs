namespace TalleRex.EnterpriseServer.Data
{
    using Microsoft.EntityFrameworkCore;
    using System.Runtime.Serialization;

    [DataContract]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("EF.Reverse.POCO.Generator", "2.28.0.0")]
    public class GetEnterpriseFolderOwaUsersReturnModel
    {
        [DataMember(Order = 1, IsRequired = false)]
        public int? AccountID { get; set; } // int

        [DataMember(Order = 2, IsRequired = false)]
        public int? ItemID { get; set; } // int

        [DataMember(Order = 3, IsRequired = false)]
        public int? AccountType { get; set; } // int

        [DataMember(Order = 4, IsRequired = true)]
        public string AccountName { get; set; } // nvarchar(100) (not null)

        [DataMember(Order = 5, IsRequired = true)]
        public string DisplayName { get; set; } // nvarchar(100) (not null)

        [DataMember(Order = 6, IsRequired = true)]
        public string PrimaryEmailAddress { get; set; } // nvarchar(300) (not null)

        [DataMember(Order = 7, IsRequired = false)]
        public bool? MailEnabledPublicFolder { get; set; } // bit

        [DataMember(Order = 8, IsRequired = false)]
        public int? MailboxPlanId { get; set; } // int

        [DataMember(Order = 9, IsRequired = true)]
        public string SubscriberNumber { get; set; } // nvarchar(32) (not null)

        [DataMember(Order = 10, IsRequired = true)]
        public string UserPrincipalName { get; set; } // nvarchar(1024) (not null)

    }
}

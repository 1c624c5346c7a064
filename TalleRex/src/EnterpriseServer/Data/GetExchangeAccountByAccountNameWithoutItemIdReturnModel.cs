namespace TalleRex.EnterpriseServer.Data
{
    using Microsoft.EntityFrameworkCore;
    using System.Runtime.Serialization;

    [DataContract]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("EF.Reverse.POCO.Generator", "2.28.0.0")]
    public class GetExchangeAccountByAccountNameWithoutItemIdReturnModel
    {
        [DataMember(Order = 1, IsRequired = true)]
        public int AccountID { get; set; } // int (not null)

        [DataMember(Order = 2, IsRequired = true)]
        public int ItemID { get; set; } // int (not null)

        [DataMember(Order = 3, IsRequired = true)]
        public int AccountType { get; set; } // int (not null)

        [DataMember(Order = 4, IsRequired = true)]
        public string AccountName { get; set; } // nvarchar(100) (not null)

        [DataMember(Order = 5, IsRequired = true)]
        public string DisplayName { get; set; } // nvarchar(100) (not null)

        [DataMember(Order = 6, IsRequired = true)]
        public string PrimaryEmailAddress { get; set; } // nvarchar(300) (not null)

        [DataMember(Order = 7, IsRequired = false)]
        public bool? MailEnabledPublicFolder { get; set; } // bit

        [DataMember(Order = 8, IsRequired = true)]
        public string MailboxManagerActions { get; set; } // varchar(200) (not null)

        [DataMember(Order = 9, IsRequired = true)]
        public string SamAccountName { get; set; } // varchar(256) (not null)

        [DataMember(Order = 10, IsRequired = false)]
        public int? MailboxPlanId { get; set; } // int

        [DataMember(Order = 11, IsRequired = true)]
        public string MailboxPlan { get; set; } // nvarchar(200) (not null)

        [DataMember(Order = 12, IsRequired = true)]
        public string SubscriberNumber { get; set; } // nvarchar(32) (not null)

        [DataMember(Order = 13, IsRequired = true)]
        public string UserPrincipalName { get; set; } // nvarchar(1024) (not null)

        [DataMember(Order = 14, IsRequired = false)]
        public int? ArchivingMailboxPlanID { get; set; } // int

        [DataMember(Order = 15, IsRequired = true)]
        public string ArchivingMailboxPlan { get; set; } // nvarchar(200) (not null)

        [DataMember(Order = 16, IsRequired = false)]
        public bool? EnableArchiving { get; set; } // bit

    }
}

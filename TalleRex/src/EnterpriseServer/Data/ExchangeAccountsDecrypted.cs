#pragma warning disable 1591

namespace TalleRex.EnterpriseServer.Data
{
    // Exchange_AccountsDecrypted
    [System.CodeDom.Compiler.GeneratedCodeAttribute("EF.Reverse.POCO.Generator", "2.28.0.0")]
    [System.Runtime.Serialization.DataContractAttribute()]
    public class ExchangeAccountsDecrypted
    {
        [System.Runtime.Serialization.DataMember(Order = 1 , IsRequired = true )]
        [System.ComponentModel.DataAnnotations.RequiredAttribute()]
        [System.ComponentModel.DataAnnotations.KeyAttribute()]
        [System.ComponentModel.DataAnnotations.DisplayAttribute(Name=@"Account ID")] 
        public int AccountId { get; set; } // AccountId (Primary key)

        [System.Runtime.Serialization.DataMember(Order = 2 , IsRequired = true )]
        [System.ComponentModel.DataAnnotations.RequiredAttribute()]
        [System.ComponentModel.DataAnnotations.KeyAttribute()]
        [System.ComponentModel.DataAnnotations.DisplayAttribute(Name=@"Item ID")] 
        public int ItemId { get; set; } // ItemId (Primary key)

        [System.Runtime.Serialization.DataMember(Order = 3 , IsRequired = true )]
        [System.ComponentModel.DataAnnotations.RequiredAttribute()]
        [System.ComponentModel.DataAnnotations.KeyAttribute()]
        [System.ComponentModel.DataAnnotations.DisplayAttribute(Name=@"Account type")] 
        public int AccountType { get; set; } // AccountType (Primary key)

        [System.Runtime.Serialization.DataMember(Order = 4 , IsRequired = false )]
        [System.ComponentModel.DataAnnotations.DisplayAttribute(Name=@"Account name")] 
        public string AccountName { get; set; } // AccountName

        [System.Runtime.Serialization.DataMember(Order = 5 , IsRequired = false )]
        [System.ComponentModel.DataAnnotations.DisplayAttribute(Name=@"Display name")] 
        public string DisplayName { get; set; } // DisplayName

        [System.Runtime.Serialization.DataMember(Order = 6 , IsRequired = false )]
        [System.ComponentModel.DataAnnotations.DisplayAttribute(Name=@"Primary email address")] 
        public string PrimaryEmailAddress { get; set; } // PrimaryEmailAddress

        [System.Runtime.Serialization.DataMember(Order = 7 , IsRequired = false )]
        [System.ComponentModel.DataAnnotations.DisplayAttribute(Name=@"Mail enabled public folder")] 
        public bool? MailEnabledPublicFolder { get; set; } // MailEnabledPublicFolder

        [System.Runtime.Serialization.DataMember(Order = 8 , IsRequired = false )]
        [System.ComponentModel.DataAnnotations.MaxLengthAttribute(200)]
        [System.ComponentModel.DataAnnotations.StringLengthAttribute(200)]
        [System.ComponentModel.DataAnnotations.DisplayAttribute(Name=@"Mailbox manager actions")] 
        public string MailboxManagerActions { get; set; } // MailboxManagerActions (length: 200)

        [System.Runtime.Serialization.DataMember(Order = 9 , IsRequired = false )]
        [System.ComponentModel.DataAnnotations.DisplayAttribute(Name=@"Sam account name")] 
        public string SamAccountName { get; set; } // SamAccountName

        [System.Runtime.Serialization.DataMember(Order = 10 , IsRequired = true )]
        [System.ComponentModel.DataAnnotations.RequiredAttribute()]
        [System.ComponentModel.DataAnnotations.KeyAttribute()]
        [System.ComponentModel.DataAnnotations.DisplayAttribute(Name=@"Created date")] 
        public System.DateTime CreatedDate { get; set; } // CreatedDate (Primary key)

        [System.Runtime.Serialization.DataMember(Order = 11 , IsRequired = false )]
        [System.ComponentModel.DataAnnotations.DisplayAttribute(Name=@"Mailbox plan ID")] 
        public int? MailboxPlanId { get; set; } // MailboxPlanId

        [System.Runtime.Serialization.DataMember(Order = 12 , IsRequired = false )]
        [System.ComponentModel.DataAnnotations.DisplayAttribute(Name=@"Subscriber number")] 
        public string SubscriberNumber { get; set; } // SubscriberNumber

        [System.Runtime.Serialization.DataMember(Order = 13 , IsRequired = false )]
        [System.ComponentModel.DataAnnotations.DisplayAttribute(Name=@"User principal name")] 
        public string UserPrincipalName { get; set; } // UserPrincipalName

        [System.Runtime.Serialization.DataMember(Order = 14 , IsRequired = false )]
        [System.ComponentModel.DataAnnotations.DisplayAttribute(Name=@"Exchange disclaimer ID")] 
        public int? ExchangeDisclaimerId { get; set; } // ExchangeDisclaimerId

        [System.Runtime.Serialization.DataMember(Order = 15 , IsRequired = false )]
        [System.ComponentModel.DataAnnotations.DisplayAttribute(Name=@"Archiving mailbox plan ID")] 
        public int? ArchivingMailboxPlanId { get; set; } // ArchivingMailboxPlanId

        [System.Runtime.Serialization.DataMember(Order = 16 , IsRequired = false )]
        [System.ComponentModel.DataAnnotations.DisplayAttribute(Name=@"Enable archiving")] 
        public bool? EnableArchiving { get; set; } // EnableArchiving

        [System.Runtime.Serialization.DataMember(Order = 17 , IsRequired = false )]
        [System.ComponentModel.DataAnnotations.DisplayAttribute(Name=@"O 365 wrong account")] 
        public bool? O365WrongAccount { get; set; } // O365WrongAccount

        [System.Runtime.Serialization.DataMember(Order = 18 , IsRequired = true )]
        [System.ComponentModel.DataAnnotations.RequiredAttribute()]
        [System.ComponentModel.DataAnnotations.KeyAttribute()]
        [System.ComponentModel.DataAnnotations.DisplayAttribute(Name=@"Account status")] 
        public int AccountStatus { get; set; } // AccountStatus (Primary key)

        [System.Runtime.Serialization.DataMember(Order = 19 , IsRequired = false )]
        [System.ComponentModel.DataAnnotations.DisplayAttribute(Name=@"Level ID")] 
        public int? LevelId { get; set; } // LevelId

        [System.Runtime.Serialization.DataMember(Order = 20 , IsRequired = true )]
        [System.ComponentModel.DataAnnotations.RequiredAttribute()]
        [System.ComponentModel.DataAnnotations.KeyAttribute()]
        [System.ComponentModel.DataAnnotations.DisplayAttribute(Name=@"Is vip")] 
        public bool IsVip { get; set; } // IsVip (Primary key)

        [System.Runtime.Serialization.DataMember(Order = 21 , IsRequired = true )]
        [System.ComponentModel.DataAnnotations.RequiredAttribute()]
        [System.ComponentModel.DataAnnotations.KeyAttribute()]
        [System.ComponentModel.DataAnnotations.DisplayAttribute(Name=@"Is o 365 account")] 
        public bool IsO365Account { get; set; } // IsO365Account (Primary key)

        [System.Runtime.Serialization.DataMember(Order = 22 , IsRequired = true )]
        [System.ComponentModel.DataAnnotations.RequiredAttribute()]
        [System.ComponentModel.DataAnnotations.KeyAttribute()]
        [System.ComponentModel.DataAnnotations.DataType(System.ComponentModel.DataAnnotations.DataType.Password)]
        [System.ComponentModel.DataAnnotations.DisplayAttribute(Name=@"Is o 365 password synced")] 
        public bool IsO365PasswordSynced { get; set; } // IsO365PasswordSynced (Primary key)

        [System.Runtime.Serialization.DataMember(Order = 23 , IsRequired = false )]
        [System.ComponentModel.DataAnnotations.DisplayAttribute(Name=@"Journaling rule ID")] 
        public int? JournalingRuleId { get; set; } // JournalingRuleId

        [System.Runtime.Serialization.DataMember(Order = 24 , IsRequired = false )]
        [System.ComponentModel.DataAnnotations.DisplayAttribute(Name=@"Organization location ID")] 
        public int? OrganizationLocationId { get; set; } // OrganizationLocationId

        [System.Runtime.Serialization.DataMember(Order = 25 , IsRequired = false )]
        [System.ComponentModel.DataAnnotations.DisplayAttribute(Name=@"Mailbox deleted")] 
        public bool? MailboxDeleted { get; set; } // MailboxDeleted

        [System.Runtime.Serialization.DataMember(Order = 26 , IsRequired = true )]
        [System.ComponentModel.DataAnnotations.RequiredAttribute()]
        [System.ComponentModel.DataAnnotations.KeyAttribute()]
        [System.ComponentModel.DataAnnotations.DisplayAttribute(Name=@"Excluded from iur eport")] 
        public bool ExcludedFromIuReport { get; set; } // ExcludedFrom_IuReport (Primary key)

        [System.Runtime.Serialization.DataMember(Order = 27 , IsRequired = false )]
        [System.ComponentModel.DataAnnotations.DisplayAttribute(Name=@"Alternate email address")] 
        public string AlternateEmailAddress { get; set; } // AlternateEmailAddress

        [System.Runtime.Serialization.DataMember(Order = 28 , IsRequired = false )]
        [System.ComponentModel.DataAnnotations.DisplayAttribute(Name=@"Azure object ID")] 
        public string AzureObjectId { get; set; } // AzureObjectId

        [System.Runtime.Serialization.DataMember(Order = 29 , IsRequired = false )]
        [System.ComponentModel.DataAnnotations.DisplayAttribute(Name=@"Account name hash")] 
        public byte[] AccountNameHash { get; set; } // AccountNameHash

        [System.Runtime.Serialization.DataMember(Order = 30 , IsRequired = false )]
        [System.ComponentModel.DataAnnotations.DisplayAttribute(Name=@"Primary email address hash")] 
        public byte[] PrimaryEmailAddressHash { get; set; } // PrimaryEmailAddressHash

        [System.Runtime.Serialization.DataMember(Order = 31 , IsRequired = false )]
        [System.ComponentModel.DataAnnotations.DisplayAttribute(Name=@"User principal name hash")] 
        public byte[] UserPrincipalNameHash { get; set; } // UserPrincipalNameHash

        public ExchangeAccountsDecrypted()
        {
        }
    }
}
#pragma warning restore 1591

namespace TalleRex.EnterpriseServer.Data {
    using System;
    using System.CodeDom.Compiler;
    using System.Data.Common;
    using System.Runtime.Serialization;
    
    
    [GeneratedCodeAttribute("EF.Reverse.POCO.Generator", "2.28.0.0")]
    [DataContractAttribute()]
    public class GetExchangeMailboxesReturnModel
    {
        
        [DataMemberAttribute(Order=1, IsRequired=true)]
        public int AccountID { get; set; }
        
        [DataMemberAttribute(Order=2, IsRequired=true)]
        public int ItemID { get; set; }
        
        [DataMemberAttribute(Order=3, IsRequired=true)]
        public int AccountType { get; set; }
        
        [DataMemberAttribute(Order=4, IsRequired=true)]
        public string AccountName { get; set; }
        
        [DataMemberAttribute(Order=5, IsRequired=true)]
        public string DisplayName { get; set; }
        
        [DataMemberAttribute(Order=6, IsRequired=true)]
        public string PrimaryEmailAddress { get; set; }
        
        [DataMemberAttribute(Order=7, IsRequired=false)]
        public System.Nullable<bool> MailEnabledPublicFolder { get; set; }
        
        [DataMemberAttribute(Order=8, IsRequired=true)]
        public string SubscriberNumber { get; set; }
        
        [DataMemberAttribute(Order=9, IsRequired=true)]
        public string UserPrincipalName { get; set; }
    }
    
    [GeneratedCodeAttribute("EF.Reverse.POCO.Generator", "2.28.0.0")]
    [DataContractAttribute()]
    public class GetExchangeMailboxPlanRetentionPolicyTagsReturnModel
    {
        
        [DataMemberAttribute(Order=1, IsRequired=true)]
        public int PlanTagID { get; set; }
        
        [DataMemberAttribute(Order=2, IsRequired=true)]
        public int TagID { get; set; }
        
        [DataMemberAttribute(Order=3, IsRequired=true)]
        public int MailboxPlanId { get; set; }
        
        [DataMemberAttribute(Order=4, IsRequired=true)]
        public string MailboxPlan { get; set; }
        
        [DataMemberAttribute(Order=5, IsRequired=true)]
        public string TagName { get; set; }
    }
    
    [GeneratedCodeAttribute("EF.Reverse.POCO.Generator", "2.28.0.0")]
    [DataContractAttribute()]
    public class GetExchangeMailboxPlanReturnModel
    {
        
        [DataMemberAttribute(Order=1, IsRequired=true)]
        public int MailboxPlanId { get; set; }
        
        [DataMemberAttribute(Order=2, IsRequired=true)]
        public int ItemID { get; set; }
        
        [DataMemberAttribute(Order=3, IsRequired=true)]
        public string MailboxPlan { get; set; }
        
        [DataMemberAttribute(Order=4, IsRequired=true)]
        public bool EnableActiveSync { get; set; }
        
        [DataMemberAttribute(Order=5, IsRequired=true)]
        public bool EnableIMAP { get; set; }
        
        [DataMemberAttribute(Order=6, IsRequired=true)]
        public bool EnableMAPI { get; set; }
        
        [DataMemberAttribute(Order=7, IsRequired=true)]
        public bool EnableOWA { get; set; }
        
        [DataMemberAttribute(Order=8, IsRequired=true)]
        public bool EnablePOP { get; set; }
        
        [DataMemberAttribute(Order=9, IsRequired=true)]
        public bool IsDefault { get; set; }
        
        [DataMemberAttribute(Order=10, IsRequired=true)]
        public int IssueWarningPct { get; set; }
        
        [DataMemberAttribute(Order=11, IsRequired=true)]
        public int KeepDeletedItemsDays { get; set; }
        
        [DataMemberAttribute(Order=12, IsRequired=true)]
        public int MailboxSizeMB { get; set; }
        
        [DataMemberAttribute(Order=13, IsRequired=true)]
        public int MaxReceiveMessageSizeKB { get; set; }
        
        [DataMemberAttribute(Order=14, IsRequired=true)]
        public int MaxRecipients { get; set; }
        
        [DataMemberAttribute(Order=15, IsRequired=true)]
        public int MaxSendMessageSizeKB { get; set; }
        
        [DataMemberAttribute(Order=16, IsRequired=true)]
        public int ProhibitSendPct { get; set; }
        
        [DataMemberAttribute(Order=17, IsRequired=true)]
        public int ProhibitSendReceivePct { get; set; }
        
        [DataMemberAttribute(Order=18, IsRequired=true)]
        public bool HideFromAddressBook { get; set; }
        
        [DataMemberAttribute(Order=19, IsRequired=false)]
        public System.Nullable<int> MailboxPlanType { get; set; }

        [DataMemberAttribute(Order = 20, IsRequired = false)]
        public System.Nullable<bool> AllowLitigationHold { get; set; }
        
        [DataMemberAttribute(Order=21, IsRequired=false)]
        public System.Nullable<int> RecoverableItemsWarningPct { get; set; }
        
        [DataMemberAttribute(Order=22, IsRequired=false)]
        public System.Nullable<int> RecoverableItemsSpace { get; set; }

        [DataMemberAttribute(Order = 23, IsRequired = true)]
        public string LitigationHoldUrl { get; set; }

        [DataMemberAttribute(Order = 24, IsRequired = true)]
        public string LitigationHoldMsg { get; set; }
        
        [DataMemberAttribute(Order=25, IsRequired=false)]
        public System.Nullable<bool> Archiving { get; set; }
        
        [DataMemberAttribute(Order=26, IsRequired=false)]
        public System.Nullable<bool> EnableArchiving { get; set; }
        
        [DataMemberAttribute(Order=27, IsRequired=false)]
        public System.Nullable<int> ArchiveSizeMB { get; set; }
        
        [DataMemberAttribute(Order=28, IsRequired=false)]
        public System.Nullable<int> ArchiveWarningPct { get; set; }
        
        [DataMemberAttribute(Order=29, IsRequired=false)]
        public System.Nullable<int> LitigationHoldDuration { get; set; }
    }

    [GeneratedCodeAttribute("EF.Reverse.POCO.Generator", "2.28.0.0")]
    [DataContractAttribute()]
    public class GetExchangeMailboxPlansReturnModel
    {
        
        [DataMemberAttribute(Order=1, IsRequired=true)]
        public int MailboxPlanId { get; set; }
        
        [DataMemberAttribute(Order=2, IsRequired=true)]
        public int ItemID { get; set; }
        
        [DataMemberAttribute(Order=3, IsRequired=true)]
        public string MailboxPlan { get; set; }
        
        [DataMemberAttribute(Order=4, IsRequired=true)]
        public bool EnableActiveSync { get; set; }
        
        [DataMemberAttribute(Order=5, IsRequired=true)]
        public bool EnableIMAP { get; set; }
        
        [DataMemberAttribute(Order=6, IsRequired=true)]
        public bool EnableMAPI { get; set; }
        
        [DataMemberAttribute(Order=7, IsRequired=true)]
        public bool EnableOWA { get; set; }
        
        [DataMemberAttribute(Order=8, IsRequired=true)]
        public bool EnablePOP { get; set; }
        
        [DataMemberAttribute(Order=9, IsRequired=true)]
        public bool IsDefault { get; set; }
        
        [DataMemberAttribute(Order=10, IsRequired=true)]
        public int IssueWarningPct { get; set; }
        
        [DataMemberAttribute(Order=11, IsRequired=true)]
        public int KeepDeletedItemsDays { get; set; }
        
        [DataMemberAttribute(Order=12, IsRequired=true)]
        public int MailboxSizeMB { get; set; }
        
        [DataMemberAttribute(Order = 13, IsRequired=true)]
        public int MaxReceiveMessageSizeKB { get; set; }
        
        [DataMemberAttribute(Order=14, IsRequired=true)]
        public int MaxRecipients { get; set; }

        [DataMemberAttribute(Order = 15, IsRequired = true)]
        public int MaxSendMessageSizeKB { get; set; }
        
        [DataMemberAttribute(Order=16, IsRequired=true)]
        public int ProhibitSendPct { get; set; }
        
        [DataMemberAttribute(Order=17, IsRequired=true)]
        public int ProhibitSendReceivePct { get; set; }
        
        [DataMemberAttribute(Order=18, IsRequired=true)]
        public bool HideFromAddressBook { get; set; }
        
        [DataMemberAttribute(Order=19, IsRequired=false)]
        public System.Nullable<int> MailboxPlanType { get; set; }
        
        [DataMemberAttribute(Order=20, IsRequired=false)]
        public System.Nullable<bool> Archiving { get; set; }
        
        [DataMemberAttribute(Order=21, IsRequired=false)]
        public System.Nullable<bool> EnableArchiving { get; set; }
        
        [DataMemberAttribute(Order=22, IsRequired=false)]
        public System.Nullable<int> ArchiveSizeMB { get; set; }
        
        [DataMemberAttribute(Order=23, IsRequired=false)]
        public System.Nullable<int> ArchiveWarningPct { get; set; }
        
        [DataMemberAttribute(Order=24, IsRequired=false)]
        public System.Nullable<bool> AllowLitigationHold { get; set; }
        
        [DataMemberAttribute(Order=25, IsRequired=false)]
        public System.Nullable<int> LitigationHoldDuration { get; set; }
    }

    [GeneratedCodeAttribute("EF.Reverse.POCO.Generator", "2.28.0.0")]
    [DataContractAttribute()]
    public class GetExchangeOrganizationDomainsReturnModel
    {
        
        [DataMemberAttribute(Order=1, IsRequired=false)]
        public System.Nullable<int> DomainID { get; set; }
        
        [DataMemberAttribute(Order=2, IsRequired=true)]
        public string DomainName { get; set; }
        
        [DataMemberAttribute(Order=3, IsRequired=false)]
        public System.Nullable<bool> IsHost { get; set; }
        
        [DataMemberAttribute(Order=4, IsRequired=true)]
        public int DomainTypeID { get; set; }
        
        [DataMemberAttribute(Order=5, IsRequired=true)]
        public int MosDomainType { get; set; }
        
        [DataMemberAttribute(Order=6, IsRequired=true)]
        public bool MosIsVerified { get; set; }
        
        [DataMemberAttribute(Order=7, IsRequired=true)]
        public int ItemID { get; set; }
        
        [DataMemberAttribute(Order=8, IsRequired=false)]
        public System.Nullable<int> ZoneItemID { get; set; }
        
        [DataMemberAttribute(Order=9, IsRequired=false)]
        public System.Nullable<int> RouteId { get; set; }
        
        [DataMemberAttribute(Order=10, IsRequired=true)]
        public string RouteName { get; set; }
    }

    [GeneratedCodeAttribute("EF.Reverse.POCO.Generator", "2.28.0.0")]
    [DataContractAttribute()]
    public class GetExchangeOrganizationReturnModel
    {
        
        [DataMemberAttribute(Order=1, IsRequired=true)]
        public int ItemID { get; set; }
        
        [DataMemberAttribute(Order=2, IsRequired=false)]
        public System.Nullable<int> ExchangeMailboxPlanID { get; set; }
        
        [DataMemberAttribute(Order=3, IsRequired=false)]
        public System.Nullable<int> LyncUserPlanID { get; set; }
    }

    [GeneratedCodeAttribute("EF.Reverse.POCO.Generator", "2.28.0.0")]
    [DataContractAttribute()]
    public class GetExchangeOrganizationSettingsReturnModel
    {
        
        [DataMemberAttribute(Order=1, IsRequired=true)]
        public int ItemID { get; set; }
        
        [DataMemberAttribute(Order=2, IsRequired=true)]
        public string SettingsName { get; set; }
        
        [DataMemberAttribute(Order=3, IsRequired=true)]
        public string Xml { get; set; }
    }

    [GeneratedCodeAttribute("EF.Reverse.POCO.Generator", "2.28.0.0")]
    [DataContractAttribute()]
    public class GetExchangeOrganizationStatisticsReturnModel
    {
        
        [DataMemberAttribute(Order=1, IsRequired=true)]
        public System.Collections.Generic.List<ResultSetModel1> ResultSet1;
        
        [DataMemberAttribute(Order=2, IsRequired=true)]
        public System.Collections.Generic.List<ResultSetModel2> ResultSet2;
        
        [GeneratedCodeAttribute("EF.Reverse.POCO.Generator", "2.28.0.0")]
        public class ResultSetModel1
        {
            
            [DataMemberAttribute(Order=1, IsRequired=false)]
            public System.Nullable<int> CreatedMailboxes { get; set; }
            
            [DataMemberAttribute(Order=2, IsRequired=false)]
            public System.Nullable<int> CreatedSharedMailboxes { get; set; }
            
            [DataMemberAttribute(Order=3, IsRequired=false)]
            public System.Nullable<int> CreatedResourceMailboxes { get; set; }
            
            [DataMemberAttribute(Order=4, IsRequired=false)]
            public System.Nullable<int> CreatedContacts { get; set; }
            
            [DataMemberAttribute(Order=5, IsRequired=false)]
            public System.Nullable<int> CreatedDistributionLists { get; set; }
            
            [DataMemberAttribute(Order=6, IsRequired=false)]
            public System.Nullable<int> CreatedJournalingRules { get; set; }
            
            [DataMemberAttribute(Order=7, IsRequired=false)]
            public System.Nullable<int> CreatedPublicFolders { get; set; }
            
            [DataMemberAttribute(Order=8, IsRequired=false)]
            public System.Nullable<int> CreatedDomains { get; set; }
            
            [DataMemberAttribute(Order=9, IsRequired=false)]
            public System.Nullable<int> UsedDiskSpace { get; set; }

            [DataMemberAttribute(Order = 10, IsRequired = false)]
            public System.Nullable<int> UsedLitigationHoldSpace { get; set; }

            [DataMemberAttribute(Order = 11, IsRequired = false)]
            public System.Nullable<int> UsedArchingStorage { get; set; }
        }
        
        [GeneratedCodeAttribute("EF.Reverse.POCO.Generator", "2.28.0.0")]
        public class ResultSetModel2
        {
            
            [DataMemberAttribute(Order=1, IsRequired=false)]
            public System.Nullable<int> CreatedMailboxes { get; set; }
            
            [DataMemberAttribute(Order=2, IsRequired=false)]
            public System.Nullable<int> CreatedSharedMailboxes { get; set; }
            
            [DataMemberAttribute(Order=3, IsRequired=false)]
            public System.Nullable<int> CreatedResourceMailboxes { get; set; }
            
            [DataMemberAttribute(Order=4, IsRequired=false)]
            public System.Nullable<int> CreatedContacts { get; set; }
            
            [DataMemberAttribute(Order=5, IsRequired=false)]
            public System.Nullable<int> CreatedDistributionLists { get; set; }
            
            [DataMemberAttribute(Order=6, IsRequired=false)]
            public System.Nullable<int> CreatedJournalingRules { get; set; }
            
            [DataMemberAttribute(Order=7, IsRequired=false)]
            public System.Nullable<int> CreatedPublicFolders { get; set; }
            
            [DataMemberAttribute(Order=8, IsRequired=false)]
            public System.Nullable<int> CreatedDomains { get; set; }
            
            [DataMemberAttribute(Order=9, IsRequired=false)]
            public System.Nullable<int> UsedDiskSpace { get; set; }

            [DataMemberAttribute(Order = 10, IsRequired = false)]
            public System.Nullable<int> UsedLitigationHoldSpace { get; set; }

            [DataMemberAttribute(Order = 11, IsRequired = false)]
            public System.Nullable<int> UsedArchingStorage { get; set; }
        }
    }

    [GeneratedCodeAttribute("EF.Reverse.POCO.Generator", "2.28.0.0")]
    [DataContractAttribute()]
    public class GetExchangeRetentionPolicyTagReturnModel
    {
        
        [DataMemberAttribute(Order=1, IsRequired=true)]
        public int TagID { get; set; }
        
        [DataMemberAttribute(Order=2, IsRequired=true)]
        public int ItemID { get; set; }
        
        [DataMemberAttribute(Order=3, IsRequired=true)]
        public string TagName { get; set; }
        
        [DataMemberAttribute(Order=4, IsRequired=true)]
        public int TagType { get; set; }
        
        [DataMemberAttribute(Order=5, IsRequired=true)]
        public int AgeLimitForRetention { get; set; }
        
        [DataMemberAttribute(Order=6, IsRequired=true)]
        public int RetentionAction { get; set; }
    }

    [GeneratedCodeAttribute("EF.Reverse.POCO.Generator", "2.28.0.0")]
    [DataContractAttribute()]
    public class GetExchangeRetentionPolicyTagsReturnModel
    {
        
        [DataMemberAttribute(Order=1, IsRequired=true)]
        public int TagID { get; set; }
        
        [DataMemberAttribute(Order=2, IsRequired=true)]
        public int ItemID { get; set; }
        
        [DataMemberAttribute(Order=3, IsRequired=true)]
        public string TagName { get; set; }
        
        [DataMemberAttribute(Order=4, IsRequired=true)]
        public int TagType { get; set; }
        
        [DataMemberAttribute(Order=5, IsRequired=true)]
        public int AgeLimitForRetention { get; set; }
        
        [DataMemberAttribute(Order=6, IsRequired=true)]
        public int RetentionAction { get; set; }
    }

    [GeneratedCodeAttribute("EF.Reverse.POCO.Generator", "2.28.0.0")]
    [DataContractAttribute()]
    public class GetFullExchangeAccountByAccountNameReturnModel
    {
        
        [DataMemberAttribute(Order=1, IsRequired=true)]
        public int AccountID { get; set; }
        
        [DataMemberAttribute(Order=2, IsRequired=true)]
        public int ItemID { get; set; }
        
        [DataMemberAttribute(Order=3, IsRequired=true)]
        public int AccountType { get; set; }
        
        [DataMemberAttribute(Order=4, IsRequired=true)]
        public string AccountName { get; set; }
        
        [DataMemberAttribute(Order=5, IsRequired=true)]
        public string DisplayName { get; set; }
        
        [DataMemberAttribute(Order=6, IsRequired=true)]
        public string PrimaryEmailAddress { get; set; }
        
        [DataMemberAttribute(Order=7, IsRequired=false)]
        public System.Nullable<bool> MailEnabledPublicFolder { get; set; }
        
        [DataMemberAttribute(Order=8, IsRequired=true)]
        public string MailboxManagerActions { get; set; }
        
        [DataMemberAttribute(Order=9, IsRequired=true)]
        public string SamAccountName { get; set; }
        
        [DataMemberAttribute(Order=10, IsRequired=false)]
        public System.Nullable<int> MailboxPlanId { get; set; }
        
        [DataMemberAttribute(Order=11, IsRequired=true)]
        public string SubscriberNumber { get; set; }
        
        [DataMemberAttribute(Order=12, IsRequired=true)]
        public string UserPrincipalName { get; set; }
        
        [DataMemberAttribute(Order=13, IsRequired=false)]
        public System.Nullable<int> ArchivingMailboxPlanID { get; set; }
        
        [DataMemberAttribute(Order=14, IsRequired=false)]
        public System.Nullable<bool> EnableArchiving { get; set; }
        
        [DataMemberAttribute(Order=15, IsRequired=false)]
        public System.Nullable<int> LevelID { get; set; }
        
        [DataMemberAttribute(Order=16, IsRequired=true)]
        public bool IsVIP { get; set; }
        
        [DataMemberAttribute(Order=17, IsRequired=true)]
        public bool IsO365Account { get; set; }
        
        [DataMemberAttribute(Order=18, IsRequired=true)]
        public bool IsO365PasswordSynced { get; set; }
        
        [DataMemberAttribute(Order=19, IsRequired=false)]
        public System.Nullable<bool> O365WrongAccount { get; set; }
        
        [DataMemberAttribute(Order=20, IsRequired=true)]
        public int AccountStatus { get; set; }
    }

    [GeneratedCodeAttribute("EF.Reverse.POCO.Generator", "2.28.0.0")]
    [DataContractAttribute()]
    public class GetGroupProvidersReturnModel
    {
        
        [DataMemberAttribute(Order=1, IsRequired=true)]
        public int ProviderID { get; set; }
        
        [DataMemberAttribute(Order=2, IsRequired=true)]
        public int GroupID { get; set; }
        
        [DataMemberAttribute(Order=3, IsRequired=true)]
        public string ProviderName { get; set; }
        
        [DataMemberAttribute(Order=4, IsRequired=true)]
        public string DisplayName { get; set; }
        
        [DataMemberAttribute(Order=5, IsRequired=true)]
        public string ProviderType { get; set; }
        
        [DataMemberAttribute(Order=6, IsRequired=true)]
        public string ProviderName1 { get; set; }
    }

    [GeneratedCodeAttribute("EF.Reverse.POCO.Generator", "2.28.0.0")]
    [DataContractAttribute()]
    public class GetHostingAddonsReturnModel
    {
        
        [DataMemberAttribute(Order=1, IsRequired=true)]
        public int PlanID { get; set; }
        
        [DataMemberAttribute(Order=2, IsRequired=false)]
        public System.Nullable<int> UserID { get; set; }
        
        [DataMemberAttribute(Order=3, IsRequired=false)]
        public System.Nullable<int> PackageID { get; set; }
        
        [DataMemberAttribute(Order=4, IsRequired=true)]
        public string PlanName { get; set; }
        
        [DataMemberAttribute(Order=5, IsRequired=true)]
        public string PlanDescription { get; set; }
        
        [DataMemberAttribute(Order=6, IsRequired=true)]
        public bool Available { get; set; }
        
        [DataMemberAttribute(Order=7, IsRequired=false)]
        public System.Nullable<decimal> SetupPrice { get; set; }
        
        [DataMemberAttribute(Order=8, IsRequired=false)]
        public System.Nullable<decimal> RecurringPrice { get; set; }
        
        [DataMemberAttribute(Order=9, IsRequired=false)]
        public System.Nullable<int> RecurrenceLength { get; set; }
        
        [DataMemberAttribute(Order=10, IsRequired=false)]
        public System.Nullable<int> RecurrenceUnit { get; set; }
        
        [DataMemberAttribute(Order=11, IsRequired=false)]
        public System.Nullable<bool> IsAddon { get; set; }
        
        [DataMemberAttribute(Order=12, IsRequired=false)]
        public System.Nullable<int> PackagesNumber { get; set; }
        
        [DataMemberAttribute(Order=13, IsRequired=false)]
        public System.Nullable<bool> EcommerceEnabled { get; set; }
    }
    
    [GeneratedCodeAttribute("EF.Reverse.POCO.Generator", "2.28.0.0")]
    [DataContractAttribute()]
    public class GetHostingPlanQuotasReturnModel
    {
        
        [DataMemberAttribute(Order=1, IsRequired=true)]
        public System.Collections.Generic.List<ResultSetModel1> ResultSet1;
        
        [DataMemberAttribute(Order=2, IsRequired=true)]
        public System.Collections.Generic.List<ResultSetModel2> ResultSet2;
        
        [GeneratedCodeAttribute("EF.Reverse.POCO.Generator", "2.28.0.0")]
        public class ResultSetModel1
        {
            
            [DataMemberAttribute(Order=1, IsRequired=true)]
            public int GroupID { get; set; }
            
            [DataMemberAttribute(Order=2, IsRequired=true)]
            public string GroupName { get; set; }
            
            [DataMemberAttribute(Order=3, IsRequired=false)]
            public System.Nullable<bool> Enabled { get; set; }
            
            [DataMemberAttribute(Order=4, IsRequired=false)]
            public System.Nullable<bool> ParentEnabled { get; set; }
            
            [DataMemberAttribute(Order=5, IsRequired=false)]
            public System.Nullable<bool> CalculateDiskSpace { get; set; }
            
            [DataMemberAttribute(Order=6, IsRequired=false)]
            public System.Nullable<bool> CalculateBandwidth { get; set; }
        }
        
        [GeneratedCodeAttribute("EF.Reverse.POCO.Generator", "2.28.0.0")]
        public class ResultSetModel2
        {
            
            [DataMemberAttribute(Order=1, IsRequired=true)]
            public int QuotaID { get; set; }
            
            [DataMemberAttribute(Order=2, IsRequired=true)]
            public int GroupID { get; set; }
            
            [DataMemberAttribute(Order=3, IsRequired=true)]
            public string QuotaName { get; set; }
            
            [DataMemberAttribute(Order=4, IsRequired=true)]
            public string QuotaDescription { get; set; }
            
            [DataMemberAttribute(Order=5, IsRequired=true)]
            public int QuotaTypeID { get; set; }
            
            [DataMemberAttribute(Order=6, IsRequired=false)]
            public System.Nullable<int> QuotaValue { get; set; }
            
            [DataMemberAttribute(Order=7, IsRequired=false)]
            public System.Nullable<int> ParentQuotaValue { get; set; }
        }
    }

}

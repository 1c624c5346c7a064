using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using EnterpriseServerBase;
using EnterpriseServerBase.ORM;

namespace TalleRex.EnterpriseServer.Data
{
    [System.Runtime.Serialization.DataContract]
	[System.CodeDom.Compiler.GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
	public class GetRdsCollectionUsersByRdsCollectionIdReturnModel
    {
        [System.Runtime.Serialization.DataMember(Order = 1, IsRequired = true)]
		public int AccountID { get; set; } // AccountID

        [System.Runtime.Serialization.DataMember(Order = 2, IsRequired = true)]
		public int ItemID { get; set; } // ItemID

        [System.Runtime.Serialization.DataMember(Order = 3, IsRequired = true)]
		public int AccountType { get; set; } // AccountType

        [System.Runtime.Serialization.DataMember(Order = 4, IsRequired = true)]
		public string AccountName { get; set; } // AccountName

        [System.Runtime.Serialization.DataMember(Order = 5, IsRequired = true)]
		public string DisplayName { get; set; } // DisplayName

        [System.Runtime.Serialization.DataMember(Order = 6, IsRequired = true)]
		public string PrimaryEmailAddress { get; set; } // PrimaryEmailAddress

        [System.Runtime.Serialization.DataMember(Order = 7, IsRequired = false)]
		public bool? MailEnabledPublicFolder { get; set; } // MailEnabledPublicFolder

        [System.Runtime.Serialization.DataMember(Order = 8, IsRequired = true)]
		public string MailboxManagerActions { get; set; } // MailboxManagerActions

        [System.Runtime.Serialization.DataMember(Order = 9, IsRequired = true)]
		public string SamAccountName { get; set; } // SamAccountName

        [System.Runtime.Serialization.DataMember(Order = 10, IsRequired = true)]
		public DateTime CreatedDate { get; set; } // CreatedDate

        [System.Runtime.Serialization.DataMember(Order = 11, IsRequired = false)]
		public int? MailboxPlanId { get; set; } // MailboxPlanId

        [System.Runtime.Serialization.DataMember(Order = 12, IsRequired = true)]
		public string SubscriberNumber { get; set; } // SubscriberNumber

        [System.Runtime.Serialization.DataMember(Order = 13, IsRequired = true)]
		public string UserPrincipalName { get; set; } // UserPrincipalName

        [System.Runtime.Serialization.DataMember(Order = 14, IsRequired = false)]
		public int? ExchangeDisclaimerId { get; set; } // ExchangeDisclaimerId

        [System.Runtime.Serialization.DataMember(Order = 15, IsRequired = false)]
		public int? ArchivingMailboxPlanID { get; set; } // ArchivingMailboxPlanID

        [System.Runtime.Serialization.DataMember(Order = 16, IsRequired = false)]
		public bool? EnableArchiving { get; set; } // EnableArchiving

        [System.Runtime.Serialization.DataMember(Order = 17, IsRequired = false)]
		public int? LevelID { get; set; } // LevelID

        [System.Runtime.Serialization.DataMember(Order = 18, IsRequired = true)]
		public string Color { get; set; } // Color

        [System.Runtime.Serialization.DataMember(Order = 19, IsRequired = false)]
		public bool? IsVIP { get; set; } // IsVIP

	}

}

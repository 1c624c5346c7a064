#pragma warning disable 1591

namespace TalleRex.EnterpriseServer.Data
{
    // Exchange_MailboxPlanRetentionPolicyTags
    [System.CodeDom.Compiler.GeneratedCodeAttribute("EF.Reverse.POCO.Generator", "2.28.0.0")]
    [System.Runtime.Serialization.DataContractAttribute()]
    public class ExchangeMailboxPlanRetentionPolicyTag
    {
        [System.Runtime.Serialization.DataMember(Order = 1 , IsRequired = true )]
        [System.ComponentModel.DataAnnotations.RequiredAttribute()]
        [System.ComponentModel.DataAnnotations.KeyAttribute()]
        [System.ComponentModel.DataAnnotations.DisplayAttribute(Name=@"Plan tag ID")] 
        public int PlanTagId { get; set; } // PlanTagId (Primary key)

        [System.Runtime.Serialization.DataMember(Order = 2 , IsRequired = true )]
        [System.ComponentModel.DataAnnotations.RequiredAttribute()]
        [System.ComponentModel.DataAnnotations.DisplayAttribute(Name=@"Tag ID")] 
        public int TagId { get; set; } // TagId

        [System.Runtime.Serialization.DataMember(Order = 3 , IsRequired = true )]
        [System.ComponentModel.DataAnnotations.RequiredAttribute()]
        [System.ComponentModel.DataAnnotations.DisplayAttribute(Name=@"Mailbox plan ID")] 
        public int MailboxPlanId { get; set; } // MailboxPlanId

        public ExchangeMailboxPlanRetentionPolicyTag()
        {
        }
    }
}
#pragma warning restore 1591

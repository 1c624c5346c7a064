#pragma warning disable 1591

namespace TalleRex.EnterpriseServer.Data
{
    // Exchange_MailboxAutomaticRules
    [System.CodeDom.Compiler.GeneratedCodeAttribute("EF.Reverse.POCO.Generator", "2.28.0.0")]
    [System.Runtime.Serialization.DataContractAttribute()]
    public class ExchangeMailboxAutomatictRule
    {
        [System.Runtime.Serialization.DataMember(Order = 1 , IsRequired = true )]
        [System.ComponentModel.DataAnnotations.RequiredAttribute()]
        [System.ComponentModel.DataAnnotations.KeyAttribute()]
        [System.ComponentModel.DataAnnotations.DisplayAttribute(Name=@"Mailbox rule ID")] 
        public int MailboxRuleId { get; set; } // MailboxRuleId (Primary key)

        [System.Runtime.Serialization.DataMember(Order = 2 , IsRequired = true )]
        [System.ComponentModel.DataAnnotations.RequiredAttribute()]
        [System.ComponentModel.DataAnnotations.KeyAttribute()]
        [System.ComponentModel.DataAnnotations.DisplayAttribute(Name=@"Item ID")] 
        public int ItemId { get; set; } // ItemId (Primary key)

        public ExchangeMailboxAutomatictRule()
        {
        }
    }
}
#pragma warning restore 1591

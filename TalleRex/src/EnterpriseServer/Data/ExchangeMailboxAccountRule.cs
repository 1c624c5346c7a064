#pragma warning disable 1591

namespace TalleRex.EnterpriseServer.Data
{
    // Exchange_MailboxAccountRules
    [System.CodeDom.Compiler.GeneratedCodeAttribute("EF.Reverse.POCO.Generator", "2.28.0.0")]
    [System.Runtime.Serialization.DataContractAttribute()]
    public class ExchangeMailboxAccountRule
    {
        [System.Runtime.Serialization.DataMember(Order = 1 , IsRequired = true )]
        [System.ComponentModel.DataAnnotations.RequiredAttribute()]
        [System.ComponentModel.DataAnnotations.KeyAttribute()]
        [System.ComponentModel.DataAnnotations.DisplayAttribute(Name=@"Mailbox rule ID")] 
        public int MailboxRuleId { get; set; } // MailboxRuleId (Primary key)

        [System.Runtime.Serialization.DataMember(Order = 2 , IsRequired = true )]
        [System.ComponentModel.DataAnnotations.RequiredAttribute()]
        [System.ComponentModel.DataAnnotations.KeyAttribute()]
        [System.ComponentModel.DataAnnotations.DisplayAttribute(Name=@"Account ID")] 
        public int AccountId { get; set; } // AccountId (Primary key)

        /// <summary>
        /// (max length = 128)
        /// </summary>
        [System.Runtime.Serialization.DataMember(Order = 3 , IsRequired = false )]
        [System.ComponentModel.DataAnnotations.MaxLengthAttribute(128)]
        [System.ComponentModel.DataAnnotations.StringLengthAttribute(128)]
        [System.ComponentModel.DataAnnotations.DisplayAttribute(Name=@"Rule identity")] 
        public string RuleIdentity { get; set; } // RuleIdentity (length: 128)

        public ExchangeMailboxAccountRule()
        {
        }
    }
}
#pragma warning restore 1591

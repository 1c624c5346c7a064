/*
 * Holds a mailbox rule id and a flag telling whether that rule is an Exchange global rule.
 */
namespace TalleRex.Portal.Code.Models
{
    public class MailboxRuleTableRowCommandArgument
    {
        public int MailboxRuleId { get; set; }
        public bool IsExchangeGlobalRule { get; set; }
    }
}

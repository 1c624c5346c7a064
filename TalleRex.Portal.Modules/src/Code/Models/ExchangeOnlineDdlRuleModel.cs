/*
 * Holds a mailbox rule name together with its rule value, both as plain strings.
 */
namespace TalleRex.Portal.Code.Models
{
    public class ExchangeOnlineDdlRuleModel
    {
        public string MailboxRuleName { get; set; }
        public string RuleValue { get; set; }
    }
}

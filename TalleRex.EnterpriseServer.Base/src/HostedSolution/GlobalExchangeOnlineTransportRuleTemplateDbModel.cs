/*
 * Stored global Exchange Online transport rule template: name, comments, priority, enabled and
 * default-for-customers flags, and the rule as JSON text.
 */
namespace TalleRex.EnterpriseServer.Base.HostedSolution
{
    public class GlobalExchangeOnlineTransportRuleTemplateDbModel
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public string Comments { get; set; }

        public int Priority { get; set; }

        public bool Enabled { get; set; }

        public bool UseAsDefaultForCustomers { get; set; }

        public string RuleJson { get; set; }
    }
}

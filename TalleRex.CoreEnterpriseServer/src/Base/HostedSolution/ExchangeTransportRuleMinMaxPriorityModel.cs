/*
 * Holds the lowest and highest transport rule priority along with a count of rules.
 */
namespace TalleRex.CoreEnterpriseServer.Base.HostedSolution
{
    public class ExchangeTransportRuleMinMaxPriorityModel
    {
        public int MinPriority { get; set; }

        public int MaxPriority { get; set; }

        public int TransportRulesCount { get; set; }
    }
}

/*
 * Email address set of a dynamic group, keyed by Guid, where each address carries its own primary
 * flag.
 */
namespace TalleRex.Providers.Base.ExchangeOnlineServices
{
    [Serializable]
    public class ExchangeOnlineDynamicDistributionGroupEmailOptions
    {
        public Guid Id { get; set; }

        public string DisplayName { get; set; }

        public List<ExchangeOnlineEmailAddress> EmailAddresses { get; set; }
    }
}

/*
 * Delegation view of a dynamic group: a Guid id, a display name, and Send As and Send On Behalf
 * account lists.
 */
namespace TalleRex.Providers.Base.ExchangeOnlineServices
{
    [Serializable]
    public class ExchangeOnlineDynamicDistributionGroupDelegation
    {
        public Guid Id { get; set; }
        public string DisplayName { get; set; }
        public List<ExchangeOnlineAccount> SendAs { get; set; }
        public List<ExchangeOnlineAccount> SendOnBehalf { get; set; }
    }
}

/*
 * Plain data holder pairing an account's id and item id with its Exchange account type and display
 * name.
 */
using TalleRex.Providers.Base.HostedSolution;

namespace TalleRex.EnterpriseServer.Code.ExchangeOnline.ErrorHandling
{
    public class ExchangeAccountEmailLookup
    {
        public int AccountId { get; set; }
        public int ItemId { get; set; }
        public ExchangeAccountType AccountType { get; set; }
        public string DisplayName { get; set; }
    }
}

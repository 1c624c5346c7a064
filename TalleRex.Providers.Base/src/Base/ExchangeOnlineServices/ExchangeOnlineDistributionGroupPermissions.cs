    /*
     * Holds the Send As and Send On Behalf accounts as two lists that stay null until assigned.
     */
    namespace TalleRex.Providers.Base.ExchangeOnlineServices
    {
        public class ExchangeOnlineDistributionGroupPermissions
        {
            public List<ExchangeOnlineAccount> SendAs { get; set; }

            public List<ExchangeOnlineAccount> SendOnBehalf { get; set; }
        }
    }

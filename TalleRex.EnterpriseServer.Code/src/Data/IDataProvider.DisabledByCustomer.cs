namespace TalleRex.EnterpriseServer.Code.Data
{
    public partial interface IDataProvider
    {
        /// <summary>Sets ExchangeAccounts.DisabledByCustomer of the account (procedure UpdateExchangeAccountDisabledByCustomer, Migration 4093).</summary>
        void UpdateExchangeAccountDisabledByCustomer(int accountId, bool disabledByCustomer);
    }
}

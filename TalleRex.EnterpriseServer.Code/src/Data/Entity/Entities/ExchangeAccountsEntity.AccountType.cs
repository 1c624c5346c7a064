namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    public partial class ExchangeAccountsEntity
    {
        /// <summary>The ExchangeAccounts.AccountType column (an ExchangeAccountType value; 11 a deleted user).</summary>
        public int AccountType { get; set; }
    }
}

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    public partial class ExchangeAccountsEntity
    {
        // ExchangeAccounts.IsO365Account (TalleRex.EnterpriseServer.DataBase's procedures read ea.IsO365Account): the account lives in Microsoft 365.
        public bool IsO365Account { get; set; }
    }
}

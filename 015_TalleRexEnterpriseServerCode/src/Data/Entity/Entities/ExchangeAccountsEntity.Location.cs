namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    public partial class ExchangeAccountsEntity
    {
        // 018 ExchangeAccounts.OrganizationLocationId (the procedures test it IS NULL / = 0): the account's location.
        public int? OrganizationLocationId { get; set; }
    }
}

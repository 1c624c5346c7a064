namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    public partial class ExchangeAccountsEntity
    {
        // TalleRex.EnterpriseServer.DataBase ExchangeAccounts.OrganizationLocationId (the procedures test it IS NULL / = 0): the account's location.
        public int? OrganizationLocationId { get; set; }
    }
}

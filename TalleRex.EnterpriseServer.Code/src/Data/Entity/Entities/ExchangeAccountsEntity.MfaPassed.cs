namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    // ExchangeAccounts.MfaPassed, which UserController sets after an external sign-in.
    public partial class ExchangeAccountsEntity
    {
        public bool? MfaPassed { get; set; }
    }
}

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    public partial class ExchangeAccountsEntity
    {
        // Hash of the lower-cased primary address (dbo.CYNEDEXHash), for lookups by address.
        public byte[] PrimaryEmailAddressHash { get; set; }
    }
}

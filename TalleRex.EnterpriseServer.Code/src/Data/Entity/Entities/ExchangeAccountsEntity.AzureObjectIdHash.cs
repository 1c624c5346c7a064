namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    public partial class ExchangeAccountsEntity
    {
        // Hash of the lower-cased Azure object id (dbo.CYNEDEXHash, TalleRex.EnterpriseServer.DataBase's Migration4822), for lookups by object id.
        public byte[] AzureObjectIdHash { get; set; }
    }
}

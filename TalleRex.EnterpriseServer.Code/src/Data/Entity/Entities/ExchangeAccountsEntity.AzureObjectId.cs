namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    public partial class ExchangeAccountsEntity
    {
        // ExchangeAccounts.AzureObjectId nvarchar(max), stored encrypted (TalleRex.EnterpriseServer.DataBase reads it through dbo.NewFieldDecrypt): a query
        // reads the plain value with EnterpriseServerContext.NewFieldDecrypt.
        public string AzureObjectId { get; set; }
    }
}

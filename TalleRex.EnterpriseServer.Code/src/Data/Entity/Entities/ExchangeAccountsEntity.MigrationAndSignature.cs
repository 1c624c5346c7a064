namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    public partial class ExchangeAccountsEntity
    {
        // The account that a tenant-to-tenant migration moves this one to (TalleRex.EnterpriseServer.DataBase Migration 4692; NULL: none).
        public int? MigrationDestinationAccountId { get; set; }

        // The account's e-mail signature (SetExchangeAccountEmailSignatureId; NULL: none).
        public int? EmailSignatureId { get; set; }

        // The account's Exchange disclaimer (SetExchangeAccountDisclaimerId; NULL or 0: none).
        public int? ExchangeDisclaimerId { get; set; }
    }
}

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    public partial class ExchangeAccountsEntity
    {
        // The account's reply signature and whether local (Outlook) signatures are blocked, as the
        // Exchange server controller reads and sets them (ExchangeAccounts columns of TalleRex.EnterpriseServer.DataBase).
        public int? EmailReplySignatureId { get; set; }
        public bool? BlockLocalSignatures { get; set; }
    }
}

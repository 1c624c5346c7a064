namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    public partial class ExchangeAccountsEntity
    {
        // The account's AI bot flags (nullable bit columns, Migration 4093).
        public bool? IsBotAdmin { get; set; }
        public bool? IsBotDebugEnabled { get; set; }
    }
}

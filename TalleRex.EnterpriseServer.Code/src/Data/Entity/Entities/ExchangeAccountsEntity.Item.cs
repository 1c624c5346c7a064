namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    public partial class ExchangeAccountsEntity
    {
        /// <summary>The organization's service item (by ItemID).</summary>
        public ServiceItemsEntity Item { get; set; }
    }
}

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    public partial class ServiceItemsEntity
    {
        /// <summary>The item's type (ServiceItemTypes; BotController reads the organizations, type 29).</summary>
        public int ItemTypeID { get; set; }
    }
}

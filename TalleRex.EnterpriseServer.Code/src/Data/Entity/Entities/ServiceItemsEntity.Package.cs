namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    public partial class ServiceItemsEntity
    {
        /// <summary>The hosting space of the item (by PackageID).</summary>
        public PackagesEntity Package { get; set; }
    }
}

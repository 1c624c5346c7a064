using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of PackageAddons (the columns EsMapper copies to and from PackageAddonInfo).
    /// </summary>
    public partial class PackageAddonsEntity
    {
        public int PackageAddonId { get; set; }
        public int PackageId { get; set; }
        public int PlanId { get; set; }
        public int Quantity { get; set; }
        public DateTime PurchaseDate { get; set; }
        public int StatusId { get; set; }
        public string Comments { get; set; }
        public int ModifiedByUserId { get; set; }
    }
}

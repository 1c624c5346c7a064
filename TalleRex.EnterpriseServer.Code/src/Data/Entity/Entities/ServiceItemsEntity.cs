using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of ServiceItems: an item of a service, in a package (PackageID, null for none).
    /// </summary>
    public partial class ServiceItemsEntity
    {
        [Key]
        public int ItemID { get; set; }
        public int ServiceID { get; set; }
        public int? PackageID { get; set; }
    }
}

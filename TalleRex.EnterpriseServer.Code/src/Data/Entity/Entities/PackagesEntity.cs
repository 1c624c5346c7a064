using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of dbo.Packages (a hosting space): its owner, which the documentation access checks resolve through a service item.
    /// </summary>
    public partial class PackagesEntity
    {
        [Key]
        public int PackageID { get; set; }
        public int UserID { get; set; }
    }
}

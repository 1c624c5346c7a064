using System.ComponentModel.DataAnnotations.Schema;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    public partial class DomainsEntity
    {
        // The domain's hosting package (ConnectWiseController reads its owner through it).
        public string DomainName { get; set; }

        [ForeignKey(nameof(PackageID))]
        public PackagesEntity Package { get; set; }
    }

    public partial class PackagesEntity
    {
        [ForeignKey(nameof(UserID))]
        public UsersEntity User { get; set; }
    }
}

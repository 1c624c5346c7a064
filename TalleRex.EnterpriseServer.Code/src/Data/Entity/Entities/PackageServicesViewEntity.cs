using Microsoft.EntityFrameworkCore;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of the PackageServicesView view: a service used by a package. The view has no key.
    /// </summary>
    [Keyless]
    public partial class PackageServicesViewEntity
    {
        public int PackageID { get; set; }
        public int ServiceID { get; set; }
    }
}

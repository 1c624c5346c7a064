using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of PackageIPAddresses: an address of the IPAddresses pool given to a package, its organization and location
    /// (columns as TalleRex.EnterpriseServer.DataBase's migrations and GetLocationsIPAddresses name them).
    /// </summary>
    public partial class PackageIPAddressesEntity
    {
        [Key]
        public int PackageAddressID { get; set; }
        public int PackageID { get; set; }
        public int AddressID { get; set; }
        public int? ItemID { get; set; }
        public int? OrgID { get; set; }
        public int? LocationID { get; set; }
        [ForeignKey(nameof(AddressID))] public IPAddressesEntity Address { get; set; }
        [ForeignKey(nameof(LocationID))] public OrganizationLocationsEntity Location { get; set; }
    }

    /// <summary>
    /// A row of IPAddresses (the columns GetLocationsIPAddresses reads).
    /// </summary>
    public partial class IPAddressesEntity
    {
        [Key]
        public int AddressID { get; set; }
        public string ExternalIP { get; set; }
        public string InternalIP { get; set; }
        public int PoolID { get; set; }
        public string Comments { get; set; }
    }

    /// <summary>
    /// A row of UnallocatedIPAddressComment: an organization's note on an external address no package holds.
    /// </summary>
    public partial class UnallocatedIPAddressCommentEntity
    {
        [Key]
        public int ID { get; set; }
        public int ItemID { get; set; }
        public string ExternalIP { get; set; }
        public string Comments { get; set; }
        public global::System.DateTime? LastSeen { get; set; }
        public global::System.DateTime? CreatedDate { get; set; }
    }

    public partial class ServiceItemsEntity
    {
        public string ItemName { get; set; }
    }

    public partial class DeviceInfoEntity
    {
        /// <summary>The Device row of the same Id.</summary>
        public string ExternalIp { get; set; }
        [ForeignKey(nameof(Id))] public DeviceEntity IdNavigation { get; set; }
    }
}

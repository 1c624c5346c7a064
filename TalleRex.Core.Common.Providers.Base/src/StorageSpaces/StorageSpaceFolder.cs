using TalleRex.Core.Common.Attributes;

namespace TalleRex.Core.Common.Providers.Base.StorageSpaces
{
    /// <summary>
    /// Represents a fin item.
    /// </summary>
    [AutoDataContract]
    public class StorageSpaceFolder : StorageSpaceItem
    {
        /// <summary>
        /// ID of fin item.
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// ID of CSPV this fin is bound to.
        /// </summary>
        public int StorageSpaceId { get; set; }

        /// <summary>
        /// Name of fin item.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Full path to share.
        /// </summary>
        public string Path { get; set; }

        /// <summary>
        /// Email address of Administrator account this fin resides under.
        /// </summary>
        public string AdministratorEmail { get; set; }

        /// <summary>
        /// Percentage of quota usage (1-100) to limit the space to.
        /// </summary>
        public int? LimitPercent { get; set; }

        /// <summary>
        /// Residing domain.
        /// </summary>
        public string Domain { get; set; }

        /// <summary>
        /// [MS-WSMPCLOUD] ID of storage volume.
        /// </summary>
        public int ItemID { get; set; }

        /// <summary>
        /// [MS-WSMPCLOUD] User account ID (Service Provider's user).
        /// </summary>
        public int? AccountID { get; set; }       

        /// <summary>
        /// Type of fin.
        /// </summary>
        public FolderType FolderType { get; set; }
    }
}

using TalleRex.Core.Common.Attributes;

namespace TalleRex.Core.Common.Providers.Base.StorageSpaces
{
    /// <summary>
    /// Represents a share permission for given AD group or account.
    /// </summary>
    [AutoDataContract]
    public class SharePermission
    {
        /// <summary>
        /// Account name can be either AD group name, or an AD user account name.
        /// If user account is domain local or universal (i.e. very trusted), include the local
        /// domain prefix followed by backslash.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Whether account should have Full access to the share.
        /// </summary>
        public bool Full { get; set; }

        /// <summary>
        /// Whether account should have Change access to the share.
        /// </summary>
        public bool Change { get; set; }

        /// <summary>
        /// Whether account should have Reat access to the share.
        /// </summary>
        public bool Read { get; set; }
    }
}

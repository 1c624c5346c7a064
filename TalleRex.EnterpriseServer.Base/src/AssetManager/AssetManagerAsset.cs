/*
 * Editable asset record implementing IAccess: its type, owner user id, visibility, access status
 * and entries, optional disposition, property values, tags and linked device info.
 */
using System.Collections.Generic;
using TalleRex.EnterpriseServer.Base.Documentation.Access;
using TalleRex.EnterpriseServer.Base.Documentation.TaggedItems;
using TalleRex.EnterpriseServer.Base.WindowsAgent;

namespace TalleRex.EnterpriseServer.Base.AssetManager
{
    public class AssetManagerAsset : IAccess
    {
        public int Id { get; set; }

        public int? ReplaceId { get; set; }

        public int AssetTypeId { get; set; }

        public string Name { get; set; }

        public int UserId { get; set; }

        /// <summary>
        /// Nullable, so an unset state stays distinct from false.
        /// </summary>
        public bool? IsActive { get; set; }

        public bool IsPrivate { get; set; }

        public AccessStatus Access { get; set; }

        /// <summary>
        /// Disposition status, sub-status and notes are all optional here, unlike
        /// ArchivedAssetInfo, where the two enums are non-nullable.
        /// </summary>
        public AssetDispositionStatus? DispositionStatus { get; set; }

        public AssetDispositionSubStatus? DispositionSubStatus { get; set; }

        public string DispositionNotes { get; set; }

        public List<AssetManagerAssetProperty> Properties { get; set; }

        public AssetManagerAssetType AssetType { get; set; }

        public string QrCodeSerialNumber { get; set; }

        public TaggedItem[] Tags { get; set; } = [];

        public DeviceInfo[] Device { get; set; }

        public AccessItem[] AccessItems { get; set; }
    }
}

/*
 * Data shapes for assets after deletion: a full record with section, category and type names,
 * disposition, deletion time, log entries, stored property values and tags, plus a short form for
 * lists. The log, property and tag classes are the element types of the full record's collections,
 * and the short form reuses the tag class.
 */
using System;
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.AssetManager
{
    public class ArchivedAssetInfo
    {
        public int Id { get; set; }

        public int AssetSectionId { get; set; }

        public string AssetSectionName { get; set; }

        public int AssetCategoryId { get; set; }

        public string AssetCategoryName { get; set; }

        public int AssetTypeId { get; set; }

        public string AssetTypeName { get; set; }

        public string Name { get; set; }

        public AssetDispositionStatus DispositionStatus { get; set; }

        public AssetDispositionSubStatus DispositionSubStatus { get; set; }

        public string DispositionNotes { get; set; }

        public DateTime DeletedOn { get; set; }

        /// <summary>
        /// Unlike Tags, this list and the property list stay null until assigned.
        /// </summary>
        public List<ArchivedAssetLogs> ArchivedAssetLogs { get; set; }

        public List<ArchivedAssetProperties> ArchivedAssetProperties { get; set; }

        /// <summary>
        /// Starts as an empty array through collection-expression syntax, so callers can enumerate
        /// it without a null check.
        /// </summary>
        public ArchivedAssetTags[] Tags { get; set; } = [];
    }

    public class ArchivedAssetLogs
    {
        public int Id { get; set; }

        public string Username { get; set; }

        public string Comment { get; set; }

        public DateTime ModifiedDate { get; set; }
    }

    public class ArchivedAssetProperties
    {
        public int Id { get; set; }

        public int AssetTypeId { get; set; }

        public string Name { get; set; }

        public AssetManagerDataType Type { get; set; }

        public int Order { get; set; }

        public string MetaData { get; set; }

        public string Tooltip { get; set; }

        /// <summary>
        /// Holds the stored value as a string whatever its Type is, with the MetaData text kept
        /// beside it.
        /// </summary>
        public string Value { get; set; }
    }

    public class ArchivedAssetShortInfo
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public string AssetTypeName { get; set; }

        public AssetDispositionStatus DispositionStatus { get; set; }

        public AssetDispositionSubStatus DispositionSubStatus { get; set; }

        public ArchivedAssetTags[] Tags { get; set; } = [];
    }

    public class ArchivedAssetTags
    {
        public string Name { get; set; }

        public int Id { get; set; }

        /// <summary>
        /// Tag kind, taken from the Documentation.Tags namespace.
        /// </summary>
        public Documentation.Tags.TagType Type { get; set; }
    }
}

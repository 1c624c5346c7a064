using Microsoft.EntityFrameworkCore;
using TalleRex.Base.Extensions;
using TalleRex.EnterpriseServer.Base.AssetManager;
using TalleRex.EnterpriseServer.Base.Documentation.TaggedItems;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Base;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Extensions;
using TalleRex.EnterpriseServer.Code.Mapper;
using System.Text;

namespace TalleRex.EnterpriseServer.Code.AssetManager
{
    public partial class AssetManagerController : IAssetManagerController
    {
        /// <summary>
        /// Populates the <see cref="AssetManagerAsset.Tags"/> collection for each asset in <paramref name="assets"/>.
        /// </summary>
        /// <param name="dbContext">The EF database context.</param>
        /// <param name="assets">The assets to populate tags for.</param>
        ///     <param name="userId">The user ID used to scope tag retrieval.</param>
        private async Task PopulateAssetTags(EnterpriseServerContext dbContext, AssetManagerAsset[] assets, int userId)
        {
            // An empty input returns before any query is sent, and those assets' Tags are left as
            // they were.
            if (assets.Length == 0)
                return;

            var assetIds = assets.Select(a => a.Id).ToList();

            // The tag rows are loaded first, then grouped in memory by linked asset id. Only tags
            // owned by this user and linked as asset manager assets are included.
            var tagsByAssetId = (await dbContext.TaggedItems
                .Where(t => t.LinkedItemType == (int)LinkedItemType.Asset && t.UserId == userId && assetIds.Contains(t.LinkedItemId))
                .ToListAsync())
                .GroupBy(t => t.LinkedItemId)
                .ToDictionary(g => g.Key, g => EsMapper.ToArray(g.ToArray(), EsMapper.ToTaggedItem));

            // An asset with no matching tags gets an empty array, so after this loop Tags is never
            // null for any asset passed in.
            foreach (var asset in assets)
                asset.Tags = tagsByAssetId.TryGetValue(asset.Id, out var tags) ? tags : [];
        }

        /// <summary>
        /// Returns the asset manager device mapping (with its property translations) for the specified device type.
        /// </summary>
        /// <param name="deviceType">Specifies the device type.</param>
        /// <returns>The stored mapping, or an empty mapping for the device type when none exists in the database.</returns>
        public AssetManagerDeviceMapping GetAssetManagerDeviceMapping(DeviceType deviceType)
        {
            using EnterpriseServerContext dbContext = _dbContextFactory.Create();

            // The property translations and their asset type properties are loaded eagerly so the
            // mapper can read them after the context is disposed.
            AssetManagerDeviceMappingEntity? mapping = dbContext.AssetManagerDeviceMapping
                .Include(x => x.AssetManagerDeviceMappingProperty)
                .ThenInclude(x => x.AssetTypeProperty)
                .FirstOrDefault(x => x.DeviceType == (int)deviceType);

            // The empty mapping is built only for the caller and is not saved to the database.
            if (mapping == null)
                return new AssetManagerDeviceMapping { DeviceType = deviceType, AssetManagerDeviceMappingProperty = [] };

            return mapping.ToAssetManagerDeviceMapping();
        }

        /// <summary>
        /// Replaces the asset manager device mapping (including all property translations) for the specified device type.
        /// </summary>
        /// <param name="mapping">The mapping to save, including its device type.</param>
        /// <remarks>All the property translations configured for the specified device type will be deleted and replaced by the translations carried in the mapping object. When the mapping has no asset type, the existing mapping is only deleted.</remarks>
        public void SetAssetManagerDeviceMapping(AssetManagerDeviceMapping mapping)
        {
            using EnterpriseServerContext dbContext = _dbContextFactory.Create();

            //Get existing mapping to delete
            var existing = dbContext.AssetManagerDeviceMapping
                .Include(x => x.AssetManagerDeviceMappingProperty)
                .FirstOrDefault(x => x.DeviceType == (int)mapping.DeviceType);

            // The child translations are removed together with the parent, so the old rows for
            // this device type are deleted in the same save.
            if (existing != null)
            {
                foreach (var propertyMapping in existing.AssetManagerDeviceMappingProperty)
                    dbContext.AssetManagerDeviceMappingProperty.Remove(propertyMapping);

                dbContext.AssetManagerDeviceMapping.Remove(existing);
            }

            // A mapping without an asset type means the device type has no mapping. The save is
            // still needed so the removal above takes effect.
            if (!mapping.AssetTypeId.HasValue)
            {
                dbContext.SaveChanges();
                return;
            }

            //Create new mapping for specified device type
            var newMapping = mapping.ToAssetManagerDeviceMappingEntity();

            //Clear reference navigation properties, otherwise it struggles with navigation
            newMapping.AssetManagerDeviceMappingProperty.ForEach(x => x.AssetTypeProperty = null);

            // Adding the parent also tracks its property translations, so they are inserted in the
            // same SaveChanges as the mapping.
            dbContext.AssetManagerDeviceMapping.Add(newMapping);
            dbContext.SaveChanges();
        }

        /// <summary>
        /// Returns the device type associated with the specified asset type, or <c>null</c> if no mapping exists.
        /// </summary>
        /// <param name="assetTypeId">The asset type ID.</param>
        /// <returns>Device type enum value, or <c>null</c> if not found.</returns>
        public DeviceType? GetAssetManagerDeviceMappingDeviceType(int assetTypeId)
        {
            using EnterpriseServerContext dbContext = _dbContextFactory.Create();

            // If several device types map to the same asset type, the first row found is used. No
            // ordering is applied, so which row that is cannot be relied on.
            int? deviceType = dbContext.AssetManagerDeviceMapping
                .Where(x => x.AssetTypeId == assetTypeId)
                .FirstOrDefault()?.DeviceType;

            // The stored integer is cast straight back to the enum without checking that it is a
            // defined value.
            return deviceType.HasValue ? (DeviceType)deviceType.Value : null;
        }

        /// <summary>
        /// Builds a log message describing a full asset replace operation, including all property values and tags.
        /// </summary>
        /// <param name="dbContext">The EF database context, used to resolve property names from the entity.</param>
        /// <param name="entity">The asset entity.</param>
        /// <param name="assetTags">The tags for the asset.</param>
        /// <param name="isReplacing">Whether the operation is a replace rather than a create.</param>
        /// <returns>A formatted log message string.</returns>
        private static string GetAddLogMessage(EnterpriseServerContext dbContext, AssetManagerAssetsEntity entity, TaggedItem[] assetTags, bool isReplacing)
        {
            // The matching ids are filtered in the database. The join with the entity's own
            // property values then runs in memory after AsEnumerable. A value whose PropertyId has
            // no type row is left out of the message.
            var assetProperties = dbContext.AssetManagerAssetTypeProperties
                .Where(x => entity.AssetManagerAssetProperties.Select(y => y.PropertyId).Contains(x.Id))
                .Select(x => new { x.Id, x.Name })
                .AsEnumerable()
                .Join(entity.AssetManagerAssetProperties, x => x.Id, y => y.PropertyId, (x, y) => $"{x.Name}: '{y.Value}'");

            string tagLog = FormatAssetTags(assetTags, "Tags");

            // The doubled braces produce literal braces. For example: Created {Name: 'PC1',
            // Serial: 'A1' Tags: {Location: 'Office', Id: 3}}
            return $"{(isReplacing ? "Replaced with" : "Created")} {{{nameof(AssetManagerAssetsEntity.Name)}: '{entity.Name}', {string.Join(", ", assetProperties)}{tagLog}}}";
        }

        /// <summary>
        /// Builds a log message describing changed fields and properties for an asset edit operation.
        /// </summary>
        /// <param name="context">The EF database context with tracked entity changes.</param>
        /// <returns>A formatted summary of changed asset fields and properties, or <see cref="string.Empty"/> if nothing changed.</returns>
        private static string GetEditLogMessage(DbContext context)
        {
            var assetChanges = context.GetChanges<AssetManagerAssetsEntity>(y => $"{y.Metadata.Name}: '{y.OriginalValue}' changed to '{y.CurrentValue}'").ToArray();

            var propertyChanges = context.GetChanges<AssetManagerAssetPropertiesEntity>(y => $"{((AssetManagerAssetPropertiesEntity)y.EntityEntry.Entity).Property.Name}: '{y.OriginalValue}' changed to '{y.CurrentValue}'").ToArray();

            // Union removes duplicates, so two identical change texts appear only once in the
            // message.
            var modifications = assetChanges.Union(propertyChanges).ToArray();

            if (modifications.Length == 0)
                return string.Empty;

            // Aggregate needs at least one element, which the length check above guarantees.
            return "{ " + modifications.Aggregate((y, z) => y + ", " + z) + " }";
        }

        /// <summary>Formats a list of tags into a human-readable suffix string, e.g. "Tags: {Type: '...', Id: 1}, {...}".</summary>
        private static string FormatAssetTags(TaggedItem[] assetTags, string header)
        {
            var sb = new StringBuilder();
            bool isFirst = true;

            foreach (var tag in assetTags)
            {
                // The header is written only before the first tag, so an empty tag array gives an
                // empty string and adds nothing to the message.
                sb.Append(isFirst ? " " + header + ": " : ", ");
                isFirst = false;
                // Each tag is written as {TagType: 'TagTypeName', Id: TagTypeId}. For example,
                // {Location: 'Office', Id: 3}.
                sb.Append($"{{{tag.TagType}: '{tag.TagTypeName}', Id: {tag.TagTypeId}}}");
            }

            return sb.ToString();
        }

        /// <summary>Returns a queryable for asset manager asset properties that have a non-empty value and match the given property ID.</summary>
        /// <param name="dbContext">The EF database context.</param>
        /// <param name="propertyId">The property ID to filter by.</param>
        private IQueryable<AssetManagerAssetPropertiesEntity> GetUsedAssetPropertiesQuery(EnterpriseServerContext dbContext, int propertyId) =>
            dbContext.AssetManagerAssetProperties
                .Where(x => propertyId == x.PropertyId && (!string.IsNullOrEmpty(x.Value) && !string.Equals("False", x.Value)));
    }
}

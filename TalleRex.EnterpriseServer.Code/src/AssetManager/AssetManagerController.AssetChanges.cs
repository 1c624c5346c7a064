/*
 * Creates, replaces and updates asset records with their tags, access entries, properties and
 * change log through an Entity Framework Core context. AddNewAsset inserts the asset with an
 * "added" log entry and saves, then adds tags and access items to the context after that save, so
 * they persist only when the context is saved again. ReplaceAsset stores the original as a
 * predecessor and overwrites it through UpdateAssetInternal under the same id. UpdateAssetInternal
 * rejects inactive assets, reconciles tags, copies fields, then either merges properties or
 * replaces them all. WriteAssetLog and GetTinyAssetsSections open their own context; the other
 * methods work in the caller's context.
 */
using Microsoft.EntityFrameworkCore;
using TalleRex.Base.Defer;
using TalleRex.Base.Extensions;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.AssetManager;
using TalleRex.EnterpriseServer.Base.Documentation.Access;
using TalleRex.EnterpriseServer.Base.Documentation.TaggedItems;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Mapper;
using NodaTime;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Code.AssetManager
{
    public partial class AssetManagerController : IAssetManagerController
    {
        /// <summary>
        /// Loads every section with its categories and their asset types, then projects each
        /// section to its tiny form.
        /// </summary>
        public async Task<List<AssetManagerTinySection>> GetTinyAssetsSections()
        {
            await using var dbContext = _dbContextFactory.Create();

            return await dbContext.AssetManagerSections
                    .Include(x => x.AssetManagerCategories)
                    .ThenInclude(c => c.AssetManagerAssetTypes)
                    .ProjectToAssetManagerTinySection()
                    .ToListAsync();
        }

        /// <summary>
        /// For example, action "removed" and serial "A1" give "Asset ID A1 removed".
        /// </summary>
        private string GetQrCodeLogMessage(string action, string qrCodeSerialNumber)
        {
            return "Asset ID " + qrCodeSerialNumber + " " + action;
        }

        private async Task WriteAssetLog(int assetId, string message)
        {
            await using var dbContext = _dbContextFactory.Create();
            // An unknown asset id makes the method do nothing: no access check and no log row.
            AssetManagerAssetsEntity? itemToUpdate = dbContext.AssetManagerAssets.Include(x => x.AssetsLog).FirstOrDefault(x => x.Id == assetId);
            if (itemToUpdate != null)
            {
                // Access to the asset's owning user is checked before any log row is added.
                _securityContext.CheckAccessToUserId(itemToUpdate.UserId);
                // Log times here and elsewhere in the file use local DateTime.Now, while tag dates
                // use the UTC clock.
                itemToUpdate.AssetsLog.Add(new AssetsLogEntity()
                {
                    UserId = _securityContext.User.UserId,
                    ModifiedDate = DateTime.Now,
                    Comment = message
                });
                await dbContext.SaveChangesAsync();
            }
        }

        /// <summary>
        /// Requires ReplaceId, and the replacement must keep the original's owner; either failure
        /// throws before anything is added to the context.
        /// </summary>
        private async Task<int> ReplaceAsset(AssetManagerAsset asset, EnterpriseServerContext dbContext)
        {
            if (!asset.ReplaceId.HasValue)
            {
                throw new InvalidOperationException("ReplaceId has no value.");
            }

            var fullOriginalAsset = await GetAsset(asset.ReplaceId.Value);

            if (fullOriginalAsset.UserId != asset.UserId)
            {
                throw new InvalidOperationException(
                    $"Asset owner cannot be changed. Original asset ID: {fullOriginalAsset.Id}, owner: {fullOriginalAsset.UserId}. Attempted new owner: {asset.UserId}.");
            }

            // The original asset's current state is kept as a predecessor row.
            var assetEntityToReplace = fullOriginalAsset.ToAssetManagerAssetPredecessorsEntity();

            await dbContext.AssetManagerAssetPredecessors.AddAsync(assetEntityToReplace);

            // The incoming asset takes the original's id, so the update below overwrites the
            // existing row instead of inserting a new one.
            asset.Id = assetEntityToReplace.AssetId;

            // Passing true makes the update replace every property and log the add message rather
            // than an edit message.
            await UpdateAssetInternal(asset, true, dbContext);

            return asset.Id;
        }

        private async Task<int> AddNewAsset(AssetManagerAsset asset, EnterpriseServerContext dbContext)
        {
            var assetEntity = asset.ToAssetManagerAssetsEntity();

            await dbContext.AssetManagerAssets.AddAsync(assetEntity);

            // The log entry is attached before the save so it is inserted together with the asset.
            assetEntity.AssetsLog.Add(new AssetsLogEntity()
            {
                UserId = _securityContext.User.UserId,
                ModifiedDate = DateTime.Now,
                Comment = GetAddLogMessage(dbContext, assetEntity, asset.Tags, false)
            });

            // This save assigns assetEntity.Id, which the tag and access rows below need as their
            // linked id.
            await dbContext.SaveChangesAsync();

            // A single timestamp is shared by all tags created in this call.
            var asOfDate = _clock.GetCurrentInstant().ToDateTimeUtc();

            var defDbContext = new Defer<IDbContextFactory>(() => _dbContextFactory);

            foreach (var tag in asset.Tags)
            {
                // Every tag is validated before any tag row is added to the context.
                DocumentationAccessHelper.ValidateTagWrite(
                    defDbContext,
                    assetEntity.UserId,
                    tag.TagType, 
                    tag.TagTypeId, 
                    LinkedItemType.Asset, 
                    assetEntity.Id);
            }

            // Tag rows are owned by the asset's user, not by the user making the change.
            await dbContext.TaggedItems.AddRangeAsync(asset.Tags.Select(tag => new TaggedItemsEntity()
            {
                LinkedItemId = assetEntity.Id,
                UserId = assetEntity.UserId,
                LinkedItemType = (int)LinkedItemType.Asset,
                TagType = (int)tag.TagType,
                TagTypeId = tag.TagTypeId,
                TagTypeName = tag.TagTypeName,
                CreatedDate = asOfDate
            }));

            // Access items are added only when the array is non-null and has at least one entry.
            if (asset.AccessItems is { Length: > 0 })
            {
                await dbContext.AccessItems.AddRangeAsync(asset.AccessItems.Select((item) =>
                    new AccessItemsEntity()
                    {
                        LinkedItemType = (int)LinkedItemType.Asset,
                        LinkedItemId = assetEntity.Id,
                        AccessUserId = item.AccessUserId,
                        SettedAccessAvailable = item.SettedAccessAvailable,
                        ViewAvaialbleHours = item.ViewAvaialbleHours,
                        CreatedDate = item.CreatedDate,
                        UpdatedDate = item.UpdatedDate,
                        UpdatedBy = item.UpdatedBy,
                        AccessStatus = (int)item.AccessStatus,
                    }));
            }

            return assetEntity.Id;
        }

        private async Task CheckUniqueAssetSerialNumber(AssetManagerAsset asset, EnterpriseServerContext dbContext)
        {
            // A null or empty serial is never checked for uniqueness.
            if (string.IsNullOrEmpty(asset.QrCodeSerialNumber))
                return;

            var assetEQuivalent = await dbContext.AssetManagerAssets.FirstOrDefaultAsync(x => x.QrCodeSerialNumber == asset.QrCodeSerialNumber);

            // A match on the asset's own id is allowed, so re-saving an asset with its own serial
            // passes; any other asset holding it throws.
            if (assetEQuivalent == null || assetEQuivalent.Id == asset.Id)
                return;

            throw new Exception("Asset Tag Id already associated");
        }

        private async Task UpdateAssetInternal(AssetManagerAsset asset, bool isReplacing, EnterpriseServerContext dbContext)
        {
            ArgumentNullException.ThrowIfNull(asset, nameof(asset));

            // SingleAsync throws when no asset has this id.
            var assetEntity = await dbContext.AssetManagerAssets
                .Include(x => x.AssetManagerAssetProperties)
                .ThenInclude(prop => prop.Property)
                .SingleAsync(x => x.Id == asset.Id);

            string logMessage;

            // Rejected when the stored IsActive is null or the incoming IsActive is false.
            if (!assetEntity.IsActive.HasValue || asset.IsActive == false)
            {
                throw new InvalidOperationException("Unauthorized operation. You can't update Asset that is in inactive state. First you need to set asset as active.");
            }

            // Tags are reconciled before UserId is copied, because the tag query filters on the
            // stored owner.
            logMessage = await UpdateAssetTagsInternal(asset, assetEntity, dbContext);

            assetEntity.Name = asset.Name;
            assetEntity.UserId = asset.UserId;
            assetEntity.AssetTypeId = asset.AssetTypeId;

            // For example, status Decommissioned gives false whatever IsActive says; any other
            // status with IsActive null gives true.
            assetEntity.IsActive =
                asset.DispositionStatus != AssetDispositionStatus.Unrecoverable &&
                asset.DispositionStatus != AssetDispositionStatus.Decommissioned &&
                (asset.IsActive ?? true);

            assetEntity.IsPrivate = asset.IsPrivate;

            assetEntity.DispositionStatus = (int?)asset.DispositionStatus;
            assetEntity.DispositionSubStatus = (int?)asset.DispositionSubStatus;
            assetEntity.DispositionNotes = asset.DispositionNotes;

            assetEntity.QrCodeSerialNumber = asset.QrCodeSerialNumber;

            if (!isReplacing)
            {
                foreach (var property in asset.Properties)
                {
                    // Properties are matched by non-default id; a property with id 0 is always
                    // added as new.
                    var assetPropertyEntity = assetEntity.AssetManagerAssetProperties.SingleOrDefault(x => x.Id != default && x.Id == property.Id);
                    if (assetPropertyEntity != null)
                    {
                        assetPropertyEntity.Value = property.Value;
                        continue;
                    }

                    assetEntity.AssetManagerAssetProperties.Add(property.ToAssetManagerAssetPropertiesEntity());
                }

                // The edit message is built after all fields are copied and before saving.
                var logMessageForEditedFields = GetEditLogMessage(dbContext);

                // A log row is written only when fields or tags changed.
                if (!string.IsNullOrEmpty(logMessageForEditedFields) || !string.IsNullOrEmpty(logMessage))
                {
                    assetEntity.AssetsLog.Add(new AssetsLogEntity()
                    {
                        UserId = _securityContext.User.UserId,
                        ModifiedDate = DateTime.Now,
                        Comment = "Updated " + logMessageForEditedFields + logMessage
                    });
                }
            }
            else
            {
                // On replacement, all stored properties are removed and the incoming ones are
                // added in their place.
                dbContext.AssetManagerAssetProperties.RemoveRange(assetEntity.AssetManagerAssetProperties);

                assetEntity.AssetManagerAssetProperties.AddRange(asset.Properties.ToList(EsMapper.ToAssetManagerAssetPropertiesEntity));

                assetEntity.AssetsLog.Add(new AssetsLogEntity()
                {
                    UserId = _securityContext.User.UserId,
                    ModifiedDate = DateTime.Now,
                    Comment = GetAddLogMessage(dbContext, assetEntity, asset.Tags, true)
                });
            }

            await dbContext.SaveChangesAsync();
        }

        private async Task<string> UpdateAssetTagsInternal(AssetManagerAsset asset, AssetManagerAssetsEntity entity, EnterpriseServerContext dbContext)
        {
            // Loads the asset's tag rows owned by the stored owner, which may differ from the
            // incoming asset.UserId.
            var tags = await dbContext.TaggedItems
                .Where(t => t.LinkedItemType == (int)LinkedItemType.Asset && t.LinkedItemId == asset.Id && t.UserId == entity.UserId)
                .ToListAsync();

            // Tags count as unchanged when the counts match and each incoming tag has a stored tag
            // with the same type, type id, name and new owner; the empty string then adds no tag
            // text to the log.
            if (tags.Count == asset.Tags.Length && asset.Tags.All(x => tags.Any(y =>
                    y.TagType == (int)x.TagType &&
                    y.TagTypeId == x.TagTypeId &&
                    string.Equals(y.TagTypeName, x.TagTypeName, StringComparison.InvariantCulture) && y.UserId == asset.UserId)))
            {
                return string.Empty;
            }

            // The log text lists the old tags, then the new ones.
            var logMessage = FormatAssetTags(tags.ToArray(EsMapper.ToTaggedItem), "Tags were") + " " + FormatAssetTags(asset.Tags, "Tags became");

            foreach (var tag in tags)
            {
                // Stored tags still wanted, compared without owner, are kept and moved to the new
                // owner; the rest are removed.
                if (asset.Tags.Any(x => tag.TagType == (int)x.TagType && tag.TagTypeId == x.TagTypeId && string.Equals(tag.TagTypeName, x.TagTypeName, StringComparison.InvariantCulture)))
                {
                    // Because this changes the same tracked objects in tags, the filter below sees
                    // them with the new owner and does not add them again.
                    tag.UserId = asset.UserId;
                    continue;
                }

                dbContext.Remove(tag);
            }

            var defDbContext = new Defer<IDbContextFactory>(() => _dbContextFactory);

            // Only incoming tags with no stored match, owner included, are validated and added.
            foreach (var tag in asset.Tags.Where(x => !tags.Any(y =>
                         y.TagType == (int)x.TagType &&
                         y.TagTypeId == x.TagTypeId &&
                         string.Equals(y.TagTypeName, x.TagTypeName, StringComparison.InvariantCulture) && y.UserId == asset.UserId)))
            {
                DocumentationAccessHelper.ValidateTagWrite(
                    defDbContext,
                    asset.UserId,
                    tag.TagType, 
                    tag.TagTypeId, 
                    LinkedItemType.Asset, 
                    asset.Id);
                
                // Unlike AddNewAsset, each new tag reads the clock separately.
                var tagEntity = new TaggedItemsEntity()
                {
                    LinkedItemId = asset.Id,
                    UserId = asset.UserId,
                    LinkedItemType = (int)LinkedItemType.Asset,
                    TagType = (int)tag.TagType,
                    TagTypeId = tag.TagTypeId,
                    TagTypeName = tag.TagTypeName,
                    CreatedDate = _clock.GetCurrentInstant().ToDateTimeUtc()
                };

                dbContext.TaggedItems.Add(tagEntity);
            }

            return logMessage;
        }
    }
}

/*
 * Reads and writes asset types, their properties, and organization assets through Entity Framework
 * Core, creating a short-lived context from `_dbContextFactory` in each public method. Entities
 * are mapped to and from the shared asset-manager models by extension methods and by `EsMapper`.
 * Asset tags live in the separate `TaggedItems` table, keyed by item type and linked item id.
 * Those tags are joined in here for lookup, filtering, loading and deletion. Adding an asset runs
 * inside an explicit transaction, so a replace or insert and its save succeed or fail together.
 */
using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Mapper;
using TalleRex.EnterpriseServer.Base.AssetManager;
using TalleRex.EnterpriseServer.Base.Documentation.TaggedItems;

namespace TalleRex.EnterpriseServer.Code.AssetManager;

public partial class AssetManagerController : IAssetManagerController
{
    #region Asset Types

    public async Task<AssetManagerAssetType> GetAssetType(int id)
    {
        await using var dbContext = _dbContextFactory.Create();
        var assetType = await dbContext.AssetManagerAssetTypes
            .Include(o => o.AssetManagerAssetTypeProperties)
            .FirstAsync(o => o.Id == id);

        var result = assetType.ToAssetManagerAssetType();

        // Runs one count query per property against the same context, so a type with five
        // properties costs five extra round trips.
        foreach (var property in result.Properties)
            property.UsageCount = GetUsedAssetPropertiesQuery(dbContext, property.Id).Count();

        return result;
    }

    public async Task<AssetManagerAssetTypeProperty> GetAssetTypeProperty(int id)
    {
        await using var dbContext = _dbContextFactory.Create();
        var assetTypeProperty = await dbContext.AssetManagerAssetTypeProperties.FirstAsync(o =>
            o.Id == id);
        return assetTypeProperty.ToAssetManagerAssetTypeProperty();
    }

    public async Task<int> AddAssetType(AssetManagerAssetType asset)
    {
        ArgumentNullException.ThrowIfNull(asset);
        await using var dbContext = _dbContextFactory.Create();
        var entity = asset.ToAssetManagerAssetTypesEntity();
        
        dbContext.AssetManagerAssetTypes.Add(entity);
        await dbContext.SaveChangesAsync();
        return entity.Id;
    }

    public async Task UpdateAssetType(AssetManagerAssetType asset)
    {
        ArgumentNullException.ThrowIfNull(asset);
        await using var dbContext = _dbContextFactory.Create();
        var assetType = asset.ToAssetManagerAssetTypesEntity();

        // Existing properties are read untracked, and any whose id is absent from the incoming
        // list is removed. `Remove` on an untracked entity attaches it as deleted, so the deletion
        // is sent by the `SaveChangesAsync` below.
        var entities = dbContext.AssetManagerAssetTypeProperties.AsNoTracking().Where(o => o.AssetTypeId == asset.Id);
        foreach (var entity in entities)
            if (!asset.Properties.Exists(o => o.Id == entity.Id))
                dbContext.Remove(entity);

        // `Update` attaches the mapped type as modified; all pending removals and the update are
        // saved in one `SaveChangesAsync` call.
        dbContext.AssetManagerAssetTypes.Update(assetType);
        await dbContext.SaveChangesAsync();
    }

    public async Task DeleteAssetType(int id)
    {
        await using var dbContext = _dbContextFactory.Create();
        // Deletion is refused while any asset still references the type.
        if (await dbContext.AssetManagerAssets.AnyAsync(x => x.AssetTypeId == id)) throw new InvalidOperationException("Can not remove this Asset Type. Please, remove all Organization Assets from the Asset Type");
        // A stub holding only the key is enough for EF Core to issue the delete without loading
        // the row first.
        dbContext.AssetManagerAssetTypes.Remove(new AssetManagerAssetTypesEntity { Id = id });
        await dbContext.SaveChangesAsync();
    }

    #endregion

    public async Task<TinyAssetManagerAsset[]> GetAllTinyAssetsByUserTagTypeId(int orgUserId)
    {
        await using var dbContext = _dbContextFactory.Create();
        return await GetAllAssetsByUserTagTypeIdQuery(dbContext, orgUserId)
            .Select(x => new TinyAssetManagerAsset
            {
                Id = x.Id,
                Name = x.Name,
            })
            .ToArrayAsync();
    }

    /// <summary>
    /// Builds a composed query: the tag subquery's linked item ids feed `Contains`, so EF Core
    /// translates the whole thing into one SQL statement with an `IN` subquery instead of loading
    /// ids into memory.
    /// </summary>
    private IQueryable<AssetManagerAssetsEntity> GetAllAssetsByUserTagTypeIdQuery(EnterpriseServerContext context, int orgUserId)
    {
        var assetIdsQuery = GetAssetsTagsByUserId(context, orgUserId);
        var assetsIds = assetIdsQuery.Select(x => x.LinkedItemId); 
        return context.AssetManagerAssets.Where(x => assetsIds.Contains(x.Id));
    }

    /// <summary>
    /// Selects tags that attach a user-type tag to an asset; `TagTypeId` holds the tagged user's
    /// id.
    /// </summary>
    private IQueryable<TaggedItemsEntity> GetAssetsTagsByUserId(EnterpriseServerContext context, int userId)
        => context.TaggedItems.Where(t =>
            t.LinkedItemType == (int) LinkedItemType.Asset
            && t.TagType == (int)Base.Documentation.Tags.TagType.User
            && t.TagTypeId == userId);

    public async Task<AssetManagerAsset[]> GetAssets(int userId, bool? isActive, bool fillUserAccess = false)
    {
        await using var dbContext = _dbContextFactory.Create();
        var query = dbContext.AssetManagerAssets
            .Include(x => x.AssetType)
            .Where(x => x.UserId == userId);

        // A null `isActive` means no activity filter, so both active and inactive assets are
        // returned.
        if (isActive != null)
            query = query.Where(x => x.IsActive == isActive);

        var list = await EsMapper.ToAssetManagerAssetsAsync(dbContext, query.ToList(), fillUserAccess);

        return list.ToArray();
    }

    public async Task<int> GetActiveAssetsCountByUserId(int userId)
    {
        await using var dbContext = _dbContextFactory.Create();
        return await dbContext.AssetManagerAssets
            .Where(x => x.UserId == userId)
            .Where(x => x.IsActive == true)
            .CountAsync();
    }

    public async Task<AssetManagerAsset[]> GetAssetsWithTags(int userId, bool? isActive, TagTypeFilter[] filterByTags, AssetFilter assetTypesFilter, bool fillUserAccess = false)
    {
        await using var dbContext = _dbContextFactory.Create();
        var query = dbContext.AssetManagerAssets
            .Include(x => x.AssetType)
            .Where(x => x.UserId == userId);

        if (isActive != null)
            query = query.Where(x => x.IsActive == isActive);

        query = query.ApplyAssetFilter(assetTypesFilter);

        var list = await EsMapper.ToAssetManagerAssetsAsync(dbContext, query.ToList(), fillUserAccess);

        // Tag filtering happens in memory, after the database query and mapping. A null or empty
        // filter returns every asset that passed the database filters.
        filterByTags ??= Array.Empty<TagTypeFilter>();

        if (filterByTags.Length <= 0)
            return list.ToArray();

        // Loads every asset tag owned by this user, not only tags on the listed assets. An asset
        // is kept if any one of its tag rows satisfies `MatchesFilters`.
        var taggedItems = (await dbContext.TaggedItems.Where(t =>
            t.LinkedItemType == (int) LinkedItemType.Asset && t.UserId == userId)
                .ToListAsync()).ToArray(o => o.ToTaggedItem());
        var assetIds = taggedItems
            .Where(o => o.MatchesFilters(filterByTags))
            .Select(o => o.LinkedItemId);

        return list.Where(o => assetIds.Contains(o.Id)).ToArray();
    }

    public AssetManagerAsset[] GetUsersAssets(List<int> userIds)
    {
        using var dbContext = _dbContextFactory.Create();
        var query = dbContext.AssetManagerAssets.Where(x => userIds.Contains(x.UserId));

        return query.ToList().ToArray(EsMapper.ToAssetManagerAsset);
    }

    public async Task<AssetManagerAsset> GetAsset(int id)
    {
        await using var dbContext = _dbContextFactory.Create();
        // Loads the type and each asset property together with its property definition in one
        // query; throws if the id is unknown.
        var assetEntity = await dbContext.AssetManagerAssets.Include(x => x.AssetType)
            .Include(o => o.AssetManagerAssetProperties)
            .ThenInclude(o => o.Property)
            .Where(o => o.Id == id)
            .FirstAsync();

        var asset = assetEntity.ToAssetManagerAsset();

        // Only tags whose `UserId` equals the asset owner are attached to the result.
        var taggedItemsEntities = await dbContext.TaggedItems.Where(t =>
            t.LinkedItemType == (int) LinkedItemType.Asset &&
            t.LinkedItemId == asset.Id && t.UserId == asset.UserId).ToListAsync();
        asset.Tags = taggedItemsEntities.ToArray(EsMapper.ToTaggedItem);

        return asset;
    }

    public async Task<int> AddAsset(AssetManagerAsset asset)
    {
        ArgumentNullException.ThrowIfNull(asset);

        await using var dbContext = _dbContextFactory.Create();

        // The serial-number check runs before the transaction starts, so it is not part of the
        // rolled-back work.
        await CheckUniqueAssetSerialNumber(asset, dbContext);
        
        await using var transaction = await dbContext.Database.BeginTransactionAsync();
        try
        {
            // A non-null `ReplaceId` routes to the replace path; otherwise a new asset is
            // inserted. Either path's pending changes are saved by the single `SaveChangesAsync`
            // call that follows.
            var assetId = asset.ReplaceId != null
                ? await ReplaceAsset(asset, dbContext)
                : await AddNewAsset(asset, dbContext);

            await dbContext.SaveChangesAsync();
            await transaction.CommitAsync();

            return assetId;
        }
        catch (Exception)
        {
            // Any failure, including during save or commit, rolls back and rethrows the original
            // exception.
            await transaction.RollbackAsync();
            throw;
        }
    }

    public async Task UpdateAsset(AssetManagerAsset asset)
    {
        await using var dbContext = _dbContextFactory.Create();

        // The same uniqueness check as `AddAsset` runs first; the update itself is delegated with
        // `isReplacing` false.
        await CheckUniqueAssetSerialNumber(asset, dbContext);
        
        await UpdateAssetInternal(asset, isReplacing: false, dbContext: dbContext);
    }

    public async Task DeleteAsset(int id)
    {
        await using var dbContext = _dbContextFactory.Create();
        // Property rows are read untracked, then marked deleted, so all deletions go out in the
        // final save.
        var properties = dbContext.AssetManagerAssetProperties.AsNoTracking().Where(o => o.AssetId == id);
        foreach (var property in properties)
        {
            dbContext.Remove(property);
        }

        // Unlike `GetAsset`, this removes the asset's tags for every user, not just the owner.
        var taggedItemsEntities = await dbContext.TaggedItems.AsNoTracking().Where(t =>
            t.LinkedItemType == (int)LinkedItemType.Asset && t.LinkedItemId == id).ToListAsync();
        dbContext.TaggedItems.RemoveRange(taggedItemsEntities);

        // Properties, tags and the asset are deleted in one `SaveChangesAsync`, which EF Core runs
        // as a single database transaction.
        dbContext.AssetManagerAssets.Remove(new AssetManagerAssetsEntity { Id = id });
        await dbContext.SaveChangesAsync();
    }

    public AssetManagerAssetPredecessor[] GetAssetPredecessors(int assetId)
    {
        using var dbContext = _dbContextFactory.Create();
        // Runs synchronously and maps each predecessor row; an asset with none yields an empty
        // array.
        return dbContext.AssetManagerAssetPredecessors.Where(x => x.AssetId == assetId).ToArray(EsMapper.ToAssetManagerAssetPredecessor);
    }
}

/*
 * Moves an asset record into archive tables and reads or permanently deletes those archived
 * records. MoveAssetToArchive loads the asset with its properties, logs, tags and type, category
 * and section chain. It then builds the archived copy, fills in missing log author names, copies
 * the type, category and section names, attaches the tags and adds a deletion log entry. Only
 * after that does it open a transaction that inserts the copy and removes the originals. Each
 * public method creates its own database context and disposes it when the call ends.
 */
using TalleRex.Base.Extensions;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Mapper;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Storage;
using TalleRex.EnterpriseServer.Base.AssetManager;
using TalleRex.EnterpriseServer.Code.Users;

namespace TalleRex.EnterpriseServer.Code.AssetManager;

public class ArchivedAssetsController : IArchivedAssetsController
{
    /// <summary>
    /// Each public method calls this factory for a fresh context, so no tracked entities are shared
    /// between calls.
    /// </summary>
    private readonly IDbContextFactory _dbContextFactory;
    private readonly SecurityContext _securityContext;
    private readonly IUserController _userController;

    public ArchivedAssetsController(IDbContextFactory dbContextFactory, SecurityContext securityContext, IUserController userController)
    {
        _dbContextFactory = dbContextFactory;
        _securityContext = securityContext;
        _userController = userController;
    }

    public async Task MoveAssetToArchive(int assetId)
    {
        await using EnterpriseServerContext dbContext = _dbContextFactory.Create();
        // First throws when no asset has this id, so nothing is archived or removed in that case.
        // The includes load everything the mapper and the helper methods below read.
        AssetManagerAssetsEntity asset = dbContext.AssetManagerAssets
            .Where(x => x.Id == assetId)
            .Include(x => x.AssetManagerAssetProperties)
            .ThenInclude(x => x.Property)
            .Include(x => x.AssetsLog)
            .ThenInclude(x => x.User)
            .Include(x => x.AssetType)
            .ThenInclude(x => x.Category)
            .ThenInclude(x => x.Section)
            .First();

        AssetManagerArchivedAssetsEntity archivedAsset = asset.ToAssetManagerArchivedAssetsEntity();
        archivedAsset.DeletedOn = DateTime.Now;

        // This runs before the deletion log is added, so only logs copied from the live asset are
        // looked up.
        FillDeletedAuthors(dbContext, archivedAsset);

        FillSectionInfo(archivedAsset, asset);

        // Tags for this asset are matched on linked item type 7 and the asset's id, then copied
        // onto the archive before the originals are removed.
        List<TaggedItemsEntity> assetTags = await dbContext.TaggedItems.Where(t => t.LinkedItemType == 7 && t.LinkedItemId == asset.Id).ToListAsync();
        archivedAsset.AssetManagerArchivedAssetTags.AddRange(assetTags.ToList(x => x.ToAssetManagerArchivedAssetTagsEntity()));

        AddArchivedAssetLog(archivedAsset);

        // The archive insert and all removals are saved in one SaveChangesAsync inside this
        // transaction, so a failure leaves neither a half-built archive nor a partly deleted
        // asset.
        await using IDbContextTransaction transaction = await dbContext.Database.BeginTransactionAsync();

        try
        {
            dbContext.AssetManagerArchivedAssets.Add(archivedAsset);
            dbContext.TaggedItems.RemoveRange(assetTags);
            // Properties are removed explicitly along with the asset row itself.
            dbContext.AssetManagerAssetProperties.RemoveRange(asset.AssetManagerAssetProperties);
            dbContext.AssetManagerAssets.Remove(asset);
            await dbContext.SaveChangesAsync();

            await transaction.CommitAsync();
        }
        catch (Exception)
        {
            await transaction.RollbackAsync();
            throw;
        }
    }

    private static void FillDeletedAuthors(EnterpriseServerContext dbContext, AssetManagerArchivedAssetsEntity archivedAsset)
    {
        var logs = archivedAsset.AssetManagerArchivedAssetLogs
            .Where(x => string.IsNullOrEmpty(x.Username))
            .ToList();

        if (!logs.Any())
        {
            return;
        }

        // The name lookup runs inside OpenCryptoKey on the same context and returns names keyed by
        // the user ids of the logs that lack a username.
        var logsWithNoUsernamesDict = dbContext.OpenCryptoKey(() => DeletedAuthorNames.Get(dbContext, logs.Select(x => x.UserId)));

        foreach (AssetManagerArchivedAssetLogsEntity log in logs)
        {
            log.Username = logsWithNoUsernamesDict[log.UserId];
        }
    }

    private void AddArchivedAssetLog(AssetManagerArchivedAssetsEntity archivedAsset)
    {
        var user = _userController.GetUserInternally(_securityContext.User.UserId);

        archivedAsset.AssetManagerArchivedAssetLogs.Add(new AssetManagerArchivedAssetLogsEntity
        {
            Username = $"{user?.Username}/{user?.FirstName} {user?.LastName}",
            UserId = _securityContext.User.UserId,
            ModifiedDate = DateTime.Now,
            Comment = "Asset was deleted"
        });
    }

    /// <summary>
    /// Copies type, then category, then section and stops at the first missing level. For example,
    /// a type with no category sets only the type id and name.
    /// </summary>
    private void FillSectionInfo(AssetManagerArchivedAssetsEntity archivedAsset, AssetManagerAssetsEntity asset)
    {
        if (asset.AssetType == null)
        {
            return;
        }

        archivedAsset.AssetTypeId = asset.AssetType.Id;
        archivedAsset.AssetTypeName = asset.AssetType.Name;

        if (asset.AssetType.Category == null)
        {
            return;
        }

        archivedAsset.AssetCategoryId = asset.AssetType.Category.Id;
        archivedAsset.AssetCategoryName = asset.AssetType.Category.Name;

        if (asset.AssetType.Category.Section == null)
        {
            return;
        }

        archivedAsset.AssetSectionId = asset.AssetType.Category.Section.Id;
        archivedAsset.AssetSectionName = asset.AssetType.Category.Section.Name;
    }

    public async Task DeleteArchivedAsset(int assetId)
    {
        await using EnterpriseServerContext dbContext = _dbContextFactory.Create();

        await using IDbContextTransaction transaction = await dbContext.Database.BeginTransactionAsync();

        try
        {
            // ExecuteDeleteAsync runs each delete directly in the database at once. Logs,
            // properties and tags go before the archived asset row they reference. An unknown id
            // deletes zero rows and raises no error.
            await dbContext.AssetManagerArchivedAssetLogs
                .Where(x => x.ArchivedAssetId == assetId)
                .ExecuteDeleteAsync();

            await dbContext.AssetManagerArchivedAssetProperties
                .Where(x => x.ArchivedAssetId == assetId)
                .ExecuteDeleteAsync();

            await dbContext.AssetManagerArchivedAssetTags
                .Where(x => x.ArchivedAssetId == assetId)
                .ExecuteDeleteAsync();

            await dbContext.AssetManagerArchivedAssets
                .Where(x => x.Id == assetId)
                .ExecuteDeleteAsync();

            await dbContext.SaveChangesAsync();

            await transaction.CommitAsync();
        }
        catch (Exception)
        {
            await transaction.RollbackAsync();
            throw;
        }
    }

    public async Task<ArchivedAssetInfo> GetArchivedAsset(int assetId)
    {
        await using EnterpriseServerContext dbContext = _dbContextFactory.Create();
        // FirstOrDefaultAsync yields null when no archived asset has this id, and that null is
        // passed straight to ToArchivedAssetInfo.
        return (await dbContext.AssetManagerArchivedAssets
            .Include(x => x.AssetManagerArchivedAssetTags)
            .Include(x => x.AssetManagerArchivedAssetProperties)
            .Include(x => x.AssetManagerArchivedAssetLogs)
            .Where(x => x.Id == assetId)
            .FirstOrDefaultAsync())
            .ToArchivedAssetInfo();
    }

    public async Task<List<ArchivedAssetShortInfo>> GetArchivedAssets(int userId)
    {
        await using EnterpriseServerContext dbContext = _dbContextFactory.Create();
        // Filters on the UserId stored on each archived asset and loads only its tags, which is
        // all the short info mapping needs.
        return (await dbContext.AssetManagerArchivedAssets
            .Include(x => x.AssetManagerArchivedAssetTags)
            .Where(x => x.UserId == userId)
            .ToListAsync())
            .ToList(x => x.ToArchivedAssetShortInfo());
    }
}

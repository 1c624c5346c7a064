/*
 * Reads and updates asset records, creating a new database context from _dbContextFactory for each
 * call and disposing it before the call returns. A stored predecessor snapshot can be mapped back
 * into an asset and written through ReplaceAsset inside a transaction, which is rolled back if any
 * step throws. Asset lookups filter by user and by type, category or section, and the usage
 * queries project assets down to customer and asset names; GetAssetUsageExcel turns such a list
 * into spreadsheet bytes through _exchangeServerController. Other members set disposition status
 * when a user is deleted or an asset is deactivated, find an asset by QR serial number and log the
 * scan, decode QR images, and bulk-rename property values.
 */
using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Base.AssetManager;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.ExchangeServer;
using TalleRex.EnterpriseServer.Code.Mapper;
using static TalleRex.EnterpriseServer.Code.Mapper.EsMapper;


namespace TalleRex.EnterpriseServer.Code.AssetManager
{
    public partial class AssetManagerController : IAssetManagerController
    {
        /// <summary>
        /// Loads one predecessor together with its properties, so the mapper has the full snapshot
        /// to convert. First throws if no row has this id.
        /// </summary>
        public AssetManagerAssetPredecessor GetAssetPredecessor(int predecessorId)
        {
            using var _dbContext = _dbContextFactory.Create();

            var predecessor = _dbContext.AssetManagerAssetPredecessors
                .Include(x => x.AssetManagerAssetPredecessorProperties)
                .First(x => x.Id == predecessorId);

            return ToAssetManagerAssetPredecessor(predecessor);
        }

        /// <summary>
        /// The context is disposed in the outer finally. The await using on the transaction ends
        /// with the try block, so the transaction is released before its context.
        /// </summary>
        public async Task ReplaceCurrentAssetWithPredecessor(int predecessorId)
        {
            var dbContext = _dbContextFactory.Create();

            try
            {
                await using var transaction = await dbContext.Database.BeginTransactionAsync();

                var predecessor = await dbContext.AssetManagerAssetPredecessors
                    .Include(x => x.AssetManagerAssetPredecessorProperties)
                    .FirstOrDefaultAsync(x => x.Id == predecessorId);

                var asset = predecessor.ToAssetManagerAsset();

                try
                {
                    // ReplaceAsset gets this same context, so its changes and the SaveChangesAsync
                    // below are all covered by the transaction. CommitAsync runs only after the
                    // save succeeds.
                    await ReplaceAsset(asset, dbContext);
                    await dbContext.SaveChangesAsync();

                    await transaction.CommitAsync();
                }
                catch (Exception)
                {
                    // Rolls back so that nothing from a partial replace persists. The bare throw
                    // then hands the original exception to the caller.
                    await transaction.RollbackAsync();

                    throw;
                }
            }
            finally
            {
                await dbContext.DisposeAsync();
            }
        }

        public AssetManagerAsset[] GetAssetsBySectionId(int userId, int sectionId)
        {
            using var _dbContext = _dbContextFactory.Create();

            // The Where filter, including the AssetType.Category.SectionId path, runs in the
            // database. The first ToArray loads the matching entities, so EsMapper runs on them in
            // memory.
            var assets = _dbContext.AssetManagerAssets
                .Where(x => x.UserId == userId && x.AssetType.Category.SectionId == sectionId)
                .ToArray()
                .Select(EsMapper.ToAssetManagerAsset)
                .ToArray();

            return assets;
        }

        public AssetManagerAsset[] GetAssetsByCategoryId(int userId, int categoryId)
        {
            using var _dbContext = _dbContextFactory.Create();

            // Same pattern as the section lookup, except that the category is matched directly on
            // the asset's type.
            var assets = _dbContext.AssetManagerAssets
                .Where(x => x.UserId == userId && x.AssetType.CategoryId == categoryId)
                .ToArray()
                .Select(EsMapper.ToAssetManagerAsset)
                .ToArray();

            return assets;
        }

        public AssetManagerAsset[] GetAssetsByTypeId(int userId, int typeId)
        {
            using var _dbContext = _dbContextFactory.Create();

            // Narrowest lookup: the asset's own AssetTypeId is compared, with no navigation
            // needed.
            var assets = _dbContext.AssetManagerAssets
                .Where(x => x.UserId == userId && x.AssetTypeId == typeId)
                .ToArray()
                .Select(EsMapper.ToAssetManagerAsset)
                .ToArray();

            return assets;
        }

        public async Task UpdateDeletedUserAssets(int orgUserId, int[] collectedAssets)
        {
            var dbContext = _dbContextFactory.Create();
            try
            {
                // Loads the tracked asset entities selected by the user tag type query, so the
                // status changes below are saved by the single SaveChangesAsync at the end.
                var allUserPlatformIdAssets = await GetAllAssetsByUserTagTypeIdQuery(dbContext, orgUserId).ToListAsync();

                foreach (var asset in allUserPlatformIdAssets)
                {
                    // An asset whose id is in collectedAssets becomes Unissued, and any other
                    // asset becomes Uncollected. A null array marks every asset Uncollected. For
                    // example, collectedAssets [5] with assets 5 and 7 gives 5 Unissued and 7
                    // Uncollected.
                    var status = collectedAssets != null && collectedAssets.Contains(asset.Id)
                        ? AssetDispositionStatus.Unissued
                        : AssetDispositionStatus.Uncollected;

                    asset.DispositionStatus = (int)status;
                }

                // The user's asset tags are removed in the same save as the status updates, so
                // both are written by one SaveChangesAsync call.
                var assetsTags = GetAssetsTagsByUserId(dbContext, orgUserId);
                dbContext.TaggedItems.RemoveRange(assetsTags);
                await dbContext.SaveChangesAsync();
            }
            finally
            {
                await dbContext.DisposeAsync();
            }
        }

        public void SetInactiveAsset(int assetId, AssetDispositionStatus status)
        {
            // First throws when assetId does not exist. Update marks the whole entity as modified,
            // so every column is written back.
            using var _dbContext = _dbContextFactory.Create();

            var item = _dbContext.AssetManagerAssets.First(x => x.Id == assetId);
            item.IsActive = false;
            item.DispositionStatus = (int)status;

            _dbContext.AssetManagerAssets.Update(item);
            _dbContext.SaveChanges();
        }

        public AssetUsage[] GetAssetUsageByProperty(int propertyId)
        {
            AssetUsage[] results;

            using (var _dbContext = _dbContextFactory.Create())
            {
                // The projection copies the user name, asset name, asset id and owning user id
                // into new AssetUsage objects, which are built from the query results.
                results = GetUsedAssetPropertiesQuery(_dbContext, propertyId)
                    .Include(x => x.Asset)
                    .ThenInclude(x => x.User)
                    .Select(x => new AssetUsage
                    {
                        CustomerName = x.Asset.User.Username,
                        AssetName = x.Asset.Name,
                        AssetId = x.AssetId,
                        UserId = x.Asset.UserId
                    })
                    .ToArray();


                // HasAccess is filled in after the rows are loaded, because it comes from the
                // security context and not from the database. Each row's UserId is checked
                // separately.
                foreach (var item in results)
                    item.HasAccess = _securityContext.HasAccessToUserId(item.UserId);
            }


            return results;
        }

        public AssetUsage[] GetAssetUsageByCategory(int categoryId)
        {
            using var _dbContext = _dbContextFactory.Create();

            // Only CustomerName and AssetName are filled, so AssetId, UserId and HasAccess keep
            // their default values in these results.
            var assets = _dbContext.AssetManagerAssets
                .Include(x => x.AssetType)
                .Where(x => x.AssetType.CategoryId == categoryId)
                .Include(x => x.User)
                .Select(x => new AssetUsage
                {
                    CustomerName = x.User.Username,
                    AssetName = x.Name
                })
                .ToArray();

            return assets;
        }

        public AssetUsage[] GetAssetUsageBySection(int sectionId)
        {
            using var _dbContext = _dbContextFactory.Create();

            // Selects assets whose type's category belongs to the section and projects only the
            // two name fields, as in the category query.
            var assets = _dbContext.AssetManagerAssets
                .Include(x => x.AssetType)
                .ThenInclude(x => x.Category)
                .Where(x => x.AssetType.Category.SectionId == sectionId)
                .Include(x => x.User)
                .Select(x => new AssetUsage
                {
                    CustomerName = x.User.Username,
                    AssetName = x.Name
                })
                .ToArray();

            return assets;
        }

        public AssetUsage[] GetAssetUsageByType(int assetTypeId)
        {
            using var _dbContext = _dbContextFactory.Create();

            // Matches on the asset's own type id and projects only the two name fields, the same
            // as the other name-only usage queries.
            var assets = _dbContext.AssetManagerAssets
                .Where(x => x.AssetTypeId == assetTypeId)
                .Include(x => x.User)
                .Select(x => new AssetUsage
                {
                    CustomerName = x.User.Username,
                    AssetName = x.Name
                })
                .ToArray();

            return assets;
        }


        public Byte[] GetAssetUsageExcel(string caption, AssetUsage[] assets)
        {
            // An empty list returns zero bytes, not a workbook holding only the header row.
            if (assets.Length == 0)
                return Array.Empty<Byte>();

            var g = _exchangeServerController.GetSimpleGraphics();
            var font = _exchangeServerController.GetSimpleFont();

            var titleList = new List<String>() { "Customer Name", "Asset Name" };
            // Row numbers start at 1 for the title row, and each data row takes the next number.
            // With two assets, the title is row 1 and the data rows are 2 and 3.
            UInt32 rowId = 1;

            var titleRow = _exchangeServerController.SingleRow(g, font, out var columnSizeList, rowId++, titleList.ToArray());

            var rowList = new List<DocumentFormat.OpenXml.Spreadsheet.Row>();

            foreach (var asset in assets)
            {
                var propertyList = new List<String>(){ asset.CustomerName
                    , asset.AssetName };

                var dataRow = _exchangeServerController.SingleRowMultiLineCellValues(g, font, out var listCellSize, rowId++, propertyList.ToArray());

                // Folds this row's cell sizes into columnSizeList, which the title row started, so
                // that the final column sizes reflect every row passed to the report.
                _exchangeServerController.MergeColumnInfo(columnSizeList, listCellSize);

                rowList.Add(dataRow);
            }

            return _exchangeServerController.GenerateExcelReportGeneral(caption, titleRow, rowList.ToArray(), columnSizeList);
        }

        public async Task<AssetManagerAsset> GetAssetByQrCodeSerialNumber(String qrCodeSerialNumber)
        {
            // A null or empty serial returns null without opening a database context.
            if (String.IsNullOrEmpty(qrCodeSerialNumber))
                return null;

            var dbContext = _dbContextFactory.Create();

            try
            {
                var asset = await dbContext.AssetManagerAssets.FirstOrDefaultAsync(x => String.Equals(x.QrCodeSerialNumber, qrCodeSerialNumber));
                if (asset == null)
                    return null;

                // The scan is logged only when a matching asset exists; an unknown serial returns
                // null with no log entry.
                var logMessage = GetQrCodeLogMessage("was scanned", qrCodeSerialNumber);
                await WriteAssetLog(asset.Id, logMessage);
                return asset.ToAssetManagerAsset();
            }
            finally
            {
                await dbContext.DisposeAsync();
            }
        }

        public String DecodeAssetQrCode(String image64)
        {
            // An empty input gives an empty string. A non-empty string that is not valid Base64
            // makes Convert.FromBase64String throw a FormatException.
            if (String.IsNullOrEmpty(image64))
                return String.Empty;
            
            return QrCodeImageDecoder.Decode(Convert.FromBase64String(image64));
        }

        public async Task RenamePropertyMetaData(List<RenamePropertyMetaData> data)
        {
            if (data.Count == 0)
                return;

            var dbContext = _dbContextFactory.Create();

            try
            {
                // Each entry is saved before the next query runs, so later entries see earlier
                // renames. For example, A→B followed by B→C leaves rows that originally held A
                // with the value C.
                foreach (var renameMetaData in data)
                {
                    await dbContext.AssetManagerAssetProperties
                        .Where(x => x.PropertyId == renameMetaData.PropertyId && x.Value == renameMetaData.OldValue)
                        .ForEachAsync(x =>
                        {
                            // ForEachAsync loads and tracks each matching property row, so this
                            // assignment is written by the SaveChangesAsync that follows.
                            x.Value = renameMetaData.NewValue;
                        });

                    await dbContext.SaveChangesAsync();
                }
            }
            finally
            {
                await dbContext.DisposeAsync();
            }
        }
    }
}

/*
 * Provides create, read, update and delete operations for an asset-manager hierarchy in which
 * sections hold categories, categories hold asset types and asset types hold assets. Every method
 * opens its own database context from the factory, works on it and disposes it when the method
 * ends, so no entity tracking is shared between calls. Entities and transfer objects are converted
 * through EsMapper in both directions. The table variants build their row objects inside the
 * database query, and deletes of sections and categories are refused while any asset still sits
 * beneath them.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using TalleRex.Base.Extensions;
using TalleRex.EnterpriseServer.Base.AssetManager;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.ExchangeServer;
using TalleRex.EnterpriseServer.Code.Mapper;
using NodaTime;

namespace TalleRex.EnterpriseServer.Code.AssetManager
{
    public partial class AssetManagerController : IAssetManagerController
    {
        /// <summary>
        /// Injected dependencies are only stored; the context factory is the one used by the
        /// methods here, each calling it anew per operation.
        /// </summary>
        private readonly IDbContextFactory _dbContextFactory;
        private readonly SecurityContext _securityContext;
        private readonly IExchangeServerController _exchangeServerController;
        private readonly IClock _clock;

        public AssetManagerController(
            IDbContextFactory dbContextFactory,
            SecurityContext securityContext,
            IExchangeServerController exchangeServerController,
            IClock clock)
        {
            _dbContextFactory = dbContextFactory;
            _securityContext = securityContext;
            _exchangeServerController = exchangeServerController;
            _clock = clock;
        }


        public async Task<AssetManagerCategory[]> GetCategories()
        {
            await using var dbContext = _dbContextFactory.Create();

            var entities = await dbContext.AssetManagerCategories
                .Include(o => o.Section)
                .ToArrayAsync();

            // Conversion to transfer objects happens after the query has run, in memory, with the
            // section already loaded for each category.
            return entities.ToArray(EsMapper.ToAssetManagerCategory);
        }

        public async Task<AssetManagerCategoryForTable[]> GetCategoriesForTable(int? sectionId)
        {
            await using var dbContext = _dbContextFactory.Create();

            // A null sectionId makes the filter true for every row, so all categories are
            // returned; with sectionId 5 only categories whose SectionId is 5 appear.
            var categories = await dbContext.AssetManagerCategories
                .Include(o => o.Section)
                .Where(o => !sectionId.HasValue || o.SectionId == sectionId)
                .Select(o => new AssetManagerCategoryForTable
                {
                    Id = o.Id,
                    Name = o.Name,
                    SectionName = o.Section.Name,
                    AssetsCount = o.AssetManagerAssetTypes.SelectMany(t => t.AssetManagerAssets).Count()
                })
                .ToArrayAsync();
            
            return categories;
        }

        public async Task<AssetManagerCategory?> GetCategory(int id)
        {
            await using var dbContext = _dbContextFactory.Create();

            // FindAsync looks up by primary key and yields null when no row matches, which is why
            // the result type is nullable.
            var entity = await dbContext.AssetManagerCategories.FindAsync(id);

            return EsMapper.ToAssetManagerCategory(entity);
        }

        public async Task<int> AddCategory(AssetManagerCategory category)
        {
            await using var dbContext = _dbContextFactory.Create();

            var entity = EsMapper.ToAssetManagerCategoriesEntity(category);

            dbContext.AssetManagerCategories.Add(entity);

            await dbContext.SaveChangesAsync();

            return entity.Id;
        }

        public async Task UpdateCategory(AssetManagerCategory category)
        {
            await using var dbContext = _dbContextFactory.Create();

            // The entity is rebuilt from the incoming object rather than loaded, so Update marks
            // all its mapped columns as modified with the caller's values.
            var entity = EsMapper.ToAssetManagerCategoriesEntity(category);

            dbContext.AssetManagerCategories.Update(entity);

            // The flag is only ever pushed to true on the category's asset types; turning it off
            // on the category leaves existing types as they are.
            if (category.RequireDocumentationUpload)
                dbContext.AssetManagerAssetTypes
                    .Where(x => x.CategoryId == category.Id)
                    .ForEach(x => x.RequireDocumentationUpload = true);

            // One save writes both the category update and any asset-type changes made above.
            await dbContext.SaveChangesAsync();
        }

        public async Task DeleteCategory(int id)
        {
            await using var dbContext = _dbContextFactory.Create();

            // The guard looks only at assets through their type's CategoryId, so a category with
            // asset types but no assets passes it.
            if (await dbContext.AssetManagerAssets.AnyAsync(x => x.AssetType.CategoryId == id))
                throw new InvalidOperationException("Can not remove this Category. Please, remove all Organization Assets from the Category");

            // A stub carrying just the key is attached and marked deleted, so the row is removed
            // without first being read.
            dbContext.AssetManagerCategories.Remove(new AssetManagerCategoriesEntity
            {
                Id = id
            });

            await dbContext.SaveChangesAsync();
        }


        public async Task<AssetManagerSection[]> GetSections()
        {
            await using var dbContext = _dbContextFactory.Create();

            var entities = await dbContext.AssetManagerSections
                .ToArrayAsync();

            return entities.ToArray(EsMapper.ToAssetManagerSection);
        }


        public async Task<AssetManagerSectionForTable[]> GetSectionsForTable()
        {
            await using var dbContext = _dbContextFactory.Create();

            // Three nested collections are followed so the count can walk section to category to
            // type to asset.
            var categories = await dbContext.AssetManagerSections
                .Include(x => x.AssetManagerCategories)
                .ThenInclude(c => c.AssetManagerAssetTypes)
                .ThenInclude(t => t.AssetManagerAssets)
                .Select(x => new AssetManagerSectionForTable
                {
                    Id = x.Id,
                    Name = x.Name,
                    AssetsCount = x.AssetManagerCategories.SelectMany(c => c.AssetManagerAssetTypes)
                        .SelectMany(t => t.AssetManagerAssets)
                        .Count()
                })
                .ToArrayAsync();

            return categories;
        }


        public async Task<AssetManagerSection?> GetSection(int id)
        {
            await using var dbContext = _dbContextFactory.Create();

            var entity = await dbContext.AssetManagerSections.FindAsync(id);

            return EsMapper.ToAssetManagerSection(entity);
        }

        public async Task<int> AddSection(AssetManagerSection section)
        {
            await using var dbContext = _dbContextFactory.Create();

            var entity = EsMapper.ToAssetManagerSectionsEntity(section);

            dbContext.AssetManagerSections.Add(entity);

            await dbContext.SaveChangesAsync();

            return entity.Id;
        }

        public async Task DeleteSection(int id)
        {
            await using var dbContext = _dbContextFactory.Create();

            // Checks reach the section through type and category, so any asset anywhere under the
            // section blocks the delete.
            if (await dbContext.AssetManagerAssets.AnyAsync(x => x.AssetType.Category.SectionId == id))
                throw new InvalidOperationException("Can not remove this Section. Please, remove all Organization Assets from the Section");

            dbContext.AssetManagerSections.Remove(new AssetManagerSectionsEntity
            {
                Id = id
            });

            await dbContext.SaveChangesAsync();
        }

        public async Task UpdateSection(AssetManagerSection section)
        {
            await using var dbContext = _dbContextFactory.Create();


            // As with categories, the section is mapped rather than loaded, so Update overwrites
            // the stored row with every mapped value.
            var entity = EsMapper.ToAssetManagerSectionsEntity(section);

            dbContext.AssetManagerSections.Update(entity);

            await dbContext.SaveChangesAsync();
        }


        public async Task<AssetManagerAssetType[]> GetAssetTypes()
        {
            await using var dbContext = _dbContextFactory.Create();

            // Category and the type's properties are loaded eagerly so the mapper has them without
            // further queries.
            var entities = await dbContext.AssetManagerAssetTypes
                .Include(o => o.Category)
                .Include(o => o.AssetManagerAssetTypeProperties)
                .ToArrayAsync();

            return entities.ToArray(EsMapper.ToAssetManagerAssetType);
        }

        public async Task<AssetManagerAssetTypeForTable[]> GetAssetTypesForTable(int? categoryId)
        {
            await using var dbContext = _dbContextFactory.Create();

            // A null categoryId returns all asset types; otherwise only those of that category,
            // each with its own asset count.
            var entities = await dbContext.AssetManagerAssetTypes
                .Include(x => x.Category)
                .Where(o => !categoryId.HasValue || o.CategoryId == categoryId)
                .Select(o => new AssetManagerAssetTypeForTable
                {
                    Id = o.Id,
                    Name = o.Name,
                    CategoryName = o.Category.Name,
                    AssetsCount = o.AssetManagerAssets.Count()
                })
                .ToArrayAsync();

            return entities;
        }
    }
}

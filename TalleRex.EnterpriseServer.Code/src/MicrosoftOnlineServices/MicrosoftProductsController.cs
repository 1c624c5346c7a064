/*
 * Reads and rebuilds a stored catalogue of Microsoft products and their service plans through a
 * database context factory, with each method creating and disposing its own context. The read
 * methods map entity rows to model objects. The import replaces the whole catalogue inside one
 * transaction and saves in three steps: old rows are deleted, then plans and products are
 * inserted, then the links between them. Each link is bound to rows already tracked by the
 * context.
 */
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Mapper;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.AzureServices;
using Microsoft.EntityFrameworkCore;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;

public class MicrosoftProductsController : IMicrosoftProductsController
{
    private readonly IDbContextFactory _dbContextFactory;

    public MicrosoftProductsController(IDbContextFactory dbContextFactory)
    {
        _dbContextFactory = dbContextFactory;
    }

    public List<MicrosoftProduct> GetMicrosoftProducts()
    {
        // All rows are loaded by the first ToList, so the mapping runs in memory rather than in
        // the query.
        using var context = _dbContextFactory.Create();
        return context.MicrosoftProducts
            .ToList()
            .Select(p => p.ToMicrosoftProduct())
            .ToList();
    }

    public List<MicrosoftProductServicePlan> GetProductServicePlans(string id)
    {
        using var context = _dbContextFactory.Create();
        MicrosoftProductsEntity product = context.MicrosoftProducts
            .Include(p => p.MicrosoftProductServicePlans)
            .ThenInclude(p => p.MicrosoftServicePlan)
            .FirstOrDefault(p => p.Id == id);

        // An unknown id, or a product with no loaded link collection, yields an empty list rather
        // than null.
        return product?.MicrosoftProductServicePlans == null
            ? new List<MicrosoftProductServicePlan>()
            : product.MicrosoftProductServicePlans
                .ToList()
                .Select(p => p.ToMicrosoftProductServicePlan())
                .ToList();
    }

    public void ImportMicrosoftProductsFromInternet()
    {
        using var db = _dbContextFactory.Create();
        using var transaction = db.Database.BeginTransaction();

        db.MicrosoftProductsServicePlans.RemoveRange(db.MicrosoftProductsServicePlans);
        db.MicrosoftProducts.RemoveRange(db.MicrosoftProducts);
        db.MicrosoftServicePlan.RemoveRange(db.MicrosoftServicePlan);
        // The old catalogue is deleted inside the transaction before the fetch below runs, so a
        // failed fetch rolls the deletion back.
        db.SaveChanges();

        IEnumerable<MicrosoftProduct> importProducts = MicrosoftProductsService.GetProductsFromInternet()
            .Select(p =>
            {
                p.MicrosoftProductServicePlans = p.MicrosoftProductServicePlans.Where(sp => sp.MicrosoftServicePlanId.Length <= 40).ToList();
                return p;
            });

        MicrosoftProductsEntity[] products = importProducts.ToArray(p => p.ToMicrosoftProductsEntity());
        // DistinctBy keeps the first plan per id, so a plan shared by several products is inserted
        // only once.
        MicrosoftServicePlanEntity[] servicePlansEntities = products.SelectMany(p => p.MicrosoftProductServicePlans)
            .Select(p => p.MicrosoftServicePlan)
            .DistinctBy(entity => entity.Id).ToArray();
        MicrosoftProductsEntity[] productsEntities = products.Select(p =>
        {
            p.MicrosoftProductServicePlans = new List<MicrosoftProductsServicePlansEntity>();
            return p;
        }).ToArray();

        db.MicrosoftServicePlan.AddRange(servicePlansEntities);
        db.MicrosoftProducts.AddRange(productsEntities);
        db.SaveChanges();

        MicrosoftProductsServicePlansEntity[] serviceplans = importProducts.ToArray(p => p.ToMicrosoftProductsEntity())
            .SelectMany(p => p.MicrosoftProductServicePlans)
            .Select(p =>
            {
                // Find returns the plan and product just saved and tracked, so the link points at
                // those rows instead of adding new ones; the mapped object is kept only when Find
                // returns null.
                p.MicrosoftServicePlan = db.MicrosoftServicePlan.Find(p.MicrosoftServicePlanId) ?? p.MicrosoftServicePlan;
                p.MicrosoftProduct = db.MicrosoftProducts.Find(p.MicrosoftProductId) ?? p.MicrosoftProduct;
                return p;
            })
            .ToArray();

        db.MicrosoftProductsServicePlans.AddRange(serviceplans);

        db.SaveChanges();
        // Nothing is kept unless this commit is reached; disposing an uncommitted transaction
        // rolls it back.
        transaction.Commit();
    }
}

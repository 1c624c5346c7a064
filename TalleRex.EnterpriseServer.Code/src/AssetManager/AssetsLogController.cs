/*
 * Returns one page of an asset's change log, filtered and sorted by caller-supplied column names,
 * together with the total number of matching rows. The work runs inside the context's
 * OpenCryptoKey call. Entries whose user name comes back empty are given a name from
 * DeletedAuthorNames through their stored user id, or else a fixed fallback text.
 */
using TalleRex.EnterpriseServer.Base.AssetManager;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Extensions;
using TalleRex.EnterpriseServer.Code.Mapper;
using TalleRex.EnterpriseServer.Code.Users;
using Microsoft.EntityFrameworkCore;
using System;
using System.Linq;
using TalleRex.EnterpriseServer.Code.Data.Entity;

namespace TalleRex.EnterpriseServer.Code.AssetManager
{
    public class AssetsLogController : IAssetsLogController
    {
        private readonly IDbContextFactory _dbContextFactory;

        public AssetsLogController(IDbContextFactory dbContextFactory)
        {
            _dbContextFactory = dbContextFactory;
        }

        public AssetsLogPaged GetLogsPaged(int assetId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
        {
            using var context = _dbContextFactory.Create();
            return context.OpenCryptoKey(() =>
            {
                var query =
                    context.AssetsLog
                    .Include(x => x.User)
                    .Where(x => x.AssetId == assetId)
                    .Filter(filterColumn, filterValue);

                var logs = query
                    .OrderBy(sortColumn)
                    .Pager(startRow, maximumRows)
                    .ProjectToAssetsLog()
                    .ToArray();

                // If UserName is empty, the user was deleted
                FillDeletedAuthors(context, logs);

                // Count is taken from the filtered query before paging, so it is the total across
                // all pages, not the size of this page.
                return new AssetsLogPaged
                {
                    Items = logs,
                    Count = query.Count()
                };
            });
        }

        private static void FillDeletedAuthors(EnterpriseServerContext context, AssetsLog[] logs)
        {
            var logIds = logs.Where(x => string.IsNullOrEmpty(x.UserName)).Select(x => x.Id).ToArray();
            if (logIds.Length == 0) return;

            // This reads the stored user id for each entry with an empty name. Entries whose
            // UserId is null are left out of the dictionary.
            var pairs = context.AssetsLog
                .Where(x => logIds.Contains(x.Id) && x.UserId != null)
                .Select(x => new { x.Id, UserId = x.UserId!.Value })
                .ToDictionary(x => x.Id, x => x.UserId);

            var deletedNames = DeletedAuthorNames.Get(context, pairs.Values);

            foreach (var log in logs.Where(x => string.IsNullOrEmpty(x.UserName)))
            {
                // An entry with a stored user id takes the name DeletedAuthorNames gives for that
                // id. An entry with no user id gets the fixed text instead.
                log.UserName = pairs.TryGetValue(log.Id, out var userId)
                    ? deletedNames[userId]
                    : "Deleted user";
            }
        }
    }
}

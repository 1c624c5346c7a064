/*
 * Collects the modified properties of tracked entities of one type and passes each one through a
 * caller-supplied projection.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.ChangeTracking;
using System;
using System.Linq;

namespace TalleRex.EnterpriseServer.Code.Extensions
{
    public static class ChangeTrackerExtensions
    {
        public static string[] GetChanges<TEntity>(this DbContext context, Func<PropertyEntry, string> selectFunc) where TEntity : class
        {
            ArgumentNullException.ThrowIfNull(context, nameof(context));

            // Only entries in the Modified state count, so added or deleted entities give nothing;
            // an entity with three changed properties yields three results, flattened in tracker
            // order.
            return context.ChangeTracker.Entries<TEntity>().Where(x => x.State == EntityState.Modified).SelectMany(x => x.Properties.Where(y => y.IsModified).Select(selectFunc)).ToArray();
        }
    }
}

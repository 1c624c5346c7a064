using System;
using System.Linq;
using TalleRex.EnterpriseServer.Code.Extensions;

namespace TalleRex.EnterpriseServer.Code.Common
{
    /// <summary>Counting and paging of queries as the paged lists take them (ObjectAuditLogController).</summary>
    public static class QueryablePagingExtensions
    {
        /// <summary>The number of rows, at most int.MaxValue.</summary>
        public static int SafeCount<T>(this IQueryable<T> query)
        {
            return (int)Math.Min(query.LongCount(), int.MaxValue);
        }

        /// <summary>
        /// Page number page (from 0) of pageSize rows; page 0 with int.MaxValue rows is the whole list.
        /// </summary>
        public static IQueryable<T> Page<T>(this IQueryable<T> query, int page, int pageSize)
        {
            int startRow = (int)Math.Min((long)Math.Max(page, 0) * Math.Max(pageSize, 0), int.MaxValue);
            return query.Pager(startRow, pageSize);
        }
    }
}

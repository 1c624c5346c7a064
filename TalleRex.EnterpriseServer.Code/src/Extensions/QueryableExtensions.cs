/*
 * Turns caller-supplied column strings into paging, text filtering and sorting through expression
 * trees, so the query provider translates them like hand-written lambdas. Filter and OrderBy both
 * build member access through GetExpression, which checks every column path before any expression
 * exists. A path is refused when it has more than three dotted segments, a segment that is not a
 * plain identifier, or a segment that SqlInputGuard marks as a secret column. A refused path
 * throws ArgumentException.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text.RegularExpressions;
using TalleRex.EnterpriseServer.Code.Data.Helpers;

namespace TalleRex.EnterpriseServer.Code.Extensions
{
    public static class QueryableExtensions
    {
        // Every segment of a sort or filter column path must be a plain identifier;
        // secret-named segments are rejected outright.
        private static readonly Regex PropertyPathPart =
            new Regex(@"^[A-Za-z_][A-Za-z0-9_]*$", RegexOptions.CultureInvariant);

        // Maximum number of dotted segments accepted in a column path.
        private const int MaxPropertyPathLength = 3;

        /// <summary>
        /// startRow is a zero-based skip count, so startRow 20 with maximumRows 10 returns rows 21
        /// to 30 of whatever order the query already has.
        /// </summary>
        public static IQueryable<TSource> Pager<TSource>(this IQueryable<TSource> collection, int startRow, int maximumRows)
        {
            return collection.Skip(startRow)
                             .Take(maximumRows);
        }

        public static IQueryable<TSource> Filter<TSource>(this IQueryable<TSource> collection, string filterColumn, string filterValue)
        {
            if (String.IsNullOrEmpty(filterColumn))
                return collection;

            ParameterExpression parameterExpr = Expression.Parameter(typeof(TSource));
            // The column list is split on ';', and each path becomes a string.Contains call with
            // the filter value; the calls are joined with Or. For example, "Name;Email" with "ann"
            // becomes x => x.Name.Contains("ann") | x.Email.Contains("ann"). Each path must end at
            // a string property, because the call binds to string.Contains.
            Expression<Func<TSource, bool>> where = Expression.Lambda<Func<TSource, bool>>(
                filterColumn.Split(';')
                    .Select<string, Expression>(column => Expression.Call(GetExpression(parameterExpr, column), ContainsMethodInfo, Expression.Constant(filterValue, typeof(string))))
                    .Aggregate(Expression.Or),
                parameterExpr
            );
            return collection.Where(where);
        }

        public static IOrderedQueryable<TSource> OrderBy<TSource>(this IQueryable<TSource> collection, string sortColumn)
        {
            if (String.IsNullOrEmpty(sortColumn))
                return (IOrderedQueryable<TSource>)collection;

            string[] column = sortColumn.Split(' ');
            // Only a second token equal to "DESC", in any case, sorts descending. "Name", "Name
            // asc" or "Name xyz" all sort ascending, and tokens after the second are ignored.
            MethodInfo orderByMethodInfo = column.Length > 1
                 && !String.IsNullOrEmpty(column[1])
                 && String.Compare(column[1], "DESC", StringComparison.InvariantCultureIgnoreCase) == 0 ? OrderByDescendingMethodInfo : OrderByMethodInfo;

            ParameterExpression parameterExpr = Expression.Parameter(typeof(TSource));

            Expression expression = GetExpression(parameterExpr, column[0]);
            LambdaExpression lambda = Expression.Lambda(expression, parameterExpr);

            // The key type is known only at runtime, so the generic OrderBy or OrderByDescending
            // is closed over expression.Type through reflection and then invoked.
            return orderByMethodInfo.MakeGenericMethod(typeof(TSource), expression.Type).Invoke(null, new object[] { collection, lambda }) as IOrderedQueryable<TSource>;
        }

        private static Expression GetExpression(Expression parameter, string propertyName)
        {
            // A null name becomes an empty segment, which fails the identifier pattern and throws.
            string[] parts = (propertyName ?? String.Empty).Split('.');
            // "Owner.Address.City" passes with three segments, while a four-segment path is
            // refused even if every segment is valid.
            if (parts.Length > MaxPropertyPathLength || parts.Any(part => !PropertyPathPart.IsMatch(part) || SqlInputGuard.IsSecretColumnName(part)))
                throw new ArgumentException("The column cannot be used to sort or filter.", nameof(propertyName));

            // Chains the property accesses from the parameter, so "Owner.Name" becomes
            // x.Owner.Name.
            return parts.Aggregate(parameter, Expression.Property);
        }

        private static MethodInfo OrderByMethodInfo
        {
            get
            {
                // Single picks the overload without a comparer. The lookup runs again on every
                // access because the result is not cached.
                return typeof(Queryable).GetMethods().Single(m => m.Name == "OrderBy" && m.GetParameters().Length == 2);
            }
        }

        private static MethodInfo OrderByDescendingMethodInfo
        {
            get
            {
                return typeof(Queryable).GetMethods().Single(m => m.Name == "OrderByDescending" && m.GetParameters().Length == 2);
            }
        }

        private static MethodInfo ContainsMethodInfo
        {
            get
            {
                // Selects the Contains(string) overload, not the char or comparison overloads.
                return typeof(string).GetMethod("Contains", new Type[] { typeof(string) });
            }
        }
    }
}

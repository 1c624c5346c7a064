using System;
using System.Data;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Reflection;
using System.Text.RegularExpressions;
using Microsoft.Data.SqlClient;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Code.Data.Entity;

namespace TalleRex.EnterpriseServer.Code.Data.Helpers
{
	public static class DataHelper
	{
		/// <summary>
		/// Builds a T from a DataRow by copying each column whose name equals a public property
		/// name; columns without a property and properties without a column are ignored. func, when
		/// given, can veto a property by name. DBNull becomes null.
		/// </summary>
		public static T1 GetInstanceByRow<T1>(this DataRow row, Func<T1, string, bool> func = null)
		{
			var res = Activator.CreateInstance<T1>();

			var properties = typeof (T1).GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.SetProperty);

			foreach (var property in properties)
			{
				if (row.Table.Columns.Contains(property.Name))
				{
					if (func == null || func(res, property.Name))
					{
						// DBNull must be turned into null, since SetValue cannot assign a DBNull
						// object to a typed property.
						object value = row[property.Name] == DBNull.Value ? null : row[property.Name];

						if (property.PropertyType.IsGenericType && property.PropertyType.GetGenericTypeDefinition() == typeof(Nullable<>))
						{
							if (value != null)
							{
								var nullableType = property.PropertyType.GetGenericArguments()[0];
								// An enum stored as an int column is boxed as int, so it has to be
								// converted with Enum.ToObject before it can be wrapped in the
								// nullable type.
								value = Activator.CreateInstance(typeof(Nullable<>).MakeGenericType(nullableType),
														nullableType.IsEnum ? Enum.ToObject(nullableType, (int)value) : value);
							}
						}
						else if (property.PropertyType.IsEnum)
						{
							// The cast to int assumes the column is an int; a null value for a
							// non-nullable enum throws here.
							value = Enum.ToObject(property.PropertyType, (int)value);
						}
						property.SetValue(res, value);
					}
				}
			}

			return res;
		}

		public static SqlParameter[] GetSqlParameters(object obj, params PropertyInfo[] properties)
		{
			return SqlCommandBuilder.GetSqlParameters(obj, properties, null);
		}

		/// <summary>
		/// Returns <paramref name="str"/> only when it is a safe sort expression
		/// (`ColumnName` or `ColumnName ASC`/`DESC`, identifier syntax, <= 50 chars), else ''.
		/// </summary>
		public static string VerifySorting(string str)
		{
			return SqlInputGuard.SortOrEmpty(str);
		}

		/// <summary>
		/// Strips every character of <paramref name="str"/> other than letters, digits, underscore
		/// and dot; '' when nothing remains.
		/// </summary>
		public static string VerifySqlName(string str)
		{
			// Unlike the validators below, this never rejects: "dbo.Users;--" becomes "dbo.Users".
			// Null becomes an empty string.
			return Regex.Replace(str ?? "", "[^\\w\\.]", "");
		}

		/// <summary>
		/// Returns <paramref name="str"/> only when it is a plain identifier (<= 50 chars), else ''.
		/// </summary>
		public static string VerifyColumnName(string str)
		{
			return SqlInputGuard.ColumnOrEmpty(str);
		}

		/// <summary>
		/// Returns its input unchanged; it performs no check.
		/// </summary>
		public static string VerifyFilterValue(string str)
		{
			return str;
		}
	}

	public static class DataQueryHelper
	{
		/// <summary>
		/// Applies text filtering, sorting and paging from a <see cref="DataQueryOptions"/> shape
		/// (StartRow / PageSize / OrderBy / FilterColumn / FilterValue) to a LINQ query, returning one page.
		/// <para>
		/// Filter column and order-by tokens are validated against the entity's properties before
		/// being handed to the Dynamic LINQ <c>Where(string)</c>/<c>OrderBy(string)</c> parser;
		/// the filter value is always passed as a bound parameter.
		/// </para>
		/// </summary>
		/// <param name="query">The un-paged, un-sorted query.</param>
		/// <param name="options">The paging/sorting/filter shape; must not be null.</param>
		/// <param name="queryFilteredAndOrdered">
		/// The filtered + ordered query before Skip/Take is applied, e.g. for counting all matching rows.
		/// </param>
		/// <returns>The requested page of the filtered/ordered query.</returns>
		internal static IQueryable<T> ApplyDataQueryOptions<T>(this IQueryable<T> query, DataQueryOptions options, out IQueryable<T> queryFilteredAndOrdered)
		{
			// Paging reads StartRow and PageSize from options, so a null options object cannot be
			// handled.
			ArgumentNullException.ThrowIfNull(options);

			if (!String.IsNullOrEmpty(options.FilterColumn) && !String.IsNullOrEmpty(options.FilterValue))
			{
				// Only a FilterColumn naming a string property that is not a credential/secret
				// column is ever compiled into the Dynamic LINQ expression.
				var allowedColumns = typeof(T).GetProperties()
					.Where(x => x.PropertyType == typeof(string) && !SqlInputGuard.IsSecretColumnName(x.Name))
					.Select(p => p.Name)
					.ToArray();
				// An unknown or disallowed FilterColumn is silently ignored: no filter is applied,
				// and the code does not fall back to searching all columns.
				if (allowedColumns.Contains(options.FilterColumn))
				{
					string expression = options.FilterColumn + ".Contains(@0)";
					query = query.Where(expression, options.FilterValue);
				}
			}
			else if (!String.IsNullOrEmpty(options.FilterValue))
			{
				// No specific column was requested - search every string property except
				// credential/secret columns.
				var properties = typeof(T).GetProperties()
					.Where(x => x.PropertyType == typeof(string) && !SqlInputGuard.IsSecretColumnName(x.Name))
					.ToArray();
				if (properties.Length > 0)
				{
					// With properties Name and Caption this builds "Name.Contains(@0) ||
					// Caption.Contains(@0)", and the single value is bound to @0.
					string expression = String.Join(" || ", properties.Select(prp => prp.Name + ".Contains(@0)"));
					query = query.Where(expression, options.FilterValue);
				}
			}

			string orderBy = SqlInputGuard.DynamicOrderByOrEmpty(typeof(T), options.OrderBy);
			// An invalid OrderBy leaves the query unordered rather than throwing, so Skip/Take
			// then run on an unspecified row order.
			if (orderBy.Length > 0)
			{
				query = query.OrderBy(orderBy);
			}

			// Captured before Skip/Take so a count over it covers all matching rows, not just one
			// page.
			queryFilteredAndOrdered = query;
			return query.Skip(options.StartRow).Take(options.PageSize);
		}
	}
}

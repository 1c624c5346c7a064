using System;
using System.Collections.Generic;
using System.Linq;

namespace TalleRex.EnterpriseServer.Base.Common.Filtering
{
    /// <summary>
    /// Filters a list on one of its items' properties, named at run time (the search column of a paged list):
    /// an item stays when that property's text contains the value, ignoring case. The value may carry the SQL
    /// wildcard '%' at its ends, as the paged lists' filter values do. No column or no value keeps every item.
    /// </summary>
    public static class ReflectionFilter
    {
        public static IEnumerable<T> ApplyFilter<T>(this IEnumerable<T> items, string filterColumn, string filterValue)
        {
            var value = (filterValue ?? string.Empty).Trim('%');
            if (items == null || string.IsNullOrEmpty(filterColumn) || value.Length == 0)
                return items;

            var property = typeof(T).GetProperty(filterColumn);
            if (property == null)
                return items;

            return items.Where(item =>
            {
                var text = item == null ? null : property.GetValue(item)?.ToString();
                return text != null && text.IndexOf(value, StringComparison.OrdinalIgnoreCase) >= 0;
            });
        }

        // The paged lists' form: the filter applies only when the search column is one of the columns named (ignoring
        // case); any other column keeps every item.
        public static IEnumerable<T> ApplyFilter<T>(this IEnumerable<T> items, string filterColumn, string filterValue, params string[] columns)
        {
            var column = columns?.FirstOrDefault(c => string.Equals(c, filterColumn, StringComparison.OrdinalIgnoreCase));
            return column == null ? items : ApplyFilter(items, column, filterValue);
        }
    }
}

/*
 * Turns request fields into typed table filters and applies them to in-memory lists or DataTables.
 * Bind fills a new filter by property name; Apply then runs the optional predicate, sorts by
 * SortColumn and SortWay, counts matches, cuts one page and maps each row into a
 * PageDataTableModel.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace TalleRex.WebPortal.Models
{
    public class PageDataTableFilter
    {
        /// <summary>
        /// PageSize stays nullable so paging can treat unset like 0, meaning no paging; Page reads
        /// as 0 when unset.
        /// </summary>
        private int? _pageSize = null;
        private int? _page = null;

        public int? PageSize
        {
            get { return _pageSize; }
            set { _pageSize = value; }
        }
        
        public int Page
        {
            get { return _page ?? 0; }
            set { _page = value; }
        }

        public int StartRowIndex
        {
            // Pages count from 1: Page 3 with PageSize 20 starts at row 40; Page 0 or a null
            // PageSize gives 0.
            get { return Page <= 0 ? 0 : (Page - 1)*(PageSize ?? 0); }
        }
        
        /// <summary>
        /// Looks up each public instance property of T in the request by name; empty or missing
        /// values leave the property's default.
        /// </summary>
        public static T Bind<T>(HttpContext context) where T : SortedPageDataTableFilter, new()
        {
            T filter = new T();
            var fields = typeof(T).GetProperties(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.SetProperty);

            foreach (var field in fields)
            {
                if (!string.IsNullOrEmpty(context.Request[field.Name]))
                {
                    var strVal = context.Request[field.Name];
                    object val = null;

                    // Enums, here and below, need integer text: "2" converts, but an enum name
                    // makes int.Parse throw.
                    if (field.PropertyType.IsGenericType && field.PropertyType.GetGenericTypeDefinition() == typeof (Nullable<>) && strVal != null)
                    {
                        var propType = field.PropertyType.GetGenericArguments()[0];

                        val = Activator.CreateInstance(
                            typeof (Nullable<>).MakeGenericType(propType),
                            new[] { (propType.IsEnum ? Enum.ToObject(propType, int.Parse(strVal)) : Convert.ChangeType(strVal, propType)) }
                        );
                    }
                    else if (field.PropertyType.IsEnum)
                    {
                        val = Enum.ToObject(field.PropertyType, int.Parse(strVal));
                    }
                    else
                    {
                        // Convert.ChangeType uses the current culture, and text that fails to
                        // convert, such as "on" for a bool, throws out of Bind.
                        val = Convert.ChangeType(strVal, field.PropertyType);
                    }

                    field.SetValue(filter, val, null);
                }
            }

            return filter;
        }
    }

    public class SortedPageDataTableFilter : PageDataTableFilter
    {
        public string Query { get; set; }

        public string FilterColumn { get; set; }

		/// <summary>
		/// Any SortWay other than empty or ASC (any case) appends DESC: Name with desc gives "Name
		/// DESC", Name with asc gives "Name"; no SortColumn gives empty.
		/// </summary>
		public string SortColumnWay
		{
			get
            {
                return string.IsNullOrEmpty(SortColumn) 
                    ? string.Empty
                    : (!string.IsNullOrEmpty(SortWay) && SortWay.ToUpper() != "ASC" ? string.Format("{0} DESC", SortColumn) : SortColumn);
			}
		}

		public string SortColumn { get; set; }

		public string SortWay { get; set; }

        public string Pid { get; set; }

        public int Mid { get; set; }

        public string Ctl { get; set; }

        public int UserID { get; set; }

		public int ItemID { get; set; }

		public int SpaceID { get; set; }

		public int[] SelectedIds { get; set; }
    }

    public static class SortedPageDataTableFilterHelper
    {
        /// <summary>
        /// Reads the property named by SortColumn via reflection for each item; keys compare as
        /// objects, so values must be mutually comparable.
        /// </summary>
        public static IEnumerable<T> ApplySort<T>(this IEnumerable<T> items, SortedPageDataTableFilter filter)
        {
            if (string.IsNullOrEmpty(filter.SortColumn))
            {
                return items;
            }

            var pi = typeof(T).GetProperty(filter.SortColumn);
            // Here only DESC sorts descending, unlike SortColumnWay; a null SortWay sorts
            // ascending.
            return (filter.SortWay ?? string.Empty).ToUpper() == "DESC" ? items.OrderByDescending(o => pi.GetValue(o)) : items.OrderBy(o => pi.GetValue(o));
        }

        public static IEnumerable<DataRow> ApplySort(this IEnumerable<DataRow> items, SortedPageDataTableFilter filter)
        {
            if (string.IsNullOrEmpty(filter.SortColumn))
            {
                return items;
            }

            // Keys on the DataRow column named by SortColumn, with the same DESC-only rule.
            return (filter.SortWay ?? string.Empty).ToUpper() == "DESC" ? items.OrderByDescending(o => o[filter.SortColumn]) : items.OrderBy(o => o[filter.SortColumn]);
        }

        public static IEnumerable<T> ApplyFilter<T, TFIlter>(this IEnumerable<T> items, TFIlter filter, Func<T, bool> where = null) where TFIlter : SortedPageDataTableFilter
        {
            return where == null ? items : items.Where(where);
        }

        /// <summary>
        /// Counting before paging makes the total cover every match: 45 matches with Page 2 and
        /// PageSize 20 give a count of 45 and map rows 21 to 40. Enumerating the page later reruns
        /// the predicate and sort.
        /// </summary>
        public static PageDataTableModel Apply<T, TFIlter>(this IEnumerable<T> items, TFIlter filter, Func<T, PageDataTableRowModel> map, Func<T, bool> where = null) where TFIlter : SortedPageDataTableFilter
        {
            items = items.ApplyFilter(filter, where).ApplySort(filter);

            return new PageDataTableModel(filter, items.Count(), items.ApplyPaging(filter).Select(map));
        }

        public static PageDataTableModel Apply<TFIlter>(this DataTable table, TFIlter filter, Func<DataRow, PageDataTableRowModel> map, Func<DataRow, bool> where = null) where TFIlter : SortedPageDataTableFilter
        {
            var items = table.Rows.Cast<DataRow>().ApplyFilter(filter, where).ApplySort(filter);

            return new PageDataTableModel(filter, items.Count(), items.ApplyPaging(filter).Select(map));
        }
    }

    public static class PageDataTableFilterHelper
    {
        public static IEnumerable<T> ApplyPaging<T>(this IEnumerable<T> items, PageDataTableFilter filter)
        {
            // A null or 0 PageSize returns every item; otherwise skip StartRowIndex rows and take
            // one page.
            return filter.PageSize.GetValueOrDefault() == 0 ? items : items.Skip(filter.StartRowIndex).Take(filter.PageSize.Value);
        }
    }
}

using System.Web;
using TalleRex.Portal.Code.DataTableData;
using TalleRex.WebPortal.Models;

namespace TalleRex.Portal
{
    /// <summary>
    /// The data-table handlers' filter steps as extensions: Bind reads a filter from the request, RestorePageSize
    /// applies the user's stored page size (and stores a size the request asks for), as PageControlDataTable does.
    /// </summary>
    public static class UsersHelperStatic
    {
        public static T Bind<T>(this HttpContext context) where T : SortedPageDataTableFilter, new()
        {
            return PageDataTableFilter.Bind<T>(context);
        }

        public static T RestorePageSize<T>(this T filter) where T : PageDataTableFilter
        {
            filter.PageSize = new PageSizeTable().PageSize(filter.PageSize);
            return filter;
        }

        private class PageSizeTable : PageControlDataTable
        {
            public int PageSize(int? pageSize) => UserPageSize(pageSize);
        }
    }
}

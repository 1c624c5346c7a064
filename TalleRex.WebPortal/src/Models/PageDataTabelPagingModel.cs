/*
 * Paging state of a table: total item count, page size and page number.
 */
using System.Web;

namespace TalleRex.WebPortal.Models
{
    public class PageDataTabelPagingModel
    {
        public int TotalItems { get; set; }

        public int PageSize { get; set; }

        public int Page { get; set; }
    }
}

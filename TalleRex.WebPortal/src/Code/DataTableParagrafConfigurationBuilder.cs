/*
 * Fills a paragraph cell of a page data table with child items: a caller's action configures a new
 * DataTableHelper, and that helper's built items replace the cell's item list.
 */
using System.Security.AccessControl;
using System.Web;
using TalleRex.WebPortal.Models;
using PageDataTableChildsCellItem = TalleRex.WebPortal.Models.PageDataTableChildsCellItem;
using PageDataTableParagrafCellItem = TalleRex.WebPortal.Models.PageDataTableParagrafCellItem;
using PageDataTablePopoverCellItem = TalleRex.WebPortal.Models.PageDataTablePopoverCellItem;
using PageDataTableRowButtonCommandCellItem = TalleRex.WebPortal.Models.PageDataTableRowButtonCommandCellItem;
using PageDataTableRowCommandCellItem = TalleRex.WebPortal.Models.PageDataTableRowCommandCellItem;
using PageDataTableTextCellItem = TalleRex.WebPortal.Models.PageDataTableTextCellItem;

namespace TalleRex.WebPortal.Code
{
    public class DataTableParagrafConfigurationBuilder : DataTableBaseConfigurationBulder
    {
        protected readonly DataTableHelper _parent;
        public DataTableParagrafConfigurationBuilder(PageDataTableCellItem item, DataTableHelper parent) : base(item)
        {
            _parent = parent;
        }

        /// <summary>
        /// The constructor's cell item must be a PageDataTableParagrafCellItem, or the cast below
        /// throws InvalidCastException; a second call replaces earlier children instead of
        /// appending.
        /// </summary>
        public DataTableParagrafConfigurationBuilder WithChilds(System.Action<DataTableHelper> configuration)
        {
            var helper = new DataTableHelper();
            // The action must run before Build, so everything it adds ends up in the cell.
            configuration(helper);

            ((PageDataTableParagrafCellItem)_item).Items = helper.Build().Items;

            return this;
        }
    }
}

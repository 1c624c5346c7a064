/*
 * Stores a JavaScript function name and its arguments on a JS link item; params lets callers list
 * the arguments inline, and a call with none stores an empty array.
 */
using TalleRex.WebPortal.Models;

namespace TalleRex.WebPortal.Code
{
    public class DataTableJsLinkConfigurationBuilder : DataTableLinkConfigurationBuilder
    {
        public DataTableJsLinkConfigurationBuilder(PageDataTableJsLinkCellItem item) : base(item)
        {
        }

        /// <summary>
        /// Returns the link builder type, so calls chained after it reach only the link methods.
        /// </summary>
        public DataTableLinkConfigurationBuilder WithJsFunc(string func, params string[] args)
        {
            ((PageDataTableJsLinkCellItem)_item).Func = func;
            ((PageDataTableJsLinkCellItem)_item).Args = args;
            return this;
        }
    }
}

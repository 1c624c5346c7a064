/*
 * Sets the method value on a modal link item. WithMethod returns the link builder type, so later
 * chained calls reach only the link options.
 */
using TalleRex.WebPortal.Models;

namespace TalleRex.WebPortal.Code
{
    public class DataTableModalLinkConfigurationBuilder : DataTableLinkConfigurationBuilder
    {
        public DataTableModalLinkConfigurationBuilder(PageDataTableModalLinkCellItem item) : base(item)
        {
        }

        public DataTableLinkConfigurationBuilder WithMethod(string method)
        {
            ((PageDataTableModalLinkCellItem)_item).Method = method;
            return this;
        }
    }
}

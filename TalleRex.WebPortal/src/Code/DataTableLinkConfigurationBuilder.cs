/*
 * Sets the disabled and new-window flags on a link item. Because this extends the line items
 * builder, a link item also takes child text and image lines.
 */
using TalleRex.WebPortal.Models;

namespace TalleRex.WebPortal.Code
{
    public class DataTableLinkConfigurationBuilder : DataTableLineItemsConfigurationBuilder
    {
        public DataTableLinkConfigurationBuilder(PageDataTableLinkCellItem item) : base(item)
        {
        }

        public DataTableLinkConfigurationBuilder IsDisabled(bool isDisable)
        {
            ((PageDataTableLinkCellItem)_item).Disabled = isDisable;
            return this;
        }

        public DataTableLinkConfigurationBuilder OpenInNewWindow(bool isNewWindow)
        {
            ((PageDataTableLinkCellItem)_item).OpenInNewWindow = isNewWindow;
            return this;
        }
    }
}

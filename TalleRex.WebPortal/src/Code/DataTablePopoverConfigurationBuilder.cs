/*
 * Adds nothing of its own: a popover is configured only through the child text and image lines of
 * the line items builder.
 */
using TalleRex.WebPortal.Models;

namespace TalleRex.WebPortal.Code
{
    public class DataTablePopoverConfigurationBuilder : DataTableLineItemsConfigurationBuilder
    {
        public DataTablePopoverConfigurationBuilder(PageDataTablePopoverCellItem item)
            : base(item)
        {
        }
    }
}

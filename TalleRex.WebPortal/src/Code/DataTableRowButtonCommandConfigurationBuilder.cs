/*
 * Sets a confirmation string on a row button command item, replacing any earlier one. The command
 * and argument are set by the helper, and child lines come from the base builder.
 */
using TalleRex.EnterpriseServer;
using TalleRex.WebPortal.Models;

namespace TalleRex.WebPortal.Code
{
    public class DataTableRowButtonCommandConfigurationBuilder : DataTableLineItemsConfigurationBuilder
    {
        public DataTableRowButtonCommandConfigurationBuilder(PageDataTableRowButtonCommandCellItem item) : base(item)
        {
        }

        public DataTableRowButtonCommandConfigurationBuilder WithConfirmation(string confirmation)
        {
            ((PageDataTableRowButtonCommandCellItem)_item).Confirmation = confirmation;
            return this;
        }
    }
}

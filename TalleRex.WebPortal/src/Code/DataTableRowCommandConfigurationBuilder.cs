/*
 * Works like the button variant but for a row command item: WithConfirmation casts the stored item
 * and replaces its confirmation string.
 */
using TalleRex.EnterpriseServer;
using TalleRex.WebPortal.Models;

namespace TalleRex.WebPortal.Code
{
    public class DataTableRowCommandConfigurationBuilder : DataTableLineItemsConfigurationBuilder
    {
        public DataTableRowCommandConfigurationBuilder(PageDataTableRowCommandCellItem item) : base(item)
        {
        }

        public DataTableRowCommandConfigurationBuilder WithConfirmation(string confirmation)
        {
            ((PageDataTableRowCommandCellItem)_item).Confirmation = confirmation;
            return this;
        }
    }
}

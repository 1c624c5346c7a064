/*
 * Adds parameters to an action link cell item. Each WithParam call appends a new key/value entry
 * to the item's Params list, so a repeated key becomes a second entry and the entries keep call
 * order.
 */
using TalleRex.WebPortal.Models;

namespace TalleRex.WebPortal.Code
{
    public class DataTableActionLinkConfigurationBuilder : DataTableLinkConfigurationBuilder
    {
        public DataTableActionLinkConfigurationBuilder(PageDataTableActionLinkCellItem item) : base(item)
        {
        }

        public DataTableActionLinkConfigurationBuilder WithParam(string key, string value)
        {
            ((PageDataTableActionLinkCellItem)_item).Params.Add(new PageDataTableActionLinkCellItem.ActionLink
            {
                Key = key,
                Value = value
            });

            return this;
        }
    }
}

/*
 * Configures an async driver letter cell, which is built on the image builder. WithData adds each
 * key and value to the item's Data, and the cast there fails for an item that is not of the driver
 * letter type.
 */
using TalleRex.EnterpriseServer;
using TalleRex.WebPortal.Models;

namespace TalleRex.WebPortal.Code
{
    public class DataTableDriverLetterAsyncConfigurationBuilder : DataTableImageConfigurationBuilder
    {
        public DataTableDriverLetterAsyncConfigurationBuilder(PageDataTableAsyncDriverLetterCellItem item)
            : base(item)
        {
        }

        public DataTableDriverLetterAsyncConfigurationBuilder WithData(string key, string value)
        {
            ((PageDataTableAsyncDriverLetterCellItem)_item).Data.Add(key, value);
            return this;
        }
    }
}

/*
 * Adds child text and image items to a cell that holds a list of children. Each call builds the
 * child, lets an optional callback configure it through its own builder, and then appends it, so
 * the children keep call order.
 */
using System;
using TalleRex.EnterpriseServer;
using TalleRex.WebPortal.Models;

namespace TalleRex.WebPortal.Code
{
    public class DataTableLineItemsConfigurationBuilder : DataTableTooltipConfigurationBulder
    {
        public DataTableLineItemsConfigurationBuilder(PageDataTableChildsCellItem item) : base(item)
        {
        }

        public DataTableLineItemsConfigurationBuilder WithText(string text, Action<DataTableBaseConfigurationBulder> configuration = null)
        {
            // Unlike AddText on the helper, this text is stored without HTML encoding, and its
            // builder offers CSS classes only, with no tooltip.
            var textItem = new PageDataTableTextCellItem
                {
                    Text = text
                };

            if (configuration != null)
            {
                var child = new DataTableBaseConfigurationBulder(textItem);
                configuration(child);
            }

            ((PageDataTableChildsCellItem)_item).Items.Add(textItem);

            return this;
        }

        public DataTableLineItemsConfigurationBuilder WithImage(string src, Action<DataTableImageConfigurationBuilder> configuration = null)
        {
            var imageItem = new PageDataTableImageCellItem
            {
                Src = src
            };

            // The child gets the full image builder, so it can have its own tooltip, alt text and
            // click handler.
            if (configuration != null)
            {
                var child = new DataTableImageConfigurationBuilder(imageItem);
                configuration(child);
            }

            ((PageDataTableChildsCellItem)_item).Items.Add(imageItem);

            return this;
        }
    }
}

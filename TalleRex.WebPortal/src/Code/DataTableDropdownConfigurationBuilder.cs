/*
 * Fills a dropdown cell. WithCurrentState replaces the selected text/value pair, while WithItem
 * appends an option, so options appear in call order and the current state is whatever was set
 * last.
 */
using TalleRex.WebPortal.Models;

namespace TalleRex.WebPortal.Code
{
    public class DataTableDropdownConfigurationBuilder : DataTableBaseConfigurationBulder
    {
        /// <summary>
        /// The constructor accepts any cell item, but both setters cast it to the dropdown type, so
        /// a non-dropdown item fails only when a setter is first called.
        /// </summary>
        public DataTableDropdownConfigurationBuilder(PageDataTableCellItem item) : base(item)
        {
            
        }

        public DataTableDropdownConfigurationBuilder WithCurrentState(string text, string value)
        {
            ((PageDataTableDropdownCellItem) _item).CurrentState = new PageDataTableDropdownCellItem.DropdownCellItem
            {
                Text = text,
                Value = value
            };
            return this;
        }

        public DataTableDropdownConfigurationBuilder WithItem(string text, string value)
        {
            ((PageDataTableDropdownCellItem)_item).Items.Add(new PageDataTableDropdownCellItem.DropdownCellItem
            {
                Text = text,
                Value = value
            });
            return this;
        }
    }
}

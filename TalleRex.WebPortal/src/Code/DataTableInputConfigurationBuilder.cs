/*
 * Sets the checked, readonly and input type fields on an input cell item. Each setter casts the
 * stored item to the input type and overwrites its field, so the last call wins.
 */
using TalleRex.EnterpriseServer;
using TalleRex.WebPortal.Models;

namespace TalleRex.WebPortal.Code
{
    public class DataTableInputConfigurationBuilder : DataTableBaseConfigurationBulder
    {
        public DataTableInputConfigurationBuilder(PageDataTableInputCellItem item) : base(item)
        {
        }

        public DataTableInputConfigurationBuilder IsChecked(bool @checked)
        {
            ((PageDataTableInputCellItem)_item).Checked = @checked;
            return this;
        }

        public DataTableInputConfigurationBuilder Readonly(bool @readonly)
        {
            ((PageDataTableInputCellItem)_item).Readonly = @readonly;
            return this;
        }

        /// <summary>
        /// AddInput never sets the type, so it stays at the item's default unless this is called.
        /// </summary>
        public DataTableInputConfigurationBuilder WithInputType( string inputType)
        {
            ((PageDataTableInputCellItem)_item).InputType = inputType;

            return this;
        }
    }
}

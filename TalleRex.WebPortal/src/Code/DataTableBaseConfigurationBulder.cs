/*
 * Base of the cell configuration builders. It holds the one cell item being configured, lets
 * derived builders write to it, and appends CSS classes to it, returning itself so calls chain.
 */
using TalleRex.WebPortal.Models;
using System.Drawing.Imaging;
using System.Web;
using TalleRex.Portal;

namespace TalleRex.WebPortal.Code
{
    public class DataTableBaseConfigurationBulder
    {
        protected PageDataTableCellItem _item;

        public DataTableBaseConfigurationBulder(PageDataTableCellItem item)
        {
            _item = item;
        }

        public virtual DataTableBaseConfigurationBulder WithCssClass(string cssClass)
        {
            // A space is added only when the builder already holds text, so "a" then "b" gives "a
            // b" with no leading space.
            if (_item.CssClassBuilder.Length > 0)
            {
                _item.CssClassBuilder.Append(" ");
            }

            _item.CssClassBuilder.Append(cssClass);
            return this;
        }
    }
}

/*
 * Adds a tooltip to any cell item, HTML-encoding it first so any markup in it shows as text.
 */
using System.Web;
using TalleRex.WebPortal.Models;

namespace TalleRex.WebPortal.Code
{
    public class DataTableTooltipConfigurationBulder : DataTableBaseConfigurationBulder
    {
        public DataTableTooltipConfigurationBulder(PageDataTableCellItem item) : base(item)
        {
        }

        /// <summary>
        /// Returns the base builder type, so after WithTooltip a chain can call only WithCssClass.
        /// </summary>
        public DataTableBaseConfigurationBulder WithTooltip(string tooltip)
        {
            _item.Tooltip = HttpUtility.HtmlEncode(tooltip);
            return this;
        }
    }
}

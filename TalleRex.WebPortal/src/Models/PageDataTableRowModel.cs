/*
 * A table row holds cells and a selected flag; each cell holds items, a nowrap flag and a CSS
 * class.
 */
using System.Collections.Generic;
using System.Web;

namespace TalleRex.WebPortal.Models
{
    public class PageDataTableCellModel
    {
        public IList<PageDataTableCellItem> Items { get; set; }

        public PageDataTableCellModel()
        {
            Items = new List<PageDataTableCellItem>();
        }

        public bool Nowrap { get; set; }

		public string CssClass { get; set; }
    }

	public class PageDataTableRowModel
	{
        public IList<PageDataTableCellModel> Cells { get; set; }

        public bool IsSelected { get; set; }

        public PageDataTableRowModel()
        {
            // Cells starts empty, as Items does in the cell model, so map code can add right away.
            Cells = new List<PageDataTableCellModel>();
        }
    }
}

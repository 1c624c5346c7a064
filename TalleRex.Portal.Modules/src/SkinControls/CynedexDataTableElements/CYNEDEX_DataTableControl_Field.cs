/*
 * Small field types that a data table template can hold, each supplying its own base CSS classes.
 * All types except CustomFilters also carry a Content template. Actions adds API URL, method and
 * table-reload settings, and CustomFilters adds the id of a filters block.
 */
using System.Collections.Generic;
using System.Web.UI;

namespace TalleRex.Portal.SkinControls.CynedexDataTableElements
{
    public class Actions : CynedexDataContentControlField
    {
        public string ApiUrl { get; set; }

        public string ApiMethod { get; set; }

        public bool ReloadTable { get; set; }

        protected override IEnumerable<string> GetBaseCssClass()
        {
            return new List<string>() { "actions" };
        }
        public Actions() { }
    }

    public class FilterColumn : CynedexDataContentControlField
    {
        protected override IEnumerable<string> GetBaseCssClass()
        {
            return new List<string>() { "filter-column", "pull-left" };
        }
        public FilterColumn() { }
    }

    public class FilterColumnRight : CynedexDataContentControlField
    {
        protected override IEnumerable<string> GetBaseCssClass()
        {
            // Returns the same class list as FilterColumn; Template.Add tells the two apart only
            // by their type.
            return new List<string>() { "filter-column", "pull-left" };
        }
        public FilterColumnRight() { }
    }

    public class Title : CynedexDataContentControlField
    {
        protected override IEnumerable<string> GetBaseCssClass()
        {
            return new List<string>() { "title" };
        }
        public Title() { }
    }

    public class CustomFilters : CynedexDataControlField
    {

        public string FiltersBlockId { get; set; }

        protected override IEnumerable<string> GetBaseCssClass()
        {
            return new List<string>() { "custome-filter" };
        }

        public CustomFilters() { }
    }
}

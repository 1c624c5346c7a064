/*
 * Describes what a paged table sends back: paging figures, the rows, optional column visibility
 * settings and an optional message box. The Apply helpers build it through the filter-based
 * constructor, which turns the filter and the total count into a paging model and chains to the
 * main constructor. Each row cell is made of typed entries derived from PageDataTableCellItem,
 * each reporting its own constant Type string. Entries derived from the child-holding base carry
 * an Items list, so links, popovers and paragraphs can nest other entries.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;

namespace TalleRex.WebPortal.Models
{
    public class PageDataTableModel
    {
        /// <summary>
        /// Paging and Rows are get-only, so they can be set only here. The rows sequence is stored
        /// as given, so a deferred query such as the paged Select from Apply runs its map each time
        /// Rows is enumerated, not when the model is built.
        /// </summary>
        public PageDataTableModel(PageDataTabelPagingModel pagin, IEnumerable<PageDataTableRowModel> rows)
        {
            Paging = pagin;
            Rows = rows;
            // Starts as an empty list so callers can add to it directly; the public setter can
            // still replace it.
            ColumnConfigurations = new List<PageDataTableColumnConfiguration>();
        }

        /// <summary>
        /// Builds paging info from the filter; a missing page size is reported as 0.
        /// </summary>
        public PageDataTableModel(PageDataTableFilter filter, int count, IEnumerable<PageDataTableRowModel> rows)
            : this(new PageDataTabelPagingModel
                   {
                       TotalItems = count,
                       PageSize = filter.PageSize.GetValueOrDefault(),
                       Page = filter.Page
                   }, rows)
        {
        }

        public PageDataTabelPagingModel Paging { get; }
        
        public IEnumerable<PageDataTableRowModel> Rows { get; }

        /// <summary>
        /// Each entry pairs a column name with a visibility flag; the list is empty unless a caller
        /// fills it.
        /// </summary>
        public IList<PageDataTableColumnConfiguration> ColumnConfigurations { get; set; }

        public MessageBox MessageBox { get; set; }
    }

    public class PageDataTableColumnConfiguration
    {
        public string ColumnName { get; set; }
        public bool Visible { get; set; }
    }

    /// <summary>
    /// Base for a typed cell entry; Type is the key the client uses to pick a renderer, so its
    /// strings must stay unchanged.
    /// </summary>
    public abstract class PageDataTableCellItem
    {
        /// <summary>
        /// Each entry type here returns a different literal, so a new entry type needs its own
        /// string that the client can recognise.
        /// </summary>
        public abstract string Type { get; }

        /// <summary>
        /// Callers append classes here; CssClass reads the text built so far.
        /// </summary>
        public StringBuilder CssClassBuilder { get; }

        /// <summary>
        /// This is rebuilt from the builder on every read, so classes appended later show up on the
        /// next read.
        /// </summary>
        public string CssClass
        {
            get { return CssClassBuilder.ToString(); }
        }

        /// <summary>
        /// True when the decoded tooltip holds anything tag-like, e.g.
        /// "&amp;lt;b&amp;gt;x&amp;lt;/b&amp;gt;" decodes to markup and counts.
        /// </summary>
        public bool IsHtmlTooltip
        {
            get
            {
                if (string.IsNullOrEmpty(Tooltip))
                {
                    return false;
                }

                // The lazy pattern matches from a "<" to the nearest ">", so "a < b" with no
                // closing bracket does not match, while "x<>y" does because the part between the
                // brackets may be empty. A new Regex is built on each read.
                var htmlTag = new System.Text.RegularExpressions.Regex("<[^>]*?>");
                // Decoding first lets escaped markup count as HTML, while plain text with a lone
                // "<" still returns false.
                return htmlTag.IsMatch(HttpUtility.HtmlDecode(Tooltip));
            }
        }
        
        public string Tooltip { get; set; }

        public PageDataTableCellItem()
        {
            // The builder property is get-only and created here, so it is never null for any entry
            // and callers must append to it rather than replace it.
            CssClassBuilder = new StringBuilder();
        }
    }

    /// <summary>
    /// Cell entry that holds nested entries, such as the contents of a link or paragraph.
    /// </summary>
    public abstract class PageDataTableChildsCellItem : PageDataTableCellItem
    {
        public IList<PageDataTableCellItem> Items { get; set; }

        public PageDataTableChildsCellItem()
        {
            // Starts empty so nested entries can be added at once; the setter can swap in another
            // list.
            Items = new List<PageDataTableCellItem>();
        }
    }
    
    public class PageDataTablePopoverCellItem : PageDataTableChildsCellItem
    {
        public override string Type
        {
            get { return "popover"; }
        }

        public string Comment { get; set; }
    }

    public class PageDataTableTextCellItem : PageDataTableCellItem
    {
        public override string Type
        {
            get { return "text"; }
        }

        public string Text { get; set; }
    }

    public class PageDataTableImageCellItem : PageDataTableCellItem
    {
        public override string Type
        {
            get { return "image"; }
        }

        public string Src { get; set; }

        public string Alt { get; set; }

        public string SetName { get; set; }

        public bool HideEmptySet { get; set; }

        public string OnClick { get; set; }
    }

    /// <summary>
    /// Image whose content the client loads later from Src, passing the Data pairs.
    /// </summary>
    public class PageDataTableAsyncImageCellItem : PageDataTableImageCellItem
    {
        public override string Type
        {
            get { return "async-image"; }
        }
        
        /// <summary>
        /// Starts empty, so pairs can be added without a null check; it is a string-to-string map,
        /// so each key appears once.
        /// </summary>
        public Dictionary<string, string> Data { get; set; }

        public bool IsBootstrap { get; set; }

        public PageDataTableAsyncImageCellItem()
        {
            Data = new Dictionary<string, string>();
        }

        // The cell's own value alone is loaded (not the row's): DataTableHelper's onlyColumnLoad (TalleRex.Portal.Modules SpaceServiceItemsDataTable).
        public bool OnlyColumnLoad { get; set; }
    }

    /// <summary>
    /// Inherits image fields but renders as text and colour loaded asynchronously.
    /// </summary>
    public class PageDataTableAsyncTextCellItem : PageDataTableAsyncImageCellItem
    {
        public override string Type
        {
            get { return "async-text"; }
        }

        public string Text { get; set; }

        public string Color { get; set; }
    }
    
    /// <summary>
    /// The space-usage and tags entries declare their own Src, Data and IsBootstrap instead of
    /// deriving from the image entry, so they carry no image fields such as Alt or OnClick.
    /// </summary>
    public class PageDataTableAsyncSpaceUsagesCellItem : PageDataTableCellItem
    {
        public override string Type
        {
            get { return "async-space-usages"; }
        }

        public string Src { get; set; }

        public Dictionary<string, string> Data { get; set; }

        public bool IsBootstrap { get; set; }

        public PageDataTableAsyncSpaceUsagesCellItem()
        {
            Data = new Dictionary<string, string>();
        }
    }

    public class PageDataTableAsyncTagsCellItem : PageDataTableCellItem
    {
        public override string Type
        {
            get { return "async-tags"; }
        }

        public string Src { get; set; }

        public Dictionary<string, string> Data { get; set; }

        public bool IsBootstrap { get; set; }

        public PageDataTableAsyncTagsCellItem()
        {
            Data = new Dictionary<string, string>();
        }
    }

    /// <summary>
    /// Src here hides the inherited image Src, so the value seen depends on the static type used to
    /// set it.
    /// </summary>
    public class PageDataTableAsyncDriverLetterCellItem : PageDataTableImageCellItem
    {
        public override string Type
        {
            get { return "async-driver-letter"; }
        }

        public string Src { get; set; }

        /// <summary>
        /// The plain image base has no Data, so this map is new to this entry rather than hiding an
        /// inherited one.
        /// </summary>
        public Dictionary<string, string> Data { get; set; }

        public bool IsBootstrap { get; set; }

        public PageDataTableAsyncDriverLetterCellItem()
        {
            Data = new Dictionary<string, string>();
        }
    }

    public class PageDataTableLinkCellItem : PageDataTableChildsCellItem
    {
        public override string Type
        {
            get { return "link"; }
        }

        public string Link { get; set; }

        public bool Disabled { get; set; }

        public bool OpenInNewWindow { get; set; }

        public string ReloadTable { get; set; }
    }

    public class PageDataTableDropdownCellItem : PageDataTableCellItem
    {
        public class DropdownCellItem
        {
            public string Text { get; set; }

            public string Value { get; set; }
        }

        public string Name { get; set; }

        /// <summary>
        /// CurrentState is held apart from Items, and nothing here requires it to be one of the
        /// listed options.
        /// </summary>
        public DropdownCellItem CurrentState { get; set; }

        public IList<DropdownCellItem> Items { get; set; }

        public override string Type
        {
            get { return "dropdown"; }
        }

        public PageDataTableDropdownCellItem()
        {
            // Items starts empty so options can be added directly.
            Items = new List<DropdownCellItem>();
        }
    }

    /// <summary>
    /// Link that issues a named command with an argument, optionally after a confirmation prompt.
    /// </summary>
    public class PageDataTableRowCommandCellItem : PageDataTableLinkCellItem
    {
        /// <summary>
        /// Command and Argument are plain strings and are not checked here; Confirmation stays null
        /// unless set.
        /// </summary>
        public string Command { get; set; }

        public string Argument { get; set; }

        public override string Type
        {
            get { return "row-command"; }
        }

        public string Confirmation { get; set; }
    }

    /// <summary>
    /// Has the same members as the row-command entry; only its Type string sets the two apart.
    /// </summary>
    public class PageDataTableRowButtonCommandCellItem : PageDataTableLinkCellItem
    {
        public string Command { get; set; }

        public string Argument { get; set; }

        public override string Type
        {
            get { return "row-button-command"; }
        }

        public string Confirmation { get; set; }
    }

    /// <summary>
    /// Holds no data beyond the inherited CSS classes and tooltip; its Type alone tells the client
    /// what to render.
    /// </summary>
    public class PageDataTableBRCellItem : PageDataTableCellItem
    {
        public override string Type
        {
            get { return "br"; }
        }
    }

    /// <summary>
    /// Like the line-break entry, it is identified by its Type alone.
    /// </summary>
    public class PageDataTableNbspCellItem : PageDataTableCellItem
    {
        public override string Type
        {
            get { return "nbsp"; }
        }
    }

    public class PageDataTableIconCellItem : PageDataTableCellItem
    {
        public string ClassIcon { get; set; }

        public string Color { get; set; }

        public override string Type
        {
            get { return "icon"; }
        }
    }

    /// <summary>
    /// Its content comes from the inherited Items list, so a paragraph can hold text, links and
    /// other entries.
    /// </summary>
    public class PageDataTableParagrafCellItem : PageDataTableChildsCellItem
    {
        public override string Type
        {
            get { return "p"; }
        }
    }

    public class PageDataTableInputCellItem : PageDataTableCellItem
    {
        public bool Readonly { get; set; }

        public bool Checked { get; set; }

        public string InputType { get; set; }

        public string Name { get; set; }

        public string Value { get; set; }

        public override string Type
        {
            get { return "input"; }
        }
    }

    public class PageDataTableModalLinkCellItem : PageDataTableLinkCellItem
    {
        public string Method { get; set; }

        public override string Type
        {
            get { return "modal-link"; }
        }
    }

    public class PageDataTableJsLinkCellItem : PageDataTableLinkCellItem
    {
        public string Func { get; set; }

        /// <summary>
        /// Args has no initial value and stays null until set, unlike the Items and Params lists,
        /// which start empty.
        /// </summary>
        public string[] Args { get; set; }

        public override string Type
        {
            get { return "js-link"; }
        }
    }

    /// <summary>
    /// Params is created on construction so callers can add key and value pairs directly.
    /// </summary>
    public class PageDataTableActionLinkCellItem : PageDataTableLinkCellItem
    {
        public override string Type
        {
            get { return "action-link"; }
        }

        public List<ActionLink> Params { get; set; } = new List<ActionLink>();

        /// <summary>
        /// A list of key and value pairs rather than a dictionary, so keys can repeat and the order
        /// of insertion is kept.
        /// </summary>
        public class ActionLink
        {
            public string Key { get; set; }
            public string Value { get; set; }
        }
    }
}

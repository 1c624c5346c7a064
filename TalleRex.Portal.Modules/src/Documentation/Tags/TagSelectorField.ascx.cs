/*
 * Shows a set of tag items in a hidden ListBox that the Chosen script renders, with each item
 * carrying extra attributes for its id, category, tag type, org id and group value. The control
 * keeps its own copy of those attributes in view state as string pairs and puts them back onto the
 * items on every load, so selection handlers and GetSelectedTagItemModels can read them after a
 * postback. TagItemModels and SelectedTagItemModels must be set before the first load, since only
 * that load binds and preselects items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using TalleRex.Portal.Code.Models.Documentation;
using TalleRex.EnterpriseServer;
using TalleRex.EnterpriseServer.Base.Documentation.Access;
using TalleRex.EnterpriseServer.Base.Documentation.Documents;
using TalleRex.EnterpriseServer.Base.Documentation.Tags;
using TalleRex.EnterpriseServer.Base.Documentation.TaggedItems;

namespace TalleRex.Portal.Documentation.Tags
{
    public partial class TagSelectorField : System.Web.UI.UserControl
    {
        /// <summary>
        /// Read only on the first load; null or empty leaves just the blank entry in single mode.
        /// </summary>
        public List<TagItemModel> TagItemModels { get; set; }
        /// <summary>
        /// Tag ids as strings, compared with item values on the first load.
        /// </summary>
        public List<string> SelectedTagItemModels { get; set; }
        public TagType TagType { get; set; }
        public ViewTagType ViewTagType { get; set; }
        
        public string SelectorPlaceHolder { get; set; }

        public bool DoPostBack
        {
            // Defaults to false until set.
            get { return ViewState["DoPostBack"] == null ? false : (bool)ViewState["DoPostBack"]; }
            set { ViewState["DoPostBack"] = value; }
        }

       
        public ListSelectionMode SelectionMode
        {
            // Defaults to single selection, which also adds an empty first item in GetDdLisItems.
            get { return ViewState["SelectionMode"] == null ? ListSelectionMode.Single : (ListSelectionMode)ViewState["SelectionMode"]; }
            set { ViewState["SelectionMode"] = value; }
        }
        public int Width
        {
            get { return ViewState["Width"] == null ? 200 : (int)ViewState["Width"]; }
            set { ViewState["Width"] = value; }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // Each include uses a fixed key, so several selectors on one page add each script only
            // once.
            RegisterStatusScript();

            // Called on every load to restore item attributes, which ListBox does not keep in view
            // state.
            GetDdListCollection();
         
            ddlTagItemModels.SelectionMode = SelectionMode;
            // The class name selects the Chosen widget styling per view type; the native list is
            // hidden so only Chosen shows.
            ddlTagItemModels.CssClass = "chosen-select-tag-items-" + ViewTagType.ToString().ToLower();
            // Zero width plus display none keeps the native list out of view while it still posts
            // its selection.
            ddlTagItemModels.Attributes["style"] = "width:0px;display:none;";

            if (!IsPostBack)
            {
                // Binding happens only on the first load; later loads rely on the list's own state
                // plus the saved attributes.
                BindTagItemModels();

                if (SelectedTagItemModels != null && SelectedTagItemModels.Count > 0)
                {
                    SetSelectedTagItemModels();
                }
            }

            // Set on every load, so a placeholder changed during a postback still takes effect.
            ddlTagItemModels.Attributes["data-placeholder"] = SelectorPlaceHolder;
        }

        public void EnableDdl(bool enable)
        {
            ddlTagItemModels.Enabled = enable;
        }

        private void RegisterStatusScript()
        {
            Page.ClientScript.RegisterClientScriptInclude("chosen", ResolveUrl("~/Scripts/chosen.jquery.min.js"));
            Page.ClientScript.RegisterClientScriptInclude("chosenHelper", ResolveUrl("~/Scripts/ChosenHelper.js"));
        }

        protected void ddlTagItemModels_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Copies the posted selection onto the restored items by position, so both lists must
            // have the same order and length.
            var items = ((ListBox)sender).Items.Cast<ListItem>().ToArray();
            // The posted items and the restored items are matched by index, and the merged set is
            // saved again afterwards.
            var ddItems = GetDdListCollection();

            for (var i = 0; i < items.Length; i++)
                ddItems[i].Selected = items[i].Selected;

            SetDdListCollection(ddItems);
        }

        public List<TagItemModel> GetSelectedTagItemModels()
        {
            var list = new List<TagItemModel>();

            // Items with an empty value, such as the blank single-mode entry, are skipped.
            foreach (var item in GetDdListCollection())
                if (item.Selected && !string.IsNullOrEmpty(item.Value))
                {
                    TagType tagType;
                    // A missing or unknown tag type name leaves the enum's default value.
                    Enum.TryParse(item.Attributes["data-tagtype"], out tagType);
                    list.Add(new TagItemModel
                    {
                        Id = string.IsNullOrEmpty(item.Attributes["ItemId"]) ? -1 : Convert.ToInt32(item.Attributes["ItemId"]),
                        Text = item.Text,
                        TagType = tagType,
                        TagTypeInt = (int) tagType
                    });
                }
            return list;
        }

        public void SetSelectedTagItemModels()
        {
            var data = GetDdListCollection();
            foreach (var dataItem in data)
            {

                var value = dataItem.Value;
                // Clearing every item first means only the listed ids stay selected. The blank
                // entry has an empty value, so it is selected only if the list holds an empty
                // string.
                dataItem.Selected = false;
                // Matches on item value, which is the tag id as a string.
                if (SelectedTagItemModels.Contains(value))
                {
                    dataItem.Selected = true;
                }
            }

            // Only the attributes are saved here; the selection itself stays with the list box.
            SetDdListCollection(data);
        }

        private ListItem[] GetDdListCollection()
        {
            // Holds one string pair array per item, in list order, written by SetDdListCollection.
            var previousItems = (object[])ViewState["ddItems"];
            if (previousItems == null)
            {
                // Before anything has been saved, the items are returned with whatever attributes
                // they have.
                return ddlTagItemModels.Items.Cast<ListItem>().ToArray();
            }

            var index = 0;
            foreach (ListItem item in ddlTagItemModels.Items)
                foreach (var attribute in (string[][])previousItems[index++])
                {
                    // Restored values overwrite any attribute of the same name.
                    item.Attributes[attribute[0]] = attribute[1];
                }

            return ddlTagItemModels.Items.Cast<ListItem>().ToArray();
          
        }

        private void BindTagItemModels()
        {
            var items = GetDdLisItems(TagItemModels);
            // Clearing first stops a rebind from adding duplicate items.
            ddlTagItemModels.Items.Clear();
            ddlTagItemModels.Items.AddRange(items);
            // The blank single-mode entry is saved as an empty pair array, which keeps saved
            // indexes aligned with list positions.
            SetDdListCollection(items);
        }

        private ListItem[] GetDdLisItems(List<TagItemModel> tagItemModels)
        {
            List<ListItem> result = new List<ListItem>();

            // Single mode needs a blank first item so nothing is chosen by default and the
            // placeholder can show.
            if (SelectionMode == ListSelectionMode.Single)
                result.Add(new ListItem());

            if (tagItemModels == null || tagItemModels.Count == 0)
                return result.ToArray();

            // Sorting by owner keeps items of one category together for grouping in the picker.
            var tagItemModelsSorted = tagItemModels.OrderBy(t => t.OwnerName).ToList();
            foreach (var item in tagItemModelsSorted)
            {
                ListItem listItem;
                // The Id is stored both as the value, which preselection matches on, and as the
                // ItemId attribute, which GetSelectedTagItemModels reads back.
                listItem = new ListItem { Text = item.Text, Value = item.Id.ToString() };

                listItem.Attributes.Add("style", "margin-left: 10px;");
                listItem.Attributes.Add("ItemId", item.Id.ToString());
                listItem.Attributes.Add("data-category", item.OwnerName);
                listItem.Attributes.Add("data-tagtype", item.TagType.ToString());
                listItem.Attributes.Add("orgId", item.ItemId.ToString());
                listItem.Attributes.Add("group-value", item.GroupValue);
                result.Add(listItem);
            }

            return result.ToArray();
        }

        private void SetDdListCollection(ListItem[] items)
        {
            var result = new object[items.Length] ;
            var index = 0;
            foreach (ListItem item in items)
            {
                var i2 = 0;
                // A bound tag item yields six pairs (style, ItemId, data-category, data-tagtype,
                // orgId, group-value), while the blank entry yields none.
                var attributes = new string[item.Attributes.Count][];

                foreach(var key in item.Attributes.Keys)
                {                    
                    attributes[i2++] = new[] { (string)key, item.Attributes[(string)key] };
                }
                result[index++] = attributes ;
            }
            // Plain object and string arrays are used so view state can serialize them.
            ViewState["ddItems"] = result;
        }

    }
}

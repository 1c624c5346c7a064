/*
 * A ListBox user control that lists server machines and reports which are selected. The host sets
 * ServerMachines and SelectedServerMachines before Page_Load; on the first request the items are
 * built from ServerMachines and preselected from SelectedServerMachines. ListBox does not keep
 * ListItem attributes across postbacks, so SetDdListCollection saves each item's attribute pairs
 * in ViewState under "ddItems" and GetDdListCollection copies them back onto the items by
 * position. GetSelectedServerMachines reads the restored PrimaryServerId attribute to rebuild the
 * selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI.WebControls;
using TalleRex.EnterpriseServer.Base.Upgrade;

namespace TalleRex.Portal
{
    public partial class ServerMachineField : System.Web.UI.UserControl
    {
        public List<ServerMachine> ServerMachines { get; set; }
        public List<string> SelectedServerMachines { get; set; }

        public bool DoPostBack
        {
            get { return ViewState["DoPostBack"] == null 
                        ? false 
                        : (bool)ViewState["DoPostBack"]; }
            set { ViewState["DoPostBack"] = value; }
        }

        public ListSelectionMode SelectionMode
        {
            // Defaults to Single when unset; the mode decides whether a blank placeholder is added
            // and whether machines start selected.
            get { return ViewState["SelectionMode"] == null
                        ? ListSelectionMode.Single
                        : (ListSelectionMode)ViewState["SelectionMode"]; }
            set { ViewState["SelectionMode"] = value; }
        }

        public int Width
        {
            // Defaults to 200 when unset; it is assigned to the ListBox Width, where an int
            // becomes a pixel Unit.
            get { return ViewState["Width"] == null
                        ? 200
                        : (int)ViewState["Width"]; }
            set { ViewState["Width"] = value; }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                RegisterStatusScript();
                var items = GetDdListCollection();

                // Mode and width are applied on every load, postbacks included, because they live
                // in this control's ViewState.
                ddlServerMachines.SelectionMode = this.SelectionMode;
                ddlServerMachines.Width = this.Width;

                // Items are built only on the first request; on postbacks they come back from the
                // ListBox view state and their attributes from "ddItems".
                if (!IsPostBack)
                {
                    BindServerMachines();

                    // With no selections given, items keep their defaults: none selected in single
                    // mode, all selected in multiple mode.
                    if (SelectedServerMachines != null && SelectedServerMachines.Count > 0)
                    {
                        SetSelectedServerMachines();
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are written to the hidden field instead of being thrown, so the page
                // still renders.
                hidError.Value = ex.Message + ex.StackTrace;
            }
        }

        public void EnableDdl(bool enable)
        {
            ddlServerMachines.Enabled = enable;
        }

        private void RegisterStatusScript()
        {            
            this.Page.ClientScript.RegisterClientScriptInclude("chosen", this.ResolveUrl("~/Scripts/chosen.jquery.min.js"));
        }

        protected void ddlServerMachines_SelectedIndexChanged(object sender, EventArgs e)
        {
            var items = (sender as ListBox).Items;

            // The posted Selected flags are copied by index onto the items from
            // GetDdListCollection, which requires both arrays to have the same count and order.
            var cachedItems = items.Cast<ListItem>().ToArray();
            var currentItems = GetDdListCollection();

            for (int i = 0; i < cachedItems.Length; i++)
                currentItems[i].Selected = cachedItems[i].Selected;
                
            SetDdListCollection(currentItems);
        }

        public List<ServerMachine> GetSelectedServerMachines()
        {
            var selectedServerMachines = new List<ServerMachine>();

            foreach (ListItem listItem in GetDdListCollection())
            {
                // An empty Value skips the blank placeholder of single mode; a missing
                // PrimaryServerId attribute becomes -1.
                if (listItem.Selected && !string.IsNullOrEmpty(listItem.Value))
                {
                    selectedServerMachines
                        .Add(new ServerMachine
                        {
                            PrimaryServerId = string.IsNullOrEmpty(listItem.Attributes["PrimaryServerId"]) ? -1 : Convert.ToInt32(listItem.Attributes["PrimaryServerId"]),
                        });
                }
            }
            return selectedServerMachines;
        }

        /// <summary>
        /// An item is selected when its value is listed, or when a machine has a component whose Id
        /// equals the item value and also a component whose Id is listed; e.g. a machine with
        /// components 3 and 7, item value "3" and list {"7"} selects the item.
        /// </summary>
        public void SetSelectedServerMachines()
        {
            var listItems = GetDdListCollection();

            foreach (var listItem in listItems)
            {
                var itemId = listItem.Value;

                // Clearing first drops the defaults from GetDdLisItems, so only matching items
                // stay selected.
                listItem.Selected = false;
                if (SelectedServerMachines.Contains(itemId))
                {
                    listItem.Selected = true;
                }

                foreach (var serverMachine in ServerMachines)
                {
                    if (serverMachine.Components.Exists(c => c.Id.ToString() == itemId) 
                        && SelectedServerMachines.Exists(ssm => serverMachine.Components.Exists(c => c.Id.ToString() == ssm)))
                    {
                        listItem.Selected = true;
                        break;
                    }
                }
            }            
            SetDdListCollection(listItems);
        }

        private ListItem[] GetDdListCollection()
        {
            // The saved value is an object[] holding one string[][] of [key, value] pairs per
            // item, in item order.
            var items = (object[])ViewState["ddItems"];
            // Before any save there is nothing to restore, so the items are returned as they are.
            if (items == null)
            {
                return ddlServerMachines.Items.Cast<ListItem>().ToArray();
            }
            

            var nPosition = 0;
            foreach (ListItem li in ddlServerMachines.Items)
            {
                // Pairs are matched to items purely by position.
                var attrArray = (string[][])items[nPosition++];
                foreach (var attr in attrArray)
                {
                    li.Attributes[attr[0]] = attr[1];
                }
            }
            
            return ddlServerMachines.Items.Cast<ListItem>().ToArray();
        }

        private void BindServerMachines()
        {
            var ddItems = GetDdLisItems(ServerMachines);
            ddlServerMachines.Items.Clear();
            ddlServerMachines.Items.AddRange(ddItems);

            // Attributes are saved right after binding so that later postbacks can restore them.
            SetDdListCollection(ddItems);
        }

        private ListItem[] GetDdLisItems(List<ServerMachine> serverMachines)
        {
            var listItems = new List<ListItem>();

            // Single mode starts with an empty item with an empty Value, so nothing is
            // preselected.
            if(SelectionMode == ListSelectionMode.Single)
                listItems.Add(new ListItem());                

            if (serverMachines == null)
                return listItems.ToArray();

            foreach (var serverMachine in serverMachines)
            {
                // Text joins the component names; e.g. components "Web" and "Mail" give "Web,
                // Mail".
                var listItem = new ListItem
                {
                    Text = string.Join(", ", serverMachine.Components.Select(c => c.Name)),
                    Value = serverMachine.PrimaryServerId.ToString()
                };
                listItem.Attributes.Add("style", "margin-left: 10px;");
                listItem.Attributes.Add("PrimaryServerId", serverMachine.PrimaryServerId.ToString());
                listItem.Attributes.Add("data-category", "Server Machines");
                
                // In multiple selection every machine starts out selected; SetSelectedServerMachines
                // clears this when specific selections are given.
                listItem.Selected = SelectionMode != ListSelectionMode.Single;

                listItems.Add(listItem);
            }

            return listItems.ToArray();
        }

        private void SetDdListCollection(ListItem[] items)
        {
            // Each machine item yields three pairs (style, PrimaryServerId, data-category); the
            // placeholder yields none.
            var attrList = new object[items.Length];

            var nPosition = 0;
            foreach (var li in items)
            {
                var nAttribPosition = 0;
                var tmpAttribArr = new string[li.Attributes.Count][];

                foreach (string attr in li.Attributes.Keys)
                {
                    tmpAttribArr[nAttribPosition++] = new string[] {  attr, li.Attributes[attr] };
                }

                attrList[nPosition++] = tmpAttribArr;
            }
            
            ViewState["ddItems"] = attrList;
        }
    }
}

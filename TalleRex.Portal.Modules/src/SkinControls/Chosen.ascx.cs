/*
 * Wraps a server-side ListBox and, on load, turns it into a jQuery Chosen widget with the
 * configured selection mode and placeholder; Items replaces or copies the entries, and
 * GetSelectedItems returns the selected ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace TalleRex.Portal.SkinControls
{
    public class Chosen : System.Web.UI.UserControl
    {
        protected ListBox ddlListBox;

        public ListSelectionMode ListSelectionMode { get; set; }
        public string PlaceHolder { get; set; }

        public List<ListItem> Items
        {
            // Returns a new list, so adding to it leaves the box unchanged; it yields null if
            // ddlListBox does not exist yet.
            get { return ddlListBox?.Items.Cast<ListItem>().ToList(); }
            set {
                ddlListBox.Items.Clear();
                foreach (var item in value)
                {
                    ddlListBox.Items.Add(item);
                }
            }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            ddlListBox.SelectionMode = ListSelectionMode;
            Page.ClientScript.RegisterClientScriptInclude("chosen", ResolveUrl("~/Scripts/chosen.jquery.min.js"));
            // The key includes ClientID, and the token is replaced with the list box's rendered
            // id, so each instance initialises its own element.
            Page.ClientScript.RegisterStartupScript(GetType(), "Chosen_" + ClientID, @"<script type='text/javascript'>
                $(document).ready(function() {
                    $('#_ddlListBoxClientID').chosen({ allow_single_deselect: true });
                    });
                </script>".Replace("_ddlListBoxClientID", ddlListBox.ClientID));
            ddlListBox.Attributes["data-placeholder"] = PlaceHolder;
        }

        public List<ListItem> GetSelectedItems()
        {
            return ddlListBox.Items.Cast<ListItem>().Where(i => i.Selected).ToList();
        }
    }
}

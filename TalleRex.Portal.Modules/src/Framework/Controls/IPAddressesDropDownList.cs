using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using TalleRex.EnterpriseServer;
using TalleRex.Portal.Code.Models;

namespace TalleRex.Portal.UserControls
{
    /// <summary>
    /// The address picker of the allocation screens: the addresses the page hands in (ItemsFromParent), grouped by
    /// their type, several of which can be chosen; SelectedItems gives the chosen ones back. The list is kept in
    /// the view state, so the choice survives the postback of the screen's button.
    /// </summary>
    public class IPAddressesDropDownList : UserControl
    {
        private readonly ListBox lstAddresses = new ListBox { ID = "lstAddresses", SelectionMode = ListSelectionMode.Multiple, CssClass = "form-control", Rows = 10 };

        public IPAddressPool Pool { get; set; }

        public string ResourceGroup { get; set; }

        public int OrganizationId { get; set; }

        public List<IPAddressDdlModel> ItemsFromParent
        {
            get { return ViewState["ItemsFromParent"] as List<IPAddressDdlModel> ?? new List<IPAddressDdlModel>(); }
            set
            {
                ViewState["ItemsFromParent"] = value;
                BindItems(value ?? new List<IPAddressDdlModel>());
            }
        }

        public List<IPAddressDdlModel> SelectedItems
        {
            get
            {
                var items = ItemsFromParent;
                return lstAddresses.Items.Cast<ListItem>().Select((item, index) => new { item, index })
                    .Where(x => x.item.Selected && x.index < items.Count).Select(x => items[x.index]).ToList();
            }
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            Controls.Add(lstAddresses);
        }

        private void BindItems(List<IPAddressDdlModel> items)
        {
            lstAddresses.Items.Clear();
            foreach (var item in items)
            {
                // Each option names its group (the type's description) after the address, e.g. "10.0.0.5 (Devices IP Addresses)".
                lstAddresses.Items.Add(new ListItem(item.ExternalIp + " (" + Utils.GetEnumDescription(item.Type) + ")", item.ExternalIp));
            }
        }
    }
}

using System;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using TalleRex.EnterpriseServer.Base.Servers;

namespace TalleRex.Portal.UserControls
{
    /// <summary>
    /// Allots addresses of the parent's pool to the selected hosting space: the addresses not
    /// allotted yet (IPAddressesHelper.GetIPAddressesForAllocateDdl) as check boxes, and a button that hands the
    /// checked ones to esServers/AllocatePackageIPAddresses (no organization) and shows the result. Pool and
    /// ResourceGroup default to the VPS 2016 external network, the one screen that places it (VmAddExternalAddress).
    /// </summary>
    public class AllocatePackageIPAddresses : UserControl
    {
        private readonly SimpleMessageBox _messageBox = new SimpleMessageBox { ID = "messageBox" };
        private readonly CheckBoxList _addresses = new CheckBoxList { ID = "chkAddresses" };
        private readonly Button _allocate = new Button { ID = "btnAllocate", Text = "Add", CssClass = "btn btn-success" };

        public IPAddressPool Pool { get; set; } = IPAddressPool.VpsExternalNetwork;

        public string ResourceGroup { get; set; } = "VPS2016";

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            Controls.Add(_messageBox);
            Controls.Add(_addresses);
            Controls.Add(_allocate);
            _allocate.Click += Allocate;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (Page == null || !Page.IsPostBack) BindAddresses();
        }

        private void BindAddresses()
        {
            _addresses.Items.Clear();
            foreach (var address in new IPAddressesHelper().GetIPAddressesForAllocateDdl(PanelSecurity.PackageId, Pool, ResourceGroup))
                _addresses.Items.Add(new ListItem(address.ExternalIp, address.AddressId));
        }

        private void Allocate(object sender, EventArgs e)
        {
            var addressIds = _addresses.Items.Cast<ListItem>().Where(i => i.Selected).Select(i => int.Parse(i.Value)).ToArray();
            if (addressIds.Length == 0)
            {
                _messageBox.ShowWarningMessage("IP_ADDRESSES_NOT_SELECTED");
                return;
            }
            try
            {
                var result = ES.Services.Servers.AllocatePackageIPAddresses(PanelSecurity.PackageId, 0, ResourceGroup, Pool, false,
                    addressIds.Length, addressIds);
                _messageBox.ShowMessage(result, "IP_ADDRESSES_ALLOCATED");
                BindAddresses();
            }
            catch (Exception ex)
            {
                _messageBox.ShowErrorMessage("IP_ADDRESSES_NOT_ALLOCATED", ex);
            }
        }
    }
}

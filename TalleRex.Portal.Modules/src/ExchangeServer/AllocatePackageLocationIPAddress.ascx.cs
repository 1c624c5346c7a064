/*
 * Lets the user pick IP addresses and allocate them to the current package for the location given
 * in the request. On the first request the page sets its title from the location name and fills
 * the selector with the candidate addresses, or hides the table and disables Add when there are
 * none. On Add, each selected external IP is resolved to an address id in Pool, and an address is
 * added to the pool when none matches. The ids are then allocated to the package under
 * ResourceGroup and the location. Finally, devices found on those IPs get their organization
 * location set. Pool and ResourceGroup are read both when binding and when allocating.
 */
using TalleRex.Portal.Code.Helpers;
using TalleRex.Portal.Code.Models;
using TalleRex.Portal.Documentation.Licenses;
using TalleRex.Portal.SkinControls;
using TalleRex.Portal.UserControls;
using TalleRex.EnterpriseServer;
using TalleRex.EnterpriseServer.Base.VirtualizationForPC;
using TalleRex.EnterpriseServer.Code.Api.Common;
using TalleRex.EnterpriseServer.Code.Api.Servers;
using TalleRex.Providers.Common;
using TalleRex.Providers.ResultObjects;
using TalleRex.Providers.VirtualizationForPC;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using TalleRex.Providers.HostedSolution;
using TalleRex.Portal.Code.Framework;

namespace TalleRex.Portal.ExchangeServer
{
	public class AllocatePackageLocationIPAddress : TalleRexModuleBase   
	{
		protected PageTitleControl locationAllocateExternalIPAddressPageTitle;
		protected SimpleMessageBox messageBox;
		protected ValidationSummary validatorsSummary;
		protected HtmlGenericControl ErrorMessagesList;
		protected HtmlGenericControl EmptyAddressesMessage;
		protected Localize locNotEnoughAddresses;
		protected UpdatePanel AddressesTable;
		protected IPAddressesDropDownList ipAddressesSelector;
		protected SimpleButton btnAdd;
		protected SimpleButton btnCancel;

		/// <summary>
		/// Pool is given to the selector, used to look up and add addresses, and passed to the
		/// allocation call; ResourceGroup is given to the selector and to the allocation call.
		/// </summary>
		public IPAddressPool Pool { get; set; }
		public string ResourceGroup { get; set; }

		protected void Page_Load(object sender, EventArgs e)
		{
			// Binding happens only on the first request, so the postback from Add does not refill
			// the selector before btnAdd_Click reads its selection.
			if (!IsPostBack)
			{
				locationAllocateExternalIPAddressPageTitle.TitlePage = DefaultPage.GetLocalizedModuleTitle("LocationAllocateIPAddresses");
				locationAllocateExternalIPAddressPageTitle.VisibleActionIcon = ActionIconTypes.Add;
				locationAllocateExternalIPAddressPageTitle.TitleDisplayName = GetTitleDisplayName();
				BindData();
			}
		}

		private string GetTitleDisplayName()
		{
			// A location that is not found gives a null title display name through the
			// null-conditional operator, with no exception.
			var linfo = ES.Services.Organizations.GetOrganizationLocationFast(PanelRequest.LocationId);
			return linfo?.LocationName;
		}

		private void BindData()
		{
			// Candidate addresses for this package and organization item; the same list is later
			// searched to match selected IPs.
			var list = new LocationIPAddressesHelper().GetAllIPAddressesForAllocateDdl(PanelSecurity.PackageId, PanelRequest.ItemID);
		    ipAddressesSelector.Pool = Pool;
            ipAddressesSelector.ResourceGroup = ResourceGroup;
            ipAddressesSelector.ItemsFromParent = list;
			
			// An empty list leaves nothing to choose, so the table is hidden, the message shown
			// and Add disabled.
			if (!list.Any())
			{
				AddressesTable.Visible = false;
				ErrorMessagesList.Visible = true;
				EmptyAddressesMessage.Visible = true;
				btnAdd.Enabled = false;    
			}
		}
		
		protected void btnAdd_Click(object sender, EventArgs e)
		{
			// The page redirects only when AllocateAddress returns true; a false return stays on
			// the page with whatever message it showed, and any exception is reported under the
			// allocation error key.
			try
			{
				if (AllocateAddress())
				{
					RedirectBack();	
				}
			}
			catch (Exception ex)
			{
				messageBox.ShowErrorMessage("LOCATION_ALLOCATE_EXTERNAL_ADDRESSES_ERROR", ex);
			}
		}

		private bool AllocateAddress()
		{
			// An empty selection only shows a warning and returns false, so no service is called.
			var selectedIPs = ipAddressesSelector.SelectedItems;
			if (!selectedIPs.Any())
			{
				ShowWarningMessage("IP_ADD_IP");
				return false;
			}

			//get all ip addresses
			var systemIPAddresses = new IPAddressesHelper().GetIPAddressesPaged(Pool, 0, "", "", "", Int32.MaxValue, 0);
			
			var addresses = new List<int>();
			foreach (var selectedIp in selectedIPs)
			{
				// The match is an exact string comparison on ExternalIP, and the first match wins
				// when several addresses share the same external IP.
				var sysAddress = systemIPAddresses.FirstOrDefault(ip => ip.ExternalIP == selectedIp.ExternalIp);
				if (sysAddress != null)
				{
					addresses.Add(sysAddress.AddressId);
				}
				else
				{
					// An IP that is not in the pool is added with only its external address and
					// other fields null; if that add fails, the IP is left out of the id list.
					var result = ES.Services.Servers.AddIPAddress(Pool, 0, selectedIp.ExternalIp, null, null, null, null);
					if (result.IsSuccess)
					{
						addresses.Add(result.Value);
					}
				}
			}

			// Allocation uses the collected ids; a failed result is shown under the LOCATION group
			// and stops the flow before any devices are touched.
			var packetRes = ES.Services.Servers.AllocateLocationPackageIPAddresses(PanelSecurity.PackageId, PanelRequest.ItemID, ResourceGroup, Pool, addresses.ToArray(), PanelRequest.LocationId);
			if (!packetRes.IsSuccess)
			{
				messageBox.ShowMessage(packetRes, "LOCATION_ALLOCATE_EXTERNAL_ADDRESSES_ERROR", "LOCATION");
				return false;
			}

			// Devices are matched on the selected IP strings, not on the allocated ids.
			UpdateDeviceOrgLocationById(selectedIPs.Select(x => x.ExternalIp).ToList());
			
			return true;
		}

		private void UpdateDeviceOrgLocationById(List<string> ipAddresses)
		{
			// Device ids are looked up for this organization item by IP, and each one is moved to
			// PanelRequest.LocationId with the flag false.
			var devices = DevicesHelper.GetDeviceIdsByIPAddresses(PanelRequest.ItemID, ipAddresses.ToArray());

			devices.ToList().ForEach(d =>
			{
				ES.Services.WindowsAgent.UpdateDeviceOrgLocationById(d, PanelRequest.LocationId, false);
			});
		}

		protected void btnCancel_Click(object sender, EventArgs e)
		{
			RedirectBack(); 
		}

		private void RedirectBack()
		{
		    // LocationIPAddresses sets DocumentationHelper.ReturnUrl to its own raw URL on every
		    // load, so coming from that page returns the user there.
		    Response.Redirect(VirtualPathUtility.ToAbsolute(DocumentationHelper.ReturnUrl));
		}
	}
}

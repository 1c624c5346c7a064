/*
 * Edits one IP address of an organization item and can move it to another location. On first load
 * it fills the location list and reads the address named by the request's AddressID into the form.
 * It asks the agent service which location the external IP belongs to and keeps that as
 * CurrentLocationId in ViewState. Update rejects an external IP used by a different address,
 * clears device locations for the old IP when it changes, and saves the fields. If the chosen
 * location differs, it reallocates the package address, restoring the old location when the new
 * allocation fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using TalleRex.EnterpriseServer;
using TalleRex.Portal.SkinControls;
using TalleRex.Portal.UserControls;
using TalleRex.Providers.HostedSolution;
using TalleRex.WebPortal;

namespace TalleRex.Portal.ExchangeServer.AllLocations
{
    public class AllLocationsIPAddressesEdit : TalleRexModuleBase
	{
		private const IPAddressPool Pool = IPAddressPool.CustomerHosting;
		private const string ResourceGroup = "Hosted Organizations";

		protected PageTitleControl locationEditExternalIPAddressPageTitle;
		protected SimpleMessageBox messageBox;
		protected ValidationSummary validatorsSummary;
		protected Localize lblLocation;
		protected BootstrapDropDownList ddlLocation;
		protected CompareValidator valCompareLocation;
		protected HtmlGenericControl ExternalRow;
		protected Localize lblExternalIP;
		protected EditIPAddressControl externalIP;
		protected HtmlGenericControl InternalAddressRow;
		protected Localize lblInternalIP;
		protected EditIPAddressControl internalIP;
		protected HtmlGenericControl SubnetRow;
		protected Localize locSubnetMask;
		protected EditIPAddressControl subnetMask;
		protected HtmlGenericControl GatewayRow;
		protected Localize locDefaultGateway;
		protected EditIPAddressControl defaultGateway;
		protected Localize lblComments;
		protected TextBox txtComments;
		protected SimpleButton btnUpdate;
		protected SimpleButton btnCancel;

		/// <summary>
		/// Location the address had when the page opened; it stays 0 when there was none, so any
		/// real selection then counts as a change.
		/// </summary>
		private int CurrentLocationId
		{
			get { return (int?)ViewState["CurrentLocationId"] ?? 0; }
			set { ViewState["CurrentLocationId"] = value; }
		}

		/// <summary>
		/// An empty value and the placeholder both give 0.
		/// </summary>
		private int SelectedLocationId
		{
			get
			{
				if (!string.IsNullOrEmpty(ddlLocation.SelectedValue))
				{
					return Convert.ToInt32(ddlLocation.SelectedValue);
				}

				return 0;
			}
		}

		protected void Page_Load(object sender, EventArgs e)
		{
			if (!IsPostBack)
			{
				locationEditExternalIPAddressPageTitle.TitlePage = DefaultPage.GetLocalizedModuleTitle("EditLocationIPAddress");
				locationEditExternalIPAddressPageTitle.VisibleActionIcon = ActionIconTypes.Edit;

				var locations = ES.Services.Organizations.GetOrganizationLocationsFromDb(PanelRequest.ItemID, false).OrderBy(x => x.LocationName).ToList();
				locations.Insert(0, new OrganizationLocation
				{
					LocationName = "-- Select --",
					Id = 0
				});
				ddlLocation.DataSource = locations;
				ddlLocation.DataBind();

				try
				{
					BindIPAddress();
				}
				catch (Exception ex)
				{
					ShowErrorMessage("IP_GET_IP", ex);
				}
			}
		}

		private void BindIPAddress()
		{
			int addressId = PanelRequest.AddressID;
			var address = ES.Services.Servers.GetIPAddress(addressId);

			if (address != null)
			{
				externalIP.Text = address.ExternalIP;
				internalIP.Text = address.InternalIP;
				subnetMask.Text = address.SubnetMask;
				defaultGateway.Text = address.DefaultGateway;
				txtComments.Text = address.Comments;

				//Location
				int locationId = ES.Services.WindowsAgent.GetLocationByIPAddress(address.ExternalIP, PanelRequest.ItemID);
				// A non-positive result leaves the placeholder selected and CurrentLocationId at
				// 0.
				if (locationId > 0)
				{
					ddlLocation.SelectedValue = locationId.ToString();
					CurrentLocationId = locationId;
				}
			}
			else
			{
				// A missing address sends the user back to the list.
				RedirectBack();
			}
		}

		private void RedirectBack()
		{
			Response.Redirect(EditUrl("ItemID", PanelRequest.ItemID.ToString(),
				"all_locations_ip_addresses",
				"SpaceID=" + PanelSecurity.PackageId), true);
		}


		protected void btnUpdate_Click(object sender, EventArgs e)
		{

			if (Page.IsValid)
			{
				try
				{
					LocationIPAddressesHelper helper = new LocationIPAddressesHelper();

					int serverId = 0;	// Any server
					var pool = Pool;
					var savedIp = ES.Services.Servers.GetLocationIPAddressByExternalIP(PanelSecurity.PackageId, PanelRequest.ItemID, externalIP.Text.Trim());

					// Example: editing address 10 with an IP that belongs to address 12 stops with
					// a warning and saves nothing; a match on address 10 itself is allowed.
					if (savedIp != null && savedIp.AddressID != PanelRequest.AddressID)
					{
						ShowWarningMessage("LOCATION_IP_ADDRESS_ALREADY_EXISTS");
						return;
					}

					var currentIP = ES.Services.Servers.GetIPAddress(PanelRequest.AddressID);

					// Devices on the old external IP lose their location before the save, so they
					// do not keep a location tied to an IP this address no longer has.
					if (currentIP.ExternalIP != externalIP.Text)
					{
						var ips = new List<string> { currentIP.ExternalIP };
						helper.UpdateDeviceOrgLocationForIPAddresses(ips.ToArray(), null);
					}

					var result = ES.Services.Servers.UpdateIPAddress(PanelRequest.AddressID, pool, serverId,
						externalIP.Text, internalIP.Text, subnetMask.Text,
						defaultGateway.Text, txtComments.Text.Trim());

					// A failed save returns before any location change, so the address stays at
					// its current location.
					if (result.IsSuccess == false)
					{
						messageBox.ShowMessage(result, "IP_UPDATE_IP", "IP");
						return;
					}

					// Example: current 3 and selected 3 just redirects; current 3 and selected 5
					// moves the address.
					if (CurrentLocationId != SelectedLocationId)
					{
						DeallocateFromCurrentLocationAndAssignToNew();
						return;
					}

					RedirectBack();
				}
				catch (Exception ex)
				{
					ShowErrorMessage("IP_UPDATE_IP", ex);
				}
			}
		}

		private void DeallocateFromCurrentLocationAndAssignToNew()
		{
			// The package address comes from the request's PackageAddressID, not from AddressID;
			// if it or its external IP is missing, the page just redirects.
			var packageAddress = ES.Services.Servers.GetPackageIPAddress(PanelRequest.PackageAddressID);

			if (packageAddress == null || packageAddress.ExternalIP == null)
			{
				RedirectBack();
				return;
			}

			LocationIPAddressesHelper helper = new LocationIPAddressesHelper();

			var packageAddressIds = new List<int> { packageAddress.PackageAddressID };
			var addressIds = new List<int> { packageAddress.AddressID };
			var ips = new List<string> { packageAddress.ExternalIP };

			// With no current location there is nothing to release, so deallocation is skipped.
			if (CurrentLocationId > 0)
			{
				ES.Services.Servers.DeallocateLocationPackageIPAddresses(PanelSecurity.PackageId, packageAddressIds.ToArray(), false);
			}

			var result = ES.Services.Servers.AllocateLocationPackageIPAddresses(
				PanelSecurity.PackageId, PanelRequest.ItemID, ResourceGroup, Pool, addressIds.ToArray(), SelectedLocationId);

			if (result.IsSuccess)
			{
				// Devices using the IP are moved to the new location only after the allocation has
				// succeeded.
				helper.UpdateDeviceOrgLocationForIPAddresses(ips.ToArray(), SelectedLocationId);
				RedirectBack();
			}
			else
			{
				// Rolls back by allocating the address to the previous location again, then shows
				// the error from the failed allocation.
				if (CurrentLocationId > 0)
				{
					ES.Services.Servers.AllocateLocationPackageIPAddresses(
						PanelSecurity.PackageId, PanelRequest.ItemID, ResourceGroup, Pool, addressIds.ToArray(), CurrentLocationId);
				}

				messageBox.ShowMessage(result, "IP_UPDATE_IP", "IP");
			}
		}

		protected void btnCancel_Click(object sender, EventArgs e)
		{
			RedirectBack();
		}
	}
}

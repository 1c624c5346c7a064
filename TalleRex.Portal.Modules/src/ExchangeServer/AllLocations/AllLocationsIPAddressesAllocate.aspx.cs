/*
 * Allocates chosen IP addresses to one of the organization item's locations. BindData fills the
 * address selector with this package's candidate addresses, fixed to the customer hosting pool and
 * resource group constants. When there are none, it hides the table, shows the empty-addresses
 * message and disables Add. On Add, each selected external IP is mapped to an existing pool
 * address ID or added to the pool. The collected IDs are then allocated to the package at the
 * chosen location, devices using those IPs get that location, and the page redirects to the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using TalleRex.EnterpriseServer;
using TalleRex.Portal.Code.Models;
using TalleRex.Portal.SkinControls;
using TalleRex.Portal.UserControls;
using TalleRex.WebPortal;

namespace TalleRex.Portal.ExchangeServer.AllLocations
{
    public class AllLocationsIPAddressesAllocate : TalleRexModuleBase
	{
		private const IPAddressPool Pool = IPAddressPool.CustomerHosting;
		private const string ResourceGroup = "Hosted Organizations";

		protected PageTitleControl locationAllocateExternalIPAddressPageTitle;
		protected SimpleMessageBox messageBox;
		protected ValidationSummary validatorsSummary;
		protected HtmlGenericControl ErrorMessagesList;
		protected HtmlGenericControl EmptyAddressesMessage;
		protected Localize locNotEnoughAddresses;
		protected UpdatePanel AddressesTable;
		protected IPAddressesDropDownList ipAddressesSelector;
		protected Localize lblLocation;
		protected BootstrapDropDownList ddlLocation;
		protected SimpleButton btnAdd;
		protected SimpleButton btnCancel;

		/// <summary>
		/// Both an empty selection and the placeholder map to 0, which AllocateAddress treats as no
		/// location chosen.
		/// </summary>
		private int LocationId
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
				locationAllocateExternalIPAddressPageTitle.TitlePage = DefaultPage.GetLocalizedModuleTitle("AllLocationsAllocateIPAddresses");
				locationAllocateExternalIPAddressPageTitle.VisibleActionIcon = global::TalleRex.Portal.UserControls.ActionIconTypes.Add;

				BindData();
			}
		}

		private void BindData()
		{
			LocationIPAddressesHelper helper = new LocationIPAddressesHelper();
			var ipAddresses = helper.GetAllIPAddressesForAllocateDdl(PanelSecurity.PackageId, PanelRequest.ItemID);

			ipAddressesSelector.Pool = Pool;
			ipAddressesSelector.ResourceGroup = ResourceGroup;
			ipAddressesSelector.ItemsFromParent = ipAddresses;

			if (!ipAddresses.Any())
			{
				AddressesTable.Visible = false;
				ErrorMessagesList.Visible = true;
				EmptyAddressesMessage.Visible = true;
				btnAdd.Enabled = false;
			}

			var locations = ES.Services.Organizations.GetOrganizationLocationsFromDb(PanelRequest.ItemID, false).OrderBy(x => x.LocationName).ToList();
			// The placeholder with Id 0 goes first; selecting it keeps LocationId at 0.
			locations.Insert(0, new global::TalleRex.EnterpriseServer.Base.HostedSolution.OrganizationLocation
			{
				LocationName = "-- Select --",
				Id = 0
			});
			ddlLocation.DataSource = locations;
			ddlLocation.DataBind();
		}

		protected void btnAdd_Click(object sender, EventArgs e)
		{
			try
			{
				// Redirects only when allocation went through; a false result keeps the user on
				// the page with the warning or error already shown.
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

		/// <summary>
		/// Allocates selected IP addresses
		/// </summary>
		/// <returns>True if the addresses were allocated</returns>
		private bool AllocateAddress()
		{
			// check if adddress is selected
			List<IPAddressDdlModel> selectedIps = ipAddressesSelector.SelectedItems;
			if (!selectedIps.Any())
			{
				ShowWarningMessage("IP_ADD_IP");
				return false;
			}

			if (LocationId == 0)
			{
				ShowWarningMessage("IP_ADD_LOCATION");
				return false;
			}

			IPAddressesHelper helper = new IPAddressesHelper();
			// Loads every customer hosting pool address as one page, with int.MaxValue as the row
			// count, so selections can be matched by external IP.
			var allIPs = helper.GetIPAddressesPaged(Pool, 0, string.Empty, string.Empty, string.Empty, int.MaxValue, 0);

			List<int> ipIds = new List<int>();

			foreach (var selectedIp in selectedIps)
			{
				// The match uses exact string equality of the external IP.
				var loadedIp = allIPs.FirstOrDefault(ip => ip.ExternalIP == selectedIp.ExternalIp);

				if (loadedIp != null)
				{
					ipIds.Add(loadedIp.AddressId);
				}
				else
				{
					// An IP not yet in the pool is added with server 0; if that fails, the IP is
					// left out of ipIds and so is not allocated.
					var addIpResult = ES.Services.Servers.AddIPAddress(Pool, 0, selectedIp.ExternalIp, null, null, null, null);

					if (addIpResult.IsSuccess)
					{
						ipIds.Add(addIpResult.Value);
					}
				}
			}

			var result = ES.Services.Servers.AllocateLocationPackageIPAddresses(PanelSecurity.PackageId, PanelRequest.ItemID, ResourceGroup, Pool, ipIds.ToArray(), LocationId);

			if (result.IsSuccess == false)
			{
				// On failure nothing after this runs, so device locations stay unchanged.
				messageBox.ShowMessage(result, "LOCATION_ALLOCATE_EXTERNAL_ADDRESSES_ERROR", "LOCATION");
				return false;
			}

			// Update locations for already allocated devices
			UpdateDeviceOrgLocationById(selectedIps.Select(x => x.ExternalIp).ToList());
			return true;
		}

		private void UpdateDeviceOrgLocationById(List<string> ipAddresses)
		{
			// Device IDs are looked up by IP within this item, then each device is moved to the
			// chosen location through the WindowsAgent service, one call per device.
			var deviceIds = DevicesHelper.GetDeviceIdsByIPAddresses(PanelRequest.ItemID, ipAddresses.ToArray());
			deviceIds.ToList().ForEach(d => ES.Services.WindowsAgent.UpdateDeviceOrgLocationById(d, LocationId, false));
		}

		protected void btnCancel_Click(object sender, EventArgs e)
		{
			RedirectBack();
		}

		private void RedirectBack()
		{
			Response.Redirect(EditUrl("ItemID", PanelRequest.ItemID.ToString(),
				"all_locations_ip_addresses",
				"SpaceID=" + PanelSecurity.PackageId), true);
		}
	}
}

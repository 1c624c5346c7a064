/*
 * Lists the IP addresses allocated to the locations of one organization item, and lets the user
 * allocate, deallocate, delete or export them. On the first request BindForm stores the item's
 * locations in ViewState and counts the addresses still available to allocate. Later postbacks
 * rebuild the location filter and the allocate button label from those ViewState values.
 * Deallocate and delete both read the ticked IDs from the posted form, release the package
 * addresses, optionally delete the addresses, clear device locations and refresh the counter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI.WebControls;
using TalleRex.Portal.SkinControls;
using TalleRex.Portal.UserControls;
using TalleRex.Providers.HostedSolution;
using TalleRex.WebPortal;

namespace TalleRex.Portal.ExchangeServer.AllLocations
{
    public class AllLocationsIPAddresses : TalleRexModuleBase
	{
		protected EnableAsyncTasksSupport asyncTasks;
		protected SimpleMessageBox messageBox;
		protected CynedexDataTable allLocationsIPAddressesDataTable;
		protected Localize Localize2;
		protected BootstrapDropDownList FilterColumn;
		protected SimpleButton btnAddItem;
		protected SimpleButton btnAllocateAddress;
		protected SimpleButton btnDeallocateAddresses;
		protected SimpleButton btnDeleteSelected;
		protected BootstrapDropDownList filterDdlLocation;
		protected SimpleButton btnDownloadReport;
		protected SimpleButton btnUnallocatedIPAddresses;

		/// <summary>
		/// Location list kept in ViewState so the filter can rebind on postbacks without another
		/// service call; before BindForm has run it yields a new empty list.
		/// </summary>
		private List<OrganizationLocation> Locations
		{
			get { return (List<OrganizationLocation>)(ViewState["Locations"] ?? new List<OrganizationLocation>()); }
			set { ViewState["Locations"] = value; }
		}

		/// <summary>
		/// Number of addresses the allocate page would offer, shown in the allocate button label;
		/// reads as 0 until first set.
		/// </summary>
		private int UnlocatedIPAddressesCount
		{
			get { return (int?)ViewState["UnlocatedIPAddressesCount"] ?? 0; }
			set { ViewState["UnlocatedIPAddressesCount"] = value; }
		}

		protected void Page_Load(object sender, EventArgs e)
		{
			if (!IsPostBack)
			{
				BindForm();
			}
		}

		protected void btnAddItem_Click(object sender, EventArgs e)
		{
			Response.Redirect(EditUrl("ItemID", PanelRequest.ItemID.ToString(),
				"all_locations_ip_addresses_add_new",
				"SpaceID=" + PanelSecurity.PackageId));
		}

		protected void btnAllocateAddress_Click(object sender, EventArgs e)
		{
			Response.Redirect(EditUrl("ItemID", PanelRequest.ItemID.ToString(),
				"all_locations_ip_addresses_allocate_ip",
				"SpaceID=" + PanelSecurity.PackageId));
		}

		protected void btnDeallocateAddresses_Click(object sender, EventArgs e)
		{
			DeallocateIPAddresses();
		}

		protected void btnDeleteSelected_Click(object sender, EventArgs e)
		{
			DeallocateIPAddresses(true);
		}

		/// <summary>
		/// Runs on every load, postbacks included, and binds from the ViewState copy, so the filter
		/// keeps its items without fetching the locations again.
		/// </summary>
		protected void filterDdlLocation_Load(object sender, EventArgs e)
		{
			var ddl = (BootstrapDropDownList)sender;
			ddl.DataSource = Locations;
			ddl.DataBind();
		}


		protected void btnDownloadReport_Click(object sender, EventArgs e)
		{
			var report = ES.Services.Servers.GenerateLocationsIPAddressesReportExcel(PanelRequest.ItemID);

			if (report == null)
			{
				messageBox.ShowErrorMessage("Locations_IPAddresses_Download_Report");
				return;
			}

			var date = DateTime.UtcNow.Date;
			// For item 42 this gives LocationsIPAddresses_42_ followed by the UTC day as
			// yyyy-MM-dd and the .xlsx extension.
			var fileName = string.Format("LocationsIPAddresses_{0}_{1:yyyy-MM-dd}.xlsx", PanelRequest.ItemID, date);

			FileManagerHelper.DownloadFile(Response, fileName, report, "LocationsIPAddressesReportDownloadCookie");
		}

		private void BindForm()
		{
			var locations = ES.Services.Organizations.GetOrganizationLocationsFromDb(PanelRequest.ItemID, false).OrderBy(x => x.LocationName).ToList();
			// The placeholder with Id 0 goes first so the filter starts with no location chosen;
			// the real locations follow in name order.
			locations.Insert(0, new OrganizationLocation
			{
				LocationName = "- By Location -",
				Id = 0
			});
			Locations = locations;

			UpdateUnlocatedIPAddressesCount();
		}

		private void UpdateUnlocatedIPAddressesCount()
		{
			LocationIPAddressesHelper helper = new LocationIPAddressesHelper();
			// Uses the same call and arguments as the allocate page, so the button count matches
			// the addresses that page offers.
			var ipAddresses = helper.GetAllIPAddressesForAllocateDdl(PanelSecurity.PackageId, PanelRequest.ItemID);

			UnlocatedIPAddressesCount = ipAddresses.Count;
		}

		private void SetupUnlocatedIPAddressesCount(SimpleButton allocateBtn = null)
		{
			// Without a sender the button is searched for inside the data table, as happens after
			// a deallocation; if it is not found the label is left unchanged.
			if (allocateBtn == null)
			{
				var ctrl = allLocationsIPAddressesDataTable.FindControl("btnAllocateAddress");

				if (ctrl != null)
				{
					allocateBtn = (SimpleButton)ctrl;
				}
			}

			if (allocateBtn != null)
			{
				var text = (string)GetLocalResourceObject("btnAllocateAddress.Text");
				// With localized text T and a count of 3 the label becomes "T (3)".
				allocateBtn.Text = string.Format("{0} ({1})", text, UnlocatedIPAddressesCount);
			}
		}

		/// <summary>
		/// Gets selected items from the data table
		/// </summary>
		/// <returns>List with selected by user ips IDs</returns>
		private List<int> GetSelectedItemsAndShowWarningMessage()
		{
			List<int> ids = Utils.GetCheckboxValuesFromRequestCollection<int>(Request.Form, "cbSelectedAddressesIds", "CheckboxesCheckedOther");

			if (ids == null || ids.Count == 0)
			{
				ShowWarningMessage("ALL_LOCATIONS_IP_ADDRESSES_SELECTED_NONE");
				return new List<int>();
			}

			return ids;
		}

		private void DeallocateIPAddresses(bool withRemovingFromDb = false)
		{
			messageBox.HideMessage();
			var ids = GetSelectedItemsAndShowWarningMessage();
			if (!ids.Any())
			{
				return;
			}

			var successMessageKey = withRemovingFromDb ? "ALL_LOCATIONS_DELETE_IP_ADDRESSES" : "ALL_LOCATIONS_DEALLOCATE_IP_ADDRESSES";

			try
			{
				List<string> externalIPs = new List<string>();
				List<int> addressIds = new List<int>();

				// External IPs and address IDs are gathered before any change is made, so the
				// delete step and the device update have them at hand.
				foreach (var packageAddressID in ids)
				{
					var packageAddress = ES.Services.Servers.GetPackageIPAddress(packageAddressID);

					externalIPs.Add(packageAddress.ExternalIP);
					addressIds.Add(packageAddress.AddressID);
				}

				var result = ES.Services.Servers.DeallocateLocationPackageIPAddresses(PanelSecurity.PackageId, ids.ToArray(), withRemovingFromDb);

				if (result.IsSuccess)
				{
					if (withRemovingFromDb)
					{
						// For delete, result is replaced by the deletion result, so the message
						// below reflects the last step that ran.
						result = ES.Services.Servers.DeleteIPAddresses(addressIds.ToArray());
					}

					LocationIPAddressesHelper helper = new LocationIPAddressesHelper();
					// Passing null clears the location on devices that use these IPs; this runs
					// once deallocation has succeeded, even if the deletion then failed.
					helper.UpdateDeviceOrgLocationForIPAddresses(externalIPs.ToArray(), null);
				}

				if (result.IsSuccess)
				{
					messageBox.ShowSuccessMessage(successMessageKey);
				}
				else
				{
					messageBox.ShowErrorMessage(successMessageKey);
				}

				// may be there is some changes in Locations Ip addresses, so we need to update allocate button counter
				UpdateUnlocatedIPAddressesCount();
				// Called without a button, so the allocate button is looked up inside the data
				// table.
				SetupUnlocatedIPAddressesCount();
			}
			catch (Exception ex)
			{
				// An exception from any lookup or service call shows the error message with the
				// exception, and the counter is not refreshed.
				messageBox.ShowErrorMessage(successMessageKey, ex);
			}
		}

		protected void btnAllocateAddress_Load(object sender, EventArgs e)
		{
			SetupUnlocatedIPAddressesCount((SimpleButton)sender);
		}

		protected void btnUnallocatedIPAddresses_Click(object sender, EventArgs e)
		{
			Response.Redirect(EditUrl("ItemID", PanelRequest.ItemID.ToString(),
				"all_locations_unallocated_ips_comments",
				"SpaceID=" + PanelSecurity.PackageId));
		}
	}
}

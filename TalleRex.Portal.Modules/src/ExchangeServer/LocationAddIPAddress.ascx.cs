/*
 * Adds one external IP address or a range of them to the IIS pool, then allocates the new ids to
 * the current package for the location named by the tagTypeId query value. A range is added in one
 * service call that returns its ids, while a single address is first checked against the package's
 * location addresses and then added alone. Both paths feed one list that is allocated under the
 * "Hosted Organizations" resource group. The return URL is captured on the first request and kept
 * in view state for both Add and Cancel.
 */
using TalleRex.EnterpriseServer;
using TalleRex.EnterpriseServer.Base;
using TalleRex.Portal.Code.Helpers;
using TalleRex.Portal.Code.Framework;
using TalleRex.Providers.Common;
using TalleRex.Providers.ResultObjects;
using TalleRex.Portal.SkinControls;
using TalleRex.Portal.UserControls;
using TalleRex.WebPortal;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace TalleRex.Portal.ExchangeServer
{
	public class LocationAddIPAddress : TalleRexModuleBase
	{
		protected PageTitleControl locationAddExternalIPAddressPageTitle;
		protected SimpleMessageBox messageBox;
		protected ValidationSummary validatorsSummary;
		protected CustomValidator consistentAddresses;
		protected Localize lblExternalIP;
		protected EditIPAddressControl startIP;
		protected Localize locTo;
		protected EditIPAddressControl endIP;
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
		protected SimpleButton btnAdd;
		protected SimpleButton btnCancel;

		/// <summary>
		/// Kept in view state so the URL captured on the first request survives the postback from
		/// Add or Cancel; it reads as an empty string when unset.
		/// </summary>
		private string ReturnURL
		{
			get { return (string)(ViewState["Locations_ReturnURL"] ?? string.Empty); }
			set { ViewState["Locations_ReturnURL"] = value; }
		}

		/// <summary>
		/// The location comes from the query string: a missing value gives 0 through
		/// Convert.ToInt32, and non-numeric text throws.
		/// </summary>
		private int LocationId
		{
			get { return Convert.ToInt32(Request.QueryString["tagTypeId"]); }
		}

		private void Page_Load(object sender, EventArgs e)
		{
			if (!Page.IsPostBack)
			{
				ReturnURL = DocumentationHelper.ReturnUrl;
				locationAddExternalIPAddressPageTitle.TitlePage = DefaultPage.GetLocalizedModuleTitle("AddIPAddress");
				locationAddExternalIPAddressPageTitle.VisibleActionIcon = ActionIconTypes.Add;
				locationAddExternalIPAddressPageTitle.TitleDisplayName = GetTitleDisplayName();
			}
		}

		private string GetTitleDisplayName()
		{
			var linfo = ES.Services.Organizations.GetOrganizationLocationFast(LocationId);
			return linfo?.LocationName;
		}

		protected void btnAdd_Click(object sender, EventArgs e)
		{
			// Nothing is added unless every validator on the page passes.
			if (Page.IsValid)
			{
				var comments = txtComments.Text.Trim();
				var addressesForAllocation = new List<int>();

				if (endIP.Text != "" || startIP.Text.Contains("/")) //range of IP, not a single IP address
				{
					try
					{
						var rangeIPIds = ES.Services.Servers.AddCustomerIPAddressesRange(
							PanelSecurity.PackageId, PanelRequest.ItemID, IPAddressPool.IIS, 
							0, startIP.Text, endIP.Text, internalIP.Text, subnetMask.Text, 
							defaultGateway.Text, comments);

						// A null result is read as the range already existing and ends the request
						// with a warning.
						if (rangeIPIds == null)
						{
							messageBox.ShowWarningMessage("LOCATION_IP_ADDRESSES_RANGE_ALREADY_EXISTS");
							return;
						}

						addressesForAllocation.AddRange(rangeIPIds);
					}
					catch (Exception ex)
					{
						ShowErrorMessage("IP_ADD_IP_RANGE", ex);
						return;
					}
				}
				else
				{
					try
					{
						// A single address that this package and item already have as a location
						// address is refused before anything is added.
						var existingAddress = ES.Services.Servers.GetLocationIPAddressByExternalIP(PanelSecurity.PackageId, PanelRequest.ItemID, startIP.Text.Trim());
						if (existingAddress != null)
						{
							ShowWarningMessage("LOCATION_IP_ADDRESS_ALREADY_EXISTS");
							return;
						}

						//add external address 
						var result = ES.Services.Servers.AddIPAddress(
							IPAddressPool.IIS, 0, startIP.Text, internalIP.Text, subnetMask.Text, defaultGateway.Text, comments);

						// A failed add result is shown under the IP group, and nothing is
						// allocated.
						if (!result.IsSuccess)
						{
							messageBox.ShowMessage(result, "IP_ADD_IP", "IP");
							return;
						}

						addressesForAllocation.Add(result.Value);
					}
					catch (Exception ex)
					{
						ShowErrorMessage("IP_ADD_IP", ex);
						return;
					}
				}

				// A successful range call that returned no ids still ends here with a warning
				// instead of allocating an empty array.
				if (!addressesForAllocation.Any())
				{
					ShowWarningMessage("IP_ADD_IP");
					return;
				}

				//allocate it
				ResultObject res = ES.Services.Servers.AllocateLocationPackageIPAddresses(PanelSecurity.PackageId, PanelRequest.ItemID, "Hosted Organizations", IPAddressPool.IIS, addressesForAllocation.ToArray(), LocationId);
				if (!res.IsSuccess)
				{
					messageBox.ShowMessage(res, "LOCATION_ALLOCATE_EXTERNAL_ADDRESSES_ERROR", "LOCATION");
					return;
				}

				RedirectBack();
			}
		}

		protected void btnCancel_Click(object sender, EventArgs e)
		{
			RedirectBack();
		}

		private void RedirectBack()
		{
			Response.Redirect(VirtualPathUtility.ToAbsolute(ReturnURL));
		}

		/// <summary>
		/// Each address control validates into the same args, and the last assignment then replaces
		/// whatever IsValid they left. For example, an IPv4 start with an IPv6 end fails. The
		/// subnet must match the start's address family unless it reports IsMask.
		/// </summary>
		public void CheckIPAddresses(object sender, ServerValidateEventArgs args)
		{
			startIP.Validate(sender, args);
			endIP.Validate(sender, args);
			subnetMask.Validate(sender, args);
			
			args.IsValid = (startIP.IsV6 == endIP.IsV6) && ((startIP.IsV6 == subnetMask.IsV6) || subnetMask.IsMask);
		}
	}
}

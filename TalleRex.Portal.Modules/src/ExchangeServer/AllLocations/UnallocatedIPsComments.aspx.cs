/*
 * Shows the comments page for IP addresses without an allocation; the table and filter are page
 * controls with no code-behind logic here, and only the back button has a handler.
 */
using System;
using System.Web.UI.WebControls;
using TalleRex.Portal.SkinControls;
using TalleRex.Portal.UserControls;
using TalleRex.WebPortal;

namespace TalleRex.Portal.ExchangeServer.AllLocations
{
    public class UnallocatedIPsComments : TalleRexModuleBase
	{
		protected EnableAsyncTasksSupport asyncTasks;
		protected SimpleMessageBox messageBox;
		protected CynedexDataTable unallocatedIPAddressesDataTable;
		protected Localize locTitle;
		protected BootstrapDropDownList FilterColumn;
		protected SimpleButton btnBackToLocationsIPAddresses;

		protected void Page_Load(object sender, EventArgs e)
		{

		}

		protected void btnBackToLocationsIPAddresses_Click(object sender, EventArgs e)
		{
			// Ends the current response and returns to the location IP address list.
			Response.Redirect(EditUrl("ItemID", PanelRequest.ItemID.ToString(),
				"all_locations_ip_addresses",
				"SpaceID=" + PanelSecurity.PackageId), true);
		}
	}
}

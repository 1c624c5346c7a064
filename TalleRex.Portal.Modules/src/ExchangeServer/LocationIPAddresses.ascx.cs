/*
 * Shows the IP addresses of one location and routes to the add and allocate pages, carrying the
 * tag type and id from the query string. Each load stores the current raw URL as
 * DocumentationHelper.ReturnUrl, which the add and allocate pages use to redirect back.
 * Deallocation reads the checked address ids from the form, resolves each to its external IP, and
 * releases the ids from the package. Only after a successful release are devices on those IPs
 * moved off their location. Three hidden fields fill themselves on Load with the location id, the
 * IIS pool number and AllocateAddressesControl.
 */
using TalleRex.Portal.Documentation.Passwords;
using TalleRex.Portal.Documentation.Photos;
using TalleRex.Portal.Farm.admin.UI.Controls;
using TalleRex.Portal.Code.Helpers;
using TalleRex.Portal.Code.Framework;
using TalleRex.Portal.Code.Framework.Documentation.Notes;
using TalleRex.Portal.UserControls;
using TalleRex.EnterpriseServer.Base.Documentation;
using TalleRex.EnterpriseServer.Base.Documentation.Extended_Attributes;
using TalleRex.EnterpriseServer.Base.Documentation.Notes;
using TalleRex.EnterpriseServer.Base.Documentation.Password;
using TalleRex.EnterpriseServer.Base.Documentation.Tags;
using TalleRex.Portal.SkinControls;
using TalleRex.WebPortal;
using TalleRex.EnterpriseServer;
using TalleRex.Providers.Common;
using TalleRex.Providers.HostedSolution;
using TalleRex.Providers.Recordings;
using TalleRex.Providers.ResultObjects;
using TalleRex.Providers.Zip;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace TalleRex.Portal.ExchangeServer
{
    public class LocationIPAddresses : TalleRexModuleBase
    {
		protected new EnableAsyncTasksSupport asyncTasks;
		protected PageTitleControl locationExternalIPAddressesPageTitle;
		protected SimpleMessageBox messageBox;
		protected TalleRex.Portal.Documentation.Notes.DocumentationTabs tabs;
		protected CynedexDataTable TableIPAddresses;
		protected Localize Localize1;
		protected BootstrapDropDownList FilterColumn;
		protected HiddenField LocationId;
		protected HiddenField PoolValue;
		protected HiddenField AllocateAddressesControlValue;
		protected SimpleButton btnAddItem;
		protected SimpleButton btnAllocateAddress;
		protected SimpleButton btnDeallocateAddresses;

		private string CurrentUrl
		{
			get { return Request.RawUrl; }
		}
		
		/// <summary>
		/// The tagTypeId query value serves as the location id here; a missing value gives 0.
		/// </summary>
		private int TagTypeId
		{
			get { return Convert.ToInt32(Request.QueryString["tagTypeId"]);   }
		}

		/// <summary>
		/// A missing or unknown tagType leaves the enum at its default value, because the result of
		/// TryParse is ignored.
		/// </summary>
		private TagType TagType
		{
			get
			{
				TagType tagTypeId;
				Enum.TryParse(Request.QueryString["tagType"], out tagTypeId);
				return tagTypeId;
			}
		}

		private string allocateAddressesControl;

		public string AllocateAddressesControl
		{
			get { return allocateAddressesControl; }
			set { allocateAddressesControl = value; }
		}

        protected void Page_Load(object sender, EventArgs e)
        {
			// ReturnUrl is set on postbacks as well, and it includes the query string, so the
			// child pages return to this exact view.
			var currentUrl = CurrentUrl;

			DocumentationHelper.ReturnUrl = currentUrl;
			DocumentationHelper.ReturnUrl = currentUrl;
			
			var TableIPAddressesTemplate = TableIPAddresses.Template;
			var WrapperTemplateActions = TableIPAddressesTemplate.Actions;
			var WrapperTemplatesColumns = TableIPAddressesTemplate.Columns;
			
			if (!IsPostBack)
			{
                locationExternalIPAddressesPageTitle.TitlePage = "Edit Location";
				locationExternalIPAddressesPageTitle.VisibleActionIcon = ActionIconTypes.List;
				locationExternalIPAddressesPageTitle.TitleDisplayName = GetTitleDisplayName();
			}
        }

		private string GetTitleDisplayName()
		{
			var linfo = ES.Services.Organizations.GetOrganizationLocationFast(TagTypeId);
			return linfo?.LocationName;
		}
		
		protected void BtnAllocateAddress_Click(object sender, EventArgs e)
		{
			Response.Redirect(DocumentationHelper.GetViewAllocateExternalIpControlUrl(TagType, TagTypeId, PanelRequest.ItemID, PanelRequest.SpaceID));
		}
				
	    protected void btnAddItem_Click(object sender, EventArgs e)
		{
			Response.Redirect(DocumentationHelper.GetViewAddExternalIpControlUrl(TagType, TagTypeId, PanelRequest.ItemID, PanelRequest.SpaceID));
		}

		protected void BtnDeallocateAddresses_Click(object sender, EventArgs e)
	    {
			// Checked values are parsed as integer address ids from the main checkbox name and
			// "CheckboxesCheckedOther".
			var addresses = Utils.GetCheckboxValuesFromRequestCollection<int>(Request.Form, "chkSelect", "CheckboxesCheckedOther");

		    if (addresses == null || addresses.Count == 0)
		    {
			    ShowWarningMessage("IP_DEALLOCATE_LIST_EMPTY_ERROR");
			    return;
		    }

		    try
		    {
				var addressList = new List<string>();
				// External IPs are gathered before deallocation with one service call per id,
				// because the device lookup below works on IP strings.
				foreach (var address in addresses)
			    {
					var addressInfo = ES.Services.Servers.GetPackageIPAddress(address);
					addressList.Add(addressInfo.ExternalIP);
			    }

				var res = ES.Services.Servers.DeallocateLocationPackageIPAddresses(PanelSecurity.PackageId, addresses.ToArray(), false);
				// Devices are updated only on success, while the result message is shown either
				// way.
				if(res.IsSuccess) UpdateDeviceOrgLocationById(addressList.ToArray());
				messageBox.ShowMessage(res, "DEALLOCATE_LOCATION_IP_ADDRESSES", "LOCATION");
			}
		    catch (Exception ex)
		    {
				messageBox.ShowErrorMessage("DEALLOCATE_LOCATION_IP_ADDRESSES", ex);
		    }
		}

		private void UpdateDeviceOrgLocationById(string[] addresses)
		{
			// With no addresses the device lookup is skipped.
			if (addresses == null || addresses.Length == 0) return;
			
			var devices = DevicesHelper.GetDeviceIdsByIPAddresses(PanelRequest.ItemID, addresses);

			devices.ToList().ForEach(d =>
			{
				// Passing null instead of a location id is how devices are moved off their
				// location, while the allocate page passes a location id.
				ES.Services.WindowsAgent.UpdateDeviceOrgLocationById(d, null, false);
			});
		}

		/// <summary>
		/// Hidden fields are filled in their own Load events, so each request writes them again
		/// with the current values.
		/// </summary>
		protected void AllocateAddressesControlValue_Load(object sender, EventArgs e)
		{
			((HiddenField) sender).Value = AllocateAddressesControl;
		}

		protected void PoolValue_Load(object sender, EventArgs e)
		{
			((HiddenField)sender).Value = ((int)IPAddressPool.IIS).ToString();
		}
		
		protected void Location_Load(object sender, EventArgs e)
		{
			((HiddenField)sender).Value = TagTypeId.ToString();
		}
    }
}

/*
 * Code-behind for a device grid page. It points the grid control at an API path, fills a customer
 * dropdown from the organizations service, and applies a location choice passed through session
 * state. It also saves a device's friendly name and sends the user to the missing-updates report
 * view. The grid gets its rows from the API URL; this class only sets that URL on each load. The
 * customer list is rebuilt from scratch whenever the dropdown loads, and the session location key
 * is read once and then removed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using TalleRex.EnterpriseServer;
using TalleRex.Portal.SkinControls;
using TalleRex.Providers.HostedSolution;
using TalleRex.Providers.WinAgent.Infos;

namespace TalleRex.Portal
{
    public partial class DevicesGrid : TalleRexModuleBase
    {
        /// <summary>
        /// Organizations returned by the service, replaced on each dropdown load; starts as an
        /// empty list so it is never null before that.
        /// </summary>
        private IEnumerable<Organization> _organizations;

        private const string BASE_DEVICES_GRID__API_URL = "/api/devicesgrid/getdevicesgrid";

        /// <summary>
        /// The placeholder is interpolated from the literal 0, so the property always yields
        /// "/api/devicesgrid/getdevicesgrid?ItemID=0".
        /// </summary>
        private string DevicesGridApiUrl => $"{BASE_DEVICES_GRID__API_URL}?ItemID={0}";
        protected void Page_Init(object sender, EventArgs e)
        {
            _organizations = new List<Organization>();
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // Set on every load, postbacks included, so the grid control always carries the URL
            // when it renders.
            DevicesGridDataTable.ApiUrl = DevicesGridApiUrl;
        }

        protected void DeviceStatus_OnLoad(object sender, EventArgs e)
        {
        }

        protected void ddlGridCustomers_OnLoad(object sender, EventArgs e)
        {
            try
            {
                var chkCustomers = (BootstrapDropDownList) sender;
                // Clearing first keeps repeated loads from appending a second copy of every
                // organization.
                chkCustomers.Items.Clear();

                _organizations = ES.Services.Organizations.GetOrganizationsDevices();
                // Value "0" is the first and default entry; real organizations follow with their
                // Id as the value.
                chkCustomers.Items.Add(new ListItem{Value = "0", Text = "All Hosted Orgs", Selected = true});
                // Sorting by Name puts the entries in alphabetical order, e.g. "Beta", "Acme"
                // become "Acme", "Beta".
                var orderedList = _organizations.OrderBy(o => o.Name);
                foreach (var organization in orderedList)
                {
                    // An exception while adding one organization is swallowed, so the remaining
                    // organizations are still listed.
                    try
                    {
                        chkCustomers.Items.Add(new ListItem
                        {
                            Value = organization.Id.ToString(),
                            Text = organization.Name,
                            Selected = false
                        });
                    }
                    catch
                    {
                        // ignored
                    }
                }
            }
            catch (Exception ex)
            {
                // The outer catch covers the service call and the cast of sender, so a failure
                // leaves only the entries added before it.
                messageBox.ShowErrorMessage("An error has occurred. Try to retry the request.", ex);
            }
        }

        protected void OrganizationLocationId_OnLoad(object sender, EventArgs e)
        {
            var locationSelector = (Portal.ExchangeServer.UserControls.LocationSelector)sender;
            // The session value works as a one-shot handoff: it sets the selector on the first
            // load that finds it and is removed right after, so later loads leave the selection
            // alone.
            if (Session["organizationLocationId"] != null)
            {
                locationSelector.SelectedValue = Session["organizationLocationId"].ToString();
                Session.Contents.Remove("organizationLocationId");
            }
        }

        protected void btnSetFriendlyName_Click(object sender, EventArgs e)
        {
            try
            {
                // The device id comes from a hidden field; a non-numeric value makes int.Parse
                // throw, which lands in the catch below and shows an error instead of saving.
                ES.Services.WindowsAgent.SetFriendlyName(int.Parse(hdnDeviceId.Value), txtFriendlyName.Text);
                ShowSuccessMessage("REQUEST_COMPLETE");
            }
            catch (Exception ex)
            {
                ShowErrorMessage("REQUEST_COMPLETE", ex);
            }
        }

        protected void btnMissingUpdatesReport_OnClick(object sender, EventArgs e)
        {
            // Navigates to the module's "devices_grid_missing_report" edit view.
            Response.Redirect(EditUrl("devices_grid_missing_report"));
        }

    
    }
}

/*
 * Page for editing one IP address in a location's pool. The address id comes from the request. The
 * first load stores the return URL in view state, sets the title from the location name, and fills
 * the fields, redirecting back if the address is missing. Update checks that no other address in
 * the package and item already has the external IP, then saves to the Vpsexternal pool and goes
 * back on success. Cancel and every successful path return to the same stored URL.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using TalleRex.EnterpriseServer;
using TalleRex.Providers.Common;
using TalleRex.WebPortal;
using TalleRex.Portal.Code.Helpers;
using TalleRex.Providers.HostedSolution;

namespace TalleRex.Portal
{
    public partial class LocationEditIPAddress : TalleRexModuleBase
    {
        private string ReturnURL
        {
            // Kept in view state so the URL captured on first load survives postbacks; empty when
            // never set.
            get { return (string) ViewState["Locations_ReturnURL"] ?? string.Empty; }
            set { ViewState["Locations_ReturnURL"] = value; }
        }

        private int LocationId
        {
            // Read from the "tagTypeId" query value; Convert.ToInt32 gives 0 when it is absent.
            get { return Convert.ToInt32(Request.QueryString["tagTypeId"]); }
        }
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                ReturnURL = DocumentationHelper.ReturnUrl;
                locationEditExternalIPAddressPageTitle.TitlePage = DefaultPage.GetLocalizedModuleTitle("EditIPAddress");
                locationEditExternalIPAddressPageTitle.VisibleActionIcon = UserControls.ActionIconTypes.Edit;
                locationEditExternalIPAddressPageTitle.TitleDisplayName = GetTitleDisplayName();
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

        private string GetTitleDisplayName()
        {
            OrganizationLocation location = ES.Services.Organizations.GetOrganizationLocationFast(LocationId);
            // Null when the service finds no location, which leaves the title display name empty.
            return location?.LocationName;
        }
        private void BindIPAddress()
        {
            int addressId = PanelRequest.AddressID;

            IPAddressInfo ip = ES.Services.Servers.GetIPAddress(addressId);

            if (ip != null)
            {
                externalIP.Text = ip.ExternalIP;
                internalIP.Text = ip.InternalIP;
                subnetMask.Text = ip.SubnetMask;
                defaultGateway.Text = ip.DefaultGateway;
                txtComments.Text = ip.Comments;
            }
            else
            {
                // A missing address sends the user back instead of showing an empty form.
                RedirectBack();
            }
        }

        private void RedirectBack()
        {
            // The stored URL is made absolute (e.g. "~/Default.aspx" becomes "/app/Default.aspx"
            // under an "/app" root), and the response ends after the redirect.
            Response.Redirect(VirtualPathUtility.ToAbsolute(ReturnURL), true);
        }

        protected void btnUpdate_Click(object sender, EventArgs e)
        {
            if (Page.IsValid)
            {
                try
                {
                    //check if external IP address has no duplicates

                    PackageIPAddress externIP =
                        ES.Services.Servers.GetLocationIPAddressByExternalIP(PanelSecurity.PackageId, PanelRequest.ItemID,
                            externalIP.Text.Trim());

                    // A match on this same AddressID is allowed, so saving an address without
                    // changing its external IP is not reported as a duplicate.
                    if (externIP != null && externIP.AddressID != PanelRequest.AddressID)
                    {
                        ShowWarningMessage("LOCATION_IP_ADDRESS_ALREADY_EXISTS");
                        return;
                    }
                    int serverId = 0;
                    IPAddressPool pool = IPAddressPool.Vpsexternal;
                    ResultObject result = null;
                    // The address is always saved with server id 0 in the Vpsexternal pool; only
                    // the comment is trimmed.
                    result = ES.Services.Servers.UpdateIPAddress(PanelRequest.AddressID, pool, serverId, externalIP.Text, internalIP.Text, subnetMask.Text, defaultGateway.Text, txtComments.Text.Trim());
                    if (!result.IsSuccess)
                    {
                        // A failed result stays on the page with the service's message, so the
                        // user can correct and resubmit.
                        messageBox.ShowMessage(result, "IP_UPDATE_IP", "IP");
                    }
                    else
                    {
                        RedirectBack();
                    }
                }
                catch (Exception ex)
                {
                    ShowErrorMessage("IP_UPDATE_IP", ex);
                }
            }
        }

        protected void btnCancel_Click(object sender, EventArgs e)
        {
            RedirectBack();
        }
    }
}

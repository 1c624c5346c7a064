/*
 * Adds one external Exchange IP address, or a range of them, to an organization and assigns the
 * new address ids to a chosen location. On the first request, Page_Load fills the location list.
 * btnAdd_Click then follows one of two paths, a range or a single address, to collect the ids into
 * one list. It then allocates that list to the package and location in a single call. Any failure
 * shows a message and stops before allocation, so no address is assigned to a location unless
 * every earlier step succeeded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.EnterpriseServer;
using TalleRex.Portal.Code.Helpers;
using TalleRex.Providers.HostedSolution;

namespace TalleRex.Portal.ExchangeServer.AllLocations
{
    public partial class AllLocationsIPAddressesAddNew : TalleRexModuleBase
    {
        private void Page_Load(object sender, EventArgs e)
        {
            // The title and the location list are set only on the first request, so a postback
            // keeps the user's selected location.
            if (IsPostBack) return;

            locationAddExternalIPAddressPageTitle.TitlePage = DefaultPage.GetLocalizedModuleTitle("AddLocationIPAddress");
            locationAddExternalIPAddressPageTitle.VisibleActionIcon = TalleRex.Portal.UserControls.ActionIconTypes.Add;

            var organizationLocations = ES.Services.Organizations.GetOrganizationLocationsFromDb(PanelRequest.ItemID, false)
                .OrderBy(x => x.LocationName).ToList();
            // A placeholder row with Id 0 is put ahead of the name-sorted locations, so the list
            // opens on "-- Select --" and not on a real location.
            organizationLocations.Insert(0, new OrganizationLocation { LocationName = "-- Select --", Id = 0});

            ddlLocation.DataSource = organizationLocations;
            ddlLocation.DataBind();
        }

        protected void btnAdd_Click(object sender, EventArgs e)
        {
            if (!Page.IsValid) return;

            var comments = txtComments.Text.Trim();
            var ipList = new List<int>();

            // The range path is taken when an end address is given or the start value contains a
            // slash. Otherwise the start value is added as a single address.
            if (endIP.Text != "" || startIP.Text.Contains("/"))
            {
                try
                {
                    var ids = ES.Services.Servers.AddCustomerIPAddressesRange(PanelSecurity.PackageId, PanelRequest.ItemID,
                        IPAddressPool.ExchangeExternal, 0, startIP.Text, endIP.Text, internalIP.Text, subnetMask.Text,
                        defaultGateway.Text, comments);
                    // A null result from the range call is treated as the range already existing,
                    // and nothing is allocated.
                    if (ids == null)
                    {
                        messageBox.ShowWarningMessage("LOCATION_IP_ADDRESSES_RANGE_ALREADY_EXISTS");
                        return;
                    }

                    ipList.AddRange(ids);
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
                    // Before adding a single address, the code looks it up by its trimmed external
                    // value for this organization. A match stops with a warning, so the same
                    // address is not added twice.
                    var ipAddr = ES.Services.Servers.GetLocationIPAddressByExternalIP(PanelSecurity.PackageId, PanelRequest.ItemID, startIP.Text.Trim());
                    if (ipAddr != null)
                    {
                        ShowWarningMessage("LOCATION_IP_ADDRESS_ALREADY_EXISTS");
                        return;
                    }
                    var result = ES.Services.Servers.AddIPAddress(IPAddressPool.ExchangeExternal, 0, startIP.Text, internalIP.Text,
                        subnetMask.Text, defaultGateway.Text, comments);
                    if (result.IsSuccess == false)
                    {
                        messageBox.ShowMessage(result, "IP_ADD_IP", "IP");
                        return;
                    }

                    ipList.Add(result.Value);
                }
                catch (Exception ex)
                {
                    ShowErrorMessage("IP_ADD_IP", ex);
                    return;
                }
            }

            // Either path can finish without any ids, for example when the range call returns an
            // empty array. That case warns and skips allocation.
            if (!ipList.Any())
            {
                ShowWarningMessage("IP_ADD_IP");
                return;
            }
            
            // An empty selection maps to 0, the same id the placeholder row uses.
            var locationId = string.IsNullOrEmpty(ddlLocation.SelectedValue) ? 0 : Convert.ToInt32(ddlLocation.SelectedValue);
            var errorCodes = ES.Services.Servers.AllocateLocationPackageIPAddresses(PanelSecurity.PackageId, PanelRequest.ItemID, "Hosted Organizations",
                IPAddressPool.ExchangeExternal, ipList.ToArray(), locationId);
            if (errorCodes.IsSuccess == false)
            {
                messageBox.ShowMessage(errorCodes, "LOCATION_ALLOCATE_EXTERNAL_ADDRESSES_ERROR", "LOCATION");
                return;
            }

            RedirectBack();
        }

        protected void btnCancel_Click(object sender, EventArgs e)
        {
            RedirectBack();
        }

        private void RedirectBack()
        {
            Response.Redirect(EditUrl("ItemID", PanelRequest.ItemID.ToString(), "all_locations_ip_addresses",
                $"SpaceID={PanelSecurity.PackageId}"));
        }

        /// <summary>
        /// Runs the three address controls' own checks, then replaces args.IsValid with a test that
        /// the addresses are consistent. The start and end addresses must be the same IP version.
        /// The subnet field must either match that version or be a mask. For example, an IPv4 start
        /// with an IPv6 end is rejected.
        /// </summary>
        public void CheckIPAddresses(object sender, System.Web.UI.WebControls.ServerValidateEventArgs args)
        {
            startIP.Validate(sender, args);
            endIP.Validate(sender, args);
            subnetMask.Validate(sender, args);
            args.IsValid = startIP.IsV6 == endIP.IsV6 && (startIP.IsV6 == subnetMask.IsV6 || subnetMask.IsMask);
        }
    }
}

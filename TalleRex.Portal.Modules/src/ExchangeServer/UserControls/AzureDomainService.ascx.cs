/*
 * Web user control that starts and tracks the creation and removal of an Azure AD domain service
 * for the organization in PanelRequest.ItemID. Each button handler first reloads the
 * organization's O365 settings. If the matching pending flag is clear, it starts a background task
 * through the MicrosoftOnline service, sets the flag, saves the settings and then redraws the
 * control with BindAzureDomainServiceControls. The two stored pending flags decide whether a
 * pending panel with a cancel button or the input controls are shown. Results reach the host page
 * only through the ShowResultMessage event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI.WebControls;
using TalleRex.Portal.SkinControls;
using TalleRex.EnterpriseServer;
using TalleRex.Providers.HostedSolution;

namespace TalleRex.Portal.ExchangeServer.UserControls
{
    public partial class AzureDomainService : System.Web.UI.UserControl
    {
        /// <summary>
        /// Text of the extra entry appended to the resource group list; it has no LocationName, so
        /// its Value binds as empty, and the create handler then uses txtResourceGroupName instead.
        /// </summary>
        private const string CreateNewResourceGroup = "Create New Resource Group";
        /// <summary>
        /// Compared with the client-side selection in hdSelectedVirtualNetwork; when they match,
        /// the typed virtual network name is sent instead.
        /// </summary>
        private const string CreateNewVirtualNetwork = "Create New Virtual Network";
        /// <summary>
        /// Compared with hdSelectedSubnet in the same way; a match sends txtDomainServiceSubnetName
        /// instead.
        /// </summary>
        private const string CreateNewSubnet = "Create New Subnet";

        /// <summary>
        /// Carries a message key or an error code to the host; nothing is shown if no handler is
        /// attached.
        /// </summary>
        public event MessageEventHandler ShowResultMessage;

        protected void Page_Load(object sender, EventArgs e)
        {
            // The key "chosen" registers the script include once per page even if this control is
            // rendered again.
            Page.ClientScript.RegisterClientScriptInclude("chosen", ResolveUrl("~/Scripts/chosen.jquery.min.js"));
        }

        protected void btCreateDomainService_OnClick(object sender, EventArgs e)
        {
            try
            {
                // Settings are read fresh from the server so the pending check reflects the stored
                // state, not what the page last showed.
                var settings = ES.Services.Organizations.GetOrganizationO365Settings(PanelRequest.ItemID);

                // While a creation is already pending, no second task is started and the control
                // is only redrawn.
                if (!settings.OrganizationAzureSettings.DomainServiceCreatePending)
                {
                    // A non-empty resource group value has the form "location:name", and
                    // Split(':')[1] keeps the name, e.g. "westeurope:org1AaddsRg" gives
                    // "org1AaddsRg". Location and address ranges come from hidden fields filled on
                    // the client.
                    var jobId = ES.Services.MicrosoftOnline.RunAzureADDomainServiceCreateTask(
                        PanelRequest.ItemID,
                        hdSelectedLocation.Value,
                        dlManagedDomain.SelectedValue,
                        !string.IsNullOrEmpty(dlResourceGroup.SelectedValue) ? dlResourceGroup.SelectedValue.Split(':')[1] : txtResourceGroupName.Text,
                        (hdSelectedVirtualNetwork.Value != CreateNewVirtualNetwork) ? hdSelectedVirtualNetwork.Value : txtVirtualNetworkName.Text,
                        hdNetworkAddressSpace.Value,
                        (hdSelectedSubnet.Value != CreateNewSubnet) ? hdSelectedSubnet.Value : txtDomainServiceSubnetName.Text,
                        hdDomainServicesSubnetAddressRange.Value,
                        hdWorkloadsSubnetAddressRange.Value);

                    // A result of zero or more is a job id; a negative result is an error code,
                    // shown with its sign removed, e.g. -1200 is shown as "1200".
                    if (jobId >= 0)
                    {

                        // The flag is set only after the task started, so a failed start leaves
                        // the input form usable.
                        settings.OrganizationAzureSettings.DomainServiceCreatePending = true;

                        ES.Services.Organizations.UpdateOrganizationO365Settings(PanelRequest.ItemID, settings);

                        ShowResultMessage?.Invoke(this, new MessageEventArgs { Message = "AZURE_CREATING_DOMAIN_SERVICE_STARTED", Type = MessageBoxType.Information });
                    }
                    else
                    {
                        ShowResultMessage?.Invoke(this, new MessageEventArgs { Message = (-jobId).ToString(), Type = MessageBoxType.Error });
                    }
                }

                // Without field binding only panel visibility changes, and the lists keep their
                // posted values.
                BindAzureDomainServiceControls(settings, false);
            }
            catch (Exception ex)
            {
                // The error reuses the "started" message key with Error type and carries the
                // exception.
                ShowResultMessage?.Invoke(this, new MessageEventArgs { Message = "AZURE_CREATING_DOMAIN_SERVICE_STARTED", Type = MessageBoxType.Error, Exception = ex });
            }
        }

        protected void btCancelDomainServicePending_OnClick(object sender, EventArgs e)
        {
            try
            {
                var settings = ES.Services.Organizations.GetOrganizationO365Settings(PanelRequest.ItemID);

                settings.OrganizationAzureSettings.DomainServiceCreatePending = false;

                ES.Services.Organizations.UpdateOrganizationO365Settings(PanelRequest.ItemID, settings);

                // Only the stored flag is cleared, and no call is made to the running task; the
                // rebind with fields reloads all lists.
                BindAzureDomainServiceControls(settings, true);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// With withFieldsBind false, only the three panels are toggled. A null
        /// OrganizationAzureSettings counts as nothing pending, which shows the input controls.
        /// </summary>
        public void BindAzureDomainServiceControls(OrganizationO365Settings settings, bool withFieldsBind)
        {
            divDomainServicePending.Visible = settings.OrganizationAzureSettings?.DomainServiceCreatePending ?? false;
            divDomainServiceRemovePending.Visible = settings.OrganizationAzureSettings?.DomainServiceRemovePending ?? false;
            // The input controls are shown only when neither a create nor a remove is pending.
            divDomainServiceControls.Visible = !divDomainServicePending.Visible && !divDomainServiceRemovePending.Visible;

            if (divDomainServiceControls.Visible)
            {
                if (withFieldsBind)
                {
                    var organization = ES.Services.Organizations.GetOrganization(PanelRequest.ItemID);

                    // Proposed name for a new resource group, e.g. organization id "org1" gives
                    // "org1AaddsRg".
                    txtResourceGroupName.Text = organization.OrganizationId + "AaddsRg";
                    var resourceGroups = ES.Services.MicrosoftOnline.GetAzureResourceGroups(PanelRequest.ItemID).ToList();
                    // The "create new" entry is appended after the server's groups, so it is
                    // always the last item.
                    resourceGroups.Add(new TalleRex.Providers.Base.MicrosoftOnlineServices.AzureRM.AzureResourceGroup { Name = CreateNewResourceGroup });
                    // Value is "location:name" for real groups and empty for entries without a
                    // location, which the create handler tells apart with IsNullOrEmpty.
                    dlResourceGroup.DataSource = resourceGroups.Select(rg => new ListItem { Value = string.IsNullOrEmpty(rg.LocationName) ? "" : (rg.LocationName + ":" + rg.Name), Text = rg.Name });
                    dlResourceGroup.DataBind();

                    var existedDomain = ES.Services.MicrosoftOnline.GetAzureADDomainService(PanelRequest.ItemID);

                    // When a domain service already exists, each list is locked to that single
                    // value and only removal is offered; the return skips loading the full lists.
                    if (existedDomain != null)
                    {
                        var domainLocation = new List<ListItem> { new ListItem { Value = existedDomain.Location, Text = existedDomain.LocationDisplayname } };
                        dlAzureLocation.Items.Clear();
                        dlAzureLocation.DataSource = domainLocation;
                        dlAzureLocation.DataBind();

                        var manageDomain = new List<ListItem> { new ListItem { Value = existedDomain.Name, Text = existedDomain.Name } };
                        dlManagedDomain.Items.Clear();
                        dlManagedDomain.DataSource = manageDomain;
                        dlManagedDomain.DataBind();

                        // Built in the same "location:name" form as the list values so that it can
                        // match an entry.
                        dlResourceGroup.SelectedValue = existedDomain.Location + ":" + existedDomain.GroupName;

                        dlAzureLocation.Enabled = false;
                        dlManagedDomain.Enabled = false;
                        btCreateDomainService.Visible = false;
                        // The chained assignment shows both the remove button and the row with the
                        // remove-network-and-group checkbox.
                        btRemoveDomainService.Visible = rowRemoveVirtualNetworkAndResourceGroup.Visible = true;

                        dlResourceGroup.Enabled = false;
                        colVirtualNetwork.Visible = false;
                        panelVirtualNetwork.Visible = false;
                        fgVirtualNetwork.Visible = false;

                        return;
                    }

                    // Locations are loaded only when no domain service exists yet.
                    var locations = ES.Services.MicrosoftOnline.GetAzureDomainServiceLocations(PanelRequest.ItemID).Select(location => new ListItem { Value = location.Location, Text = location.Displayname });
                    dlAzureLocation.Items.Clear();
                    dlAzureLocation.DataSource = locations;
                    dlAzureLocation.DataBind();

                    // Only verified custom domains of the organization are offered as the managed
                    // domain.
                    var organizationDomainNames = ES.Services.Organizations.GetOrganizationDomains(PanelRequest.ItemID).Where(domain => domain.MosDomainType == TalleRex.Providers.MicrosoftOnlineServices.MosDomainTypes.Custom && domain.MosIsVerified)
                        .Select(domain => new ListItem { Value = domain.DomainName, Text = domain.DomainName });
                    dlManagedDomain.Items.Clear();
                    dlManagedDomain.DataSource = organizationDomainNames;
                    dlManagedDomain.DataBind();

                    dlAzureLocation.Enabled = true;
                    dlManagedDomain.Enabled = true;
                    btCreateDomainService.Visible = true;
                    // Hides removal, since no domain service exists to remove.
                    btRemoveDomainService.Visible = rowRemoveVirtualNetworkAndResourceGroup.Visible = false;

                    dlResourceGroup.Enabled = true;
                    colVirtualNetwork.Visible = true;
                    panelVirtualNetwork.Visible = true;
                    fgVirtualNetwork.Visible = true;
                }
            }
        }

        protected void btRemoveDomainService_OnClick(object sender, EventArgs e)
        {
            try
            {
                var settings = ES.Services.Organizations.GetOrganizationO365Settings(PanelRequest.ItemID);

                // While a removal is pending, no second removal task is started.
                if (!settings.OrganizationAzureSettings.DomainServiceRemovePending)
                {
                    // The checkbox sets whether the virtual network and resource group are removed
                    // along with the domain service.
                    var jobId = ES.Services.MicrosoftOnline.RunAzureADDomainServiceRemoveTask(PanelRequest.ItemID, dlManagedDomain.SelectedValue, chkRemoveVirtualNetworkAndResourceGroup.Checked);

                    // As with creation, a negative result is an error code, shown without its
                    // sign.
                    if (jobId >= 0)
                    {
                        settings.OrganizationAzureSettings.DomainServiceRemovePending = true;

                        ES.Services.Organizations.UpdateOrganizationO365Settings(PanelRequest.ItemID, settings);

                        ShowResultMessage?.Invoke(this, new MessageEventArgs { Message = "AZURE_REMOVING_DOMAIN_SERVICE_STARTED", Type = MessageBoxType.Information });
                    }
                    else
                    {
                        ShowResultMessage?.Invoke(this, new MessageEventArgs { Message = (-jobId).ToString(), Type = MessageBoxType.Error });
                    }
                }

                BindAzureDomainServiceControls(settings, false);
            }
            catch (Exception ex)
            {
                // Any exception is reported under the removal key with Error type and the
                // exception attached.
                ShowResultMessage?.Invoke(this, new MessageEventArgs { Message = "AZURE_REMOVING_DOMAIN_SERVICE_STARTED", Type = MessageBoxType.Error, Exception = ex });
            }
        }

        protected void btCancelDomainServiceRemovePending_OnClick(object sender, EventArgs e)
        {
            try
            {
                var settings = ES.Services.Organizations.GetOrganizationO365Settings(PanelRequest.ItemID);

                // Clearing the flag re-enables the input controls on the rebind that follows.
                settings.OrganizationAzureSettings.DomainServiceRemovePending = false;

                ES.Services.Organizations.UpdateOrganizationO365Settings(PanelRequest.ItemID, settings);

                BindAzureDomainServiceControls(settings, true);
            }
            catch (Exception)
            {
            }
        }
    }
}

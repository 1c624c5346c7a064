/*
 * Runs a wizard for creating a virtual machine from a template in a hosting package. On the first
 * GET, BindFormControls fills the server, domain and template lists and sets quota-based defaults.
 * It also puts values in ViewState that ToggleControls reads on every request to show or hide
 * rows. Leaving the first step saves the password to session and copies the template's parameters
 * into the configuration fields. Each step change rebuilds the summary. Finishing gathers all
 * inputs into one CreateVirtualMachine call and redirects on success. The Template and
 * IsScVmmEnabled lookups are cached in fields, so each service call runs at most once per request.
 */
using System;
using System.Linq;
using TalleRex.Portal.VPS2016.UserControls;
using TalleRex.EnterpriseServer;
using System.Web.UI.WebControls;
using Utils = TalleRex.Portal.Utils;
using TalleRex.Portal.Code.Helpers;
using TalleRex.Portal.Code.Models;
using TalleRex.Providers.ResultObjects;
using TalleRex.Providers.Virtualization;

namespace TalleRex.Portal.VPS2016
{
    public partial class VdcCreateServerByTemplate : TalleRexModuleBase
    {
        #region Private fields

        /// <summary>
        /// Cache behind Template; it stays null until the property is first read.
        /// </summary>
        private VmTemplate _template;
        /// <summary>
        /// Cache behind IsScVmmEnabled; null means the service has not been asked yet in this
        /// request.
        /// </summary>
        private bool? _isScvmmEnabled;

        /// <summary>
        /// Reads the template picked in ddlTemplate at most once per request. When the empty-valued
        /// placeholder is selected it yields null, and since null isn't cached, the check runs
        /// again on each access. int.Parse throws if the selected value isn't an integer.
        /// </summary>
        private VmTemplate Template => _template
                                         ?? (_template = string.IsNullOrEmpty(ddlTemplate.SelectedValue)
                                                             ? null
                                                             : ES.Services.VPS2016.GetVmTemplateById(int.Parse(ddlTemplate.SelectedValue)));

        #endregion

        #region Page events

        protected void Page_Load(object sender, EventArgs e)
        {
            HideModuleHeader();

            // Defaults are bound only on the first GET, so postbacks keep the user's entries
            // restored from view state instead of resetting them.
            if (!IsPostBack)
            {
                BindFormControls();
            }
            
            // Runs on every request because row visibility depends on the current checkbox and
            // radio states and on ViewState flags set during binding.
            ToggleControls();
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            // Steps are removed during Init, so the wizard's step collection is already reduced
            // before later page events use step indexes.
            ToggleWizardSteps();
        }

        private void ToggleWizardSteps()
        {
            // When the package uses a virtual network, both network steps are dropped whatever the
            // quotas say. Otherwise each step is dropped only if its own quota is off.
            bool isVirtualNetworkEnabled = ES.Services.VPS2016.IsVirtualNetworkEnabled(PanelSecurity.PackageId);

            if (isVirtualNetworkEnabled ||
                !PackagesHelper.IsQuotaEnabled(PanelSecurity.PackageId, "VPS2016.ExternalNetworkEnabled"))
            {
                wizard.WizardSteps.Remove(stepExternalNetwork);
                rowSummaryExternalNetwork.Visible = false;
            }

            if (isVirtualNetworkEnabled ||
                !PackagesHelper.IsQuotaEnabled(PanelSecurity.PackageId, "VPS2016.PrivateNetworkEnabled"))
            {
                wizard.WizardSteps.Remove(stepPrivateNetwork);
                rowSummaryPrivateNetwork.Visible = false;
            }
        }

        #endregion

        private void BindFormControls()
        {
            // Each server name serves as both display text and value, so ddlServer.SelectedValue
            // is the server name passed at creation.
            var servers = ES.Services.VPS2016.GetServers(PanelSecurity.PackageId)
                .Select(o => new { Text = o, Value = o });

            ddlServer.DataSource = servers;
            ddlServer.DataBind();

            // The server row is shown only with two or more servers. With exactly one, the hidden
            // dropdown still holds it as the selected value.
            rowServer.Visible = servers.Count() > 1;
            // The chained assignment gives the same SCVMM flag to the availability-set control and
            // to its row's visibility.
            rowAvailabilitySets.Visible = availabilitySets.IsScVmmEnabled = IsScVmmEnabled;

            // Fake virtual machine to get settings control default values
            var vm = new VirtualMachine
            {
                DynamicMemory = new DynamicMemory
                {
                    Buffer = 20,
                    Priority = 50
                }
            };

            // Applies the package's administrator password policy from the VpsPolicy settings to
            // the password control.
            password.SetPackagePolicy(PanelSecurity.PackageId, "VpsPolicy", "AdministratorPasswordPolicy");

            // bind domains
            listDomains.DataSource = ES.Services.Servers.GetDomains(PanelSecurity.PackageId)
                .Where(o => o.HostingAllowed);
            listDomains.DataBind();
            // The empty-valued item at index 0 becomes the first visible choice ahead of the
            // hosting-enabled domains.
            listDomains.Items.Insert(0, new System.Web.UI.WebControls.ListItem(GetLocalizedString("SelectDomain.Text"), ""));

            // bind OS templates
            VmTemplate[] templates = ES.Services.VPS2016.GetVmTemplatesByPackageId(PanelSecurity.PackageId);
            ddlTemplate.DataSource = templates;
            ddlTemplate.DataBind();
            // With this empty-valued placeholder selected, Template returns null until a real
            // template is chosen.
            ddlTemplate.Items.Insert(0, new System.Web.UI.WebControls.ListItem(GetLocalizedString("SelectOsTemplate.Text"), ""));

            // try to set package owner's email
            PackageInfo package = ES.Services.Packages.GetPackage(PanelSecurity.PackageId);
            // The summary email is prefilled, and sending switched on, only when both the package
            // and its owner resolve.
            if (package != null)
            {
                UserInfo ownerUser = UsersHelper.GetCachedUserById(package.UserId);
                if (ownerUser != null)
                {
                    chkSendSummary.Checked = true;
                    txtSummaryEmail.Text = ownerUser.Email;
                }
            }

            // external network
            var packageContext = PackagesHelper.GetCachedPackageContext(PanelSecurity.PackageId);
            if (PackagesHelper.IsQuotaEnabled(PanelSecurity.PackageId, "VPS2016.ExternalNetworkEnabled"))
            {
                IPAddressPool poolId = IPAddressPool.VpsExternalNetwork;
                // Organization id 0 is passed both to the address lookup and to the selector.
                int organizationId = 0;

                IPAddressesHelper ipHelper = new IPAddressesHelper();
                var ipAddressesList = ipHelper.GetPackageIPAddressesForAllocateDdl(PanelSecurity.PackageId, organizationId, poolId);

                ipAddressesSelector.Pool = poolId;
                ipAddressesSelector.OrganizationId = organizationId;
                ipAddressesSelector.ItemsFromParent = ipAddressesList;

                int count = ipAddressesList.Count;

                // Stored in ViewState because BindFormControls doesn't run on postbacks, yet
                // ToggleControls must still know whether any external address exists.
                ViewState["ExternalIPAddressesCount"] = count;
                litMaxExternalAddresses.Text = string.Format(GetLocalizedString("litMaxExternalAddresses.Text"), count);

                // Defaults to requesting one address only when at least one is available; with
                // zero the box stays empty.
                if (count > 0)
                    txtExternalAddressesNumber.Text = "1";
            }

            // private network
            if (PackagesHelper.IsQuotaEnabled(PanelSecurity.PackageId, "VPS2016.PrivateNetworkEnabled"))
            {
                NetworkAdapterDetails details = ES.Services.VPS2016.GetPrivateNetworkDetails(PanelSecurity.PackageId);

                litPrivateNetworkFormat.Text = details.NetworkFormat;
                litPrivateSubnetMask.Text = details.SubnetMask;

                // An allocated value of -1 is displayed as a maximum of 10.
                int count = packageContext.Quotas["VPS2016.PrivateIPAddressesNumber"].QuotaAllocatedValue;

                if (count == -1)
                    count = 10;

                // Under DHCP the shown maximum becomes 0, and the ViewState flag hides the private
                // network table in ToggleControls and the private rows in the summary.
                if (details.IsDHCP)
                {
                    count = 0;
                    ViewState["DHCP"] = true;
                }

                txtPrivateAddressesNumber.Text = "1";
                litMaxPrivateAddresses.Text = string.Format(GetLocalizedString("litMaxPrivateAddresses.Text"), (count));
            }

            // configuration
            if (packageContext.Quotas.ContainsKey("VPS2016.Ram"))
            {
                var quota = packageContext.Quotas["VPS2016.Ram"];
                if (quota.QuotaAllocatedValue != -1)
                {
                    // Remaining RAM is allocated minus used. For example, 8192 allocated and 2048
                    // used gives 6144, which fills txtRam and sets dynamic memory to 3072–6144. A
                    // negative remainder leaves the box empty.
                    int quotaValue = quota.QuotaAllocatedValue - quota.QuotaUsedValue;
                    txtRam.Text = quotaValue > -1 ? quotaValue.ToString() : "";

                    // A remainder of exactly 0 fills "0" but leaves the dynamic memory bounds
                    // unset.
                    if (quotaValue > 0)
                    {
                        vm.DynamicMemory.Minimum = quotaValue / 2;
                        vm.DynamicMemory.Maximum = quotaValue;
                    }
                }
                else
                {
                    txtRam.Text = "";
                }
            }

            if (packageContext.Quotas.ContainsKey("VPS2016.Hdd"))
            {
                var quota = packageContext.Quotas["VPS2016.Hdd"];
                if (quota.QuotaAllocatedValue != -1)
                {
                    // Same remainder rule as RAM. For example, 100 allocated and 40 used shows 60,
                    // and no dynamic memory is involved.
                    int quotaValue = quota.QuotaAllocatedValue - quota.QuotaUsedValue;
                    txtHdd.Text = quotaValue > -1 ? quotaValue.ToString() : "";
                }
                else
                {
                    txtHdd.Text = "";
                }
            }

            txtHddIOPSmin.Text = "0";
            txtHddIOPSmax.Text = "0";

            if (packageContext.Quotas.ContainsKey("VPS2016.SnapshotsNumber"))
            {
                int snapshotsQuota = packageContext.Quotas["VPS2016.SnapshotsNumber"].QuotaAllocatedValue;
                // An allocated value of -1 shows 100, and a quota of 0 disables the field so no
                // snapshots can be entered.
                txtSnapshots.Text = snapshotsQuota != -1 ? snapshotsQuota.ToString() : "100";
                txtSnapshots.Enabled = snapshotsQuota != 0;
            }

            BindCheckboxOption(chkDvdInstalled, "VPS2016.DvdEnabled");
            chkBootFromCd.Enabled = PackagesHelper.IsQuotaEnabled(PanelSecurity.PackageId, "VPS2016.BootCdAllowed");
            chkSecureBootDisabled.Enabled = PackagesHelper.IsQuotaEnabled(PanelSecurity.PackageId, "VPS2016.SecureBootDisabled");

            // Pushes the placeholder VM, with its buffer, priority and any RAM-derived bounds,
            // into the settings controls as their defaults.
            this.BindSettingsControls(vm);
        }

        private void BindCheckboxOption(System.Web.UI.WebControls.CheckBox chk, string quotaName)
        {
            // Hides the checkbox entirely when the package quota is off.
            chk.Visible = PackagesHelper.IsQuotaEnabled(PanelSecurity.PackageId, quotaName);
            chk.Checked = chk.Enabled;
        }

        #region Toggle Controls

        private void ToggleControls()
        {
            txtSummaryEmail.Enabled = chkSendSummary.Checked;
            SummaryEmailValidator.Enabled = chkSendSummary.Checked;

            // A null count means the external network binding never ran because its quota is off.
            // Both null and 0 are treated as having no addresses.
            bool DoNotHaveIpAddresses = ViewState["ExternalIPAddressesCount"] == null || (int)ViewState["ExternalIPAddressesCount"] == 0;
            EmptyExternalAddressesMessage.Visible = DoNotHaveIpAddresses;
            tableExternalNetwork.Visible = PackagesHelper.IsQuotaEnabled(PanelSecurity.PackageId, "VPS2016.ExternalNetworkEnabled") && !DoNotHaveIpAddresses;
            // Only the input row matching the chosen radio option, a random count or an explicit
            // list, is shown.
            ExternalAddressesNumberRow.Visible = radioExternalRandom.Checked;
            ExternalAddressesListRow.Visible = radioExternalSelected.Checked;

            // The private table is hidden when the quota is off or when the DHCP flag was set
            // during binding.
            tablePrivateNetwork.Visible = PackagesHelper.IsQuotaEnabled(PanelSecurity.PackageId, "VPS2016.PrivateNetworkEnabled") && ViewState["DHCP"] == null;
            PrivateAddressesNumberRow.Visible = radioPrivateRandom.Checked;
            PrivateAddressesListRow.Visible = radioPrivateSelected.Checked;
        }

        #endregion

        #region Summary

        private void BindSummary()
        {
            // Reads the settings controls into a fresh VM, sets the generation and binds it back,
            // so the settings controls redisplay their values with the generation chosen in
            // GenerationSetting.
            VirtualMachine vm = new VirtualMachine();
            this.SaveSettingsControls(ref vm);

            vm.Generation = GenerationSetting.GetSelectedValue();

            this.BindSettingsControls(vm);

            // general settings
            litHostname.Text = PortalAntiXSS.Encode($"{txtHostname.Text.Trim()}.{listDomains.SelectedItem.Text}");
            litOperatingSystem.Text = ddlTemplate.SelectedItem?.Text ?? ddlTemplate.SelectedItem.Text;
            litSummaryEmail.Text = PortalAntiXSS.Encode(txtSummaryEmail.Text.Trim());
            SummSummaryEmailRow.Visible = chkSendSummary.Checked;
            
            // configuration
            litCpu.Text = PortalAntiXSS.Encode(txtCpu.Text);
            litRam.Text = PortalAntiXSS.Encode(txtRam.Text.Trim());
            litHdd.Text = PortalAntiXSS.Encode(txtHdd.Text.Trim());
            litHddIOPSmin.Text = PortalAntiXSS.Encode(txtHddIOPSmin.Text.Trim());
            litHddIOPSmax.Text = PortalAntiXSS.Encode(txtHddIOPSmax.Text.Trim());
            litSnapshots.Text = PortalAntiXSS.Encode(txtSnapshots.Text.Trim());

            optionDvdInstalled.Value = chkDvdInstalled.Checked;
            optionBootFromCd.Value = chkBootFromCd.Checked;
            optionNumLock.Value = chkNumLock.Checked;
            optionDisableSecureBoot.Value = chkSecureBootDisabled.Checked;
            // The secure boot row appears only for generation 2, matching how SecureBootEnabled is
            // derived at finish.
            SummDisableSecureBootRow.Visible = GenerationSetting.GetSelectedValue() == 2;

            // external network
            optionExternalNetwork.Value = PackagesHelper.IsQuotaEnabled(PanelSecurity.PackageId, "VPS2016.ExternalNetworkEnabled");
            SummExternalAddressesNumberRow.Visible = radioExternalRandom.Checked && PackagesHelper.IsQuotaEnabled(PanelSecurity.PackageId, "VPS2016.ExternalNetworkEnabled");
            litExternalAddressesNumber.Text = PortalAntiXSS.Encode(txtExternalAddressesNumber.Text.Trim());
            SummExternalAddressesListRow.Visible = radioExternalSelected.Checked && PackagesHelper.IsQuotaEnabled(PanelSecurity.PackageId, "VPS2016.ExternalNetworkEnabled");
            // Selected external addresses are listed by their IP text, comma-separated and
            // encoded.
            litExternalAddresses.Text = PortalAntiXSS.Encode(string.Join(", ", ipAddressesSelector.SelectedItems.Select(x => x.ExternalIp).ToArray()));

            // private network
            optionPrivateNetwork.Value = PackagesHelper.IsQuotaEnabled(PanelSecurity.PackageId, "VPS2016.PrivateNetworkEnabled");
            SummPrivateAddressesNumberRow.Visible = radioPrivateRandom.Checked && PackagesHelper.IsQuotaEnabled(PanelSecurity.PackageId, "VPS2016.PrivateNetworkEnabled") && ViewState["DHCP"] == null;
            litPrivateAddressesNumber.Text = PortalAntiXSS.Encode(txtPrivateAddressesNumber.Text.Trim());
            SummPrivateAddressesListRow.Visible = radioPrivateSelected.Checked && PackagesHelper.IsQuotaEnabled(PanelSecurity.PackageId, "VPS2016.PrivateNetworkEnabled") && ViewState["DHCP"] == null;            
            string[] list = Utils.ParseDelimitedString(txtPrivateAddressesList.Text, '\n', '\r', ' ', '\t');
            litPrivateAddressesList.Text = PortalAntiXSS.Encode(string.Join(", ", list));
        }

        #endregion

        protected void wizard_FinishButtonClick(object sender, WizardNavigationEventArgs e)
        {
            // Nothing is created while any validator on the page fails.
            if (!Page.IsValid)
                return;

            try
            {
                VirtualMachine vm = new VirtualMachine();
                this.SaveSettingsControls(ref vm);
                // Secure boot is on only for generation 2 with the disable box unchecked. For
                // example, generation 1 always gives false whatever the checkbox says.
                vm.SecureBootEnabled = GenerationSetting.GetSelectedValue() is 2 && !chkSecureBootDisabled.Checked;

                // Unlike the summary, which shows the domain's display text, the real host name
                // uses the domain list's selected value.
                string hostname = string.Format("{0}.{1}", txtHostname.Text.Trim(), listDomains.SelectedValue);
                // The password comes from the session, where it was stored on leaving the first
                // step, not from the password control.
                string password = (string)Session["VdcCreateServerByTemplate.Password"];

                // Address ids of the chosen external IPs are parsed to integers for the service
                // call.
                var selectedIpAddresses = ipAddressesSelector.SelectedItems.Select(x => Utils.ParseInt(x.AddressId)).ToList();

                string[] privateIpAddresses = Utils.ParseDelimitedString(txtPrivateAddressesList.Text,
                    '\n', '\r', ' ', '\t');

                // A null email is passed when the user turned off the summary.
                string summaryEmail = chkSendSummary.Checked ? txtSummaryEmail.Text.Trim() : null;

                // Availability sets are sent only when SCVMM is enabled, and an empty array is
                // sent otherwise.
                IntResult result = ES.Services.VPS2016.CreateVirtualMachine(
                            PanelSecurity.PackageId,
                            ddlServer.SelectedValue,
                            hostname,
                            Template.FileTemplateName,
                            password,
                            summaryEmail,
                            Utils.ParseInt(txtCpu.Text),
                            Utils.ParseInt(txtRam.Text.Trim()),
                            Utils.ParseInt(txtHdd.Text.Trim()),
                            Utils.ParseInt(txtHddIOPSmin.Text.Trim()),
                            Utils.ParseInt(txtHddIOPSmax.Text.Trim()),
                            Utils.ParseInt(txtSnapshots.Text.Trim()),
                            chkDvdInstalled.Checked,
                            chkBootFromCd.Checked,
                            chkNumLock.Checked,
                            Utils.ParseInt(txtExternalAddressesNumber.Text.Trim()),
                            radioExternalRandom.Checked,
                            selectedIpAddresses.ToArray(),
                            Utils.ParseInt(txtPrivateAddressesNumber.Text.Trim()),
                            radioPrivateRandom.Checked,
                            privateIpAddresses,
                            vm,
                            IsScVmmEnabled ? availabilitySets.Value : new string[0],
                            Template.ScvmmTemplaetId);

                // On success, redirects to the new VM's general page, using the returned item id
                // and the current space.
                if (result.IsSuccess)
                    Response.Redirect(EditUrl("ItemID", result.Value.ToString(), "vps_general", "SpaceID=" + PanelSecurity.PackageId));
                else
                    messageBox.ShowMessage(result, "VPS_ERROR_CREATE", "VPS");
            }
            catch (Exception ex)
            {
                // Exceptions from gathering inputs or from the service call are shown in the
                // message box rather than escaping the page.
                messageBox.ShowErrorMessage("VPS_ERROR_CREATE", ex);
            }
        }

        private bool IsScVmmEnabled
        {
            get
            {
                // Asks the service only when the cached value is still null, then returns the
                // stored flag.
                return (_isScvmmEnabled ?? (_isScvmmEnabled = ES.Services.VPS2016.IsScVmmEnabled(PanelSecurity.PackageId))).Value;
            }
        }

        #region Wizard Events

        protected void wizard_SideBarButtonClick(object sender, WizardNavigationEventArgs e)
        {
            // Moving back through the sidebar skips validation. Moving forward validates the "Vps"
            // group and cancels navigation on failure.
            if (e.NextStepIndex < e.CurrentStepIndex)
                return;

            if (wizard.ActiveStepIndex == 0)
            {
                // Saves the password on leaving the first step, because the finish handler reads
                // it from session rather than from the control.
                Session["VdcCreateServerByTemplate.Password"] = password.Password;
            }

            Page.Validate("Vps");

            if (!Page.IsValid)
                e.Cancel = true;
        }

        protected void wizard_ActiveStepChanged(object sender, EventArgs e)
        {
            // Rebuilt on every step change so the summary reflects the latest entries whichever
            // way the user navigated.
            BindSummary();
        }

        protected void wizard_NextButtonClick(object sender, WizardNavigationEventArgs e)
        {
            if (!Page.IsValid)
                e.Cancel = true;

            if (wizard.ActiveStepIndex == 0)
            {
                // The same session key is written here as in the sidebar handler, so either way of
                // leaving the first step stores the password.
                Session["VdcCreateServerByTemplate.Password"] = password.Password;

                // The generation is changed only when the template supplies a non-empty value;
                // otherwise the current selection stays.
                if (!string.IsNullOrEmpty(Template?[VmTemplateParameterKey.Generation]?.Value))
                {
                    this.GenerationSetting.SetSelectedValue(int.Parse(Template?[VmTemplateParameterKey.Generation]?.Value));
                }

                // Every pass forward from the first step overwrites these fields from the
                // template, so edits made in later steps are replaced if the user goes back and
                // forward again.
                txtCpu.Text = Template?[VmTemplateParameterKey.Cpu].Value;
                txtHdd.Text = Template?[VmTemplateParameterKey.Hdd].Value;
                txtRam.Text = Template?[VmTemplateParameterKey.Ram].Value;
                // Missing IOPS values fall back to "0" and missing snapshots to "10". Each field
                // is editable only when the template's AllowUserControl is true.
                txtHddIOPSmin.Text = Template?[VmTemplateParameterKey.IopsMin].Value ?? "0";
                txtHddIOPSmin.Enabled = Template?[VmTemplateParameterKey.IopsMin].AllowUserControl ?? false;
                txtHddIOPSmax.Text = Template?[VmTemplateParameterKey.IopsMax].Value ?? "0";
                txtHddIOPSmax.Enabled = Template?[VmTemplateParameterKey.IopsMax].AllowUserControl ?? false;
                txtSnapshots.Text = Template?[VmTemplateParameterKey.Snapshots].Value ?? "10";
                txtSnapshots.Enabled = Template?[VmTemplateParameterKey.Snapshots].AllowUserControl ?? false;
                // A box is checked only when the value equals bool.TrueString exactly ("True");
                // this is an ordinal, case-sensitive comparison.
                chkDvdInstalled.Checked = Template?[VmTemplateParameterKey.DvdInstalled].Value == bool.TrueString;
                chkDvdInstalled.Enabled = Template?[VmTemplateParameterKey.DvdInstalled].AllowUserControl ?? false;
                chkBootFromCd.Checked = Template?[VmTemplateParameterKey.BootFromCd].Value == bool.TrueString;
                chkBootFromCd.Enabled = Template?[VmTemplateParameterKey.BootFromCd].AllowUserControl ?? false;
                chkNumLock.Checked = Template?[VmTemplateParameterKey.NumLockEnabled].Value == bool.TrueString;
                chkNumLock.Enabled = Template?[VmTemplateParameterKey.NumLockEnabled].AllowUserControl ?? false;
                chkSecureBootDisabled.Checked = Template?[VmTemplateParameterKey.SecureBootDisabled].Value == bool.TrueString;
                chkSecureBootDisabled.Enabled = Template?[VmTemplateParameterKey.SecureBootDisabled].AllowUserControl ?? false;
                // Dynamic memory settings are refreshed from the same cached template.
                DynamicMemorySetting.RefreshByTemplate(Template);
            }
        }

        #endregion
    }
}

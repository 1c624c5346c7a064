/*
 * Edits a single VM template, or creates one when no Id is in the request. On the first load the
 * control fills the host add-on and VPS service lists, then copies the saved template's fields
 * into the form. Template parameters are stored as strings keyed by VmTemplateParameterKey, and
 * most carry an AllowUserControl flag. The chosen service decides which template picker is shown,
 * SCVMM templates or file-based OS templates, and saving stores only the visible one. Two postback
 * handlers also keep the Generation-dependent secure boot row and the dynamic memory fields in
 * step with their controls.
 */
using System;
using TalleRex.EnterpriseServer;

using TalleRex.Portal.VPS2016;





namespace TalleRex.Portal.VPS2016
{
public partial class VmTemplatesEdit : TalleRexModuleBase
{
    protected void Page_Load(object sender, EventArgs e)
    {
        HideModuleHeader();

        if (!IsPostBack)
        {
            // Each label's "For" attribute points at the client-side id of its checkbox, so
            // clicking the label text toggles the box.
            lblAllowUserControlHddIopsMin.Attributes["For"] = chkAllowUserControlHddIopsMin.ClientID;
            lblAllowUserControlHddIopsMax.Attributes["For"] = chkAllowUserControlHddIopsMax.ClientID;
            lblAllowUserControlSnapshots.Attributes["For"] = chkAllowUserControlSnapshots.ClientID;
            lblAllowUserControlDvdInstalled.Attributes["For"] = chkAllowUserControlDvdInstalled.ClientID;
            lblAllowUserControlBootFromDvd.Attributes["For"] = chkAllowUserControlBootFromDvd.ClientID;
            lblAllowUserControlNumLock.Attributes["For"] = chkAllowUserControlNumLock.ClientID;
            lblAllowUserControlDisableSecureBoot.Attributes["For"] = chkAllowUserControlDisableSecureBoot.ClientID;
            lblAllowUserControlDynamicMemory.Attributes["For"] = chkAllowUserControlDynamicMemory.ClientID;
            lblAllowUserControlDynamicMemoryMin.Attributes["For"] = chkAllowUserControlDynamicMemoryMin.ClientID;
            lblAllowUserControlDynamicMemoryMax.Attributes["For"] = chkAllowUserControlDynamicMemoryMax.ClientID;
            lblAllowUserControlDynamicMemoryBuffer.Attributes["For"] = chkAllowUserControlDynamicMemoryBuffer.ClientID;
            lblAllowUserControlDynamicMemoryWeight.Attributes["For"] = chkAllowUserControlDynamicMemoryWeight.ClientID;

            // Both lists are bound before any saved values are selected, because SelectedValue can
            // only pick an item that already exists.
            ddlHostingAddon.DataSource = ES.Services.Packages.GetHostingAddons(1, false, false);
            ddlHostingAddon.DataValueField = "PlanId";
            ddlHostingAddon.DataTextField = "PlanName";
            ddlHostingAddon.DataBind();

            ddlService.DataSource = ES.Services.Servers.GetRawServicesByGroupName("VPS");
            ddlService.DataValueField = "ServiceID";
            ddlService.DataTextField = "ServiceName";
            ddlService.DataBind();

            // An Id of 0 means a new template, so there is nothing to load.
            if (Id > 0)
            {
                VmTemplate vmTemplate = ES.Services.VPS2016.GetVmTemplateById(Id);

                txtName.Text = vmTemplate.Name;
                ddlHostingAddon.SelectedValue = vmTemplate.HostingAddonId.ToString();
                ddlService.SelectedValue = vmTemplate.ServiceId.ToString();

                // This must run after the service is selected and before the two template lists
                // are set below, because it binds those lists for that service.
                OnServiceChanged();

                ddlFileTemplate.SelectedValue = vmTemplate.FileTemplateName;
                // Only the picker that OnServiceChanged left visible has been bound. The hidden
                // one may be empty, and its saved value is ignored when the template is saved.
                ddlScvmmTemplate.SelectedValue = vmTemplate.ScvmmTemplaetId;

                txtCores.Text = vmTemplate[VmTemplateParameterKey.CpuCores].Value;
                txtHdd.Text = vmTemplate[VmTemplateParameterKey.HddSize].Value;
                txtRam.Text = vmTemplate[VmTemplateParameterKey.RamSize].Value;
                ddlGeneration.SelectedValue = vmTemplate[VmTemplateParameterKey.Generation].Value;
                txtHddIopsMin.Text = vmTemplate[VmTemplateParameterKey.HddIopsMin].Value;
                chkAllowUserControlHddIopsMin.Checked = vmTemplate[VmTemplateParameterKey.HddIopsMin].AllowUserControl;
                txtHddIopsMax.Text = vmTemplate[VmTemplateParameterKey.HddIopsMax].Value;
                chkAllowUserControlHddIopsMax.Checked = vmTemplate[VmTemplateParameterKey.HddIopsMax].AllowUserControl;

                // snapshots
                txtSnapshots.Text = vmTemplate[VmTemplateParameterKey.Snapshots].Value;
                chkAllowUserControlSnapshots.Checked = vmTemplate[VmTemplateParameterKey.Snapshots].AllowUserControl;

                // dvd installed
                chkDvdInstalled.Checked = vmTemplate[VmTemplateParameterKey.DvdInstalled].Value == bool.TrueString;
                chkAllowUserControlDvdInstalled.Checked = vmTemplate[VmTemplateParameterKey.DvdInstalled].AllowUserControl;

                // boot from dvd
                chkBootFromDvd.Checked = vmTemplate[VmTemplateParameterKey.BootFromCd].Value == bool.TrueString;
                chkAllowUserControlBootFromDvd.Checked = vmTemplate[VmTemplateParameterKey.BootFromCd].AllowUserControl;

                // num lock
                chkNumLock.Checked = vmTemplate[VmTemplateParameterKey.NumLockEnabled].Value == bool.TrueString;
                chkAllowUserControlNumLock.Checked = vmTemplate[VmTemplateParameterKey.NumLockEnabled].AllowUserControl;

                chkDisableSecureBoot.Checked = vmTemplate[VmTemplateParameterKey.DisableSecureBoot].Value == bool.TrueString;
                chkAllowUserControlDisableSecureBoot.Checked = vmTemplate[VmTemplateParameterKey.DisableSecureBoot].AllowUserControl;
                
                chkDynamicMemory.Checked = vmTemplate[VmTemplateParameterKey.DynamicMemoryEnabled].Value == "True";
                chkAllowUserControlDynamicMemory.Checked = vmTemplate[VmTemplateParameterKey.DynamicMemoryEnabled].AllowUserControl;

                txtDynamicMemoryMin.Text = vmTemplate[VmTemplateParameterKey.DynamicMemoryMinimumBytes].Value;
                chkAllowUserControlDynamicMemoryMin.Checked = vmTemplate[VmTemplateParameterKey.DynamicMemoryMinimumBytes].AllowUserControl;

                txtDynamicMemoryMax.Text = vmTemplate[VmTemplateParameterKey.DynamicMemoryMaximumBytes].Value;
                chkAllowUserControlDynamicMemoryMax.Checked = vmTemplate[VmTemplateParameterKey.DynamicMemoryMaximumBytes].AllowUserControl;

                txtDynamicMemoryBuffer.Text = vmTemplate[VmTemplateParameterKey.DynamicMemoryPercentBuffer].Value;
                chkAllowUserControlDynamicMemoryBuffer.Checked = vmTemplate[VmTemplateParameterKey.DynamicMemoryPercentBuffer].AllowUserControl;

                txtDynamicMemoryWeight.Text = vmTemplate[VmTemplateParameterKey.DynamicMemoryWeight].Value;
                chkAllowUserControlDynamicMemoryWeight.Checked = vmTemplate[VmTemplateParameterKey.DynamicMemoryWeight].AllowUserControl;
            }
            else
            {
                // Delete is hidden because a template that has not been saved has nothing to
                // delete.
                btnDelete.Visible = false;
                // This runs even for a new template so that the picker row matches the first
                // service in the list.
                OnServiceChanged();
            }

            // Both helpers run on every first load, new or existing, so the visibility of the
            // secure boot row and the memory fields follows the loaded values.
            UpdateDisabledSecureBootVisible();
            RefershDynamicMemoryUi();
        }
    }

    public int Id
    {
        get
        {
            // A missing Id gives 0. A non-numeric Id makes int.Parse throw.
            if (Request["Id"] != null)
            {
                return int.Parse(Request["Id"]);
            }

            return 0;
        }
    }

    protected void btnUpdate_Click(object sender, EventArgs e)
    {
        // Validators decide first, and a failed check returns with the form unchanged.
        if (!Page.IsValid)
        {
            return;
        }

        try
        {
            // Id is 0 for a new template, so SetVmTemplate gets the same call for both create and
            // update. Only the template field whose row is visible is filled, and the other is
            // sent as null.
            VmTemplate vmTemplate = new VmTemplate
            {
                Id = Id,
                Name = txtName.Text,
                HostingAddonId = int.Parse(ddlHostingAddon.SelectedValue),
                ServiceId = int.Parse(ddlService.SelectedValue),
                ScvmmTemplaetId = rowScvmmTemplate.Visible ? ddlScvmmTemplate.SelectedValue : null,
                FileTemplateName = rowFileTemplate.Visible ? ddlFileTemplate.SelectedValue : null
            };

            // Running a value through int.Parse and back to a string normalises it, so " 007"
            // becomes "7". Non-numeric text throws here, and the catch below shows it without
            // saving anything.
            vmTemplate[VmTemplateParameterKey.CpuCores].Value = int.Parse(txtCores.Text).ToString();
            vmTemplate[VmTemplateParameterKey.HddSize].Value = int.Parse(txtHdd.Text).ToString();
            vmTemplate[VmTemplateParameterKey.RamSize].Value = int.Parse(txtRam.Text).ToString();
            vmTemplate[VmTemplateParameterKey.Generation].Value = ddlGeneration.SelectedValue;
            vmTemplate[VmTemplateParameterKey.HddIopsMin].Value = int.Parse(txtHddIopsMin.Text).ToString();
            vmTemplate[VmTemplateParameterKey.HddIopsMin].AllowUserControl = chkAllowUserControlHddIopsMin.Checked;
            vmTemplate[VmTemplateParameterKey.HddIopsMax].Value = int.Parse(txtHddIopsMax.Text).ToString();
            vmTemplate[VmTemplateParameterKey.HddIopsMax].AllowUserControl = chkAllowUserControlHddIopsMax.Checked;

            // snapshots
            vmTemplate[VmTemplateParameterKey.Snapshots].Value = int.Parse(txtSnapshots.Text).ToString();
            vmTemplate[VmTemplateParameterKey.Snapshots].AllowUserControl = chkAllowUserControlSnapshots.Checked;

            // dvd installed
            vmTemplate[VmTemplateParameterKey.DvdInstalled].Value = chkDvdInstalled.Checked.ToString();
            vmTemplate[VmTemplateParameterKey.DvdInstalled].AllowUserControl = chkAllowUserControlDvdInstalled.Checked;

            // boot from dvd
            vmTemplate[VmTemplateParameterKey.BootFromCd].Value = chkBootFromDvd.Checked.ToString();
            vmTemplate[VmTemplateParameterKey.BootFromCd].AllowUserControl = chkAllowUserControlBootFromDvd.Checked;

            vmTemplate[VmTemplateParameterKey.NumLockEnabled].Value = chkNumLock.Checked.ToString();
            vmTemplate[VmTemplateParameterKey.NumLockEnabled].AllowUserControl = chkAllowUserControlNumLock.Checked;

            // This is saved even when the Generation is not "2" and the row is hidden, in which
            // case the checkbox keeps its last state.
            vmTemplate[VmTemplateParameterKey.DisableSecureBoot].Value = chkDisableSecureBoot.Checked.ToString();
            vmTemplate[VmTemplateParameterKey.DisableSecureBoot].AllowUserControl = chkAllowUserControlDisableSecureBoot.Checked;

            vmTemplate[VmTemplateParameterKey.DynamicMemoryEnabled].Value = chkDynamicMemory.Checked.ToString();
            vmTemplate[VmTemplateParameterKey.DynamicMemoryEnabled].AllowUserControl = chkAllowUserControlDynamicMemory.Checked;

            vmTemplate[VmTemplateParameterKey.DynamicMemoryMinimumBytes].Value = int.Parse(txtDynamicMemoryMin.Text).ToString();
            vmTemplate[VmTemplateParameterKey.DynamicMemoryMinimumBytes].AllowUserControl = chkAllowUserControlDynamicMemoryMin.Checked;

            vmTemplate[VmTemplateParameterKey.DynamicMemoryMaximumBytes].Value = int.Parse(txtDynamicMemoryMax.Text).ToString();
            vmTemplate[VmTemplateParameterKey.DynamicMemoryMaximumBytes].AllowUserControl = chkAllowUserControlDynamicMemoryMax.Checked;

            vmTemplate[VmTemplateParameterKey.DynamicMemoryPercentBuffer].Value = int.Parse(txtDynamicMemoryBuffer.Text).ToString();
            vmTemplate[VmTemplateParameterKey.DynamicMemoryPercentBuffer].AllowUserControl = chkAllowUserControlDynamicMemoryBuffer.Checked;

            vmTemplate[VmTemplateParameterKey.DynamicMemoryWeight].Value = int.Parse(txtDynamicMemoryWeight.Text).ToString();
            vmTemplate[VmTemplateParameterKey.DynamicMemoryWeight].AllowUserControl = chkAllowUserControlDynamicMemoryWeight.Checked;

            // The service is called only after every field has been parsed, so a bad field never
            // leads to a partial save.
            ES.Services.VPS2016.SetVmTemplate(vmTemplate);

            // GoBack redirects, so it is reached only when the save did not throw.
            GoBack();
        }
        catch (Exception ex)
        {
            messageBox.ShowErrorMessage("REQUEST_COMPLETE", ex);
        }
    }

    protected void btnCancel_Click(object sender, EventArgs e)
    {
        GoBack();
    }

    private void GoBack()
    {
        // An empty control key goes back to the module's default view. Passing true ends the
        // response, so nothing after the redirect runs.
        Response.Redirect(EditUrl(null, null, ""), true);
    }

    protected void btnDelete_Click(object sender, EventArgs e)
    {
        try
        {
            // With no Id in the request this passes 0. The delete button is hidden in that case,
            // though.
            ES.Services.VPS2016.DeleteVmTemplate(Id);

            GoBack();
        }
        catch (Exception ex)
        {
            messageBox.ShowErrorMessage("REQUEST_COMPLETE", ex);
        }
    }

    protected void ddlService_OnSelectedIndexChanged(object sender, EventArgs e)
    {
        // Changing the service rebinds the template lists, so the previous template selection is
        // lost.
        OnServiceChanged();
    }

    private void OnServiceChanged()
    {
        string serviceIdStr = ddlService.SelectedValue;

        // With no service selected, both serviceInfo and providerName stay null.
        ServiceInfo serviceInfo = string.IsNullOrEmpty(serviceIdStr) ? null : ES.Services.Servers.GetServiceInfo(int.Parse(serviceIdStr));
        string providerName = serviceInfo != null ? ES.Services.Servers.GetProvider(serviceInfo.ProviderId).ProviderName : null;

        // Exactly one picker is shown: the SCVMM one when the provider is "HyperVSCVMM", and the
        // file one for any other known provider. When no service is selected, neither row is
        // shown.
        rowScvmmTemplate.Visible = providerName == "HyperVSCVMM";
        rowFileTemplate.Visible = providerName != null && providerName != "HyperVSCVMM";

        // If an SCVMM service has no templates, the form falls back to file templates. For
        // example, an SCVMM service whose template list comes back empty ends with the file row
        // visible and bound.
        if (rowScvmmTemplate.Visible && !BindScvmmTemplates())
        {
            rowScvmmTemplate.Visible = false;
            rowFileTemplate.Visible = true;
        }

        if (rowFileTemplate.Visible)
        {
            BindFileTemplates();
        }
    }

    public bool BindScvmmTemplates()
    {
        string serviceIdStr = ddlService.SelectedValue;
        // When no service is selected the list is emptied and false is returned.
        if (string.IsNullOrEmpty(serviceIdStr))
        {
            ddlScvmmTemplate.Items?.Clear();
            ddlScvmmTemplate.DataSource = null;
            ddlScvmmTemplate.DataBind();
            return false;
        }

        var templates = ES.Services.VPS2016.GetScVmmTemplatesByServiceId(int.Parse(serviceIdStr));
        // An empty or null result returns false and leaves the list as it was, which lets the
        // caller switch to file templates.
        if (templates == null || templates.Length == 0)
        {
            return false;
        }

        // Items are cleared before binding so the list does not keep entries from a previous
        // service.
        ddlScvmmTemplate.Items?.Clear();
        ddlScvmmTemplate.DataSource = templates;
        ddlScvmmTemplate.DataBind();

        return true;
    }

    public void BindFileTemplates()
    {
        string serviceIdStr = ddlService.SelectedValue;
        if (string.IsNullOrEmpty(serviceIdStr))
        {
            ddlFileTemplate.Items?.Clear();
            ddlFileTemplate.DataSource = null;
            ddlFileTemplate.DataBind();
            return;
        }

        ddlFileTemplate.Items?.Clear();
        // The list is filled with the OS templates of the selected service and replaces any
        // earlier items.
        ddlFileTemplate.DataSource = ES.Services.VPS2016.GetOperatingSystemTemplatesByServiceId(int.Parse(serviceIdStr));
        ddlFileTemplate.DataBind();
    }

    protected void ddlGeneration_OnSelectedIndexChanged(object sender, EventArgs e)
    {
        UpdateDisabledSecureBootVisible();
    }

    private void UpdateDisabledSecureBootVisible()
    {
        // The secure boot option appears only when Generation "2" is selected.
        rowcDisableSecureBoot.Visible = ddlGeneration.SelectedValue == "2";
    }

    protected void chkDynamicMemory_OnCheckedChanged(object sender, EventArgs e)
    {
        RefershDynamicMemoryUi();
    }

    private void RefershDynamicMemoryUi()
    {
        // One chained assignment shows or hides all four dynamic memory fields together, following
        // the checkbox. The fields are still saved even while they are hidden.
        divDynamicMemoryMax.Visible = divDynamicMemoryMin.Visible =
            divDynamicMemoryBuffer.Visible = divDynamicMemoryWeight.Visible = chkDynamicMemory.Checked;
    }
}
}

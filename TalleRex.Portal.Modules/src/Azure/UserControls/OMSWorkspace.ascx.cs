/*
 * Web user control for creating, updating or removing an Azure Log Analytics (OMS) workspace for
 * the organization given by PanelRequest.ItemID, through ES.Services.MicrosoftOnline calls.
 * BindOMSWorkspaceControls fills the resource group, workspace, location, SKU and event-log
 * controls, either from an existing workspace (identity fields locked, remove button shown) or as
 * a blank new-workspace form (event-log defaults from the user's AzurePolicy settings). The
 * create/update and remove handlers call the service, raise ShowResultMessage with the outcome and
 * rebind on success. _selectedWorkspace carries the chosen or just-saved workspace name into that
 * rebind within a single request.
 */
using System;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using TalleRex.Portal.ExchangeServer.UserControls;
using TalleRex.Providers.HostedSolution;
using TalleRex.Providers.MicrosoftOnlineServices.AzureRM;

namespace TalleRex.Portal.Azure.UserControls
{
    public partial class OMSWorkspace : UserControl
    {
        /// <summary>
        /// Set only when an existing workspace is bound; it stays empty on the new-workspace form.
        /// </summary>
        protected string WorkspaceLocation { get; set; } = "";
        /// <summary>
        /// Sentinel added to the resource group list; its empty LocationName gives it an empty
        /// Value, which the create handler reads as "use txtResourceGroupName".
        /// </summary>
        private const string CreateNewResourceGroup = "Create New Resource Group...";
        /// <summary>
        /// Sentinel added as the last workspace entry; selecting it binds the new-workspace form.
        /// </summary>
        protected const string CreateNewWorkspace = "Create New Workspace...";

        /// <summary>
        /// Name of the workspace to show on the next bind; empty means the first entry of the list.
        /// </summary>
        private string _selectedWorkspace = string.Empty;

        /// <summary>
        /// Event log names sent to the service and matched against WindowsEventLogs; their order
        /// matches the OMSWorkspacePolicy flag positions.
        /// </summary>
        private const string LogApplication = "Application";
        private const string LogSystem = "System";
        private const string LogTallerex = "TalleRex";
        private const string LogCynedexAutopilot = "CYNEDEX Autopilot";

        #region Events

        /// <summary>
        /// Raised once per create, update or remove attempt; a missing subscriber is tolerated by
        /// the null-conditional invokes.
        /// </summary>
        public event MessageEventHandler ShowResultMessage;

        protected void Page_Load(object sender, EventArgs e)
        {
            // Registered on every load, postbacks included.
            Page.ClientScript.RegisterClientScriptInclude("chosen", ResolveUrl("~/Scripts/chosen.jquery.min.js"));
        }

        protected void btCreateWorkspace_OnClick(object sender, EventArgs e)
        {
            // If the validators (location, retention range) fail, nothing is sent and no message
            // is raised.
            if (Page.IsValid)
            {
                try
                {
                    // Checked log names are collected in fixed order: Application, System,
                    // TalleRex, CYNEDEX Autopilot.
                    var wle = new System.Collections.Generic.List<string>();
                    if (chkApplication.Checked)
                        wle.Add(LogApplication);
                    if (chkSystem.Checked)
                        wle.Add(LogSystem);
                    if (chkTalleRex.Checked)
                        wle.Add(LogTallerex);
                    if (chkCYNEDEXAutopilot.Checked)
                        wle.Add(LogCynedexAutopilot);

                    // Dropdown values look like "location:lowercasedname", so Split(':')[1] turns
                    // "westeurope:myrg" into "myrg"; the sentinel's empty value falls back to the
                    // text box. Empty retention becomes 0, and non-numeric text throws into the
                    // catch below. The location comes from the hidden field, and the SKU is parsed
                    // by enum name.
                    var result = ES.Services.MicrosoftOnline.CreateOrUpdateAzureOMSWorkspace(
                        PanelRequest.ItemID,
                        !string.IsNullOrEmpty(dlResourceGroup.SelectedValue)
                            ? dlResourceGroup.SelectedValue.Split(':')[1]
                            : txtResourceGroupName.Text,
                        txtWorkspaceName.Text,
                        hdSelectedLocation.Value,
                        int.Parse(string.IsNullOrEmpty(txtDataRetention.Text) ? "0" : txtDataRetention.Text),
                        wle.ToArray(),
                        (SkuNameEnum) Enum.Parse(typeof(SkuNameEnum), ddlSku.SelectedValue)
                    );

                    // txtWorkspaceName is enabled only on the new-workspace form, so the message
                    // key tells create from update.
                    if (result.IsSuccess)
                    {
                        ShowResultMessage?.Invoke(this,
                            new MessageEventArgs
                            {
                                Message = txtWorkspaceName.Enabled
                                    ? "AZURE_CREATING_OMSWORKSPACE"
                                    : "AZURE_UPDATING_OMSWORKSPACE",
                                Type = MessageBoxType.Information
                            }
                        );
                        // Remembering the saved name makes the rebind select it and show it as an
                        // existing workspace with the remove button.
                        _selectedWorkspace = txtWorkspaceName.Text;
                        BindOMSWorkspaceControls();
                    }
                    else
                    {
                        // Only the first error code is reported.
                        var errorCode = Utils.ExtractMessageFromServerError(result.ErrorCodes.FirstOrDefault());
                        ShowResultMessage?.Invoke(this,
                            new MessageEventArgs
                            {
                                Message = txtWorkspaceName.Enabled
                                    ? "AZURE_CREATING_OMSWORKSPACE"
                                    : "AZURE_UPDATING_OMSWORKSPACE",
                                Type = MessageBoxType.Error,
                                Exception = new Exception(errorCode)
                            }
                        );
                    }
                }
                catch (Exception ex)
                {
                    // Parse failures and service exceptions are reported with the same
                    // create/update key.
                    ShowResultMessage?.Invoke(this,
                        new MessageEventArgs
                        {
                            Message = txtWorkspaceName.Enabled
                                ? "AZURE_CREATING_OMSWORKSPACE"
                                : "AZURE_UPDATING_OMSWORKSPACE",
                            Type = MessageBoxType.Error,
                            Exception = ex
                        }
                    );
                }
            }
        }

        /// <summary>
        /// Resets default names, rebuilds both lists with their sentinels, then binds the selected
        /// workspace's details or the new-workspace form. It is called after each successful save
        /// or removal and on workspace selection.
        /// </summary>
        public void BindOMSWorkspaceControls()
        {
            var organization = ES.Services.Organizations.GetOrganization(PanelRequest.ItemID);
            // Defaults for a new workspace; the workspace name is overwritten below when an
            // existing workspace is bound.
            txtResourceGroupName.Text = organization.OrganizationId + "LogAnalytics";
            txtWorkspaceName.Text = organization.OrganizationId + "OMSWorkspace";

            var resourceGroups = ES.Services.MicrosoftOnline.GetAzureResourceGroups(PanelRequest.ItemID).ToList();
            resourceGroups.Add(new AzureResourceGroup {Name = CreateNewResourceGroup, LocationName = ""});
            // Groups with a location get "location:lowercasedname", e.g. "eastus" and "MyRG" give
            // "eastus:myrg"; the sentinel gets "".
            var lstGroupsRes = resourceGroups.Select(rg => new ListItem
            {
                Value = string.IsNullOrEmpty(rg.LocationName)
                    ? ""
                    : rg.LocationName + ":" + rg.Name.ToLower(),
                Text = rg.Name
            }).ToList();
            dlResourceGroup.DataSource = lstGroupsRes;
            dlResourceGroup.DataBind();

            // A null result is treated as an empty list, leaving only the sentinel.
            var w = (ES.Services.MicrosoftOnline.GetAzureOMSWorkspaces(PanelRequest.ItemID)?.ToList() ??
                    new System.Collections.Generic.List<AzureOMSWorkspace>());
            w.Add(new AzureOMSWorkspace {Name = CreateNewWorkspace});
            fgWorkspaces.Visible = true;

            ddlWorkspaces.Items.Clear();
            ddlWorkspaces.DataSource = w.Select(w1 => new ListItem
            {
                Text = w1.Name,
                Value = w1.Name
            });
            ddlWorkspaces.DataBind();
            // Retention is reset to 30 here; an existing workspace overwrites it below, so 30
            // remains only when the sentinel is selected.
            if (!string.IsNullOrEmpty(_selectedWorkspace))
            {
                ddlWorkspaces.SelectedValue = _selectedWorkspace;
                txtDataRetention.Text = "30";
            }

            // With no selection this picks the first entry, which is the sentinel when no
            // workspaces exist. A name matching nothing yields null and the new-workspace form.
            var workspace = w.FirstOrDefault(w1 => string.IsNullOrEmpty(_selectedWorkspace) || w1.Name == _selectedWorkspace);

            if (workspace != null && workspace.Name != CreateNewWorkspace)
            {
                ddlSku.SelectedValue = workspace.SkuName;
                WorkspaceLocation = workspace.LocationName;
                // The location list holds only the workspace's own location, since it cannot be
                // changed.
                var lstLocations = new System.Collections.Generic.List<ListItem>
                {
                    new ListItem {Value = workspace.LocationName, Text = workspace.LocationDisplayname}
                };

                dlAzureLocation.Items.Clear();
                dlAzureLocation.DataSource = lstLocations;
                dlAzureLocation.DataBind();

                // Matching on ":" plus the lowercased group name finds the group whatever its
                // casing; no match sets null.
                dlResourceGroup.SelectedValue =
                    lstGroupsRes.FirstOrDefault(rg => rg.Value.EndsWith(":" + workspace.GroupName.ToLower()))?.Value;

                txtDataRetention.Text = workspace.RetentionInDays.ToString();
                txtWorkspaceName.Text = workspace.Name;
                dlAzureLocation.Enabled = false;
                btCreateWorkspace.Visible = true;
                btRemoveWorkspace.Visible = true;
                // Disabling txtWorkspaceName also switches the create handler's message key to
                // updating.
                dlResourceGroup.Enabled = false;
                txtWorkspaceName.Enabled = false;
                btCreateWorkspace.Text = "Update Workspace";

                // Each checkbox reflects whether that log is configured on the workspace.
                chkApplication.Checked = workspace.WindowsEventLogs.Any(log => log == LogApplication);
                chkSystem.Checked = workspace.WindowsEventLogs.Any(log => log == LogSystem);
                chkTalleRex.Checked = workspace.WindowsEventLogs.Any(log => log == LogTallerex);
                chkCYNEDEXAutopilot.Checked = workspace.WindowsEventLogs.Any(log => log == LogCynedexAutopilot);
            }
            else
            {
                // New-workspace event-log defaults come from the effective user's AzurePolicy
                // settings.
                var userId = PanelSecurity.EffectiveUserId;
                var settings = ES.Services.Users.GetUserSettings(userId, "AzurePolicy");
                // OMSWorkspacePolicy is a ';'-separated list of flags in the order
                // Application;System;TalleRex;CYNEDEX Autopilot, e.g. "1;0;1;0" checks Application
                // and TalleRex. A missing element counts as 0 (unchecked).
                chkApplication.Checked = settings.GetIntArrayElementOrZero("OMSWorkspacePolicy", ';', 0) == 1;
                chkSystem.Checked = settings.GetIntArrayElementOrZero("OMSWorkspacePolicy", ';', 1) == 1;
                chkTalleRex.Checked = settings.GetIntArrayElementOrZero("OMSWorkspacePolicy", ';', 2) == 1;
                chkCYNEDEXAutopilot.Checked = settings.GetIntArrayElementOrZero("OMSWorkspacePolicy", ';', 3) == 1;

                // Only locations offering the Microsoft.OperationalInsights "workspaces" resource
                // type are listed.
                var locations = ES.Services.MicrosoftOnline.GetAzureLocations(PanelRequest.ItemID,
                        "Microsoft.OperationalInsights",
                        "workspaces")
                    .Select(location => new ListItem
                    {
                        Value = location.Location,
                        Text = location.Displayname
                    });
                dlAzureLocation.Items.Clear();
                dlAzureLocation.DataSource = locations;
                dlAzureLocation.DataBind();

                // Identity fields are unlocked so a new group, location and name can be chosen.
                dlAzureLocation.Enabled = true;
                btCreateWorkspace.Visible = true;
                btRemoveWorkspace.Visible = false;
                dlResourceGroup.Enabled = true;
                txtWorkspaceName.Enabled = true;
                btCreateWorkspace.Text = "Create Workspace";
            }
        }

        protected void btRemoveWorkspace_OnClick(object sender, EventArgs e)
        {
            try
            {
                // Last() takes the name part of "location:name"; an empty value yields an empty
                // group name.
                var grpName = dlResourceGroup.SelectedValue.Split(':').Last();

                // The text box holds the bound workspace's name, locked while the remove button is
                // shown.
                var result = ES.Services.MicrosoftOnline.RemoveAzureOMSWorkspace(PanelRequest.ItemID,
                    grpName,
                    txtWorkspaceName.Text
                );

                if (result.IsSuccess)
                {
                    ShowResultMessage?.Invoke(this,
                        new MessageEventArgs
                        {
                            Message = "AZURE_REMOVING_OMSWORKSPACE",
                            Type = MessageBoxType.Information
                        }
                    );
                    BindOMSWorkspaceControls();
                }
                else
                {
                    // Unlike the create path, the error code is passed without
                    // ExtractMessageFromServerError.
                    ShowResultMessage?.Invoke(this,
                        new MessageEventArgs
                        {
                            Message = "AZURE_REMOVING_OMSWORKSPACE",
                            Type = MessageBoxType.Error,
                            Exception = new Exception(result.ErrorCodes.FirstOrDefault())
                        }
                    );
                }
            }
            catch (Exception ex)
            {
                ShowResultMessage?.Invoke(this,
                    new MessageEventArgs
                    {
                        Message = "AZURE_REMOVING_OMSWORKSPACE",
                        Type = MessageBoxType.Error,
                        Exception = ex
                    }
                );
            }
        }

        protected void ddlWorkspaces_OnSelectedIndexChanged(object sender, EventArgs e)
        {
            // The selection becomes the state for the rebind; picking the sentinel shows the
            // new-workspace form with retention 30.
            _selectedWorkspace = ddlWorkspaces.SelectedValue;
            BindOMSWorkspaceControls();
        }

        #endregion
    }
}

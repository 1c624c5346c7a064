/*
 * Builds a role-filtered drop-down of bulk device commands and runs the chosen one against the
 * devices ticked in a grid or in the posted form. A full request rebuilds the list. An async
 * postback copies a posted value into the drop-down and applies it. ApplyAction and the modal OK
 * button both hand off to FireExecuteAction. The parameterless DoAction override resolves the
 * device ids and dispatches to one per-command loop. It then turns the integer result into an
 * error message, or into a success message followed by a reload. Each loop returns 0 on success or
 * a negative code.
 */
namespace TalleRex.Portal
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;

    using TalleRex.EnterpriseServer;
    using TalleRex.Portal.Code.Framework;
    using TalleRex.Portal.Code.Helpers;
    using TalleRex.Portal.UserControls;
    using TalleRex.Portal.SkinControls;
    using TalleRex.Portal.ExchangeServer.UserControls;
    using TalleRex.WebPortal;

    using System.Web.Services.Protocols;
    using TalleRex.EnterpriseServer.Base.Common;


    public partial class DeviceActions : ActionListControlBase<DeviceActionTypes, int>
    {
        /// <summary>
        /// Resolved from the page on each access; Page_Load reads it twice to tell async postbacks
        /// apart from full requests.
        /// </summary>
        public ScriptManager PageScripManager => ScriptManager.GetCurrent(Page);

        /// <summary>
        /// Rebuilds the drop-down from scratch. A fixed "Actions" entry with value "0" comes first,
        /// and each command follows only if the current role has access to its "Devices" permission
        /// key. Item values are the enum's integer codes, so the posted selected value carries the
        /// DeviceActionTypes code.
        /// </summary>
        private void BindCommandDropDown()
        {
            // Clearing first keeps a rebind from duplicating entries.
            this.ddlDeviceCommands.Items.Clear();
            this.ddlDeviceCommands.Items.Add(new ListItem("Actions", "0"));

            // Commands are collected here and sorted by display text only when added to the
            // drop-down. For example, "Delete Device" lands before "Install Updates" whatever
            // order they were added in, while the placeholder is not sorted and stays on top.
            var options = new List<ListItem>();
            var repairSetting = PeerRoleHelper.GetRoleAccess("Devices", "repair_settings");
            // Read access is enough to see a command; nothing here tells Read apart from Full.
            if (repairSetting == RoleAccessType.Full || repairSetting == RoleAccessType.Read)
                options.Add(new ListItem("Repair Settings", ((int) DeviceActionTypes.RepairSettings).ToString()));


            var rebootMachines = PeerRoleHelper.GetRoleAccess("Devices", "reboot_machines");
            if (rebootMachines == RoleAccessType.Full || rebootMachines == RoleAccessType.Read)
                options.Add(new ListItem("Reboot Device", ((int)DeviceActionTypes.RebootDevice).ToString()));


            var deleteDevceSetting = PeerRoleHelper.GetRoleAccess("Devices", "delete_device");
            if (deleteDevceSetting == RoleAccessType.Full || deleteDevceSetting == RoleAccessType.Read)
                options.Add(new ListItem("Delete Device", ((int)DeviceActionTypes.DeleteDevice).ToString()));


            var installAppUpdates = PeerRoleHelper.GetRoleAccess("Devices", "install_win_updates");
            if (installAppUpdates == RoleAccessType.Full || installAppUpdates == RoleAccessType.Read)
                options.Add(new ListItem("Install Updates", ((int)DeviceActionTypes.InstallUpdates).ToString()));


            var updateAgent = PeerRoleHelper.GetRoleAccess("Devices", "update_agent");
            if (updateAgent == RoleAccessType.Full || updateAgent == RoleAccessType.Read)
                options.Add(new ListItem("Update Agent", ((int)DeviceActionTypes.UpdateAgent).ToString()));


            var unMapSetting = PeerRoleHelper.GetRoleAccess("Devices", "unmap");
            if (unMapSetting == RoleAccessType.Full || unMapSetting == RoleAccessType.Read)
                options.Add(new ListItem("Unmap Cloud Folders",  ((int) DeviceActionTypes.Unmap).ToString()));

            var reMapSetting = PeerRoleHelper.GetRoleAccess("Devices", "remap");
            if (reMapSetting == RoleAccessType.Full || reMapSetting == RoleAccessType.Read)
                options.Add(new ListItem("Remap Cloud Folders",  ((int) DeviceActionTypes.Remap).ToString()));

            var reInstallScConnect = PeerRoleHelper.GetRoleAccess("Devices", "reinstall_screenconnect");
            if (reInstallScConnect == RoleAccessType.Full || reInstallScConnect == RoleAccessType.Read)
                options.Add(new ListItem("Reinstall ScreenConnect Client",  ((int) DeviceActionTypes.ReinstallScreenConnectClient).ToString()));

            var sendLogs = PeerRoleHelper.GetRoleAccess("Devices", "send_logs");
            if (sendLogs == RoleAccessType.Full || sendLogs == RoleAccessType.Read)
                options.Add(new ListItem("Send Logs",  ((int) DeviceActionTypes.SendLogs).ToString()));

            // Set Location is offered to every user, with no role check.
            options.Add(new ListItem("Set Location", ((int)DeviceActionTypes.SetLocation).ToString()));

            var resetAipSettings = PeerRoleHelper.GetRoleAccess("Devices", "reset_aip_settings");
            if (resetAipSettings == RoleAccessType.Full || resetAipSettings == RoleAccessType.Read)
                options.Add(new ListItem("Reset AIP Settings", ((int) DeviceActionTypes.ResetAipSettings).ToString()));

            //Sorting the options list
            this.ddlDeviceCommands.Items.AddRange(options.OrderBy(o => o.Text).ToArray());
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // Runs first so both result panels start hidden on every request; later code has to
            // set Visible again to show one.
            HideModalPopupAllPanels();

            // The package context lookup runs only on non-async requests, and its return value is
            // not used here.
            if (!this.PageScripManager.IsInAsyncPostBack)
            {
                PackagesHelper.GetCachedPackageContext(PanelSecurity.PackageId);
            }

            if (this.PageScripManager.IsInAsyncPostBack)
            {
                // Looks for a posted field whose name contains both "ddlDeviceActions" and
                // "SelectedValue". The first match wins, and when there is none the async postback
                // applies no action.
                var ddlKey = this.Request.Form.AllKeys.FirstOrDefault(x => x.Contains("ddlDeviceActions") && x.Contains("SelectedValue"));

                if (!string.IsNullOrEmpty(ddlKey))
                {
                    // The posted value is copied into the drop-down before ApplyAction so the
                    // selection reflects it; the actions panel is then refreshed.
                    this.ddlDeviceCommands.SelectedValue = this.Request.Form[ddlKey];
                    this.ApplyAction();
                    this.tblActions.Update();
                }
            }
            else
            {
                // On every request that is not an async postback, the list is rebuilt against the
                // current role's access.
                this.BindCommandDropDown();
            }

            // Runs on every request, so GeneralUpdatePanel is always refreshed.
            this.InitControls();
        }

        private void InitControls()
        {
            GeneralUpdatePanel.Update();
        }

        /// <summary>
        /// These overrides expose the drop-down's value and items to the base class.
        /// </summary>
        protected override string SelectedValue => this.ddlDeviceCommands.SelectedValue;

        public override void ResetSelection()
        {
            this.ddlDeviceCommands.ClearSelection();
        }

        protected override ListItemCollection Items => this.ddlDeviceCommands.Items;

        /// <summary>
        /// Dispatches on the currently selected action; the result is 0 on success or a negative
        /// business code.
        /// </summary>
        protected override int DoAction(List<int> devicesIds)
        {
            return this.DoAction(this.SelectedAction, devicesIds);
        }

        /// <summary>
        /// Maps each action to its loop; an unmatched value, including the placeholder, returns 0
        /// without calling the service.
        /// </summary>
        protected int DoAction(DeviceActionTypes selectedAction, List<int> devicesIds)
        {
            switch (selectedAction)
            {
                case DeviceActionTypes.RebootDevice:
                    return this.RebootDevices(devicesIds);
                case DeviceActionTypes.RepairSettings:
                    return this.RepairSettingsDevices(devicesIds);
                case DeviceActionTypes.UpdateAgent:
                    return this.UpdateAgentDevices(devicesIds);
                case DeviceActionTypes.DeleteDevice:
                    return this.DeleteDevices(devicesIds);
                case DeviceActionTypes.InstallUpdates:
                    return this.InstallUpdatesDevices(devicesIds);
                case DeviceActionTypes.Remap:
                    return this.RemapDevices(devicesIds);
                case DeviceActionTypes.Unmap:
                    return this.UnmapDevices(devicesIds);
                case DeviceActionTypes.ReinstallScreenConnectClient:
                    return this.ReinstallScreenConnectClient(devicesIds);
                case DeviceActionTypes.SendLogs:
                    return this.SendLogs(devicesIds);
                case DeviceActionTypes.SetLocation:
                    return this.SetOrganizationLocation(devicesIds);
                case DeviceActionTypes.ResetAipSettings:
                    return this.ResetAipSettings(devicesIds);
                default:
                    return 0;
            }
        }

        /// <summary>
        /// A negative location id means nothing was chosen and skips every device. An id of 0
        /// clears the location by sending null, and any positive id is sent as is; for example, 0
        /// sends null and 12 sends 12. Always returns 0, and a service exception is not caught
        /// here, so it ends the loop and reaches the catch in DoAction().
        /// </summary>
        protected int SetOrganizationLocation(List<int> devicesIds)
        {
            if (this.locationSelector.LocationIdInt < 0)
            {
                return 0;
            }
            foreach (var devId in devicesIds)
            {
                ES.Services.WindowsAgent.UpdateDeviceOrgLocationById(devId, locationSelector.LocationIdInt == 0 ? (int?) null : locationSelector.LocationIdInt, true);
            }
            return 0;
        }

        /// <summary>
        /// Calls the service once per device and shows any exception under "REQUEST_COMPLETE"
        /// without stopping, so one failing device does not block the rest; always returns 0.
        /// </summary>
        private int ResetAipSettings(List<int> deviceIds)
        {
            foreach (var devId in deviceIds)
            {
                try
                {
                    ES.Services.WindowsAgent.ResetAipSettings(devId);
                }
                catch (Exception ex)
                {
                    HostModule.ShowErrorMessage("REQUEST_COMPLETE", ex);
                }
            }

            return 0;
        }

        /// <summary>
        /// Same per-device pattern as ResetAipSettings: errors are shown and the loop continues.
        /// </summary>
        private int ReinstallScreenConnectClient(List<int> deviceIds)
        {
            foreach (var devId in deviceIds)
            {
                try
                {
                    ES.Services.WindowsAgent.ReinstallScreenConnectClient(devId);
                }
                catch (Exception ex)
                {
                    HostModule.ShowErrorMessage("REQUEST_COMPLETE", ex);
                }
            }

            return 0;
        }

        /// <summary>
        /// Same per-device pattern: each failure is shown and the remaining devices are still
        /// processed.
        /// </summary>
        private int SendLogs(List<int> deviceIds)
        {
            foreach (var id in deviceIds)
            {
                try
                {
                    ES.Services.WindowsAgent.SendLogs(id);
                }
                catch (Exception ex)
                {
                    HostModule.ShowErrorMessage("REQUEST_COMPLETE", ex);
                }
            }

            return 0;
        }

        /// <summary>
        /// Stops at the first negative service result and returns it, leaving later devices
        /// untouched; exceptions are shown and the loop moves on. Example: for ids [5, 7, 9] where
        /// device 7 returns -3, the method returns -3 and device 9 is never sent the command.
        /// </summary>
        private int UpdateAgentDevices(List<int> deviceIds)
        {
            foreach (var devId in deviceIds)
            {
                try
                {
                    var result = ES.Services.WindowsAgent.UpdateAgent(devId);
                    if (result < 0)
                        return result;
                }
                catch (Exception ex)
                {
                    HostModule.ShowErrorMessage("ERROR_DEVICES_UPDATEAGENT", ex);
                }
            }

            return 0;
        }

        /// <summary>
        /// Only a SoapException is caught: it ends the loop and becomes a business error code
        /// through BusinessErrorCodes.GetCode. Any other exception propagates to the catch in
        /// DoAction().
        /// </summary>
        private int UnmapDevices(List<int> deviceIds)
        {
            foreach (var devId in deviceIds)
            {
                try
                {
                    ES.Services.WindowsAgent.UnmapDrives(devId);
                }
                catch (SoapException ex)
                {
                    return BusinessErrorCodes.GetCode(ex);
                }
            }
            return 0;
        }

        /// <summary>
        /// Same contract as UnmapDevices: the first SoapException stops the loop and returns its
        /// business code.
        /// </summary>
        private int RemapDevices(List<int> deviceIds)
        {
            foreach (var devId in deviceIds)
            {
                try
                {
                    ES.Services.WindowsAgent.RemapDrives(devId);
                }
                catch (SoapException ex)
                {
                    return BusinessErrorCodes.GetCode(ex);
                }
            }
            return 0;
        }

        /// <summary>
        /// Same early-stop contract as UpdateAgentDevices: the first negative result is returned
        /// and exceptions are shown.
        /// </summary>
        private int DeleteDevices(List<int> deviceIds)
        {
            foreach (var devId in deviceIds)
            {
                try
                {
                    var result = ES.Services.WindowsAgent.SendDeleteDeviceCommand(devId);
                    if (result < 0)
                        return result;
                }
                catch (Exception ex)
                {
                    HostModule.ShowErrorMessage("ERROR_DEVICES_DELETE", ex);
                }
            }

            return 0;
        }
        
        /// <summary>
        /// Same early-stop contract as UpdateAgentDevices.
        /// </summary>
        private int InstallUpdatesDevices(List<int> deviceIds)
        {
            foreach (var devId in deviceIds)
            {
                try
                {
                    var result = ES.Services.WindowsAgent.InstallUpdates(devId);
                    if (result < 0)
                        return result;
                }
                catch (Exception ex)
                {
                    HostModule.ShowErrorMessage("ERROR_DEVICES_INSTALLUPDATES", ex);
                }
            }

            return 0;
        }

        /// <summary>
        /// Same early-stop contract as UpdateAgentDevices.
        /// </summary>
        private int RebootDevices(List<int> deviceIds)
        {
            foreach (var devId in deviceIds)
            {
                try
                {
                    var result = ES.Services.WindowsAgent.RebootDevice(devId);
                    if (result < 0)
                        return result;
                }
                catch (Exception ex)
                {
                    HostModule.ShowErrorMessage("ERROR_REBOOT_DEVICES", ex);
                }
            }

            return 0;
        }

        /// <summary>
        /// Same early-stop contract as UpdateAgentDevices.
        /// </summary>
        private int RepairSettingsDevices(List<int> deviceIds)
        {
            foreach (var devId in deviceIds)
            {
                try
                {
                    var result = ES.Services.WindowsAgent.RepairSettings(devId);
                    if (result < 0)
                        return result;
                }
                catch (Exception ex)
                {
                    HostModule.ShowErrorMessage("ERROR_REBOOT_DEVICES", ex);
                }
            }

            return 0;
        }

        /// <summary>
        /// Re-reads the selection on every access, from the grid when one is set and from the
        /// posted form otherwise; returns null when CheckboxesName is blank.
        /// </summary>
        public List<int> DeviceIds
        {
            get
            {
                List<int> devices = null;
                if (!string.IsNullOrWhiteSpace(this.CheckboxesName))
                    devices = GridView == null ? Utils.GetCheckboxValuesFromRequestCollection<int>(this.Request.Form, CheckboxesName, StorageFieldName) : Utils.GetCheckboxValuesFromGrid<int>(GridView, CheckboxesName);
                return devices;
            }
        }

        /// <summary>
        /// The default enum value means nothing was chosen and is ignored, and a null or empty
        /// selection shows a warning. A negative result is shown as a result message. Success
        /// stores a session flag keyed by Message, shows the success message and reloads the
        /// current URL.
        /// </summary>
        protected override void DoAction()
        {
            if (this.SelectedAction == default(DeviceActionTypes))
                return;
            // DeviceIds rebuilds its list each time it is read, so the same selection is parsed up
            // to three times here.
            if (this.DeviceIds != null && this.DeviceIds.Count > 0)
            {
                try
                {
                    var result = this.DoAction(this.DeviceIds);

                    if (result < 0)
                    {
                        HostModule.ShowResultMessage(result);
                        return;
                    }

                    this.Session[Message] = true;
                    HostModule.ShowSuccessMessage(Message);
                    this.Response.Redirect(this.Request.RawUrl);
                }
                catch (Exception ex)
                {
                    HostModule.ShowErrorMessage(Message, ex);
                }
                // Reached after a caught exception, since the negative-result and success paths
                // leave the method earlier.
                if (GridView != null) GridView.DataBind();
            }
            else
            {
                HostModule.ShowWarningMessage(Message);
            }
        }

        public string GetString(string resx)
        {
            return GetLocalResourceObject(resx).ToString();
        }
		
        /// <summary>
        /// Applies the selected action the same way an async drop-down postback does.
        /// </summary>
        protected void btnApply_Click(object sender, EventArgs e)
        {
            this.ApplyAction();
        }

        private void HideModalPopupAllPanels()
        {
            this.AssignResultsPanel.Visible = false;
            this.FolderResultsPanel.Visible = false;
        }

        /// <summary>
        /// Finds the panel's first child whose direct base type is SimpleMessageBox; First throws
        /// if there is none. It then shows the warning when no device is selected and hides the
        /// message otherwise.
        /// </summary>
        private void WarningMessage(Panel panel)
        {
            var messageBox = panel.Controls.Cast<Control>().ToList().First(x => x.GetType().BaseType == typeof(SimpleMessageBox)) as SimpleMessageBox;
            if (!DeviceIds.Any())
            {
                messageBox.ShowWarningMessage(Message);
                return;
            }
            messageBox.HideMessage();
        }

        /// <summary>
        /// Only the listed actions fire immediately; SetLocation and the placeholder fall through
        /// and do nothing here.
        /// </summary>
        private void ApplyAction()
        {
            DeviceActionTypes action = this.SelectedAction;

            switch (action)
            {
                case DeviceActionTypes.RepairSettings:
                case DeviceActionTypes.RebootDevice:
                case DeviceActionTypes.DeleteDevice:
                case DeviceActionTypes.InstallUpdates:
                case DeviceActionTypes.UpdateAgent:
                case DeviceActionTypes.Unmap:
                case DeviceActionTypes.Remap:
                case DeviceActionTypes.ReinstallScreenConnectClient:
                case DeviceActionTypes.SendLogs:
                case DeviceActionTypes.ResetAipSettings:
                    this.FireExecuteAction();
                    break;

            }
        }

        /// <summary>
        /// Fires whatever action is currently selected, without the filter that ApplyAction uses.
        /// </summary>
        protected void btnModalOk_Click(object sender, EventArgs e)
        {
            this.FireExecuteAction();
        }

        /// <summary>
        /// Cancelling only clears the drop-down selection.
        /// </summary>
        protected void btnModalCancel_OnClick(object sender, EventArgs e)
        {
            ResetSelection();
        }
    }
}

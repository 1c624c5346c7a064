/*
 * Manages users found on an organization's remote Active Directory devices: one tab per device, a
 * paged grid of that device's users, and commands to detach users, create portal users from them,
 * or map them to existing accounts. The device list, the selected device and the per-device
 * settings are cached in fields, so each is fetched at most once per request. Binding happens on
 * the first load, and again in PreRender after a grid page change. The detach, add and save
 * commands end with Rebind when they succeed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI.WebControls;
using TalleRex.EnterpriseServer;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.Providers.HostedSolution;
using TalleRex.Portal.ExchangeServer.UserControls;

namespace TalleRex.Portal.ExchangeServer
{
    public partial class DevicesRemoteUsers : TalleRexModuleBase
    {
        #region Nested Types
        /// <summary>
        /// The values double as the item values in BindCommandDropDown and are matched in
        /// btnApply_Click; the extra item "0" is the unselected placeholder.
        /// </summary>
        private enum Command
        {
            Detach = 1,
            AddNew = 2
        }
        #endregion

        /// <summary>
        /// Memoizes settings per device Guid, so GetDeviceStatus and GetDeviceStatusTitle for the
        /// same device make one service call per request. A null answer is cached as well.
        /// </summary>
        private OrganizationDeviceSettings GetOrganizationDeviceSettings(DeviceInfo device)
        {
            if (!_settingsCache.ContainsKey(device.Guid))
            {
                _settingsCache.Add(device.Guid, ES.Services.WindowsAgent.GetOrganizationDeviceSettingsByDeviceGuid(device.Guid));
            }
            return _settingsCache[device.Guid];
        }

        /// <summary>
        /// 0 means not yet resolved, -1 means the organization has no remote devices, and any other
        /// value is a device ID.
        /// </summary>
        private int _selectedDevice;
        public int SelectedDeviceId
        {
            get
            {
                // Resolving has side effects: with no devices, the empty label is shown and the
                // tabs are hidden. Otherwise the device named by the request's DeviceId wins if it
                // is listed, else the first device; for example, with devices 5 and 8, DeviceId 8
                // gives 8 and DeviceId 3 gives 5.
                if (_selectedDevice == 0)
                {
                    if (!DevicesCached.Any())
                    {
                        lblEmptyDevices.Visible = true;
                        divTabs.Visible = divTabContent.Visible = false;
                        _selectedDevice = -1;
                    }
                    else
                    {
                        _selectedDevice = DevicesCached.FirstOrDefault(d => d.ID == PanelRequest.DeviceIdInt)?.ID ?? DevicesCached.First().ID;
                    }
                }

                return _selectedDevice;
            }
        }

        private DeviceInfo[] _devicesCached;
        private DeviceInfo[] DevicesCached
        {
            get
            {
                if (_devicesCached == null)
                {
                    // Requests one page of size int.MaxValue to get every device, then keeps only
                    // remote-AD devices that are not deleted.
                    _devicesCached = ES.Services.WindowsAgent.GetDevicesPaged(PanelRequest.ItemID, null, null, null, 0, int.MaxValue, false)
                        .Items.Where(d => d.IsRemoteAd && !d.Deleted).ToArray();
                }

                return _devicesCached;
            }
        }

        private Dictionary<Guid, OrganizationDeviceSettings> _settingsCache = new Dictionary<Guid, OrganizationDeviceSettings>();

        public string GetDeviceStatus(DeviceInfo device)
        {
            var helper = new Code.Helpers.DeviceInfoHelper();
            var orgDeviceSettings = GetOrganizationDeviceSettings(device);
            return helper.GetOnlineStatus(orgDeviceSettings, device.LastHeartbeat);
        }
        public string GetDeviceStatusTitle(DeviceInfo device)
        {
            var helper = new Code.Helpers.DeviceInfoHelper();
            var orgDeviceSettings = GetOrganizationDeviceSettings(device);
            return helper.GetOnlineStatusTooltip(orgDeviceSettings, device.LastHeartbeat);
        }


        /// <summary>
        /// RemoteImport receives this control and the resolved device on every request, postbacks
        /// included.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            RemoteImport.MainPage = this;
            if (!IsPostBack)
            {
                Rebind();
            }

            RemoteImport.SelectedDevice = SelectedDeviceId;
        }

        /// <summary>
        /// Paging only sets GridPageChanged while events run; rebinding here, after all the events,
        /// shows the new page.
        /// </summary>
        protected void Page_PreRender(object sender, EventArgs e)
        {
            if (GridPageChanged)
                Rebind();
        }

        /// <summary>
        /// Order matters: the data source's deviceId parameter must be set before
        /// gvRemoteUsers.DataBind, so the grid selects users of the resolved device. The method
        /// returns without binding anything when there are no devices.
        /// </summary>
        public void Rebind()
        {
            if (SelectedDeviceId == -1)
                return;

            deviceTabsRepeater.DataSource = DevicesCached;
            deviceTabsRepeater.DataBind();
            odsRemoteUsers.SelectParameters["deviceId"].DefaultValue = SelectedDeviceId.ToString();
            gvRemoteUsers.DataBind();
            BindCommandDropDown();
            BindDirection();
        }

        /// <summary>
        /// Runs from the grid's DataBound event, so each row's account selector is refilled, with
        /// mailboxes included, after every grid binding.
        /// </summary>
        private void RebindMappedAccountSelector()
        {
            for (int i = 0; i < gvRemoteUsers.Rows.Count; i++)
            {
                OrganizationUserSelectorField selector = (OrganizationUserSelectorField)gvRemoteUsers.Rows[i].FindControl("MappedAccountSelector");

                selector.IncludeMailboxes = true;
                selector.BindAccounts();
            }
        }

        /// <summary>
        /// Clear keeps repeated Rebind calls from duplicating items.
        /// </summary>
        private void BindCommandDropDown()
        {
            ddlDeviceCommands.Items.Clear();
            ddlDeviceCommands.Items.Add(new ListItem("Commands", "0"));
            ddlDeviceCommands.Items.Add(new ListItem("Detach", ((int)Command.Detach).ToString()));
            ddlDeviceCommands.Items.Add(new ListItem("Add New", ((int)Command.AddNew).ToString()));
        }

        /// <summary>
        /// Falls back to ToCRM when no general settings come back, and reads the shared resource
        /// "Text." plus the enum name, for example Text.ToCRM. The link opens the organization's
        /// general settings page.
        /// </summary>
        private void BindDirection()
        {
            var orgSettings = ES.Services.Organizations.GetOrganizationGeneralSettings(PanelRequest.ItemID);

            lnkSyncDirection.Text =
                            GetSharedLocalizedString("Text." + (orgSettings?.AdSyncDirection ?? Providers.Base.HostedSolution.ADSyncDirection.ToCRM).ToString());

            lnkSyncDirection.NavigateUrl = EditUrl("SpaceID", PanelSecurity.PackageId.ToString(),
                            "organization_settings_general_settings",
                            $"ItemID={PanelRequest.ItemID.ToString()}");
        }

        /// <summary>
        /// Marks a data source exception as handled after reporting it, so the page renders with
        /// ErrorOccurred set instead of failing.
        /// </summary>
        protected void odsDevices_OnSelected(object sender, ObjectDataSourceStatusEventArgs e)
        {
            if (e.Exception != null)
            {
                ProcessException(e.Exception);
                ErrorOccurred = true;
                e.ExceptionHandled = true;
            }
        }

        /// <summary>
        /// An unparsable value falls back to 10 rows per page.
        /// </summary>
        protected void ddlItemsPerPage_SelectedIndexChanged(object sender, EventArgs e)
        {
            gvRemoteUsers.PageSize = Utils.ParseInt(ddlItemsPerPage.SelectedValue, 10);
            Rebind();
        }

        /// <summary>
        /// The placeholder "0" goes to the default branch and only shows a warning.
        /// </summary>
        protected void btnApply_Click(object sender, EventArgs e)
        {
            switch (int.Parse(ddlDeviceCommands.SelectedValue))
            {
                case ((int)Command.AddNew):
                    AddNewSelected();
                    break;
                case ((int)Command.Detach):
                    DetachSelected();
                    break;
                default:
                    ShowWarningMessage("COMMAND_NOT_SELECTED");
                    break;
            }
        }
        /// <summary>
        /// Creates no users itself. It sets hdnShowCreateNewModel to True and fills the domain and
        /// service-level lists; btnAddNew_OnClick does the creation.
        /// </summary>
        protected void AddNewSelected()
        {
            var selectedItems = GetSelectedItems(gvRemoteUsers);
            if (selectedItems.Length == 0)
            {
                ShowWarningMessage("SELECTION_LIST_EMPTY");
                return;
            }

            hdnShowCreateNewModel.Value = bool.TrueString;
            ddlDomains.DataSource = ES.Services.Organizations.GetOrganizationDomains(PanelRequest.ItemID);
            ddlDomains.DataTextField = "DomainName";
            ddlDomains.DataValueField = "DomainName";
            ddlDomains.DataBind();

            BindServiceLevels();
        }

        /// <summary>
        /// Guard that makes BindServiceLevels bind at most once per request.
        /// </summary>
        private bool _slBinded;
        private void BindServiceLevels()
        {
            if (_slBinded)
                return;

            _slBinded = true;
            
            var userPackage = PackagesHelper.GetCachedPackageContext(PanelSecurity.PackageId);
            // The service-level row appears only when the package has a Service Levels group, and
            // it lists only the levels that pass the quota check against the organization's
            // statistics.
            if (userPackage.Groups.ContainsKey("Service Levels"))
            {
                var items = new List<ServiceLevel>();
                var orgStats = PackagesHelper.GetCachedOrgStatistics(PanelRequest.ItemID);
                foreach (ServiceLevel level in ES.Services.Organizations.GetSupportServiceLevels())
                {
                    if (OrganizationsHelper.CheckServiceLevelQuota(level, orgStats.ServiceLevels))
                    {
                        items.Add(level);
                    }
                }

                ddlServiceLevels.DataSource = items;
                ddlServiceLevels.DataTextField = "LevelName";
                ddlServiceLevels.DataValueField = "LevelId";
                ddlServiceLevels.DataBind();

                // The placeholder "0" is inserted after DataBind so binding does not remove it,
                // and it is selected so no real level is chosen by default.
                ddlServiceLevels.Items.Insert(0, new ListItem("<Select Service Level>", "0"));
                ddlServiceLevels.Items.FindByValue("0").Selected = true;

                // The validator is on only when the service reports that a service level is
                // required.
                reqServiceLevels.Enabled = ES.Services.Organizations.CheckIsServiceLevelRequired(PanelRequest.ItemID);
                rowServiceLevel.Visible = true;
            }
            else
            {
                rowServiceLevel.Visible = false;
            }
        }
        /// <summary>
        /// Checks in order: at least one row is selected, a domain is chosen and, when the row is
        /// shown and required, a real level is picked. The level sent is 0 when the row is hidden
        /// or the value is empty; the placeholder "0" also parses to 0.
        /// </summary>
        public void btnAddNew_OnClick(object sender, EventArgs eventArgs)
        {
            var selectedItems = GetSelectedItems(gvRemoteUsers);
            if (selectedItems.Length == 0)
            {
                ShowWarningMessage("SELECTION_LIST_EMPTY");
                return;
            }
            if (string.IsNullOrEmpty(ddlDomains.SelectedValue))
            {
                ShowWarningMessage(GetLocalizedString("DomainIsRequired.Text"));
                return;
            }

            if (rowServiceLevel.Visible && reqServiceLevels.Enabled)
            {
                if (string.IsNullOrEmpty(ddlServiceLevels.SelectedValue) || ddlServiceLevels.SelectedValue == "0")
                {
                    ShowWarningMessage(GetLocalizedString("ServiceLevelIsRequired.Text"));
                    return;
                }
            }

            try
            {
                ES.Services.WindowsAgent.AddNewRemoteUsers(SelectedDeviceId, selectedItems, ddlDomains.SelectedValue, (rowServiceLevel.Visible && !String.IsNullOrEmpty(ddlServiceLevels.SelectedValue)) ? Int32.Parse(ddlServiceLevels.SelectedValue) : 0);
                Rebind();
            }
            catch (Exception ex)
            {
                ShowErrorMessage("REQUEST_COMPLETE", ex);
            }
        }

        /// <summary>
        /// Detaches every checked user of the selected device in one call; an empty selection only
        /// shows a warning.
        /// </summary>
        protected void DetachSelected()
        {
            var selectedItems = GetSelectedItems(gvRemoteUsers);

            if (selectedItems.Length == 0)
            {
                ShowWarningMessage("SELECTION_LIST_EMPTY");
                return;
            }

            try
            {
                ES.Services.WindowsAgent.DetachRemoteAdUsers(SelectedDeviceId, selectedItems);
                messageBox.ShowSuccessMessage("DEVICES_REMOTE_USERS_DETACHED");
                Rebind();
            }
            catch (Exception ex)
            {
                ShowErrorMessage("DEVICES_REMOTE_USERS_DETACHED", ex);
            }
        }

        /// <summary>
        /// Only the DetachItem command is handled; a non-numeric argument becomes user id 0.
        /// </summary>
        protected void gvRemoteUsers_OnRowCommand(object sender, GridViewCommandEventArgs e)
        {
            int id = Utils.ParseInt(e.CommandArgument.ToString(), 0);
            switch (e.CommandName)
            {
                case "DetachItem":
                    DetachItem(id);
                    break;
            }
        }

        public void DetachItem(int userId)
        {
            try
            {
                ES.Services.WindowsAgent.DetachRemoteAdUsers(SelectedDeviceId, new[] { userId });
                messageBox.ShowSuccessMessage("DEVICES_REMOTE_USERS_DETACHED");
                Rebind();
            }
            catch (Exception ex)
            {
                messageBox.ShowErrorMessage("DEVICES_REMOTE_USERS_DETACHED", ex);
            }
        }

        /// <summary>
        /// DataKeys[i] lines up with Rows[i], so each checked box maps to its user id. Only rows on
        /// the current grid page are seen.
        /// </summary>
        private int[] GetSelectedItems(GridView gv)
        {
            List<int> items = new List<int>();
            for (int i = 0; i < gv.Rows.Count; i++)
            {
                CheckBox chk = (CheckBox)gv.Rows[i].FindControl("chkSelect");
                if (chk.Checked)
                    items.Add((int)gv.DataKeys[i].Value);
            }
            return items.ToArray();
        }

        /// <summary>
        /// Links back to this page with DeviceId set, which SelectedDeviceId then uses to pick the
        /// tab.
        /// </summary>
        public string GetRemoteDeviceUrl(object deviceId)
        {
            return EditUrl("SpaceID", PanelSecurity.PackageId.ToString(),
                    "devices_remote_users",
                    $"DeviceId={deviceId}", $"ItemID={PanelRequest.ItemID.ToString()}");
        }

        public string GetUserUrl(object accountId)
        {
            return EditUrl("SpaceID", PanelSecurity.PackageId.ToString(),
                "edit_user",
                $"AccountID={accountId}",
                $"ItemID={PanelRequest.ItemID.ToString()}",
                "Context=User");
        }
        public string GetNewUserUrl(object id)
        {
            return EditUrl("SpaceID", PanelSecurity.PackageId.ToString(),
                "create_user",
                $"RemoteAdUserId={id}",
                $"ItemID={PanelRequest.ItemID.ToString()}",
                "Context=User");
        }
        public string GetString(string resx)
        {
            return GetLocalResourceObject(resx).ToString();
        }

        /// <summary>
        /// For each row, compares the stored mapping with the selector. No selection on a mapped
        /// user (id &gt; 0) unmaps it, and a different account remaps it; for example, a user
        /// mapped to 12 with 12 selected is left alone, and with 15 selected is mapped to 15. The
        /// first failure stops the loop, leaving earlier rows changed, and skips both the success
        /// message and Rebind.
        /// </summary>
        protected void btnSave_OnClick(object sender, EventArgs e)
        {
            for (int i = 0; i < gvRemoteUsers.Rows.Count; i++)
            {
                GridViewRow row = gvRemoteUsers.Rows[i];

                int id = (int)gvRemoteUsers.DataKeys[i].Value;
                try
                {
                    var user = ES.Services.WindowsAgent.GetRemoteAdUser(SelectedDeviceId, id);
                    if (user == null)
                        throw new Exception("Can not find the user");

                    OrganizationUser selectedAccount = ((OrganizationUserSelectorField)row.FindControl("MappedAccountSelector")).SelectedAccount;

                    if (selectedAccount == null && user.MappedAccountId > 0)
                        ES.Services.WindowsAgent.UnmapRemoteAdUsers(SelectedDeviceId, id);

                    if (selectedAccount != null && user.MappedAccountId != selectedAccount.AccountId)
                        ES.Services.WindowsAgent.MapRemoteAdUsers(SelectedDeviceId, id, selectedAccount.AccountId);
                }
                catch (Exception ex)
                {
                    messageBox.ShowErrorMessage(string.Format("Mapping failed for user ID = {0} and device ID = {1}", id, SelectedDeviceId), ex);
                    return;
                }
            }

            messageBox.ShowSuccessMessage("DEVICES_REMOTE_USERS_SAVED");

            Rebind();
        }

        /// <summary>
        /// Per-request flag, set by paging and read in Page_PreRender.
        /// </summary>
        private bool GridPageChanged { get; set; }

        protected void gvRemoteUsers_OnPageIndexChanged(object sender, EventArgs e)
        {
            GridPageChanged = true;
        }

        protected void gvRemoteUsers_OnDataBound(object sender, EventArgs e)
        {
            RebindMappedAccountSelector();
        }

    }
}

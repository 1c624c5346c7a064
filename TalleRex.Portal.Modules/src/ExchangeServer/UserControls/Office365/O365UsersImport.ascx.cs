/*
 * Lets a user pick Office 365 (Azure AD) users for an organization and start a server-side task
 * that imports them. The page reads the organization's O365 settings on every request. It binds
 * the user grid only when a postback carries the "import_users_from_aad" event argument. The
 * stored AADUsersImportPending flag decides whether the import button is enabled and the cancel
 * button is shown. hdUpdateError holds "error" only for the request in which validation failed.
 * The ImportFinished event reports each import outcome to the hosting page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI.WebControls;
using TalleRex.Portal.UserControls;
using TalleRex.Providers.HostedSolution;
using TalleRex.WebPortal.Models;

namespace TalleRex.Portal.ExchangeServer.UserControls.Office365
{
    public partial class O365UsersImport : TalleRexControlBase
    {
        public event MessageEventHandler ImportFinished;

        protected void Page_Load(object sender, EventArgs e)
        {
            locationPanel.Visible = locationSelector.IsLocationAllowed;
            ServiceLevelo365Row.Visible = serviceLevelSelector.IsServiceLevelRequired;

            var settings = ES.Services.Organizations.GetOrganizationO365Settings(PanelRequest.ItemID);
            // Without a tenant id, both import buttons are hidden and the grid is never bound.
            if (settings != null && settings.TenantId.HasValue)
            {
                if (Request["__EVENTARGUMENT"] == "import_users_from_aad")
                {
                    var users = ES.Services.MicrosoftOnline.GetO365UsersForImport(PanelRequest.ItemID);
                    gvO365UsersImport.DataSource = users;
                    gvO365UsersImport.DataBind();

                    locationSelector.BindLocations();
                    serviceLevelSelector.BindServiceLevels();
                }
                // The pending flag is read again on every load, so the buttons follow the stored
                // setting and not the view state.
                SetImportAADUsersButtons(settings);
            }
            else
            {
                btImportFromAAD.Visible = false;
                btCancelImportFromAADPending.Visible = false;
            }

            // The error marker is cleared on each load. Only btnModalImportUsers_Click can set it
            // back to "error", and only for the same request.
            hdUpdateError.Value = "";
        }

        private void SetImportAADUsersButtons(OrganizationO365Settings settings)
        {
            btImportFromAAD.Enabled = !settings.AADUsersImportPending;
            btImportFromAAD.ToolTip = settings.AADUsersImportPending ? "Import process Pending" : "";
            btCancelImportFromAADPending.Visible = settings.AADUsersImportPending;
        }

        protected void btnModalImportUsers_Click(object sender, EventArgs e)
        {
            if (!Page.IsValid)
            {
                hdUpdateError.Value = "error";
                return;
            }

            hdUpdateError.Value = "";

            // Only checked rows are sent, built from the grid as it was bound when the dialog
            // opened.
            var selectedAccounts = GetGridViewAccounts(SelectedState.Selected);

            if (!selectedAccounts.Any())
            {
                ImportFinished?.Invoke(this, new MessageEventArgs {Message = "No one User was selected.", Type = MessageBoxType.Warning});
                return;
            }

            var taskId = ES.Services.MicrosoftOnline.RunImportAADUsersTask(PanelRequest.ItemID, selectedAccounts.ToArray(),
                locationSelector.LocationIdInt,
                serviceLevelSelector.ServiceLevelIdInt, PanelSecurity.SelectedUser);

            // The settings are re-read after the task starts, so that both branches update the
            // buttons from the stored pending flag.
            var settings = ES.Services.Organizations.GetOrganizationO365Settings(PanelRequest.ItemID);
            // A negative task id is an error code. It is turned into a message through the shared
            // "TalleRex" localized strings.
            if (taskId >= 0)
            {
                SetImportAADUsersButtons(settings);
                ImportFinished?.Invoke(this, new MessageEventArgs {Message = "MOS_IMPORT_O365_USERS_TASK", Type = MessageBoxType.Information});
            }
            else
            {
                string localizedString = PortalUtils.GetSharedLocalizedString("TalleRex", taskId, out var _);
                ImportFinished?.Invoke(this, new MessageEventArgs {Message = localizedString, Type = MessageBoxType.Error});

                SetImportAADUsersButtons(settings);
            }
        }

        /// <summary>
        /// Builds accounts only from rows whose chkSelect checkbox exists and is visible. Each
        /// account takes its UPN from the row's first data key, and its display name and country
        /// from the row's controls.
        /// </summary>
        private List<ExchangeAccount> GetGridViewAccounts(SelectedState state)
        {
            var accounts = new List<ExchangeAccount>();
            for (int i = 0; i < gvO365UsersImport.Rows.Count; i++)
            {
                GridViewRow row = gvO365UsersImport.Rows[i];

                var userCheckBox = (CheckBox)row.FindControl("chkSelect");

                if (userCheckBox != null && userCheckBox.Visible)
                {
                    var account = new ExchangeAccount();
                    account.UserPrincipalName = (string)gvO365UsersImport.DataKeys[i][0];
                    account.DisplayName = ((Literal)row.FindControl("litDisplayName")).Text;
                    account.Country = ((HiddenField) row.FindControl("hdnCountry")).Value;

                    // The && checks bind before the || checks. Selected keeps checked rows,
                    // Unselected keeps unchecked rows, and All keeps every eligible row.
                    if (state == SelectedState.All || state == SelectedState.Selected && userCheckBox.Checked || state == SelectedState.Unselected && !userCheckBox.Checked)
                        accounts.Add(account);
                }
            }

            return accounts;
        }

        /// <summary>
        /// Returns false only when the address text begins with "External emails:"; empty or null
        /// input gives true.
        /// </summary>
        protected bool AbleForCheck(string alternateEmailAddress)
        {
            return string.IsNullOrEmpty(alternateEmailAddress) || !alternateEmailAddress.StartsWith("External emails:");
        }

        /// <summary>
        /// Returns the address wrapped as a suffix, for example "External emails: x" becomes "
        /// (External emails: x)". Any other input gives an empty string.
        /// </summary>
        protected string ExternalAddresses(string alternateEmailAddress)
        {
            string ret = "";
            if (!string.IsNullOrEmpty(alternateEmailAddress))
                if (alternateEmailAddress.StartsWith("External emails:"))
                    ret = " (" + alternateEmailAddress + ")";

            return ret;
        }

        /// <summary>
        /// Clears the stored pending flag and saves the settings. This re-enables the import button
        /// and hides this cancel button.
        /// </summary>
        protected void btCancelImportFromAADPending_OnClick(object sender, EventArgs e)
        {
            var settings = ES.Services.Organizations.GetOrganizationO365Settings(PanelRequest.ItemID);
            settings.AADUsersImportPending = false;
            ES.Services.Organizations.UpdateOrganizationO365Settings(PanelRequest.ItemID, settings);

            SetImportAADUsersButtons(settings);
        }
    }
}

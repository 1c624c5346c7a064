/*
 * Renders the organization's user list page, shows user, service-level and Office 365 offer quota
 * statistics, and sends row and toolbar commands to other edit pages. Page_Load loads the cached
 * package context and support service levels, decides which optional features and actions are
 * visible, and, on a first load only, turns Session flags and pending Office 365 batch settings
 * into banner messages. Control events run next, and Page_PreRender then fills the quota viewers,
 * so the statistics are bound after any handler. Some handlers store values in Session before
 * redirecting. Later loads read those values back into filters or banners and clear them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI.WebControls;
using TalleRex.EnterpriseServer;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.Portal.Code.Helpers;
using TalleRex.Portal.SkinControls;
using TalleRex.Providers.HostedSolution;
using TalleRex.Providers.MicrosoftOnlineServices.Office365;
using IconsHelper = TalleRex.Portal.Code.Helpers.IconsHelper;

namespace TalleRex.Portal.HostedSolution
{
    public class OrganizationUsers : TalleRexModuleBase
    {
        /// <summary>
        /// Support service levels used to fill the status filter; it is set in Page_Load and set
        /// again by the stats binders, always from the cached SupportServiceLevels.
        /// </summary>
        ServiceLevel[] ServiceLevels;
        public bool ShowSubscribeNumber { get; set; }
        public bool ShowServiceLevels { get; set; }
        /// <summary>
        /// Package context for the current space, set in Page_Load; it holds the quota and resource
        /// group lookups that decide which columns, actions and quota rows appear.
        /// </summary>
        private PackageContext cntx;
        private IconsHelper _iconsHelper;

        protected EnableAsyncTasksSupport asyncTasks;
        protected UserControls.SimpleMessageBox messageBox;
        protected CynedexDataTable UsersDataTable;
        protected Localize locTitle;
        protected BootstrapDropDownList FilterColumn;
        protected ExchangeServer.UserControls.Office365.O365UsersImport ImporO365Users1;
        protected ExchangeServer.UserControls.ExchangeImport ExchangeImport1;
        protected ExchangeServer.UserControls.LocationSelector OrganizationLocationId;
        protected UserActions UsersAction;
        protected BootstrapDropDownList UserStatus;
        protected SimpleButton btnCancelPendingState;
        protected Localize locQuota;
        protected QuotaViewer usersQuota;
        protected System.Web.UI.HtmlControls.HtmlGenericControl o365UsersQuotaRow;
        protected Localize loco365UsersQuota;
        protected QuotaViewer o365UsersQuota;
        protected Repeater dlServiceLevelQuotas;
        protected Repeater repO365Offers;
        protected Label test;

        protected void Page_Load(object sender, EventArgs e)
        {
            messageBox.HideMessage();

            // Page_Load must load this before the other steps, because later steps and handlers
            // such as UsersEmailLabel_Load read cntx without a null check.
            cntx = PackagesHelper.GetCachedPackageContext(PanelSecurity.PackageId);
            _iconsHelper = new IconsHelper(this);

            BindServiceLevels();

            // The subscriber number is shown by default and hidden only when the consumer quota
            // exists and its allocated value is not 1; if the quota is missing, the number stays
            // visible.
            ShowSubscribeNumber = true;

            if (cntx.Quotas.ContainsKey("Exchange2007.IsConsumer")
                && cntx.Quotas["Exchange2007.IsConsumer"].QuotaAllocatedValue != 1)
            {
                ShowSubscribeNumber = false;
            }

            ShowServiceLevels = cntx.Groups.ContainsKey("Service Levels");

            var isO365Aviable = cntx.Groups.ContainsKey("MicrosoftOnlineServices");
            var isO365SettingsSetUp = MosHelper.IsO365SettingsSetUp(PanelRequest.ItemID);
            // The import action is shown only when the space has the Office 365 group and the
            // organization's Office 365 settings are set up. First throws if the template has no
            // action with this ID.
            UsersDataTable.Template.Actions.First(x => x.ID == "importO365Users").Visible = isO365Aviable && isO365SettingsSetUp;

            // Banners are built only on a first load, so a postback does not show the same notices
            // again.
            if (IsPostBack == false)
            {
                //Pending State For Banner
                var settings = ES.Services.Organizations.GetOrganizationO365Settings(PanelRequest.ItemID);
                if (settings.BatchAssignOrChangeLicensesPending)
                    messageBox.ShowWarningMessage("MOS_CHANE_O365_LICENSES_TASK");

                if (settings.BatchSyncUsersWithO365Pending)
                    messageBox.ShowWarningMessage("MOS_SYNC_USERS_WITH_O365_TASK");

                // Each Session flag is cleared before its message is shown, so the notice appears
                // once. ShowResultMessage sets these flags and then redirects, which makes the
                // next request a fresh load that reaches this block.
                if (Session["CREATE_ORGANIZATION_USER_SUCCESS_MESSAGE"] != null)
                {
                    Session["CREATE_ORGANIZATION_USER_SUCCESS_MESSAGE"] = null;
                    messageBox.ShowSuccessMessage("ORGANIZATION_CREATE_USER");
                }

                if (Session["SCHEDULER_MESSAGE"] != null)
                {
                    Session["SCHEDULER_MESSAGE"] = null;
                    messageBox.ShowSuccessMessage("SCHEDULER_MESSAGE");
                }

                if (Session["ACTIONS_MESSAGE"] != null)
                {
                    Session["ACTIONS_MESSAGE"] = null;
                    messageBox.ShowSuccessMessage("ACTIONS_MESSAGE");
                }

                if (Session["ORGANIZATION_EXCHANGE_IMPORT"] != null)
                {
                    Session["ORGANIZATION_EXCHANGE_IMPORT"] = null;
                    messageBox.ShowSuccessMessage("ORGANIZATION_EXCHANGE_IMPORT");
                }

                if (Session["MOS_IMPORT_O365_USERS_TASK"] != null)
                {
                    Session["MOS_IMPORT_O365_USERS_TASK"] = null;
                    messageBox.ShowSuccessMessage("MOS_IMPORT_O365_USERS_TASK");
                }
            }
        }

        protected void Page_PreRender(object sender, EventArgs e)
        {
            // Binding in PreRender lets the quotas reflect changes made by click or command
            // handlers that run after Page_Load.
            BindStats();
        }

        private void BindServiceLevels()
        {
            ServiceLevels = SupportServiceLevels;
        }

        private void BindStats()
        {
            // get organization statistics
            OrganizationStatistics stats = PackagesHelper.GetCachedOrgStatistics(PanelRequest.ItemID);

            // users
            usersQuota.QuotaUsedValue = stats.CreatedUsersCurrentOrganization;
            // Other organizations' usage is the package-wide total minus this organization's
            // count. For example, with 30 users created in the package and 12 here, 12 show as
            // used and 18 as used by others.
            usersQuota.QuotaUsedOthersValue = stats.CreatedUsers - stats.CreatedUsersCurrentOrganization;
            usersQuota.QuotaValue = stats.AllocatedUsers;

            // An allocation of -1 means unlimited, so no available figure is set. With 50
            // allocated and 30 created, 20 are shown as available.
            if (stats.AllocatedUsers != -1) //if not unlimited
            {
                usersQuota.QuotaAvailable = stats.AllocatedUsers - stats.CreatedUsers;
            }

            // cntx is null-checked here because this runs from PreRender and from ReBind.
            if (cntx != null && cntx.Groups.ContainsKey("Service Levels"))
            {
                BindServiceLevelsStats(stats);
            }

            if (cntx != null && cntx.Groups.ContainsKey("MicrosoftOnlineServices"))
            {

                // The Office 365 quota row becomes visible only inside this branch, and it follows
                // the same used, others and available arithmetic as the users quota.
                o365UsersQuotaRow.Visible = true;
                o365UsersQuota.QuotaUsedValue = stats.O365UsersCurrentOrganization;
                o365UsersQuota.QuotaUsedOthersValue = stats.O365Users - stats.O365UsersCurrentOrganization;
                o365UsersQuota.QuotaValue = stats.AllocatedO365Users;

                if (stats.AllocatedO365Users != -1) //if not unlimited
                {
                    o365UsersQuota.QuotaAvailable = stats.AllocatedO365Users - stats.O365Users;
                }

                BindO365OffersStats(stats);
            }
        }

        private void BindO365OffersStats(OrganizationStatistics stats)
        {
            ServiceLevels = SupportServiceLevels;

            var dsLevels = new List<O365OfferQuotaValueInfo>();

            // Only offers with a positive allocation are listed. Each entry shows package-level
            // usage with no split for other organizations: 10 allocated and 6 used gives 4
            // available.
            foreach (var level in stats.O365Offers.Where(x => x.QuotaAllocatedValue > 0))
            {
                dsLevels.Add(new O365OfferQuotaValueInfo()
                {
                    QuotaName = level.QuotaName,
                    QuotaDescription = level.QuotaDescription + " in this Organization:",
                    QuotaTypeId = level.QuotaTypeId,
                    QuotaValue = level.QuotaAllocatedValue,
                    QuotaUsedValue = level.QuotaUsedValue,
                    QuotaAvailable = level.QuotaAllocatedValue - level.QuotaUsedValue
                });
            }

            repO365Offers.DataSource = dsLevels;
            repO365Offers.DataBind();
        }

        private ServiceLevel[] _supportServiceLevels;
        /// <summary>
        /// Fetches the support service levels from the server once per control instance and caches
        /// them in _supportServiceLevels, so the repeated assignments to ServiceLevels do not make
        /// repeated service calls.
        /// </summary>
        private ServiceLevel[] SupportServiceLevels => _supportServiceLevels ?? (_supportServiceLevels = ES.Services.Organizations.GetSupportServiceLevels());

        private void BindServiceLevelsStats(OrganizationStatistics stats)
        {
            ServiceLevels = SupportServiceLevels;

            var dsLevels = new List<ServiceLevelQuotaValueInfo>();

            foreach (var level in stats.ServiceLevels)
            {
                // Levels with a zero allocation are skipped. For the rest, usage is split by
                // organization: 10 allocated, 7 used in total and 4 in this organization gives 4
                // used, 3 used by others and 3 available.
                if (level.QuotaAllocatedValue != 0)
                {
                    dsLevels.Add(new ServiceLevelQuotaValueInfo()
                    {
                        QuotaName = level.QuotaName,
                        QuotaDescription = level.QuotaDescription + " in this Organization:",
                        QuotaTypeId = level.QuotaTypeId,
                        QuotaValue = level.QuotaAllocatedValue,
                        QuotaUsedValue = level.QuotaUsedValueCurrentOrganization,
                        QuotaUsedOthersValue = level.QuotaUsedValue - level.QuotaUsedValueCurrentOrganization,
                        QuotaAvailable = level.QuotaAllocatedValue - level.QuotaUsedValue
                    });
                }
            }

            dlServiceLevelQuotas.DataSource = dsLevels;
            dlServiceLevelQuotas.DataBind();
        }

        protected void btnCreateUser_Click(object sender, EventArgs e)
        {
            // The create page gets ItemID as its key and the space ID as an extra parameter; the
            // export redirect below reverses the two.
            Response.Redirect(EditUrl("ItemID", PanelRequest.ItemID.ToString(),
                "create_user", "SpaceID=" + PanelSecurity.PackageId));
        }

        protected void btnExportUsers_Click(object sender, EventArgs e)
        {
            Response.Redirect(EditUrl("SpaceID", PanelSecurity.PackageId.ToString(),
                "users_report", "ItemID=" + PanelRequest.ItemID.ToString()));
        }

        protected void odsAccountsPaged_Selected(object sender,
            ObjectDataSourceStatusEventArgs e)
        {
            // Setting ExceptionHandled stops the ObjectDataSource from rethrowing, so a failed
            // user query shows an error banner while the page still renders.
            if (e.Exception != null)
            {
                messageBox.ShowErrorMessage("ORGANZATION_GET_USERS", e.Exception);
                e.ExceptionHandled = true;
            }
        }

        protected void gvUsers_RowCommand(object sender, CommandEventArgs e)
        {
            // The command handlers are independent ifs keyed on CommandName. Each one that matches
            // ends in a redirect, except when a delete is blocked or the UC flags select no page.
            if (e.CommandName == "MoveItem")
            {
                int accountId = Utils.ParseInt(e.CommandArgument.ToString(), 0);
                Response.Redirect(EditUrl("SpaceID", PanelSecurity.PackageId.ToString(),
                    "organization_user_move",
                    "AccountID=" + accountId.ToString(),
                    "ItemID=" + PanelRequest.ItemID.ToString()));
            }

            if (e.CommandName == "DeleteItem")
            {
                // A delete argument must hold at least three comma-separated integers in this
                // order: account ID, user status filter and location ID.
                string[] args = e.CommandArgument.ToString().Split(new string[] {","},
                    StringSplitOptions.RemoveEmptyEntries);
                int accountId = (int)Convert.ChangeType(args[0], typeof(int));
                int userStatus = (int)Convert.ChangeType(args[1], typeof(int));
                int organizationLocationId = (int)Convert.ChangeType(args[2], typeof(int));
                var account = ES.Services.ExchangeServer.GetAccount(PanelRequest.ItemID, accountId);
                // Accounts that are exporting a mailbox or that use the migrate-only license state
                // cannot be deleted. The handler shows a warning and rebinds the stats instead of
                // redirecting.
                if (account.AccountStatus == ExchangeAccountStatus.ExportingMailbox ||
                    account.AccountStatus == ExchangeAccountStatus.CreatedExMigrateOnlyLicense)
                {
                    messageBox.ShowWarningMessage("MAILBOX_EXPORTING_DELETE_LOCKED");
                    ReBind();
                }
                else
                {
                    // The current filter values are kept in Session for UserStatus_OnLoad and
                    // OrganizationLocationId_OnLoad, which restore the selections on a later load
                    // and then remove the keys.
                    Session["userStatus"] = userStatus;
                    Session["organizationLocationId"] = organizationLocationId;
                    Response.Redirect(EditUrl("SpaceID", PanelSecurity.PackageId.ToString(),
                        "organization_user_delete",
                        "AccountID=" + accountId.ToString(),
                        "ItemID=" + PanelRequest.ItemID.ToString()));
                }
            }

            if (e.CommandName == "OpenMailProperties")
            {
                int accountId = Utils.ParseInt(e.CommandArgument.ToString(), 0);

                Response.Redirect(EditUrl("SpaceID", PanelSecurity.PackageId.ToString(),
                    "mailbox_settings",
                    "AccountID=" + accountId.ToString(),
                    "ItemID=" + PanelRequest.ItemID.ToString()));
            }

            if (e.CommandName == "OpenUserO365")
            {
                // The command argument is used as the full redirect target, unchanged.
                Response.Redirect(e.CommandArgument.ToString());
            }

            if (e.CommandName == "OpenBlackBerryProperties")
            {
                int accountId = Utils.ParseInt(e.CommandArgument.ToString(), 0);

                Response.Redirect(EditUrl("SpaceID", PanelSecurity.PackageId.ToString(),
                    "edit_blackberry_user",
                    "AccountID=" + accountId.ToString(),
                    "ItemID=" + PanelRequest.ItemID.ToString()));
            }

            // CRM properties open the same mailbox settings page as OpenMailProperties.
            if (e.CommandName == "OpenCRMProperties")
            {
                int accountId = Utils.ParseInt(e.CommandArgument.ToString(), 0);

                Response.Redirect(EditUrl("SpaceID", PanelSecurity.PackageId.ToString(),
                    "mailbox_settings",
                    "AccountID=" + accountId.ToString(),
                    "ItemID=" + PanelRequest.ItemID.ToString()));
            }

            // OpenUCProperties - by id
            if (e.CommandName == "OpenUCProperties")
            {
                // The argument has the form "id|flagA|flagB", where flags are compared to the
                // exact string "True". The first flag selects the OCS page and the second the Lync
                // page. If neither is "True", nothing happens.
                string[] args = e.CommandArgument.ToString().Split('|');
                int accountId = Utils.ParseInt(args[0], 0);

                if (args[1] == "True")
                {
                    Response.Redirect(EditUrl("SpaceID", PanelSecurity.PackageId.ToString(),
                    "edit_ocs_user",
                    "AccountID=" + accountId.ToString(),
                    "ItemID=" + PanelRequest.ItemID.ToString()));
                }
                else if (args[2] == "True")
                {
                    Response.Redirect(EditUrl("SpaceID", PanelSecurity.PackageId.ToString(),
                    "edit_lync_user",
                    "AccountID=" + accountId.ToString(),
                    "ItemID=" + PanelRequest.ItemID.ToString()));
                }
            }
        }

        private void ReBind()
        {
            BindStats();
        }

        protected void UsersEmailLabel_Load(object sender, EventArgs e)
        {
            // The label text depends on whether service levels are enabled, and the same text is
            // copied to the PrimaryEmailAddress column header so the two match. First throws if
            // that column is missing.
            string text = cntx.Groups.ContainsKey("Service Levels") ? GetLocalizedString("gvUsersEmailLevels.Text") : GetLocalizedString("gvUsersEmail.Text");

            ((Label) sender).Text = text;

            UsersDataTable.Template.Columns.First(x => x.PropertyName == "PrimaryEmailAddress").DisplayName = text;
        }

        protected void ExchangeImport1_OnImportFinished(object sender, ExchangeServer.UserControls.MessageEventArgs e)
        {
            ShowResultMessage(e);
        }

        private void ShowResultMessage(ExchangeServer.UserControls.MessageEventArgs e)
        {
            // Any earlier banner is cleared first, so only this result shows.
            messageBox.HideMessage();
            switch (e.Type)
            {
                case MessageBoxType.Error:
                    messageBox.ShowErrorMessage(e.Message, e.Exception);
                    break;

                case MessageBoxType.Warning:
                    messageBox.ShowWarningMessage(e.Message);
                    break;

                case MessageBoxType.Information:
                    // Success is not shown directly. The message key is stored as a Session flag
                    // and the page reloads at the same URL, where Page_Load shows it only if the
                    // key is one it checks.
                    Session[e.Message] = true;
                    Response.Redirect(Request.RawUrl);
                    break;
            }
        }

        protected void ImporO365Users1_OnImportFinished(object sender, ExchangeServer.UserControls.MessageEventArgs e)
        {
            ShowResultMessage(e);
        }

        protected void UserStatus_OnLoad(object sender, EventArgs e)
        {
            var dropDown = ((BootstrapDropDownList)sender);

            // License filter entries are added only when the organization's Office 365 settings
            // are set up. Each value is prefixed "userLicense:" so it can be told apart from
            // status and service-level values.
            if (MosHelper.IsO365SettingsSetUp(PanelRequest.ItemID))
            {
                try
                {
                    var userLicenses = ES.Services.MicrosoftOnline.GetUserO365Licenses(PanelRequest.ItemID, 0, false, false);
                    if (userLicenses != null)
                    {
                        foreach (var lic in userLicenses)
                        {
                            var item = new ListItem();
                            item.Text = "Users with assigned " + lic.Name;
                            item.Value = "userLicense:" + lic.Name;
                            // The value check prevents duplicate license entries when the list
                            // already holds them from an earlier load.
                            if (dropDown.Items.FindByValue("userLicense:" + lic.Name) == null)
                            {
                                dropDown.Items.Add(item);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A failure to read licenses is only logged as a warning, so the filter still
                    // gets its service-level entries.
                    ES.Services.AuditLog.WriteWarning("ORGANIZATION", "GET_LICENSE_STATISTICS", "", "Cannot get users license list. Message: " + ex.Message);
                }
            }
            // Service-level entries use values of the form "SL-<id>", e.g. "SL-3". They are added
            // only when no item already matches that pattern, so the set is added once. This needs
            // ServiceLevels to have been filled by Page_Load.
            if (!dropDown.Items.Cast<ListItem>().Any(item => System.Text.RegularExpressions.Regex.IsMatch(item.Value, @"^SL-(?<serviceLevelId>\d+)$")))
            {
                dropDown.Items.AddRange(ServiceLevels.Select(serviceLevel => new ListItem(serviceLevel.LevelName, $"SL-{serviceLevel.LevelId}")).ToArray());
            }

            if (Session["userStatus"] != null)
            {
                // The saved status is restored only if an item with that exact value exists. The
                // Session key is removed either way, so the restore happens once.
                var item = dropDown.Items.FindByValue(Session["userStatus"].ToString());
                if (item != null)
                    dropDown.SelectedIndex = dropDown.Items.IndexOf(item);
                Session.Remove("userStatus");
            }
        }

        protected void OrganizationLocationId_OnLoad(object sender, EventArgs e)
        {
            var dropDown = ((ExchangeServer.UserControls.LocationSelector)sender);

            if (Session["organizationLocationId"] != null)
            {
                // The location saved before a delete redirect is restored once and then cleared.
                dropDown.SelectedValue = Session["organizationLocationId"].ToString();
                Session.Remove("organizationLocationId");
            }
        }

        protected void UsersAction_OnActionFinished(object sender, ExchangeServer.UserControls.MessageEventArgs e)
        {
            if (e.Type == MessageBoxType.Error)
            {
                ShowErrorMessage(e.Message);
            }
            else if (e.Type == MessageBoxType.Warning)
            {
                ShowWarningMessage(e.Message);
            }
            else if (e.Type == default(MessageBoxType))
            {
                ShowSuccessMessage(e.Message);
            }
        }

        protected void btnCancelPendingState_Click(object sender, EventArgs e)
        {
            var settings = ES.Services.Organizations.GetOrganizationO365Settings(PanelRequest.ItemID);

            // Both pending flags are cleared together and written back, which removes the pending
            // banners on later loads and hides the cancel button.
            settings.BatchAssignOrChangeLicensesPending = false;
            settings.BatchSyncUsersWithO365Pending = false;

            ES.Services.Organizations.UpdateOrganizationO365Settings(PanelRequest.ItemID, settings);
        }

        protected bool IsExistsPendingState()
        {
            var settings = ES.Services.Organizations.GetOrganizationO365Settings(PanelRequest.ItemID);

            // Returns true while either batch license change or user sync is still flagged as
            // pending.
            return settings.BatchAssignOrChangeLicensesPending || settings.BatchSyncUsersWithO365Pending;
        }

        protected void UsersDataTable_OnPreRender(object sender, EventArgs e)
        {
            // The cancel button must be findable inside UsersDataTable, since its Visible property
            // is set without a null check. It is shown under the same condition as
            // IsExistsPendingState.
            var btn = UsersDataTable.FindControl("btnCancelPendingState");

            var settings = ES.Services.Organizations.GetOrganizationO365Settings(PanelRequest.ItemID);

            btn.Visible = settings.BatchAssignOrChangeLicensesPending || settings.BatchSyncUsersWithO365Pending;
        }
    }
}

/*
 * Builds the page that deletes one organization user and gathers the options sent with the
 * deletion: archiving, mail forwarding, personal folder handling, Office 365 handling and removal
 * from a remote directory. On first load, Page_Load calls BindData, which reads package quotas and
 * the account's mailbox data and decides which options are shown, enabled or forced. It then loads
 * the OneDrive figures. Lists that the repeater drop-downs need are kept in ViewState, so
 * postbacks can rebuild the rows without calling the services again. btnDeleteUser_Click reads the
 * chosen options and the per-address forwarding targets into one request for SetDeletedUser. It
 * then returns to the users list, carrying the list's filter values back through Session.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using TalleRex.EnterpriseServer;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.Providers.ExchangeOnlineServices;
using TalleRex.Providers.HostedSolution;
using TalleRex.Portal.SkinControls;

namespace TalleRex.Portal.ExchangeServer
{
    public partial class OrganizationUserDelete : TalleRexModuleBase
    {
        /// <summary>
        /// Serves as both the text and the value of the first item in every forwarding drop-down. A
        /// row whose selected value still equals it is skipped when the forwards are collected.
        /// </summary>
        private const string IgnoreItem = "Ignore";

        #region Properties

        /// <summary>
        /// When nothing is stored, the getter returns a new empty list without saving it, so
        /// changes made to that list are lost unless it is assigned back through the setter. The
        /// same applies to the other list and array properties below.
        /// </summary>
        private List<ExchangeAccount> ExchangeAccounts
        {
            get { return (List<ExchangeAccount>)(ViewState["ExchangeAccounts"] ?? new List<ExchangeAccount>()); }
            set { ViewState["ExchangeAccounts"] = value; }
        }

        private List<ExchangeOnlineMailboxTableItem> ExchangeOnlineMailboxes
        {
            get { return (List<ExchangeOnlineMailboxTableItem>)(ViewState["ExchangeOnlineMailboxes"] ?? new List<ExchangeOnlineMailboxTableItem>()); }
            set { ViewState["ExchangeOnlineMailboxes"] = value; }
        }

        /// <summary>
        /// Loaded on first access and kept in ViewState, so later postbacks reuse the same copy
        /// without calling the service again.
        /// </summary>
        private ExchangeAccount CurrentAccount
        {
            get
            {
                if (ViewState["CurrentAccount"] == null)
                {
                    ViewState["CurrentAccount"] = ES.Services.ExchangeServer.GetAccount(PanelRequest.ItemID, PanelRequest.AccountID);
                }
                return (ExchangeAccount)ViewState["CurrentAccount"];
            }

        }

        /// <summary>
        /// Returns null for accounts that are not Office 365 accounts. A failed lookup is also
        /// turned into null. Because a stored null counts as "not loaded", a missing mailbox means
        /// every later access calls the service again.
        /// </summary>
        private ExchangeOnlineMailbox CurrentExchangeOnlineMailbox
        {
            get
            {
                if (!CurrentAccount.IsO365Account)
                {
                    return null;
                }

                if (ViewState["CurrentExchangeOnlineMailbox"] == null)
                {
                    try
                    {
                        ViewState["CurrentExchangeOnlineMailbox"] = ES.Services.ExchangeOnline.GetExchangeOnlineMailbox(PanelRequest.ItemID, CurrentAccount.PrimaryEmailAddress);
                    }
                    catch (Exception)
                    {
                        ViewState["CurrentExchangeOnlineMailbox"] = null;
                    }
                }

                return (ExchangeOnlineMailbox)ViewState["CurrentExchangeOnlineMailbox"];
            }
        }

        private List<ExchangeOnlineDistributionGroupTableItem> ExchangeOnlineDistributionLists
        {
            get { return (List<ExchangeOnlineDistributionGroupTableItem>)(ViewState["ExchangeOnlineDistributionLists"] ?? new List<ExchangeOnlineDistributionGroupTableItem>()); }
            set { ViewState["ExchangeOnlineDistributionLists"] = value; }
        }

        private ExchangeOnlineEmailAddress[] EOMailAddresses
        {
            get { return (ExchangeOnlineEmailAddress[])(ViewState["EOMailAddresses"] ?? new ExchangeOnlineEmailAddress[0]); }
            set { ViewState["EOMailAddresses"] = value; }
        }

        private ExchangeEmailAddress[] EmailAddresses
        {
            get { return (ExchangeEmailAddress[])(ViewState["EmailAddresses"] ?? new ExchangeEmailAddress[0]); }
            set { ViewState["EmailAddresses"] = value; }
        }
        #endregion

        #region Load Events
        protected void Page_Load(object sender, EventArgs e)
        {
            // Runs on every request, so filter values passed in through Session are moved into
            // ViewState before anything else reads them.
            GetSessionFilterValues();

            if (!IsPostBack)
            {
                // The remote directory option row is shown only for accounts that the Windows
                // agent reports as remote directory users.
                rowDeleteFromRemoteAd.Visible = ES.Services.WindowsAgent.IsRemoteAdUser(PanelRequest.AccountID);
                BindData();
                BindOneDriveInfo();
                BindOneDriveControls();
            }
            else
            {
                // On postback the repeaters are rebound from the arrays kept in ViewState, so
                // their rows exist when btnDeleteUser_Click walks repeater items.
                repExchangeOnlineEmailAddresses.DataSource = EOMailAddresses;
                repExchangeOnlineEmailAddresses.DataBind();

                repAliases.DataSource = EmailAddresses;
                repAliases.DataBind();
            }
        }

        private void BindData()
        {
            try
            {
                var packageContext = PackagesHelper.GetCachedPackageContext(PanelSecurity.PackageId);


                // locTitle holds a format string, and {0} is replaced by the account's display
                // name.
                locTitle.Text = string.Format(locTitle.Text, CurrentAccount.DisplayName);

                var user = PanelSecurity.EffectiveUser;

                cbLeaveO365User.Checked = false;
                cbLeaveO365User.Visible = CurrentAccount.IsO365Account;
                // Only administrators, or packages where this quota passes, may choose to leave
                // the user in Office 365.
                cbLeaveO365User.Enabled = user.Role == UserRole.Administrator
                                          || Utils.CheckQouta("Mos.EnableLeavingDeletedUserInOffice365", packageContext);

                cbArchiveMailbox.Checked = false;
                cbArchiveMailbox.Visible = false;

                cbArchiveExchangeOnlineMailbox.Checked = false;
                cbArchiveExchangeOnlineMailbox.Visible = false;

                cbDeletePersonalFolder.Checked = true;
                cbDeletePersonalFolder.Visible = true;

                // Archiving the user has three states: with no deleted-users quota it is off and
                // locked; when archiving is forced it is on and locked; otherwise it starts off
                // and the user decides.
                if (!Utils.CheckQouta("HostedSolution.DeletedUsers", packageContext))
                {
                    cbArchiveUser.Checked = false;
                    cbArchiveUser.Enabled = false;
                }
                else if (Utils.CheckQouta("HostedSolution.ForceUserArchivingOnDeletion", packageContext))
                {
                    cbArchiveUser.Checked = true;
                    cbArchiveUser.Enabled = false;
                }
                else
                {
                    cbArchiveUser.Checked = false;
                }

                // Without a personal folder, the delete-folder option and its reassign and
                // drive-letter section are hidden, and the option stays unchecked.
                if (ES.Services.EnterpriseStorage.GetPersonalFolder(PanelRequest.ItemID, PanelRequest.AccountID, false) == null)
                {
                    cbDeletePersonalFolder.Checked = false;
                    cbDeletePersonalFolder.Visible = false;
                    divDdl.Visible = false;
                }

                // The Exchange Online archive option is shown whenever the quota allows it, but it
                // is disabled, with an explanatory label, when no mailbox could be loaded.
                if (CurrentAccount.IsO365Account && Utils.CheckQouta("Mos.EnableMailboxArchiving", packageContext))
                {
                    var hasMailbox = CurrentExchangeOnlineMailbox != null;

                    cbArchiveExchangeOnlineMailbox.Visible = true;
                    cbArchiveExchangeOnlineMailbox.Enabled = hasMailbox;

                    lblMailboxNotExists.Visible = !hasMailbox;
                }

                // The on-premises Exchange branch applies to non-contact accounts in packages that
                // have the "Exchange" group. Office 365-only accounts fall to the next branch.
                if (CurrentAccount.AccountType != ExchangeAccountType.Contact && packageContext.Groups.ContainsKey("Exchange"))
                {
                    ExchangeMailboxPlan mailboxPlan = ES.Services.ExchangeServer.GetExchangeMailboxPlan(PanelRequest.ItemID, CurrentAccount.MailboxPlanId);
                    // Every matching account in one page, sorted by display name. The list feeds
                    // ddNewAliases_DataBinding for each alias row.
                    ExchangeAccounts = new ExchangeHelper().GetExchangeAccountsPaged(PanelRequest.ItemID, "1,3,10", "DisplayName", "", Int32.MaxValue, 0, "").ToList();
                    // Stored in ViewState so repAliases can be rebound on postback.
                    EmailAddresses = ES.Services.ExchangeServer.GetMailboxEmailAddresses(PanelRequest.ItemID, PanelRequest.AccountID);

                    // Mailbox archiving is offered only if the quota allows it and the mailbox has
                    // at least one address. A second quota forces it on and locks it.
                    if (Utils.CheckQouta("Exchange2013.EnableMailboxArchivingOnDeletion", packageContext) && EmailAddresses.Any())
                    {
                        cbArchiveMailbox.Visible = true;

                        if (Utils.CheckQouta("Exchange2013.ForceMailboxArchivingOnUserDeletion", packageContext))
                        {
                            cbArchiveMailbox.Checked = true;
                            cbArchiveMailbox.Enabled = false;
                        }
                        else
                        {
                            cbArchiveMailbox.Checked = false;
                        }
                    }
                    else
                    {
                        cbArchiveMailbox.Visible = false;
                    }

                    // Forwarding with the per-alias panel needs the quota and at least one
                    // address. If the forcing quota passes, forwarding is checked and locked.
                    if (Utils.CheckQouta("Exchange2013.EmailForwardingOnDeletion", packageContext) && EmailAddresses.Any())
                    {
                        cbEmailForwarding.Visible = true;
                        panelEmailAliases.Visible = true;

                        if (Utils.CheckQouta("Exchange2013.ForceEmailForwardingOnUserDeletion", packageContext))
                        {
                            cbEmailForwarding.Checked = true;
                            cbEmailForwarding.Enabled = false;
                        }
                        else
                        {
                            cbEmailForwarding.Checked = false;
                        }

                        repAliases.DataSource = EmailAddresses;
                        repAliases.DataBind();
                    }
                    else if (CurrentAccount.IsO365Account && CurrentExchangeOnlineMailbox != null)
                    {
                        cbEmailForwarding.Visible = true;
                    }
                    else
                    {
                       cbEmailForwarding.Visible = false;
                       panelEmailAliases.Visible = false;
                    }
                    // A plan that allows litigation hold blocks deletion: the delete button is
                    // disabled and an error is shown, while the rest of the page still binds.
                    if (mailboxPlan.AllowLitigationHold)
                    {
                        btnDeleteUser.Enabled = false;
                        messageBox.ShowErrorMessage("MAILBOX_ON_LITIGATION_HOLD");
                    }
                }
                else if (CurrentAccount.IsO365Account)
                {
                    if (CurrentExchangeOnlineMailbox != null)
                    {
                        cbEmailForwarding.Visible = true;

                        // The mailbox's addresses are kept in ViewState and become one repeater
                        // row each, so each address can be forwarded separately.
                        EOMailAddresses = ES.Services.ExchangeOnline.GetMailboxEmailAddress(PanelRequest.ItemID, CurrentExchangeOnlineMailbox.PrimaryEmailAddress);

                        // Comma-separated list of account type numbers used as the mailbox filter.
                        // Only the last entry has no trailing comma.
                        string filterValue = string.Format("{0},", (int)ExchangeAccountType.Room)
                                         + string.Format("{0},", 14)
                                         + string.Format("{0},", (int)ExchangeAccountType.User)
                                         + string.Format("{0},", (int)ExchangeAccountType.SharedMailbox)
                                         + string.Format("{0}", (int)ExchangeAccountType.Mailbox);

                        // All mailboxes and distribution groups are loaded in one page each. They
                        // supply the target choices in ddMailboxes_DataBinding and are kept in
                        // ViewState for rebinding on postback.
                        ExchangeOnlineMailboxes = ES.Services.ExchangeOnline.GetExchangeOnlineMailboxes(
                            PanelRequest.ItemID, filterValue, null, null, null, 0, Int32.MaxValue, true, false, false).Items;
                        ExchangeOnlineDistributionLists = ES.Services.ExchangeOnline.GetExchangeOnlineDistributionGroups(PanelRequest.ItemID, null, null, null, 0, Int32.MaxValue).Items;

                        repExchangeOnlineEmailAddresses.DataSource = EOMailAddresses;
                        repExchangeOnlineEmailAddresses.DataBind();

                    }
                }
                else
                {
                    cbArchiveMailbox.Visible = false;
                    cbArchiveMailbox.Checked = false;
                    cbEmailForwarding.Visible = false;
                    cbEmailForwarding.Checked = false;
                    panelEmailAliases.Visible = false;
                }

                OrganizationStatistics stats = PackagesHelper.GetCachedOrgStatistics(PanelRequest.ItemID);
                deletedUsersQuota.QuotaUsedValue = stats.DeletedUsersCurrentOrganization;
                // Others' usage is the package total minus this organization's. For example, 7
                // deleted users in total with 2 here gives 2 used and 5 used by others.
                deletedUsersQuota.QuotaUsedOthersValue = stats.DeletedUsers - stats.DeletedUsersCurrentOrganization;
                deletedUsersQuota.QuotaValue = stats.AllocatedDeletedUsers;

                // Called directly so the alias section's first visibility matches the starting
                // checkbox states. It is shown only when both archive-user and forwarding are
                // checked.
                cbEmailForwarding_CheckedChanged(null, null);

                // Fetches all organization users in a single page to fill the list of permission
                // reassignment targets.
                var users = ES.Services.Organizations.GetOrganizationUsersPaged(
                    PanelRequest.ItemID,
                    null,
                    null,
                    null,
                    0,
                    Int32.MaxValue,
                    -1,
                    0,
                    null, "").PageUsers;

                var ddlUsersPermissionsControl = ddlUsersPermissions;
                // The empty value of this first item is what PFReassignToNewAccountId receives
                // when no reassignment is chosen.
                ddlUsersPermissionsControl.Items.Add(new ListItem("Not reassign", ""));
                if (users != null)
                {
                    foreach (OrganizationUser user2 in users)
                    {
                        // The deleted user is left out by matching display name, so any other user
                        // with the same display name is left out as well.
                        if (user2.DisplayName != CurrentAccount.DisplayName)
                        {
                            ddlUsersPermissionsControl.Items.Add(new ListItem(user2.DisplayName, user2.AccountId.ToString()));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure while binding shows one error and leaves the controls as far as they
                // were set.
                messageBox.ShowErrorMessage("EXCHANGE_DELETE_MAILBOX", ex);
            }
        }

        /// <summary>
        /// Kept in ViewState and read as 0 when absent. A quota of 0 hides the OneDrive usage panel
        /// in BindOneDriveControls.
        /// </summary>
        private double OneDriveStorageQuota
        {
            get
            {
                return (double)(ViewState["OneDriveInfo_StorageQuotaMB"] ?? (double)0);
            }
            set
            {
                ViewState["OneDriveInfo_StorageQuotaMB"] = value;
            }
        }

        private double OneDriveStorageUsage
        {
            get
            {
                return (double)(ViewState["OneDriveInfo_StorageUsageCurrentMB"] ?? (double)0);
            }
            set
            {
                ViewState["OneDriveInfo_StorageUsageCurrentMB"] = value;
            }
        }

        private void BindOneDriveInfo()
        {
            // Starts from an empty info object, so accounts that are not Office 365 accounts, and
            // owners with no matching entry, get zero quota and usage.
            Providers.Base.MicrosoftOnlineServices.Office365.O365OneDriveInfo info = new Providers.Base.MicrosoftOnlineServices.Office365.O365OneDriveInfo();

            if (CurrentAccount.IsO365Account)
            {
                // Of the results, only the entry whose owner equals the user's principal name is
                // used.
                info = ES.Services.MicrosoftOnline.GetO365OneDrivesInfo(PanelRequest.ItemID, new string[] { CurrentAccount.UserPrincipalName })
                .FirstOrDefault(d => d.Owner == CurrentAccount.UserPrincipalName) ?? new Providers.Base.MicrosoftOnlineServices.Office365.O365OneDriveInfo();
            }

            OneDriveStorageQuota = info.StorageQuotaMB;
            OneDriveStorageUsage = info.StorageUsageCurrentMB;
        }
        private void BindOneDriveControls()
        {
            // Gauge values are truncated to int, while the text rounds with N0. For example, quota
            // 1024.7 and usage 300.2 give gauge Total 1024, Progress 300 and Available 724, but
            // the text reads 300MB of 1,025MB, available 724MB.
            if (OneDriveStorageQuota > 0)
            {
                OneDrivaUsagePanel.Visible = true;

                OneDriveGauge.Total = (int)OneDriveStorageQuota;
                OneDriveGauge.Progress = (int)OneDriveStorageUsage;
                OneDriveGauge.Available = (int)(OneDriveStorageQuota - OneDriveStorageUsage);

                OneDriveUsageText.Text = string.Format("OneDrive usage {0:N0}MB of {1:N0}MB, available {2:N0}MB", OneDriveStorageUsage, OneDriveStorageQuota, OneDriveStorageQuota - OneDriveStorageUsage);
            }
            else
            {
                OneDrivaUsagePanel.Visible = false;
            }

            // The Office 365 section is shown only for Office 365 accounts, whatever the OneDrive
            // quota.
            secOffice365Info.Visible = CurrentAccount.IsO365Account;
            panelO356Info.Visible = CurrentAccount.IsO365Account;
            OneDriveUsageText.Visible = CurrentAccount.IsO365Account;
        }

        /// <summary>
        /// Runs for each alias row. It puts IgnoreItem first and selects it, so a row forwards
        /// nothing until a target is picked.
        /// </summary>
        protected void ddNewAliases_DataBinding(object sender, EventArgs e)
        {
            BootstrapDropDownList ddl = (BootstrapDropDownList)sender;
            ddl.Items.Insert(0, new ListItem(IgnoreItem, IgnoreItem));

            // The current account is excluded. Each label gets a localized type prefix: users and
            // equipment count as "User", and every other type counts as "Group". The value is the
            // account id, which the click handler converts to int.
            foreach (var account in ExchangeAccounts.Where(a => a.AccountId != CurrentAccount.AccountId).OrderBy(x => x.DisplayName))
            {
                string accountType = account.AccountType == ExchangeAccountType.User || account.AccountType == ExchangeAccountType.Equipment
                       ? GetLocalizedString("AccountType.User")
                       : GetLocalizedString("AccountType.Group");
                ddl.Items.Add(new ListItem(accountType + " " + account.DisplayName, account.AccountId.ToString()));
            }
            ddl.SelectedValue = IgnoreItem;
        }

        /// <summary>
        /// Fills each Exchange Online address row with mailboxes, which are all labelled as users,
        /// followed by distribution groups, labelled as groups. Item values are email addresses,
        /// not ids.
        /// </summary>
        protected void ddMailboxes_DataBinding(object sender, EventArgs e)
        {
            BootstrapDropDownList ddl = (BootstrapDropDownList)sender;
            ddl.Items.Insert(0, new ListItem(IgnoreItem, IgnoreItem));

            foreach (var mbx in ExchangeOnlineMailboxes.Where(a => a.AccountId != CurrentAccount.AccountId).OrderBy(x => x.AccountType))
            {
                string accountType = GetLocalizedString("AccountType.User");
                ddl.Items.Add(new ListItem(accountType + " " + mbx.DisplayName, mbx.PrimaryEmailAddress));
            }

            foreach (var dl in ExchangeOnlineDistributionLists)
            {
                var accountType = GetLocalizedString("AccountType.Group");
                ddl.Items.Add(new ListItem(accountType + " " + dl.DisplayName, dl.EmailAddress));
            }
            // Selecting IgnoreItem after filling makes "no forwarding" the starting choice for
            // every row.
            ddl.SelectedValue = IgnoreItem;
        }

        /// <summary>
        /// Builds the portal URL for viewing this account as a deleted user. btnDeleteUser_Click
        /// turns it into an absolute URL before sending it as DeletedAccountLink.
        /// </summary>
        public string GetDeletedUserLink(int accountId)
        {
            return EditUrl("SpaceID", PanelSecurity.PackageId.ToString(),
                        "view_deleted_user", "AccountID=" + accountId.ToString(),
                        "ItemID=" + PanelRequest.ItemID,
                        "Context=User");
        }

        /// <summary>
        /// Empty input, or no current HTTP context, returns the input unchanged.
        /// </summary>
        private string ToAbsoluteUrl(string relativeUrl)
        {
            if (string.IsNullOrEmpty(relativeUrl))
                return relativeUrl;
            if (HttpContext.Current == null)
                return relativeUrl;

            // Normalizes to the "~/" application-relative form expected by
            // VirtualPathUtility.ToAbsolute. For example, "/Default.aspx" and "Default.aspx" both
            // become "~/Default.aspx".
            if (relativeUrl.StartsWith("/"))
                relativeUrl = relativeUrl.Insert(0, "~");
            if (!relativeUrl.StartsWith("~/"))
                relativeUrl = relativeUrl.Insert(0, "~/");

            var url = HttpContext.Current.Request.Url;
            // The port is written into the URL whenever it is not 80, whatever the scheme.
            var port = url.Port != 80 ? (":" + url.Port) : String.Empty;

            return String.Format("{0}://{1}{2}{3}",
                url.Scheme, url.Host, port, VirtualPathUtility.ToAbsolute(relativeUrl));
        }
        #endregion

        protected void btnDeleteUser_Click(object sender, EventArgs e)
        {
            try
            {
                // Read fresh rather than through CurrentAccount, so the export status checked here
                // is the server's current one and not the copy cached at first load.
                ExchangeAccount account = ES.Services.ExchangeServer.GetAccount(PanelRequest.ItemID, PanelRequest.AccountID);

                // A mailbox that is exporting or exported cannot be deleted. A warning is shown
                // and nothing is sent.
                if (account.AccountStatus == ExchangeAccountStatus.Exporting ||
                    account.AccountStatus == ExchangeAccountStatus.Exported)
                {
                    messageBox.ShowWarningMessage("MAILBOX_EXPORTING_DELETE_LOCKED");
                    return;
                }

                var aliases = new List<ExchangeMailForwarding>();
                var emailsOnline = new List<ExchangeOnlineMailForwarding>();
                // Forwards are gathered only when forwarding is checked. Otherwise both lists are
                // sent empty.
                if (cbEmailForwarding.Checked)
                {
                    foreach (RepeaterItem item in repAliases.Items)
                    {
                        var ddlAlias = (BootstrapDropDownList)item.FindControl("ddNewAliases");
                        var litOldAlias = (Literal)item.FindControl("litAlias");

                        if (ddlAlias.SelectedValue != IgnoreItem)
                        {
                            // OldEmail comes from the row's literal, AccountId from the item
                            // value, and NewEmail from the visible item label built in
                            // ddNewAliases_DataBinding.
                            aliases.Add(new ExchangeMailForwarding()
                            {
                                AccountId = Convert.ToInt32(ddlAlias.SelectedValue),
                                OldEmail = litOldAlias.Text,
                                NewEmail = ddlAlias.SelectedItem.Text,
                            });
                        }
                    }

                    foreach (RepeaterItem item in repExchangeOnlineEmailAddresses.Items)
                    {
                        var ddlAlias = (BootstrapDropDownList)item.FindControl("ddlMailboxes");
                        var litOldAlias = (Literal)item.FindControl("litEmailAddress");

                        if (ddlAlias.SelectedValue != IgnoreItem)
                        {
                            // The old address is lower-cased. RecipientType is inferred from the
                            // label prefix written by ddMailboxes_DataBinding, so changing that
                            // labelling changes the type sent here.
                            emailsOnline.Add(new ExchangeOnlineMailForwarding()
                            {
                                NewUserPrimaryEmailAddress = ddlAlias.SelectedValue,
                                OldUserEmailAddress = litOldAlias.Text.ToLower(),
                                RecipientType = ddlAlias.SelectedItem.Text.StartsWith(GetLocalizedString("AccountType.User")) ? ExchangeOnlineRecipientType.User : ExchangeOnlineRecipientType.Group,
                            });
                        }
                    }
                }

                try
                {
                    // All options go to SetDeletedUser in one model, which combines checkbox
                    // states, the collected forwards, the drive letter and the reassignment
                    // choice.
                    int result = ES.Services.Organizations.SetDeletedUser(new TalleRex.EnterpriseServer.Base.Scheduling.Models.DeleteUserTaskExecuteDataModel()
                    {
                        ItemId = PanelRequest.ItemID,
                        AccountId = PanelRequest.AccountID,
                        EnableForceArchive = cbArchiveMailbox.Checked,
                        LeaveO365User = cbLeaveO365User.Checked,
                        Forwards = aliases,
                        ForwardsOnline = emailsOnline,
                        DeletedAccountLink = ToAbsoluteUrl(GetDeletedUserLink(PanelRequest.AccountID)),
                        EnableExchangeOnlineMailboxArchive = cbArchiveExchangeOnlineMailbox.Checked,
                        DeleteFromRemoteAd = cbDeleteFromRemoteAd.Checked,
                        IgnoreDeletePersonalFolderSettings = false,
                        IsDeletePersonalFolder = cbDeletePersonalFolder.Checked,
                        PFDriveLetter = driveLetter.DriveLetter,
                        PFReassignToNewAccountId = ddlUsersPermissions.SelectedValue,
                        IsArchiveUser = cbArchiveUser.Checked
                    });

                    // A negative result is shown through the message box, and the page stays open
                    // without redirecting.
                    if (result < 0)
                    {
                        messageBox.ShowResultMessage(result);
                        return;
                    }
                }
                catch (Exception ex)
                {
                    messageBox.ShowErrorMessage("ORGANIZATIONS_DELETE_USERS", ex);
                    return;
                }

                // The list filters are handed back through Session before leaving, so the users
                // list can restore them.
                SetSessionFilterValues();

                // return back to users
                Response.Redirect(EditUrl("ItemID", PanelRequest.ItemID.ToString(), "users", "SpaceID=" + PanelSecurity.PackageId), false);
                // Passing false to Redirect and then completing the request ends the response
                // without aborting the thread.
                Context.ApplicationInstance.CompleteRequest();
            }
            catch (Exception ex)
            {
                messageBox.ShowErrorMessage("EXCHANGE_DELETE_MAILBOX", ex);
            }
        }

        protected void btnCancel_Click(object sender, EventArgs e)
        {
            SetSessionFilterValues();

            // This single-argument Redirect ends the response at once. The session values are
            // therefore set before it is called.
            Response.Redirect(EditUrl("ItemID", PanelRequest.ItemID.ToString(), "users", "SpaceID=" + PanelSecurity.PackageId));
        }

        protected void cbEmailForwarding_CheckedChanged(object sender, EventArgs e)
        {
            // The alias section needs both archiving the user and forwarding.
            // cbArchiveUser_OnCheckedChanged applies the same rule.
            secEmailAliases.Visible = panelEmailAliases.Visible = cbArchiveUser.Checked && cbEmailForwarding.Checked;
            // Leaving the user in Office 365 hides the per-address Exchange Online forwarding
            // rows.
            repExchangeOnlineEmailAddresses.Visible = !cbLeaveO365User.Checked;
        }
        /// <summary>
        /// Moves each filter value from Session into ViewState and removes it from Session. The
        /// value then survives postbacks on this page, and later requests find Session empty and
        /// keep the stored value.
        /// </summary>
        protected void GetSessionFilterValues()
        {
            if (Session["userStatus"] != null)
            {
                ViewState["userStatus"] = Session["userStatus"];
                Session.Contents.Remove("userStatus");
            }
            if (Session["organizationLocationId"] != null)
            {
                ViewState["organizationLocationId"] = Session["organizationLocationId"];
                Session.Contents.Remove("organizationLocationId");
            }
        }

        /// <summary>
        /// Copies the stored filter values back into Session. Values that were never set are left
        /// untouched.
        /// </summary>
        protected void SetSessionFilterValues()
        {
            if (ViewState["userStatus"] != null)
            {
                Session["userStatus"] = ViewState["userStatus"];
            }
            if (ViewState["organizationLocationId"] != null)
            {
                Session["organizationLocationId"] = ViewState["organizationLocationId"];
            }
        }

        private void ToggleControls()
        {
            // The reassignment and drive-letter section is shown only while the personal folder is
            // not being deleted.
            divDdl.Visible = !cbDeletePersonalFolder.Checked;
        }

        protected void cbDeletePersonalFolder_CheckedChanged(object sender, EventArgs e)
        {
            ToggleControls();
        }

        protected void cbLeaveO365User_OnCheckedChanged(object sender, EventArgs e)
        {
            repExchangeOnlineEmailAddresses.Visible = !cbLeaveO365User.Checked;
        }

        protected void cbArchiveUser_OnCheckedChanged(object sender, EventArgs e)
        {
            secEmailAliases.Visible = panelEmailAliases.Visible = cbArchiveUser.Checked && cbEmailForwarding.Checked;
        }
    }
}

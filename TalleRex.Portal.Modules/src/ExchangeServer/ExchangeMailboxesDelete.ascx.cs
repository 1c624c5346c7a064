/*
 * Code-behind for the page that removes a mailbox, either by only disabling the mailbox or, when
 * cbDeleteUser is ticked, by deleting the whole user through the organization service. Page_Init
 * runs BindData on every request. BindData loads the account and its mailbox plan, reads package
 * quotas to decide which archive, forwarding and user-archive options are hidden, forced or left
 * free, and binds one forwarding row per email address. The two CheckedChanged handlers recompute
 * visibility, and the delete-user handler also loads Office 365 archive and OneDrive data into
 * ViewState-backed properties and the gauge. btnDeleteMailbox_Click gathers the forwarding choices
 * from the repeater rows, calls the chosen service and redirects to the mailbox list on success.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using TalleRex.Providers.HostedSolution;
using TalleRex.EnterpriseServer;
using TalleRex.EnterpriseServer.Base.Scheduling.Models;
using TalleRex.Portal.UserControls;

namespace TalleRex.Portal.ExchangeServer
{
    public partial class ExchangeMailboxesDelete : TalleRexModuleBase
    {
        /// <summary>
        /// Value and text of the first entry in each alias dropdown; a row left on this entry adds
        /// no forwarding.
        /// </summary>
        private const string IgnoreItem = "Ignore";
        /// <summary>
        /// Loaded by BindData during Init and read by later handlers in the same request, so those
        /// handlers depend on BindData having loaded it.
        /// </summary>
        private ExchangeAccount _currentAccount;
        /// <summary>
        /// True when a package quota forces archiving of the user on deletion, which keeps
        /// cbArchiveUser ticked and locked.
        /// </summary>
        private bool _bForceUserDelete;
        private bool _isOnLitigationHold;
        protected EnableAsyncTasksSupport asyncTasks;
        protected JQueryLockScreenMessage lockScreenMessage;
        /// <summary>
        /// Accounts offered as forwarding targets in the alias dropdowns, filled in BindData.
        /// </summary>
        private List<ExchangeAccount> _exchangeAccounts = new List<ExchangeAccount>();
        private PackageContext _packageContext;
        protected Image Image1;
        protected Localize locTitle;
        protected UpdatePanel updPanel;
        protected SimpleMessageBox messageBox;
        protected Localize locDeleteWarningMailBox;
        protected CollapsiblePanel secDeleteOptions;
        protected Panel panelDeleteOptions;
        protected SkinControls.SimpleCheckBox cbDeleteUser;
        protected SkinControls.SimpleCheckBox cbArchiveUser;
        protected SkinControls.SimpleCheckBox cbArchive;
        protected HtmlGenericControl rowDeleteFromRemoteAd;
        protected SkinControls.SimpleCheckBox cbDeleteFromRemoteAd;
        protected SkinControls.SimpleCheckBox cbEmailForwarding;
        protected CollapsiblePanel secEmailAliases;
        protected Panel panelEmailAliases;
        protected Repeater repAliases;
        protected CollapsiblePanel secOffice365Info;
        protected Panel panelO356Info;
        protected SkinControls.SimpleCheckBox cbLeaveO365User;
        protected HtmlGenericControl OneDrivaUsagePanel;
        protected Gauge OneDriveGauge;
        protected Label OneDriveUsageText;
        protected SkinControls.SimpleCheckBox cbArchiveExchangeOnlineMailbox;
        protected Label lblMailboxNotExists;
        protected SkinControls.SimpleButton btnDeleteMailbox;
        protected SkinControls.SimpleButton btnCancel;

        protected void Page_Load(object sender, EventArgs e)
        {
            if (IsPostBack)
            {
                return;
            }
            // Runs once per page visit; the control's view state keeps the row's visibility across
            // postbacks.
            rowDeleteFromRemoteAd.Visible = ES.Services.WindowsAgent.IsRemoteAdUser(PanelRequest.AccountID);
        }


        /// <summary>
        /// Binding in Init rebuilds the repeater rows and their dropdowns on every request before
        /// posted values are loaded, so btnDeleteMailbox_Click can read the selections.
        /// </summary>
        protected void Page_Init(object sender, EventArgs e)
        {
            BindData();
            // For non-Office 365 accounts, ticking cbDeleteUser does not post back at once, and
            // its CheckedChanged handler runs on the next postback instead.
            if (!_currentAccount.IsO365Account)
                cbDeleteUser.AutoPostBack = false;
        }
        void BindData()
        {
            try
            {
                _currentAccount = ES.Services.ExchangeServer.GetAccount(PanelRequest.ItemID, PanelRequest.AccountID);
                ExchangeMailboxPlan mailbox = ES.Services.ExchangeServer.GetExchangeMailboxPlan(PanelRequest.ItemID,
                    _currentAccount.MailboxPlanId);
                // locTitle.Text comes from markup as a format pattern, and the account's display
                // name fills its {0}.
                locTitle.Text = string.Format(locTitle.Text, _currentAccount.DisplayName);
                // The account list is fetched once here and feeds the alias dropdowns built in
                // ddNewAliases_DataBinding.
                _exchangeAccounts = new ExchangeHelper().GetExchangeAccountsPaged(PanelRequest.ItemID, "1,3,10", "DisplayName",
                    "", int.MaxValue, 0, "").ToList();
                _packageContext = PackagesHelper.GetCachedPackageContext(PanelSecurity.PackageId);
                // Archive option: hidden when the quota is off. When the quota is on, it is shown
                // ticked and locked if archiving is forced, and shown unticked and editable
                // otherwise.
                if (Utils.CheckQouta("Exchange2013.EnableMailboxArchivingOnDeletion", _packageContext))
                {
                    cbArchive.Visible = true;
                    cbArchive.Checked = true;
                    if (Utils.CheckQouta("Exchange2013.ForceMailboxArchivingOnUserDeletion", _packageContext))
                    {
                        cbArchive.Checked = true;
                        cbArchive.Enabled = false;
                    }
                    else
                    {
                        cbArchive.Checked = false;
                    }
                }
                else
                {
                    cbArchive.Visible = false;
                }
                // Forwarding follows the same pattern. When allowed, it also binds one repeater
                // row per mailbox email address, and ddNewAliases_DataBinding fills each row's
                // dropdown.
                if (Utils.CheckQouta("Exchange2013.EmailForwardingOnDeletion", _packageContext))
                {
                    cbEmailForwarding.Visible = true;
                    cbEmailForwarding.Checked = true;
                    panelEmailAliases.Visible = true;
                    if (Utils.CheckQouta("Exchange2013.ForceEmailForwardingOnUserDeletion", _packageContext))
                    {
                        cbEmailForwarding.Checked = true;
                        cbEmailForwarding.Enabled = false;
                    }
                    else
                    {
                        cbEmailForwarding.Checked = false;
                    }
                    var emailAddresses = ES.Services.ExchangeServer.GetMailboxEmailAddresses(PanelRequest.ItemID, PanelRequest.AccountID);
                    repAliases.DataSource = emailAddresses;
                    repAliases.DataBind();
                }
                else
                {
                    cbEmailForwarding.Visible = false;
                    panelEmailAliases.Visible = false;
                    secEmailAliases.Visible = false;
                }

                // A quota can force user archiving; otherwise the box starts unticked and
                // cbDeleteUser_CheckedChanged decides whether it can be edited.
                _bForceUserDelete = Utils.CheckQouta("HostedSolution.ForceUserArchivingOnDeletion", _packageContext);
                if (_bForceUserDelete)
                {
                    cbArchiveUser.Checked = true;
                    cbArchiveUser.Enabled = false;
                }
                else
                {
                    cbArchiveUser.Checked = false;
                }
                cbLeaveO365User.Checked = false;
                cbLeaveO365User.Visible = _currentAccount.IsO365Account;

                // The options section is shown when either the archive checkbox or the forwarding
                // checkbox is visible.
                secDeleteOptions.Visible = cbEmailForwarding.Visible | cbArchive.Visible;
                

                // A mailbox plan that allows litigation hold sets the flag and shows the
                // MAILBOX_ON_LITIGATION_HOLD message.
                if (mailbox.AllowLitigationHold)
                {
                    _isOnLitigationHold = true;
                    messageBox.ShowErrorMessage("MAILBOX_ON_LITIGATION_HOLD");
                }
                // Calling both handlers directly makes the dependent panels match the checkboxes'
                // state at the end of binding.
                cbEmailForwarding_CheckedChanged(this, EventArgs.Empty);
                

                cbDeleteUser_CheckedChanged(this, EventArgs.Empty);

            }
            catch (Exception ex)
            {
                messageBox.ShowErrorMessage("EXCHANGE_DELETE_MAILBOX", ex);
            }
        }

        private void BindArchiveOnlineMailbox()
        {
            // Runs only for Office 365 accounts whose package has the archiving quota. The
            // checkbox is shown but can be used only when the user already has an Exchange Online
            // mailbox; otherwise the not-exists label appears.
            if (_currentAccount.IsO365Account && Utils.CheckQouta("Mos.EnableMailboxArchiving", _packageContext))
            {
                bool mailboxExists = ES.Services.MicrosoftOnline.O365UserHasMailbox(PanelRequest.ItemID, _currentAccount.UserPrincipalName);
                cbArchiveExchangeOnlineMailbox.Visible = true;
                cbArchiveExchangeOnlineMailbox.Enabled = mailboxExists;
                lblMailboxNotExists.Visible = !mailboxExists;
            }
        }

        /// <summary>
        /// OneDrive figures in MB, kept in ViewState so that BindOneDriveControls reads what
        /// BindOneDriveInfo stored.
        /// </summary>
        private double OneDriveStorageQuota
        {
            get { return (double)(ViewState["OneDriveInfo_StorageQuotaMB"] ?? 0); }
            set { ViewState["OneDriveInfo_StorageQuotaMB"] = value; }
        }
        private double OneDriveStorageUsage
        {
            get { return (double)(ViewState["OneDriveInfo_StorageUsageCurrentMB"] ?? 0); }
            set { ViewState["OneDriveInfo_StorageUsageCurrentMB"] = value; }
        }

        private void BindOneDriveInfo()
        {
            // Starts from a fresh info object, so a non-Office 365 account, or a user with no
            // matching drive, stores that object's values.
            var oneDriveInfo = new Providers.Base.MicrosoftOnlineServices.Office365.O365OneDriveInfo();

            if (_currentAccount.IsO365Account)
            {
                // get OneDrive info by users principal name
                oneDriveInfo = ES.Services.MicrosoftOnline.GetO365OneDrivesInfo(PanelRequest.ItemID, new[] { _currentAccount.UserPrincipalName })
                    .FirstOrDefault(d => d.Owner == _currentAccount.UserPrincipalName) 
                    ?? new Providers.Base.MicrosoftOnlineServices.Office365.O365OneDriveInfo();
            }

            OneDriveStorageQuota = oneDriveInfo.StorageQuotaMB;
            OneDriveStorageUsage = oneDriveInfo.StorageUsageCurrentMB;
        }

        private void BindOneDriveControls()
        {
            // A quota of zero or less hides the panel. Example: quota 500 and usage 120.7 give
            // Total 500, Progress 120 after truncation, Available 379, and the text "OneDrive
            // usage 121MB of 500MB, available 379MB".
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
        }

        protected void ddNewAliases_DataBinding(object sender, EventArgs e)
        {
            // Runs as each repeater row binds and fills that row's dropdown.
            var ddl = (SkinControls.BootstrapDropDownList)sender;
            ddl.Items.Insert(0, new ListItem(IgnoreItem, IgnoreItem));
            // The account being deleted is left out, and the targets are ordered by account type;
            // Mailbox and SharedMailbox accounts get the user label, and every other type gets the
            // group label.
            foreach (var account in _exchangeAccounts.Where(a => a.AccountId != _currentAccount.AccountId).OrderBy(x => x.AccountType))
            {
                string prefix = account.AccountType == ExchangeAccountType.Mailbox
                                || account.AccountType == ExchangeAccountType.SharedMailbox ? GetLocalizedString("AccountType.User") : GetLocalizedString("AccountType.Group");
                ddl.Items.Add(new ListItem(prefix + " " + account.DisplayName, account.AccountId.ToString()));
            }
            ddl.SelectedValue = IgnoreItem;
        }

        protected void btnDeleteMailbox_Click(object sender, EventArgs e)
        {
            try
            {
                var emailAliases = new List<ExchangeMailForwarding>();
                // Rows are read only when forwarding is ticked. Each row not left on Ignore adds
                // one entry whose AccountId is the dropdown value and whose NewEmail is the shown
                // entry text, prefix included.
                if (cbEmailForwarding.Checked)
                {
                    foreach (RepeaterItem ri in repAliases.Items)
                    {
                        var ddl = (SkinControls.BootstrapDropDownList)ri.FindControl("ddNewAliases");
                        var lit = (Literal)ri.FindControl("litAlias");
                        if (ddl.SelectedValue != IgnoreItem)
                        {
                            emailAliases.Add(new ExchangeMailForwarding() { AccountId = Convert.ToInt32(ddl.SelectedValue), OldEmail = lit.Text, NewEmail = ddl.SelectedItem.Text });
                        }
                    }
                }
                int result;
                // Deleting the user re-reads the account first and stops with a warning while its
                // status is ExportingDelete.
                if (cbDeleteUser.Checked)
                {
                    var account = ES.Services.ExchangeServer.GetAccount(PanelRequest.ItemID, PanelRequest.AccountID);
                    if (account.AccountStatus == ExchangeAccountStatus.ExportingDelete)
                    {
                        messageBox.ShowWarningMessage("MAILBOX_EXPORTING_DELETE_LOCKED");
                        return;
                    }
                    // Personal-folder handling is turned off and no Exchange Online forwards are
                    // passed; the link to the deleted-user view is sent as an absolute URL.
                    result = ES.Services.Organizations.SetDeletedUser(
                        new DeleteUserTaskExecuteDataModel
                        {
                            ItemId = PanelRequest.ItemID,
                            AccountId = PanelRequest.AccountID,
                            EnableForceArchive = cbArchive.Checked,
                            LeaveO365User = cbLeaveO365User.Checked,
                            Forwards = emailAliases,
                            ForwardsOnline = new List<ExchangeOnlineMailForwarding>(),
                            DeletedAccountLink = ToAbsoluteUrl(GetDeletedUserLink(PanelRequest.AccountID)),
                            EnableExchangeOnlineMailboxArchive = cbArchiveExchangeOnlineMailbox.Checked,
                            DeleteFromRemoteAd = cbDeleteFromRemoteAd.Checked,
                            IgnoreDeletePersonalFolderSettings = true,
                            IsDeletePersonalFolder = false,
                            PFDriveLetter = string.Empty,
                            PFReassignToNewAccountId = string.Empty,
                            IsArchiveUser = cbArchiveUser.Checked
                        });
                }
                else
                {
                    // Without user deletion, only the mailbox is disabled, passing the forwards
                    // and the archive choice.
                    result = ES.Services.ExchangeServer.DisableMailbox(PanelRequest.ItemID, PanelRequest.AccountID,
                    emailAliases.ToArray(), cbArchive.Checked);
                }
                // A negative result is an error code; on success the page moves to the mailbox
                // list.
                if (result < 0)
                {
                    messageBox.ShowResultMessage(result);
                    return;
                }
                Response.Redirect(EditUrl("ItemID", PanelRequest.ItemID.ToString(), "mailboxes", "SpaceID=" + PanelSecurity.PackageId));
            }
            catch (Exception ex)
            {
                messageBox.ShowErrorMessage("EXCHANGE_DELETE_MAILBOX", ex);
            }
        }

        public string GetDeletedUserLink(int accountId)
        {
            return EditUrl("SpaceID", PanelSecurity.PackageId.ToString(),
                           "view_deleted_user",
                           "AccountID=" + accountId,
                           "ItemID=" + PanelRequest.ItemID,
                           "Context=User");
        }


        private string ToAbsoluteUrl(string relativeUrl)
        {
            if (string.IsNullOrEmpty(relativeUrl))
                return relativeUrl;

            if (HttpContext.Current == null)
                return relativeUrl;

            // A path starting with "/" gets "~" in front, and any other path not already starting
            // with "~/" gets "~/", so VirtualPathUtility.ToAbsolute always receives an
            // app-relative path.
            if (relativeUrl.StartsWith("/"))
                relativeUrl = relativeUrl.Insert(0, "~");
            if (!relativeUrl.StartsWith("~/"))
                relativeUrl = relativeUrl.Insert(0, "~/");

            var url = HttpContext.Current.Request.Url;
            var port = url.Port != 80 ? (":" + url.Port) : String.Empty;

            return String.Format("{0}://{1}{2}{3}",
                url.Scheme, url.Host, port, VirtualPathUtility.ToAbsolute(relativeUrl));
        }

        protected void btnCancel_Click(object sender, EventArgs e)
        {
            Response.Redirect(EditUrl("ItemID", PanelRequest.ItemID.ToString(), "mailboxes", "SpaceID=" + PanelSecurity.PackageId));
        }

        protected void cbEmailForwarding_CheckedChanged(object sender, EventArgs e)
        {
            // The alias section and its panel both follow the forwarding checkbox.
            secEmailAliases.Visible = panelEmailAliases.Visible = cbEmailForwarding.Checked;
        }

        protected void cbDeleteUser_CheckedChanged(object sender, EventArgs e)
        {
            // Ticking enables user archiving unless it is forced, and loads the Office 365 archive
            // and OneDrive data. Unticking resets user archiving to the forced value, locks it and
            // hides the Office 365 section.
            if (cbDeleteUser.Checked)
            {
                if (!_bForceUserDelete)
                {
                    cbArchiveUser.Enabled = true;
                }
                BindArchiveOnlineMailbox();
                BindOneDriveInfo();
                BindOneDriveControls();
                    secOffice365Info.Visible = panelO356Info.Visible = _currentAccount.IsO365Account;
                OneDriveUsageText.Visible = _currentAccount.IsO365Account;
            }
            else
            {
                cbArchiveUser.Checked = _bForceUserDelete;
                cbArchiveUser.Enabled = false;
                secOffice365Info.Visible = panelO356Info.Visible = false;
            }
        }
    }
}

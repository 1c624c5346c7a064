/*
 * Edits an Exchange Online mailbox's feature settings. On the first request Page_Load fetches the
 * features through ExchangeOnlineHelper and fills the policy drop-downs, toggles, UM selector and
 * forwarding controls, then binds general data, signatures and email-security rows. ActiveSync and
 * OWA-for-devices have no toggle control: their flags live in ViewState, link-button clicks flip
 * them, and Save reads them back. Save rebuilds a features object from the controls and writes it,
 * then applies the signature and, when the package has the EmailSecurity group, email security and
 * daily journal settings. It stops at the first negative result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI.WebControls;
using TalleRex.EnterpriseServer;
using TalleRex.Portal.ExchangeOnline.Extensions;
using TalleRex.Portal.ExchangeOnline.UserControls.Tools;
using TalleRex.Providers.EmailSecurity;
using TalleRex.Providers.ExchangeOnlineServices;
using TalleRex.Providers.HostedSolution;

namespace TalleRex.Portal.ExchangeOnline
{
    public partial class ExchangeOnlineMailboxFeatures : ExchangeOnlineModuleBase
    {
        /// <summary>
        /// Backing field for Cntx. It is null until the first read and then holds the package
        /// context for the life of this control instance.
        /// </summary>
        private PackageContext cntx;
        /// <summary>
        /// Loaded lazily from the cached package context of the current package, so
        /// BindEmailSecurityData and Save share one lookup. A null result is not cached, so every
        /// later read retries the lookup.
        /// </summary>
        private PackageContext Cntx
        {
            get
            {
                if (cntx == null)
                    cntx = PackagesHelper.GetCachedPackageContext(PanelSecurity.PackageId);

                return cntx;
            }
        }
        /// <summary>
        /// ViewState keys for the two mobile-access flags that have no toggle control of their own.
        /// ActiveSyncState and OwaForDeviceState read and write them.
        /// </summary>
        private const string ActiveSyncStateKey = "ActiveSyncStateKey";
        private const string OwaForDeviceStatekey = "OwaForDeviceStatekey";

        protected void Page_Load(object sender, EventArgs e)
        {
            // Binding runs only on the first request. On postbacks the controls keep the user's
            // edits through view state, and the two mobile flags keep their ViewState values.
            if (!IsPostBack)
            {
                string accountName = PanelRequest.Name;
                int itemId = PanelRequest.ItemID;
                try
                {
                    var eoHelper = new ExchangeOnlineHelper(this);
                    var features = eoHelper.GetMailboxFeatures(itemId, accountName);

                    ddlRoleAssignmentPolicy.DataSource = features.RoleAssignmentPolicies;
                    ddlRoleAssignmentPolicy.DataBind();
                    // Setting SelectedValue to a value that is not among the bound items throws,
                    // and that exception lands in the catch below like any other load failure.
                    ddlRoleAssignmentPolicy.SelectedValue = features.CurrentRoleAssignmentPolicy;

                    ddlRetentionPolicy.DataSource = features.RetentionPolicies;
                    ddlRetentionPolicy.DataBind();
                    ddlRetentionPolicy.SelectedValue = features.CurrentRetentionPolicy;

                    ddlAddressBookPolicy.DataSource = features.AddressBookPolices;
                    ddlAddressBookPolicy.DataBind();
                    ddlAddressBookPolicy.SelectedValue = features.CurrentAddressBookPolicy;

                    toOwa.SetState(features.OwaEnabled);
                    toImap.SetState(features.ImapEnabled);
                    toPop.SetState(features.PopEnabled);
                    toMapi.SetState(features.MapiEnabled);
                    toLitigationHold.SetState(features.LitigationHold);
                    // The litigation hold toggle can only be changed when the loaded features
                    // report it as available.
                    toLitigationHold.IsEnabled = features.LitigationHoldAvailable;
                    toArchiving.SetState(features.ArchiveEnabled);
                    // Archiving is locked whenever the loaded litigation hold state is on.
                    toArchiving.IsEnabled = !features.LitigationHold;
                    SetActiveSyncState(features.ActiveSyncEnabled);
                    SetOwaForDeviceState(features.OWAforDevicesEnabled);

                    umPolicySelector.SetUmPolicies(features.UmMailboxPolicies);
                    umPolicySelector.SetCurrentPolicy(features.CurrentUmMailboxPolicy, features.PhoneNumber,
                        features.SipResourceIdentifier);

                    chkHideFromAdressBook.Checked = features.HideFromAdressBook;

                    // Chained assignment: both the checkbox and the visibility of the forwarding
                    // panel take the loaded flag, so the panel starts hidden when forwarding is
                    // off.
                    chkEnabledForwarding.Checked = ForwardSettingsPanel.Visible = features.ForwardingEnabled;
                    // The target and the keep-copy flag are filled only when forwarding is on.
                    // Save still reads both controls either way.
                    if (features.ForwardingEnabled)
                    {
                        eoForwarding.ForwardingTo = features.ForwardingTo;
                        chkDoNotDeleteOnForward.Checked = features.DeliverToMailboxAndForward;
                    }

                    // Called with the default 0, so the type label shows the stored account type
                    // and the type selector is seeded with it.
                    BindMailboxGeneralData();

                    BindEmailSignatureDropDown();

                    BindEmailSecurityData(itemId, accountName);
                }
                catch (Exception ex)
                {
                    // Any load failure is checked against licensing. If any Exchange service plan
                    // on the user's Office 365 licenses is not in use, the page shows a warning
                    // and hides the editor. Otherwise the original exception is shown.
                    bool missedLicense = false;
                    var o365Licenses = ES.Services.MicrosoftOnline.GetUserO365Licenses(PanelRequest.ItemID, PanelRequest.AccountID, true, false);
                    foreach (var license in o365Licenses)
                    {
                        // Plan names are lower-cased before the prefix test, so EXCHANGE_ and
                        // Exchange_ prefixes also match. A single unused matching plan in any
                        // license is enough to set missedLicense.
                        foreach (var plan in license.ServicePlans.Where(plan => plan.ServicePlanName.ToLower().StartsWith("exchange_")))
                        {
                            if (!plan.IsInUse)
                            {
                                missedLicense = true;
                            }
                        }
                    }

                    if (!missedLicense)
                    {
                        messageBox.ShowErrorMessage("EO_MAILBOX_FEATURES_SETTINGS_LOAD", ex);
                    }
                    else
                    {
                        messageBox.ShowWarningMessage("EO_MAILBOX_MAILBOX_SERVICEPLAN_DISABLED");
                        // Hiding the features panel and the button panel leaves nothing to edit or
                        // save.
                        FeaturesUpdatePanels.Visible = false;
                        buttonPanel.Visible = false;
                    }
                }
            }
        }

        /// <summary>
        /// Fetches the account by id. With mailboxTypeAfterChanging 0 (the page load), the label
        /// shows the resource text for the stored account type, keyed as the enum name plus
        /// ".Text", and the selector's start type is set from it. A nonzero value (after a
        /// conversion) takes the label from the selector's title for that type and leaves the start
        /// type unchanged.
        /// </summary>
        private void BindMailboxGeneralData(int mailboxTypeAfterChanging = 0)
        {
            var generalSettings = ES.Services.ExchangeOnline.GetAccountById(PanelRequest.ItemID, PanelRequest.AccountID);

            litDisplayName.Text = generalSettings.DisplayName;
            litMailboxType.Text = mailboxTypeAfterChanging == 0 ? GetLocalizedString($"{generalSettings.AccountType}.Text") : selMailboxType.GetMailboxTypeTitle(mailboxTypeAfterChanging);

            if (mailboxTypeAfterChanging == 0)
            {
                selMailboxType.StartSelectedType = generalSettings.AccountType;
            }
        }

        /// <summary>
        /// Rebuilds the signature list with "(None)" as value "0" first, followed by each
        /// organization signature under its ID. It then selects the account's current SignatureId.
        /// An id of 0 selects "(None)".
        /// </summary>
        private void BindEmailSignatureDropDown()
        {
            var signatures = new List<EmailSignature>(ES.Services.Organizations.GetOrganizationEmailSignatures(PanelRequest.ItemID));
            // Clearing first keeps the list free of duplicates if this runs again.
            ddlEmailSignatures.Items.Clear();
            ddlEmailSignatures.Items.Add(new ListItem("(None)", "0"));
            foreach (EmailSignature signature in signatures)
            {
                ddlEmailSignatures.Items.Add(new ListItem(signature.Name, signature.ID.ToString()));
            }

            EmailSignatureSettings settings = ES.Services.ExchangeServer.GetExchangeAccountEmailSignatureSettings(PanelRequest.AccountID, PanelRequest.ItemID);
            ddlEmailSignatures.SelectedValue = settings.SignatureId.ToString();
        }

        /// <summary>
        /// The email-security row shows only when the package has the EmailSecurity group. The
        /// daily journal rows also need the server-side setting, and the frequency row further
        /// needs an enabled protection report.
        /// </summary>
        private void BindEmailSecurityData(int itemId, string mailboxName)
        {
            bool isMailboxEmailSecurity = Cntx.Groups.ContainsKey("EmailSecurity");
            // The && short-circuit skips the server call entirely when the package has no
            // EmailSecurity group.
            bool isDailyJournalEmailsEnabled = isMailboxEmailSecurity && ES.Services.Servers.IsDailyJournalEmailsSettingsEnabled(PanelSecurity.PackageId);

            emailSecurityRow.Visible = isMailboxEmailSecurity;
            dailyJournalEmailRow.Visible = isDailyJournalEmailsEnabled;
            rowEmailProtectionReportFrequency.Visible = isDailyJournalEmailsEnabled;

            if (isMailboxEmailSecurity)
            {
                cbEmailSecurity.Checked = ES.Services.ExchangeOnline.IsEmailSecurityEnabled(itemId, mailboxName);
            }

            if (isDailyJournalEmailsEnabled)
            {
                var exchangeHelper = new ExchangeHelper();

                // The organization default is selected whenever the mailbox has no enabled report,
                // so checking the box later starts from that default.
                var orgDefaultProtectionReportFrequency = exchangeHelper.GetDefaultEmailSecurityRecipientProtectionReportFrequency(PanelRequest.ItemID, PanelSecurity.PackageId);
                var protectionReport = ES.Services.ExchangeOnline.GetRecipientProtectionReport(itemId, mailboxName);

                if (protectionReport != null)
                {
                    cbDailyJournalEmail.Checked = protectionReport.IsEnabled;
                    // Values are the enum's integer as a string. For example, an enabled report
                    // with frequency value 2 selects "2", and Save converts that back with
                    // Convert.ToInt32.
                    ddlEmailProtectionReportFrequency.SelectedValue = protectionReport.IsEnabled ? ((int)protectionReport.Frequency).ToString() : ((int)orgDefaultProtectionReportFrequency).ToString();
                    rowEmailProtectionReportFrequency.Visible = protectionReport.IsEnabled;
                }
                else
                {
                    cbDailyJournalEmail.Checked = false;
                    ddlEmailProtectionReportFrequency.SelectedValue = ((int)orgDefaultProtectionReportFrequency).ToString();
                    rowEmailProtectionReportFrequency.Visible = false;
                }
            }
        }

        #region Button Panel
        /// <summary>
        /// Returns false without any service call when page validation or the SIP check fails. The
        /// later steps run in order, and earlier writes are not undone here when a later
        /// email-security or journal call returns a negative code.
        /// </summary>
        override protected bool Save()
        {
            if (!Page.IsValid)
                return false;

            var accountName = PanelRequest.Name;
            int itemId = PanelRequest.ItemID;

            // Checked before building the features object, so an invalid SIP value blocks the
            // whole save.
            if (!umPolicySelector.SipIsValid())
            {
                messageBox.ShowErrorMessage("EO_MAILBOX_FEATURES_SIP_DOMAIN");
                return false;
            }

            var isSaved = false;
            try
            {
                // Every field is read from the controls, including the forwarding target and
                // keep-copy flag even when forwarding is unchecked. ActiveSync and OWA-for-devices
                // come from ViewState.
                var features = new ExchangeOnlineMailoboxFeatures
                {
                    CurrentRoleAssignmentPolicy = ddlRoleAssignmentPolicy.SelectedValue,
                    CurrentRetentionPolicy = ddlRetentionPolicy.SelectedValue,
                    CurrentAddressBookPolicy = ddlAddressBookPolicy.SelectedValue,
                    OwaEnabled = toOwa.GetState(),
                    ImapEnabled = toImap.GetState(),
                    PopEnabled = toPop.GetState(),
                    MapiEnabled = toMapi.GetState(),
                    LitigationHold = toLitigationHold.GetState(),
                    ArchiveEnabled = toArchiving.GetState(),
                    ActiveSyncEnabled = ActiveSyncState,
                    OWAforDevicesEnabled = OwaForDeviceState,
                    CurrentUmMailboxPolicy = umPolicySelector.GetMailboxPolicy(),
                    PhoneNumber = umPolicySelector.GetPhoneNumber(),
                    SipResourceIdentifier = umPolicySelector.GetResourceIdentifier(),
                    HideFromAdressBook = chkHideFromAdressBook.Checked,
                    ForwardingEnabled = chkEnabledForwarding.Checked,
                    ForwardingTo = eoForwarding.SelectedItem,
                    DeliverToMailboxAndForward = chkDoNotDeleteOnForward.Checked
                };

                var eoHelper = new ExchangeOnlineHelper(this);
                eoHelper.SaveMailboxFeatures(itemId, accountName, features);

                int emailSignatures;

                // "(None)" posts "0", which parses and is sent as signature id 0. Only a
                // non-numeric value skips the call.
                if (int.TryParse(ddlEmailSignatures.SelectedValue, out emailSignatures))
                {
                    ES.Services.ExchangeOnline.SetMailboxSignature(PanelRequest.AccountID, emailSignatures, PanelRequest.ItemID);
                }

                // Uses the same group test as BindEmailSecurityData, so the hidden checkbox is
                // never applied for packages without email security.
                if (Cntx.Groups.ContainsKey("EmailSecurity"))
                {
                    // A negative result shows the mapped message and returns before any daily
                    // journal change.
                    int setResult = ES.Services.ExchangeOnline.SetEmailSecurity(itemId, accountName, cbEmailSecurity.Checked, false);
                    if (setResult < 0)
                    {
                        messageBox.ShowResultMessage(setResult);
                        return false;
                    }

                    // Availability is queried again here rather than taken from the row's
                    // visibility.
                    if (ES.Services.Servers.IsDailyJournalEmailsSettingsEnabled(PanelSecurity.PackageId))
                    {
                        // Disable is sent only when the mailbox is currently subscribed.
                        // Unchecking an unsubscribed mailbox makes no call and leaves
                        // setDailyJournalResult at 0, which counts as success.
                        bool isMailboxSubscribed = ES.Services.ExchangeServer.IsDailyJournalEmailEnabled(PanelRequest.ItemID, PanelRequest.AccountID, true);

                        // The drop-down value is the enum's integer, for example "2" becomes
                        // frequency value 2. It is read even when the box is unchecked.
                        var frequency = (EmailSecurityRecipientProtectionReportFrequencyEnum)Convert.ToInt32(ddlEmailProtectionReportFrequency.SelectedValue);
                        int setDailyJournalResult = 0;
                        if (cbDailyJournalEmail.Checked)
                        {
                            setDailyJournalResult = ES.Services.ExchangeOnline.EnableDailyJournalEmail(itemId, accountName, frequency);
                        }
                        else if (isMailboxSubscribed)
                        {
                            setDailyJournalResult = ES.Services.ExchangeOnline.DisableDailyJournalEmail(itemId, accountName);
                        }

                        if (setDailyJournalResult < 0)
                        {
                            // The code -4007 gets its own warning. Any other negative code goes
                            // through the generic result message, and both paths return false.
                            if (setDailyJournalResult == -4007)
                            {
                                messageBox.ShowWarningMessage("EO_MAILBOX_FEATURES_DAILY_JOURNAL_UNAUTHORIZED");
                            }
                            else
                            {
                                messageBox.ShowResultMessage(setDailyJournalResult);
                            }
                            return false;
                        }
                    }
                }

                // Reached only when the features save did not throw and every optional call
                // returned a non-negative result.
                messageBox.ShowSuccessMessage("EO_MAILBOX_FEATURES");
                isSaved = true;
            }
            catch (Exception ex)
            {
                messageBox.ShowErrorMessage("EO_MAILBOX_FEATURES", ex);
                isSaved = false;
            }
            return isSaved;
        }
        #endregion

        /// <summary>
        /// Convert.ToBoolean(null) returns false, so a missing ViewState entry reads as disabled.
        /// </summary>
        private bool ActiveSyncState
        {
            get
            {
                return Convert.ToBoolean(ViewState[ActiveSyncStateKey]);
            }
            set
            {
                ViewState[ActiveSyncStateKey] = value;
            }
        }

        /// <summary>
        /// Flips the stored flag and relabels the link. Nothing is sent to the service until Save.
        /// </summary>
        protected void lnkActiveSync_Click(object sender, EventArgs e)
        {
            SetActiveSyncState(!ActiveSyncState);
        }

        /// <summary>
        /// Same ViewState pattern as ActiveSyncState: a missing entry reads as false.
        /// </summary>
        private bool OwaForDeviceState
        {
            get
            {
                return Convert.ToBoolean(ViewState[OwaForDeviceStatekey]);
            }
            set
            {
                ViewState[OwaForDeviceStatekey] = value;
            }
        }

        /// <summary>
        /// The link text is chosen inversely to the state. True shows the ActiveSyncDisabledState
        /// resource and false shows ActiveSyncEnabledState.
        /// </summary>
        private void SetActiveSyncState(bool state)
        {
            ActiveSyncState = state;
            lnkActiveSync.Text = (string)GetLocalResourceObject(state
               ? "ActiveSyncDisabledState"
               : "ActiveSyncEnabledState");
        }

        /// <summary>
        /// Mirrors SetActiveSyncState. True shows OwaForDeviceDisabledState and false shows
        /// OwaForDeviceEnabledState.
        /// </summary>
        private void SetOwaForDeviceState(bool state)
        {
            OwaForDeviceState = state;
            lnkOwaForDevice.Text = (string)GetLocalResourceObject(state
                ? "OwaForDeviceDisabledState"
                : "OwaForDeviceEnabledState");
        }

        protected void lnkOwaForDevice_Click(object sender, EventArgs e)
        {
            SetOwaForDeviceState(!OwaForDeviceState);
        }

        /// <summary>
        /// Only toggles visibility. The forwarding target and keep-copy values stay in the controls
        /// when the panel is hidden.
        /// </summary>
        protected void chkEnabledForwarding_CheckedChanged(object sender, EventArgs e)
        {
            ForwardSettingsPanel.Visible = chkEnabledForwarding.Checked;
        }

        #region Convert Mailbox
        /// <summary>
        /// Converts the mailbox immediately, independent of Save. The account is re-read so the
        /// comparison uses the stored type, and the conversion is addressed by the account's
        /// UserPrincipalName.
        /// </summary>
        protected void btnConvertMailbox_Click(object sender, EventArgs e)
        {
            try
            {
                var account = ES.Services.ExchangeOnline.GetAccountById(PanelRequest.ItemID, PanelRequest.AccountID);
                // Choosing the current type shows a warning and makes no service call.
                if ((int)account.AccountType == selMailboxType.SelectedType)
                {
                    messageBox.ShowWarningMessage("EXCHANGE_CONVERT_MAILBOX_SAME_TYPE");
                    return;
                }

                var result = ES.Services.ExchangeOnline.SetMailboxType(PanelRequest.ItemID, account.UserPrincipalName, selMailboxType.SelectedType);

                if (result < 0)
                {
                    messageBox.ShowResultMessage(result);
                    return;
                }
                messageBox.ShowSuccessMessage("EO_CONVERT_MAILBOX");
                // A nonzero type updates only the label. A SelectedType of 0 would be handled like
                // the page-load call and would reset the start type.
                BindMailboxGeneralData(selMailboxType.SelectedType);
                selMailboxType.BindMailboxTypes(selMailboxType.SelectedType.ToString());
            }
            catch (Exception ex)
            {
                messageBox.ShowErrorMessage("EO_CONVERT_MAILBOX",ex);
            }
        }

        #endregion

        /// <summary>
        /// Shows the frequency row only while daily journal emails are checked, matching the rule
        /// applied on load.
        /// </summary>
        protected void cbEnableDailyJournalEmail_CheckedChanged(object sender, EventArgs e)
        {
            rowEmailProtectionReportFrequency.Visible = cbDailyJournalEmail.Checked;
        }
    }
}

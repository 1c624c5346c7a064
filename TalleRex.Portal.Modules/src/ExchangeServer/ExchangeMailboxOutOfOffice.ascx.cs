/*
 * Code-behind for a page that shows and edits a mailbox's out-of-office settings. On first load,
 * BindSettings reads the settings and the account from the enterprise server into the checkbox,
 * the date boxes and the message editors. On every load, ToogleControls shows the date panel and
 * enables the messages only while the checkbox is ticked. Both save buttons run SaveSettings,
 * which validates the page, parses the dates, sends an ExchangeOOO to the server and then re-reads
 * the settings. The save-and-exit button redirects to the mailbox list only when SaveSettings has
 * set settingsSaved.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using TalleRex.Providers.HostedSolution;
using TalleRex.EnterpriseServer;
using TalleRex.Portal.ExchangeServer.UserControls;
using TalleRex.Portal.SkinControls;
using TalleRex.Portal.UserControls;

namespace TalleRex.Portal.ExchangeServer
{
    public class ExchangeMailboxOutOfOffice : TalleRexModuleBase
    {
        private PackageContext cntx;
        /// <summary>
        /// Set only after the server accepts a save, and false again on each new request;
        /// btnSaveExit_Click reads it to decide whether to leave the page.
        /// </summary>
        private bool settingsSaved;
        protected EnableAsyncTasksSupport asyncTasks;
        protected MailboxTitle MailboxTitle;
        protected MailboxTabs tabs;
        protected SimpleMessageBox messageBox;
        protected Panel General;
        protected SkinControls.SimpleCheckBox chkOooEnabled;
        protected Panel Dates;
        protected Localize locStartDate;
        protected TextBox txtStartDate;
        protected Localize locEndDate;
        protected TextBox txtEndDate;
        protected Panel Messages;
        protected Localize locExternalMessage;
        protected CynedexCKEditor txtExternalMessage;
        protected SkinControls.SimpleButton btnCopy;
        protected Localize locInternalMessage;
        protected CynedexCKEditor txtInternalMessage;
        protected ItemButtonPanel buttonPanel;
        protected ValidationSummary ValidationSummary1;

        /// <summary>
        /// Loads the cached package context for the current space on first access and keeps it in
        /// cntx for later reads in this page instance.
        /// </summary>
        PackageContext Cntx
        {
            get
            {
                if (cntx == null)
                {
                    cntx = PackagesHelper.GetCachedPackageContext(PanelSecurity.PackageId);
                }
                return cntx;
            }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // Binding only on the first request keeps the values the user typed from being
            // overwritten by server values on postback.
            if (!IsPostBack)
            {
                BindSettings();
            }
            // Runs on postbacks too, so the panels follow the checkbox state that was just posted.
            ToogleControls();
        }

        private void BindSettings()
        {
            try
            {
                ExchangeOOO ooo = ES.Services.ExchangeServer.GetMailboxOutOfOffice(PanelRequest.ItemID, PanelRequest.AccountID);
                chkOooEnabled.Checked = ooo.IsEnabled;
                txtExternalMessage.Text = ooo.ExternalMessage;
                txtInternalMessage.Text = ooo.InternalMessage;
                // Dates are shown as short dates in the current culture, the same culture
                // DateTime.TryParse uses when SaveSettings reads them back.
                txtStartDate.Text = ooo.StartTime.ToShortDateString();
                txtEndDate.Text = ooo.EndTime.ToShortDateString();
                var account = ES.Services.ExchangeServer.GetAccount(PanelRequest.ItemID, PanelRequest.AccountID);
                MailboxTitle.Account = account;
            }
            catch (Exception ex)
            {
                messageBox.ShowErrorMessage("EXCHANGE_GET_MAILBOX_SETTINGS", ex);
            }
        }

        private void ToogleControls()
        {
            // Dates is hidden and Messages is disabled whenever the checkbox is unticked.
            Dates.Visible = Messages.Enabled = chkOooEnabled.Checked;
        }

        private void SaveSettings()
        {
            if (!Page.IsValid)
                return;
            try
            {
                // When out of office is off, neither date is parsed and both stay at
                // DateTime.MinValue, which is what gets sent.
                DateTime startTime = new DateTime();

                // For example, a ticked box with start text that does not parse shows the
                // start-date error, and nothing is sent.
                if (chkOooEnabled.Checked && !DateTime.TryParse(txtStartDate.Text, out startTime))
                {
                    messageBox.ShowErrorMessage("EXCHANGE_OUTOFOFFICE_STARTDATE");
                    return;
                }

                DateTime endTime = new DateTime();
                if (chkOooEnabled.Checked && !DateTime.TryParse(txtEndDate.Text, out endTime))
                {
                    messageBox.ShowErrorMessage("EXCHANGE_OUTOFOFFICE_ENDDATE");
                    return;
                }

                // A ticked box becomes a Scheduled state bound to the two dates; an unticked box
                // becomes Disabled.
                var ooo = new ExchangeOOO
                {
                    State = chkOooEnabled.Checked ? ExchangeOOFState.Scheduled : ExchangeOOFState.Disabled,
                    ExternalMessage = txtExternalMessage.Text,
                    InternalMessage = txtInternalMessage.Text,
                    StartTime = startTime,
                    EndTime = endTime
                };
                int result = ES.Services.ExchangeServer.SetMailboxOutOfOffice(PanelRequest.ItemID, PanelRequest.AccountID, ooo);
                // A negative result is an error code, which ShowResultMessage turns into a
                // message.
                if (result < 0)
                {
                    messageBox.ShowResultMessage(result);
                    return;
                }

                settingsSaved = true;
                messageBox.ShowSuccessMessage("EXCHANGE_UPDATE_MAILBOX_OOO");
                // Re-reads the settings so the form shows what the server now holds.
                BindSettings();
            }
            catch (Exception ex)
            {
                messageBox.ShowErrorMessage("EXCHANGE_UPDATE_MAILBOX_OOO", ex);
            }
        }

        protected void btnSave_Click(object sender, EventArgs e)
        {
            SaveSettings();
        }

        protected void btnSaveExit_Click(object sender, EventArgs e)
        {
            SaveSettings();
            // Stops here after any failed validation, date parse or server error, so the error
            // message stays on screen.
            if (!settingsSaved)
                return;
            Response.Redirect(PortalUtils.EditUrl("ItemID", PanelRequest.ItemID.ToString(), "mailboxes",
                "SpaceID=" + PanelSecurity.PackageId));
        }
    }
}

/*
 * Edits a mailbox's automatic reply settings: an enable check box, start and end dates, and
 * external and internal messages. The first request loads them from the service, and every request
 * then shows or hides the date panel and enables or disables the message editors to match the
 * check box. Save checks the dates only when replies are enabled, writes the settings and rebinds
 * from the service.
 */
using System;
using System.Web.UI.WebControls;
using TalleRex.Portal.ExchangeOnline.UserControls.Tools;
using TalleRex.Providers.ExchangeOnlineServices;

namespace TalleRex.Portal.ExchangeOnline
{
    public partial class EoMailboxOof : ExchangeOnlineModuleBase
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!Page.IsPostBack)
            {
                BindSettings();
            }
            // Called outside the IsPostBack check so the panels follow the check box after each
            // postback, not only after the first load.
            ToogleControls();
        }

        private void BindSettings()
        {
            try
            {
                var config = ES.Services.ExchangeOnline.GetMailboxOofSettings(PanelRequest.ItemID, PanelRequest.Name);

                chkOooEnabled.Checked = config.IsEnabled;
                txtExternalMessage.Text = config.ExternalMessage;
                txtInternalMessage.Text = config.InternalMessage;
                // Only the date part is shown, so a saved value parses back to midnight of that
                // date.
                txtStartDate.Text = config.StartTime.ToShortDateString();
                txtEndDate.Text = config.EndTime.ToShortDateString();

                var account = ES.Services.ExchangeOnline.GetExchangeOnlineMaiboxGeneralData(PanelRequest.ItemID, PanelRequest.Name);
                litDisplayName.Text = account.DisplayName;
            }
            catch (Exception ex)
            {
                messageBox.ShowErrorMessage("EXCHANGE_GET_MAILBOX_SETTINGS", ex);
            }
        }

        protected override bool Save()
        {
            if (!Page.IsValid)
                return false;

            try
            {
                // Stays default(DateTime) when replies are disabled, and that value is what gets
                // sent.
                DateTime startDate = default(DateTime);

                if (chkOooEnabled.Checked && !DateTime.TryParse(txtStartDate.Text, out startDate))
                {
                    messageBox.ShowErrorMessage("EXCHANGE_OUTOFOFFICE_STARTDATE");
                    return false;
                }

                DateTime endDate = default(DateTime);

                if (chkOooEnabled.Checked)
                {
                    // The end date must parse and not be earlier than now; for example, today's
                    // date parses to midnight, which has already passed, so it is rejected just as
                    // yesterday's would be.
                    if (!DateTime.TryParse(txtEndDate.Text, out endDate) || endDate < DateTime.Now)
                    {
                        messageBox.ShowErrorMessage("EXCHANGE_OUTOFOFFICE_ENDDATE");
                        return false;
                    }
                }

                var config = new ExchangeOnlineOutOfOffice
                {
                    AutoReplyState = chkOooEnabled.Checked ? Providers.Base.HostedSolution.ExchangeOOFState.Scheduled : Providers.Base.HostedSolution.ExchangeOOFState.Disabled,
                    ExternalMessage = txtExternalMessage.Text,
                    InternalMessage = txtInternalMessage.Text,
                    StartTime = startDate,
                    EndTime = endDate,
                };

                ES.Services.ExchangeOnline.SetMailboxOofSettings(PanelRequest.ItemID, PanelRequest.Name, config);
                messageBox.ShowSuccessMessage("EXCHANGE_UPDATE_MAILBOX_OOO");
                // Rebinding shows what the service holds after the write.
                BindSettings();
                return true;
            }
            catch (Exception ex)
            {
                messageBox.ShowErrorMessage("EXCHANGE_UPDATE_MAILBOX_OOO", ex);
                return false;
            }
        }

        private void ToogleControls()
        {
            Dates.Visible = Messages.Enabled = chkOooEnabled.Checked;
        }
    }
}

/*
 * Shows and saves a mailbox's mail flow settings through the eoMailFlow child control. On first
 * load the account's display name and current mail flow are read from the service and copied into
 * the control. Save checks the page and the control, then writes sender authentication and the
 * accept and reject lists in one call and forwarding in a second call.
 */
using System;
using System.Linq;
using System.Web.Services;
using TalleRex.Portal.ExchangeOnline.UserControls.Tools;

namespace TalleRex.Portal.ExchangeOnline
{
    public partial class EoMailboxMailFlow : ExchangeOnlineModuleBase
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                BindSettings();
            }
        }

        private void BindSettings()
        {
            try
            {
                // If reading the account fails, the mail flow read below is skipped too, because
                // both share one try block.
                var account = ES.Services.ExchangeOnline.GetAccount(PanelRequest.ItemID, PanelRequest.Name);
                litDisplayName.Text = account.DisplayName;

                var mailflow = ES.Services.ExchangeOnline.GetMailboxMailFlow(PanelRequest.ItemID, PanelRequest.Name);

                eoMailFlow.RequireSenderAuthenticationEnabled = mailflow.RequireSenderAuthenticationEnabled;
                eoMailFlow.AcceptAccounts = mailflow.AcceptAccounts;
                eoMailFlow.RejectAccounts = mailflow.RejectAccounts;

                eoMailFlow.ForwardingAddress = mailflow.ForwardingAddress;
                eoMailFlow.DeliverToMailboxAndForward = mailflow.DeliverToMailboxAndForward;
            }
            catch (Exception ex)
            {
                messageBox.ShowErrorMessage("EXCHANGE_GET_MAILBOX_MAILFLOW", ex);
            }
        }

        protected override bool Save()
        {
            if (!Page.IsValid)
                return false;

            // Page validators run first, then the child control's own checks; either one failing
            // stops Save before any service call.
            if (!eoMailFlow.Validate())
            {
                return false;
            }

            try
            {
                // Forwarding fields are left out of this object; they are set by the separate
                // SetForwardingAddress call below.
                var mailFlow = new TalleRex.Providers.Base.ExchangeOnlineServices.ExchangeOnlineMailboxMailFlow
                {
                    RequireSenderAuthenticationEnabled = eoMailFlow.RequireSenderAuthenticationEnabled,

                    AcceptAccounts = eoMailFlow.AcceptAccounts.ToList(),
                    RejectAccounts = eoMailFlow.RejectAccounts.ToList()
                };

                ES.Services.ExchangeOnline.SetMailboxMailFlow(PanelRequest.ItemID, PanelRequest.Name, mailFlow);

                // This runs after the first call has already been applied, so if it throws, the
                // accept and reject changes stay stored while Save still returns false.
                ES.Services.ExchangeOnline.SetForwardingAddress(PanelRequest.ItemID, PanelRequest.Name,
                    eoMailFlow.EnableForwarding.Checked, 
                    eoMailFlow.ForwardingAddresses.SelectedItem.PrimaryEmailAddress, 
                    eoMailFlow.DoNotDeleteOnForward.Checked);

                messageBox.ShowSuccessMessage("EXCHANGE_UPDATE_MAILBOX_MAILFLOW");
            }
            catch (Exception ex)
            {
                messageBox.ShowErrorMessage("EXCHANGE_UPDATE_MAILBOX_MAILFLOW", ex);
                return false;
            }
            return true;
        }       
    }
}

/*
 * Manages the email addresses of one organization user's mailbox, chosen by the request's item and
 * account IDs. BindEmails is the single refresh path: it loads the addresses into the grid, sets
 * the total and display name, and disables the set-primary and delete buttons when only one row is
 * shown. Each action handler calls the organization service, shows a negative result as an error
 * code in the message box, and rebinds only after a non-negative result. Row selections come from
 * each row's chkSelect checkbox paired with that row's data key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using TalleRex.EnterpriseServer;
using TalleRex.Providers.HostedSolution;
using TalleRex.Portal.ExchangeServer.UserControls;

namespace TalleRex.Portal.ExchangeServer
{
    public class OrganizationUserEmailAddresses : TalleRexModuleBase
    {
        protected System.Web.UI.WebControls.Image Image1;
        protected Localize locTitle;
        protected Literal litDisplayName;
        protected TalleRex.Portal.ExchangeServer.UserControls.UserTabs tabs;
        protected TalleRex.Portal.UserControls.SimpleMessageBox messageBox;
        protected Label lblAddEmail;
        protected Localize locAccount;
        protected TalleRex.Portal.ExchangeServer.UserControls.EmailAddress email;
        protected TalleRex.Portal.SkinControls.SimpleButton btnAddEmail;
        protected CollapsiblePanel secExistingAddresses;
        protected Panel ExistingAddresses;
        protected GridView gvEmails;
        protected Localize locTotal;
        protected Label lblTotal;
        protected TalleRex.Portal.SkinControls.SimpleButton btnSetAsPrimary;
        protected TalleRex.Portal.SkinControls.SimpleButton btnDeleteAddresses;
        protected ItemButtonPanel buttonPanel;

        protected void Page_Load(object sender, EventArgs e)
        {
            // On postbacks the grid is not reloaded here; the handlers call BindEmails after a
            // change.
            if (!IsPostBack)
            {
                BindEmails();
            }
        }

        private void BindEmails()
        {
            ExchangeEmailAddress[] addresses = ES.Services.Organizations.GetMailboxEmailAddresses(PanelRequest.ItemID, PanelRequest.AccountID);

            gvEmails.DataSource = addresses;
            gvEmails.DataBind();
            lblTotal.Text = addresses.Length.ToString();

            OrganizationUser user = ES.Services.Organizations.GetUserGeneralSettings(PanelRequest.ItemID, PanelRequest.AccountID);
            litDisplayName.Text = user.DisplayName;

            // Exactly one row switches both buttons off; nothing here switches them back on, the
            // add handler does.
            if (gvEmails.Rows.Count == 1)
            {
                btnDeleteAddresses.Enabled = false;
                btnSetAsPrimary.Enabled = false;
            }
        }

        protected void btnAddEmail_Click(object sender, EventArgs e)
        {
            // Does nothing when page validation fails.
            if (!Page.IsValid) return;
            // Both buttons are re-enabled before the call, so they stay on even if the add fails.
            btnDeleteAddresses.Enabled = true;
            btnSetAsPrimary.Enabled = true;
            try
            {
                // The address is lowercased before sending. The return on a negative result skips
                // the reset at the end, so the entered account name is kept.
                int result = ES.Services.Organizations.AddMailboxEmailAddress(PanelRequest.ItemID, PanelRequest.AccountID, email.Email.ToLower());
                if (result < 0)
                {
                    messageBox.ShowResultMessage(result);
                    return;
                }
                BindEmails();
            }
            catch (Exception ex)
            {
                messageBox.ShowErrorMessage("EXCHANGE_MAILBOX_ADD_EMAIL", ex);
            }
            // Reached after success or after an exception, clearing AccountName.
            email.AccountName = String.Empty;
        }

        protected void btnSetAsPrimary_Click(object sender, EventArgs e)
        {
            try
            {
                string emailAddress = null;

                bool selected = false;
                // Only the first checked row is used; any other checked rows are ignored.
                for (int i = 0; i < gvEmails.Rows.Count; i++)
                {
                    CheckBox chkSelect = (CheckBox)gvEmails.Rows[i].FindControl("chkSelect");

                    if (chkSelect.Checked)
                    {
                        selected = true;
                        emailAddress = gvEmails.DataKeys[i].Value.ToString();
                        break;
                    }
                }
                // With nothing checked the warning is shown, emailAddress stays null and no
                // service call follows.
                if (!selected)
                {
                    messageBox.ShowWarningMessage("PRIMARY_EMAIL_IS_NOT_CHECKED");
                }

                if (emailAddress != null)
                {
                    int result = ES.Services.Organizations.SetMailboxPrimaryEmailAddress(PanelRequest.ItemID, PanelRequest.AccountID, emailAddress);
                    if (result < 0)
                    {
                        messageBox.ShowResultMessage(result);
                        return;
                    }

                    // Rebound before the success message so the list reflects the change.
                    BindEmails();
                    messageBox.ShowSuccessMessage("EXCHANGE_MAILBOX_SET_DEFAULT_EMAIL");
                }
            }
            catch (Exception ex)
            {
                messageBox.ShowErrorMessage("EXCHANGE_MAILBOX_SET_DEFAULT_EMAIL", ex);
            }
        }

        protected void btnDeleteAddresses_Click(object sender, EventArgs e)
        {
            List<string> emails = new List<string>();
            bool emailsContainsUpn = false;
            // Fetched again to look up the IsUserPrincipalName flag of each checked address by
            // exact string match against the row's data key.
            ExchangeEmailAddress[] addrs = ES.Services.Organizations.GetMailboxEmailAddresses(PanelRequest.ItemID, PanelRequest.AccountID);
            for (int i = 0; i < gvEmails.Rows.Count; i++)
            {
                CheckBox chkSelect = (CheckBox)gvEmails.Rows[i].FindControl("chkSelect");

                if (chkSelect.Checked)
                {
                    // Every checked row is collected, user principal name addresses included, and
                    // all are sent to the delete call.
                    emails.Add(gvEmails.DataKeys[i].Value.ToString());

                    foreach (var addr in addrs)
                    {
                        if (gvEmails.DataKeys[i].Value.ToString() == addr.EmailAddress)
                        {
                            if (addr.IsUserPrincipalName)
                            {
                                emailsContainsUpn = true;
                                break;
                            }
                        }
                    }
                }
            }

            // Nothing checked: a warning and no service call.
            if (emails.Count == 0)
            {
                messageBox.ShowWarningMessage("DIST_LIST_SELECT_EMAILS_TO_DELETE");
                return;
            }
            try
            {
                int result = ES.Services.Organizations.DeleteMailboxEmailAddresses(PanelRequest.ItemID, PanelRequest.AccountID, emails.ToArray());
                if (result < 0)
                {
                    messageBox.ShowResultMessage(result);
                    return;
                }

                // After a non-negative result, any checked user principal name address adds a
                // warning that not every address was deleted; the list is rebound either way.
                if (emailsContainsUpn)
                {
                    messageBox.ShowWarningMessage("NOT_ALL_EMAIL_ADDRESSES_DELETED");
                }
                BindEmails();
            }
            catch (Exception ex)
            {
                messageBox.ShowErrorMessage("EXCHANGE_MAILBOX_DELETE_EMAILS", ex);
            }
        }

        protected void btnSaveExit_Click(object sender, EventArgs e)
        {
            // Goes to the mailboxes edit page of the same item, passing the current package ID as
            // SpaceID.
            this.Response.Redirect(PortalUtils.EditUrl("ItemID", PanelRequest.ItemID.ToString(), "mailboxes", $"SpaceID={PanelSecurity.PackageId.ToString()}"));
        }

        protected void btnSave_Click(object sender, EventArgs e)
        {
            // Only shows a success message; adds, deletions and primary changes are sent by their
            // own handlers.
            messageBox.ShowSuccessMessage("REQUEST_COMPLETED_SUCCESFULLY");
        }
    }
}

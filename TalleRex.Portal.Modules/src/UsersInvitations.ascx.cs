/*
 * Control listing user invitations, with resend and reject actions. A row's "RegenerateAndSend"
 * command resends the invite for that row's user id. Rejection is a two-step flow: a client
 * postback aimed at the reject panel carries the user id, which is stored in a hidden field and
 * the panel is refreshed; the reject button then reads that field together with the typed reason.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using TalleRex.Extensions;
using TalleRex.EnterpriseServer;
using TalleRex.Portal.SkinControls;


namespace TalleRex.Portal
{
    public partial class UsersInvitations : TalleRexControlBase
    {
        #region Page events

        protected void Page_Load(object sender, EventArgs e)
        {
            // Only postbacks whose event target is the reject panel's ID are handled here; the
            // argument is taken as the selected user id.
            if (Request["__EVENTTARGET"] == RejectInvitePanel.ID)
            {
                var selectedUserId = Request["__EVENTARGUMENT"];
                hdUserId.Value = selectedUserId;
                RejectInvitePanel.Update();
            }
        }

        protected void UsersInvitationsDataTable_OnRowCommand(object s, CommandEventArgs e)
        {
            // The row's command argument holds the user id and is converted before the command
            // name is checked.
            int userId = Convert.ToInt32(e.CommandArgument.ToString());
            if (e.CommandName == "RegenerateAndSend")
            {
                try
                {
                    var uri = HttpContext.Current.Request.Url;
                    // Same link shape as the invite module: the current scheme, host and path with
                    // "?pid=Login&invite=" as the query.
                    var redirectLink = uri.Scheme + "://" + uri.Authority + uri.AbsolutePath + "?pid=Login&invite=";
                    ES.Services.Users.ReInviteUser(userId, redirectLink, true);
                    messageBox.ShowSuccessMessage("ENTERPRISE_STORAGE_RESEND_USER_INVITATION");
                }
                catch (Exception exception)
                {
                    messageBox.ShowErrorMessage("ENTERPRISE_STORAGE_RESEND_USER_INVITATION", exception);
                }
            }
        }

        #endregion

        #region Event handlers

        protected void btRejectInvitation_OnClick(object sender, EventArgs e)
        {
            try
            {
                // A blank or whitespace-only reason shows a warning and sends nothing to the
                // service.
                if (string.IsNullOrWhiteSpace(txtReason.Text))
                {
                    messageBox.ShowWarningMessage("USER_REJECT");
                    return;
                }
                // The user id comes from the hidden field filled by the panel postback; a
                // non-numeric value throws and shows the error message.
                ES.Services.Users.RejectUser(int.Parse(hdUserId.Value), txtReason.Text.Trim());
                messageBox.ShowSuccessMessage("USER_REJECT");
            }
            catch (Exception ex)
            {
                messageBox.ShowErrorMessage("USER_REJECT", ex);
            }
        }
        #endregion
    }
}

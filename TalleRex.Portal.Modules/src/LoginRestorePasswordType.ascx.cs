/*
 * First step of password restore: on the first load it looks up the user named in the request. It
 * stops and hides the send button when no user is found, when a peer invitation exists or has
 * expired, or when no restore types come back. Otherwise it shows a radio button with its address
 * for each returned channel. The send button asks the server to send a code by the chosen channel,
 * then moves to the code step with that channel in the URL.
 */
namespace TalleRex.Portal
{
    using TalleRex.EnterpriseServer;
    using TalleRex.WebPortal;
    using TalleRex.WebPortal.Code.Urls;
    using System;

    public partial class LoginRestorePasswordType : TalleRexModuleBase
    {
        #region Properties

        protected string UserName
        {
            get { return Request["UserName"]; }
        }

        #endregion

        #region Event Handlers

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                int userId = ES.Services.Authentication.GetUserIdByUsername(this.UserName, Request.UserHostAddress);
                // A user id of 0 is treated as not found; the checks stop at the first that fails,
                // and each one hides the send button.
                if (userId == 0)
                {
                    ShowErrorMessage("PASSWORD_RESTORE_TYPES");
                    btnSend.Visible = false;
                    return;
                }

                PeerInvitation peerInvitation = ES.Services.Authentication.GetPeerInvitationByUserId(userId);
                if (peerInvitation != null)
                {
                    ShowWarningMessage("PEER_CANT_CHANGE_PASSWORD_WITH_INVITE_CODE");
                    btnSend.Visible = false;
                    return;
                }

                if (ES.Services.Authentication.PeerInvitationIsExpired(userId))
                {
                    ShowWarningMessage("PEER_INVITATION_CODE_EXPIRED");
                    btnSend.Visible = false;
                    return;
                }

                UserRestoreType[] types = ES.Services.Authentication.GetRestoreTypes(this.UserName, Request.UserHostAddress);
                if (types == null || types.Length == 0)
                {
                    ShowErrorMessage("PASSWORD_RESTORE_TYPES");
                    btnSend.Visible = false;
                    return;
                }

                // When both channels come back, SMS ends up checked and email unchecked in any
                // order, because only the SmsOrCall case sets Checked; types other than these two
                // are skipped.
                foreach (UserRestoreType type in types)
                {
                    switch (type.Type)
                    {
                        case UserRestoreTypes.Email:
                            radEmail.Text = GetLocalizedString("radEmail") + type.Address;
                            radEmail.Visible = true;
                            break;

                        case UserRestoreTypes.SmsOrCall:
                            {
                                radSms.Text = GetLocalizedString("radSms") + type.Address;
                                radSms.Visible = radSms.Checked = true;
                                radEmail.Checked = false;
                            }
                            break;
                    }
                }
            }
        }

        protected void btnSendCode_Click(object sender, EventArgs e)
        {
            try
            {
                // Email is the default: SMS is used only when its radio button is checked, so with
                // neither checked the code goes by email.
                UserRestoreTypes type = UserRestoreTypes.Email;

                if (radSms.Checked)
                {
                    type = UserRestoreTypes.SmsOrCall;
                }

                int result = ES.Services.Authentication.SendPasswordReminder(this.UserName, Request.UserHostAddress, type);
                if (result < 0)
                {
                    ShowResultMessage(result);
                    return;
                }

                LoginUrlHelper urlHelper = new LoginUrlHelper(this);
                // The chosen type goes into the URL so the code page's Type property can resend by
                // the same channel.
                Response.Redirect(urlHelper.GetRestorePasswordCodeUrl(this.UserName, type));
            }
            catch (Exception ex)
            {
                ShowErrorMessage("PASSWORD_RESTORE_CODE_SENT", ex);
            }
        }

        protected void btnCancel_Click(object sender, EventArgs e)
        {
            LoginUrlHelper urlHelper = new LoginUrlHelper(this);
            Response.Redirect(urlHelper.GetForgetPasswordUrl());
        }

        #endregion
    }
}

/*
 * Module that lets an admin resend an invitation to, or reject, the user named by the request's
 * UserID. The host page sets IsSelf, SelfCreatedUser and EnableRejection, which decide which
 * buttons show and how the resend is made. A successful rejection raises RejectUser so the host
 * can react.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using TalleRex.EnterpriseServer;
using TalleRex.Extensions;
using TalleRex.Portal.SkinControls;


namespace TalleRex.Portal
{
    public partial class InviteUser : TalleRexModuleBase
    {
        /// <summary>
        /// Raised only after RejectUser succeeds at the service, never on validation failure or
        /// error.
        /// </summary>
        public event EventHandler RejectUser;
        public bool IsSelf
        {
            get;
            set;
        }

        public bool SelfCreatedUser
        {
            get;
            set;
        }

        public bool EnableRejection { get; set; }

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                BindButton();
            }

            // Reset on every request, so a blank-reason failure from an earlier postback does not
            // stick; the reject handler sets it false again when needed.
            valRejectReason.IsValid = true;
        }

        /// <summary>
        /// A plain User always sees Invite, and sees Reject only when EnableRejection is set. For
        /// other roles, IsSelf hides both, and otherwise the markup defaults stay.
        /// </summary>
        private void BindButton()
        {
            if (PanelSecurity.EffectiveUser.Role == UserRole.User)
            {
                btnInvite.Visible = true;
                bntReject.Visible = EnableRejection;
                return;
            }

            if (IsSelf)
            {
                btnInvite.Visible = false;
                bntReject.Visible = false;
            }
        }

        protected void btnInvite_OnClick(object sender, EventArgs e)
        {
            try
            {
                var uri = HttpContext.Current.Request.Url;
                var redirectLink = uri.Scheme + "://" + uri.Authority + uri.AbsolutePath + "?pid=Login&invite=";
                ES.Services.Users.ReInviteUser(PanelRequest.UserID, redirectLink, SelfCreatedUser);
                ShowSuccessMessage("USER_INVITATION_INVITE");
            }
            catch (Exception ex)
            {
                ShowErrorMessage("USER_INVITATION_INVITE", ex);
            }
        }

        protected void btnReject_OnClick(object sender, EventArgs e)
        {
            try
            {
                // A whitespace-only reason counts as blank, so it fails the validator and no
                // rejection is sent.
                if (txtRejectionReason.Text.IsNullOrWhiteSpace())
                {
                    valRejectReason.IsValid = false;
                    return;
                }

                ES.Services.Users.RejectUser(PanelRequest.UserID, txtRejectionReason.Text);
                ShowSuccessMessage("USER_REJECT");
                RejectUser?.Invoke(this, new EventArgs());
            }
            catch (Exception ex)
            {
                ShowErrorMessage("USER_REJECT", ex);
            }
        }
    }
}

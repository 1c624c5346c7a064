/*
 * Shows and changes the link between a portal user and a Microsoft external login. BindUser
 * configures the external login settings on first load, keeps the user id in ViewState and sets up
 * the Microsoft row. It also reports the outcome of an association saved in session. The button
 * dissociates at once when an identity exists. Otherwise it starts an external challenge whose
 * callback associates the identity, stores success or the exception in session and redirects back.
 * The next non-postback BindUser then shows and clears that outcome.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using TalleRex.EnterpriseServer;
using TalleRex.EnterpriseServer.Base.ExternalLogin;
using TalleRex.Portal.Code.Helpers;
using Newtonsoft.Json;

namespace TalleRex.Portal
{
    public partial class ExternalLogin : TalleRexControlBase
    {
        /// <summary>
        /// Session keys that carry the association outcome across the redirect that ends the
        /// external challenge.
        /// </summary>
        private const string SessionExternalLoginResult = "ExternalLogin_ExternalLoginResult";
        private const string SessionExternalLoginException = "ExternalLogin_ExternalLoginException";

        public void BindUser(int? userId)
        {
            if (!IsPostBack)
            {
                // The settings are fetched through the callback only on the first, non-postback
                // load.
                ExternalLoginAuthManager.ConfigureExternalLoginSettingsIfNecessary(ExternalLoginDest.Panel, () => ES.Services.Authentication.GetExternalLoginSettings(ExternalLoginDest.Panel));
            }

            // Without a user id the Microsoft row is hidden and nothing else is bound, so UserId
            // stays unset.
            if (!userId.HasValue)
            {
                rowMicrosoft.Visible = false;
                return;
            }

            UserId = userId.Value;
            BindMicrosoft(userId.Value);

            // The section and panel follow the Microsoft row, the only provider row bound here.
            secExternalLogin.Visible = pnlExternalLogin.Visible = rowMicrosoft.Visible;
            
            // Checked only on non-postback loads, which is how the page is reached after the
            // challenge callback redirects.
            if (!IsPostBack && Session[SessionExternalLoginResult] != null)
            {
                if ((bool)Session[SessionExternalLoginResult])
                {
                    MessageBox.ShowSuccessMessage("REQUEST_COMPLETE");
                }
                else
                {
                    // The exception is read with as, so the error message gets null if no
                    // exception was stored.
                    MessageBox.ShowErrorMessage("REQUEST_COMPLETE", Session[SessionExternalLoginException] as Exception);
                }

                // Cleared so the outcome message is shown once only.
                Session[SessionExternalLoginResult] = null;
                Session[SessionExternalLoginException] = null;
            }
        }

        public bool RequireExternalLogin
        {
            get
            {
                return chkRequireExternalLogin.Checked;
            }
            set
            {
                chkRequireExternalLogin.Checked = value;
            }
        }

        /// <summary>
        /// An empty identity from the service means no link, so the button offers Enable; otherwise
        /// the identity is shown and the button offers Disable.
        /// </summary>
        private void BindMicrosoft(int userId)
        {
            rowMicrosoft.Visible = ExternalLoginAuthManager.ExternalLoginEnabled(ExternalLoginType.Microsoft, ExternalLoginDest.Panel);
            if (!rowMicrosoft.Visible) return;
            
            lblMicrosoftIdentity.Text = ES.Services.Users.GetExternalLoginIdentity(ExternalLoginType.Microsoft, userId);

            if (String.IsNullOrEmpty(lblMicrosoftIdentity.Text))
            {
                lblMicrosoftIdentity.Visible = false;
                btnMicrosoft.Text = GetLocalizedString("Enable.Text");
                btnMicrosoft.CssClass = "btn btn-labeled btn-dange";
            }
            else
            {
                lblMicrosoftIdentity.Visible = true;
                btnMicrosoft.Text = GetLocalizedString("Disable.Text");
                btnMicrosoft.CssClass = "btn btn-labeled btn-primary";
            }

            // Only the logged-in user can change their own link; viewing another user leaves the
            // button disabled.
            btnMicrosoft.Enabled = userId == PanelSecurity.LoggedUserId;
        }

        /// <summary>
        /// Kept in ViewState so the click handler, which runs on a later postback, still knows the
        /// bound user.
        /// </summary>
        private int UserId
        {
            get
            {
                return (int)ViewState["UserId"];
            }
            set
            {
                ViewState["UserId"] = value;
            }
        }

        protected void btnMicrosoft_Click(object sender, EventArgs e)
        {
            AssociateOrDissociate(ExternalLoginType.Microsoft);
        }

        private void AssociateOrDissociate(ExternalLoginType type)
        {
            // The identity is fetched again at click time to choose between associate and
            // dissociate, not read from the label.
            if (String.IsNullOrEmpty(ES.Services.Users.GetExternalLoginIdentity(type, UserId))) //Associate
            {
                // The id and URL are copied into locals before the lambda, so the callback relies
                // on HttpContext.Current rather than on this control's ViewState or Request.
                var userId = UserId;
                var redirectUrl = Request.Url.ToString();

                ExternalLoginAuthManager.ExternalLoginChallange(type, ExternalLoginDest.Panel, identity =>
                {
                    var context = HttpContext.Current;
                    bool success = true;
                    try
                    {
                        // identity is a delegate and is invoked here to get the value to
                        // associate.
                        ES.Services.Users.AssociateExternalLogin(type, userId, identity());
                    }
                    catch (Exception ex)
                    {
                        success = false;
                        context.Session[SessionExternalLoginException] = ex;
                    }
                    context.Session[SessionExternalLoginResult] = success;

                    context.Response.Redirect(redirectUrl);
                });
            }
            else //Dissociate
            {
                try
                {
                    ES.Services.Users.DissociateExternalLogin(type, UserId);
                    MessageBox.ShowSuccessMessage("REQUEST_COMPLETE");
                }
                catch (Exception ex)
                {
                    MessageBox.ShowErrorMessage("REQUEST_COMPLETE", ex);
                }

                // Rebinding refreshes the label, button text and style after the dissociation.
                BindUser(UserId);
            }
        }
    }
}

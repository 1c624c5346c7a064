using System;
using System.Web.UI.WebControls;
using TalleRex.Portal.Code.Framework;
using TalleRex.Portal.UserControls;
using TalleRex.WebPortal.Code.Urls;

namespace TalleRex.Portal
{
    /// <summary>
    /// The sign-in form of the Login page (pid=Login): user name, password, "remember me", and a link to restore the
    /// password. Its base, TalleRexLoginModule, does the enterprise server's sign-in and leads each result code on to
    /// the steps after it (two_factor, ...); the restore link leads the typed name on to restore_password_type.
    /// </summary>
    public class Login : TalleRexLoginModule
    {
        protected SimpleMessageBox messageBox;
        protected TextBox txtUsername;
        protected TextBox txtPassword;
        protected CheckBox chkRemember;
        protected Button btnLogin;
        protected LinkButton lnkForgotPassword;

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack && Request.IsAuthenticated && PanelSecurity.LoggedUser != null)
                Response.Redirect(PortalUtils.DefaultPageUrl);
        }

        protected void lnkForgotPassword_Click(object sender, EventArgs e)
        {
            Response.Redirect(new LoginUrlHelper(this).GetRestorePasswordTypeUrl(txtUsername.Text.Trim()));
        }

        protected void btnLogin_Click(object sender, EventArgs e)
        {
            if (string.IsNullOrWhiteSpace(txtUsername.Text) || string.IsNullOrEmpty(txtPassword.Text))
            {
                ShowErrorMessage("LOGIN_EMPTY");
                return;
            }

            try
            {
                AuthenticateUser(txtUsername.Text.Trim(), txtPassword.Text, chkRemember.Checked, null, null, null,
                    PanelSecurity.ClientIp, null);
            }
            catch (System.Threading.ThreadAbortException)
            {
                throw;
            }
            catch (Exception ex)
            {
                ShowErrorMessage("LOGIN", ex);
            }
        }
    }
}

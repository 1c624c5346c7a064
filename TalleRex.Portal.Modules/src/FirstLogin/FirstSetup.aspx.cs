/*
 * Runs the first-install setup page, where the initial account gets a username and password. On
 * the first request, the page checks by client IP whether the install is still new. If so, it
 * loads the password policy into the password control; otherwise it sends the user to the login
 * page. The credentials button saves the new username and password and clears the cache. It then
 * logs in with those credentials and goes on to the FirstLoginWizard page. On every request, a
 * PreRender handler rebuilds the wizard sidebar, whose items get CSS classes from
 * GetClassForWizardStep.
 */
namespace TalleRex.Portal.FirstLogin
{
    using System;
    using System.Web;
    using Portal.UserControls;
    using EnterpriseServer;
    using System.Web.UI.WebControls;
    using System.Web.UI;
    using System.Web.Security;
    using TalleRex.WebPortal.Code;


    public partial class FirstSetup : TalleRexModuleBase
    {
        #region Page_Load
        protected void Page_Load(object sender, EventArgs e)
        {
         
            // Set-up runs only on the first GET, because view state keeps the textbox value and
            // control settings across postbacks.
            if (!IsPostBack)
            {
                txtUsername.Text = "serveradmin";
                
                // Stays null when the request has no host address, and that null is passed on to
                // the first-install and policy calls.
                string clientIp = null;

                if (Request.UserHostAddress != null)
                    clientIp = Request.UserHostAddress;

                // Response.Redirect with one argument ends the response, so the policy is never
                // loaded for an install that is no longer new.
                if (!PortalUtils.IsFirstInstall(clientIp))
                    HttpContext.Current.Response.Redirect(PortalUtils.LoginRedirectUrl);

                UserPasswordPolicy passwordPolicy = ES.Services.Auth.GetFirstInstallPasswordPolicy(1, clientIp);

                userPassword.SetUserPolicy(passwordPolicy);

                // Ties the password control's validators to the same group as the credentials
                // step, so Page.IsValid in the click handler covers them.
                userPassword.ValidationGroup = "NewLoginAndPassword";
            }

            // Event subscriptions are not kept between requests, so the handler is attached again
            // on each load, postbacks included.
            WizardFirstSetup.PreRender += FirstLoginWizard_PreRender;
        }

        protected void FirstLoginWizard_PreRender(object sender, EventArgs e)
        {
            // Set up our custom sidebar
            Repeater SideBarList = WizardFirstSetup.FindControl("HeaderContainer").FindControl("SideBarList") as Repeater;
            if (SideBarList == null)
                return;

            //We'll set the data source and bind it, which will cause it to display
            SideBarList.DataSource = WizardFirstSetup.WizardSteps;
            SideBarList.DataBind();

            // Hides Next on the start step, so leaving it goes through the credentials button
            // instead.
            WizardFirstSetup.FindControl("StartNavigationTemplateContainerID")
                .FindControl("StepNextButton").Visible = false;
        }

        #endregion

        #region Events
        protected void btnChangeLoginAndPassword_Click(object sender, EventArgs e)
        {

            // validate page
            if (!Page.IsValid)
                return;

            try
            {
                string username = txtUsername.Text.Trim();

                string clientIp = null;

                if (Request.UserHostAddress != null)
                    clientIp = Request.UserHostAddress;

                // A negative result means the change failed; the same username, password and
                // client IP are then used to log in.
                int ret = PortalUtils.ChangeUserFirstUsernameAndPassword(1, username, userPassword.Password, clientIp);

                if (ret < 0)
                {
                    // show error message
                    ShowErrorMessage("FIRST_USER_SETUP_CHANGE_USERNAME_AND_PASSWORD");
                    return;
                }

                // succeded
                // flush most probably outdated cache
                WebPortal.Code.CacheHelper.Reset();

                int loginResult = PortalUtils.AuthenticateUser(username, userPassword.Password, clientIp, false,
                    "es-US", "Default", string.Empty, null);
                
                if (loginResult < 0)
                {
                    ShowErrorMessage("FIRST_USER_SETUP_LOGIN");
                    return;
                }

                Response.Redirect(PortalUtils.NavigatePageURL("FirstLoginWizard"));
            }
            catch (Exception ex)
            {
                ShowErrorMessage("FIRST_USER_SETUP_CHANGE_USERNAME_AND_PASSWORD", ex);
            }
        }
        #endregion

        protected string GetClassForWizardStep(object wizardStep)
        {
            WizardStep step = wizardStep as WizardStep;
            if (step == null)
                return "";

            // With the active index at 1, step 0 gets "prevStep", step 1 gets "currentStep" and
            // step 2 gets "nextStep".
            int stepIndex = WizardFirstSetup.WizardSteps.IndexOf(step);
            if (stepIndex < WizardFirstSetup.ActiveStepIndex)
                return "prevStep";
            else if (stepIndex > WizardFirstSetup.ActiveStepIndex)
                return "nextStep";
            else
                return "currentStep";
        }


        protected void WizardFirstSetup_OnFinishButtonClick(object sender, WizardNavigationEventArgs e)
        {
            HttpContext.Current.Response.Redirect(PortalUtils.LoginRedirectUrl);
        }

        protected void WizardFirstSetup_OnActiveStepChanged(object sender, EventArgs e)
        {
            if (WizardFirstSetup.ActiveStep == null)
                return;
                
            if (WizardFirstSetup.ActiveStep.ID == firstUserSetupStep.ID)
            {
            }
            else if (WizardFirstSetup.ActiveStep.ID == licensingStep.ID)
            {
            }
                
            else if (WizardFirstSetup.ActiveStep.ID == enableEncryptionStep.ID)
            {
            }
            else if (WizardFirstSetup.ActiveStep.ID == accountDetailsStep.ID)
            {
            }
        }
    }
}

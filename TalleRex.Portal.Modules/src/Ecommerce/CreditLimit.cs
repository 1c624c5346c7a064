/*
 * Edits a user's credit-limit policy. It loads the stored settings and the user's invoice term
 * into the form and shows or hides fields according to the enable-credit checkbox. It locks the
 * form for users who may not change it, and on save writes every value back as one settings record
 * named SettingsEcCreditLimitPolicy. Page_Load binds the term list before restoring settings, then
 * recomputes visibility and editability on every request.
 */
using System;
using System.Web;
using System.Web.UI.WebControls;
using TalleRex.EnterpriseServer;
using TalleRex.EnterpriseServer.Base.Ecommerce;
using TalleRex.Portal;
using TalleRex.Portal.Ecommerce.UserControls;
using TalleRex.Portal.UserControls;

namespace TalleRex.Portal.Ecommerce
{
    public partial class CreditLimit : TalleRexModuleBase
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // Stored values are loaded only on the first request, so on postbacks they do not
            // overwrite what the user posted.
            if (!IsPostBack)
            {
                // The terms are bound first because RestoreSettings then selects the user's term
                // in this list by its id.
                BindInvoiceTerms();
                RestoreSettings();
            }

            // This runs on postbacks too, so the credit fields follow the posted state of the
            // enable checkbox.
            txtCreditLimitValue.Visible = lblCreditLimitValue.Visible = chkEnableCredit.Checked;
            chkSuspendSubscriptions.Visible = lblSuspendSubscriptions.Visible = chkEnableCredit.Checked;
            ShowInvoiceTerms();

            UserInfo user = PanelSecurity.EffectiveUser;

            // The form is read-only unless the effective user is an Administrator or Reseller, and
            // for a peer login it is also read-only when CheckAccessForPeer returns false.
            var isReadonly = (user.Role != UserRole.Administrator && user.Role != UserRole.Reseller) ||
                              (PanelSecurity.LoggedUser.IsPeer && !CheckAccessForPeer());


            // Only an Administrator may change the test-environment flag, whatever the read-only
            // result.
            chkUseTestEnvironment.Enabled = user.Role == UserRole.Administrator;
            txtCreditLimitValue.Enabled = chkEnableCredit.Enabled = chkSuspendSubscriptions.Enabled = buttonPanel.ButtonSaveVisible = !isReadonly;
        }

        public bool CheckAccessForPeer()
        {
            var userRoleAccess = TalleRex.Portal.Code.Helpers.PeerRoleHelper.GetRoleAccess();

            // Returns true only for Default or Readonly; Prohibited and any other access value
            // give false.
            return userRoleAccess == RoleAccessType.Prohibited ? false : userRoleAccess == RoleAccessType.Default || userRoleAccess == RoleAccessType.Readonly;
        }

        void RestoreSettings()
        {
            var settings = ES.Services.Users.GetUserSettings(PanelRequest.UserID, "SettingsEcCreditLimitPolicy");

            chkEnableCredit.Checked = (settings["Enabled"] != null) ? settings.GetBool("Enabled") : false;
            // This is an exact, case-sensitive match on True, which is the text bool.ToString
            // writes in SaveSettings; a missing key or any other text leaves the box unchecked.
            chkDomainRegistrarTestMode.Checked = settings["DomainRegistrarInTestMode"] == "True" ? true : false;
            chkUseTestEnvironment.Checked = (settings["UseTestEnvironmentForAuthorize"] != null) ? settings.GetBool("UseTestEnvironmentForAuthorize") : false;
            chkSuspendSubscriptions.Checked = (settings["AutomaticallySuspendSubscriptions"] != null) ? settings.GetBool("AutomaticallySuspendSubscriptions") : false;
            txtCreditLimitValue.Text = settings["SubscriptionsCreditLimit"];

            var term = ES.Services.Ecommerce.GetEcUserInvoiceTerm(PanelRequest.UserID);
            lblInvoiceTermsValue.Text = term.TermName;
            ddlInvoiceTerms.SelectedValue = term.TermId.ToString(); 
        }

        bool IsInvoiceTermsChangeAllowed()
        {
            var userRoleAccess = TalleRex.Portal.Code.Helpers.PeerRoleHelper.GetRoleAccess("Ecommerce", "ddlInvoiceTerms");

            return userRoleAccess == RoleAccessType.Prohibited ? false : userRoleAccess == RoleAccessType.Default || userRoleAccess == RoleAccessType.Readonly;
        }

        void ShowInvoiceTerms()
        {
            // The term row is hidden while credit is off. Otherwise a permitted user gets the
            // drop-down with its required validator, and anyone else gets a read-only label with
            // the term name.
            rowInvoiceTerms.Visible = true;
            if (!chkEnableCredit.Checked)
            {
                rowInvoiceTerms.Visible = false;
                return;
            }

            if (IsInvoiceTermsChangeAllowed())
            {
                lblInvoiceTermsValue.Visible = false;
                ddlInvoiceTerms.Visible = valRequiredTerm.Enabled = true;
            }
            else
            {
                lblInvoiceTermsValue.Visible = true;
                ddlInvoiceTerms.Visible = valRequiredTerm.Enabled = false;
            }
        }

        void BindInvoiceTerms()
        {
            ddlInvoiceTerms.DataSource = ES.Services.Ecommerce.GetEcInvoiceTerms();
            ddlInvoiceTerms.DataBind();
        }

        protected void chkEnableCredit_OnCheckedChanged(object sender, EventArgs e)
        {
        }

        protected void btnSave_Click(object sender, EventArgs e)
        {
            SaveSettings();
        }

        void SaveSettings()
        {
            try
            {
                // Flags are stored as bool.ToString text, True or False, which RestoreSettings
                // reads back.
                var settings = new UserSettings()
                {
                    UserId = PanelRequest.UserID,
                    SettingsName = "SettingsEcCreditLimitPolicy",
                    ["Enabled"] = chkEnableCredit.Checked.ToString(),
                    ["UseTestEnvironmentForAuthorize"] = chkUseTestEnvironment.Checked.ToString(),
                    ["AutomaticallySuspendSubscriptions"] = chkSuspendSubscriptions.Checked.ToString(),
                    ["DomainRegistrarInTestMode"] = chkDomainRegistrarTestMode.Checked.ToString()
                };

                // The limit is written only while credit is enabled; with credit off the key is
                // left out of the record.
                if (chkEnableCredit.Checked)
                {
                    settings["SubscriptionsCreditLimit"] = txtCreditLimitValue.Text;
                }

                // The term is sent only when the drop-down is shown, which ShowInvoiceTerms allows
                // only with credit on and term changes permitted.
                if (ddlInvoiceTerms.Visible)
                {
                    settings["InvoiceTerms"] = ddlInvoiceTerms.SelectedValue;
                }

                ES.Services.Users.UpdateUserSettings(settings);

                messageBox.ShowSuccessMessage("CREDIT_LIMIT_SETTING_UPDATE");
            }
            catch (Exception ex)
            {
                messageBox.ShowErrorMessage("CREDIT_LIMIT_SETTING_UPDATE", ex);
            }
        }
    }
}

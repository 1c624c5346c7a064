/*
 * Runs the first-login setup wizard. Each request checks sign-in, shows the proxy state and the
 * machine SID, and on the first request fills the security, language and user fields. The steps
 * are licensing, encryption, account details and version check, then an optional password-salting
 * step and the finish step. OnActiveStepChanged sends the user back when a step's precondition (a
 * license or a master key) is missing, and hides or disables the shared Next button where a step's
 * own button must be used. Uploaded or requested licenses are verified and then stored through the
 * enterprise server, and negative result codes are shown with ShowResultMessage.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.UI.WebControls;
using AjaxControlToolkit;
using TalleRex.EnterpriseServer;
using TalleRex.Portal.NotificationSystem.Notifications;
using TalleRex.Portal.SkinControls;
using TalleRex.Portal.UserControls;
using TalleRex.Providers.Common;
using TalleRex.WebPortal;
using TalleRex.WebPortal.Code.NetIdentity;
using TalleRex.WebPortal.Code.NetIdentity.TwoFactor;
using static TalleRex.Core.Runtime;
using TalleRex.Core;

namespace TalleRex.Portal.FirstLogin
{
    public partial class FirstLoginWizard : TalleRexModuleBase
    {
        private const string PasswordTemplate = "********";
        /// <summary>
        /// Quota rows shown in the licensing step. Within this class it is assigned only by
        /// BindCurrentLicense, so GetGroupQuotas needs that method to have run first in the same
        /// request.
        /// </summary>
        public List<LicenseQuotaModel> Quotas { get; set; }
        /// <summary>
        /// Package whose quota table supplies the rows listed under the current license.
        /// </summary>
        private const int SERVER_ADMIN_PACKAGE_ID = 1;
        /// <summary>
        /// Resource key used both for the success message and for the generic failure message of
        /// master key creation.
        /// </summary>
        private const string EnableEncryptionMessage = "FirstSetupWizard_Enabled_Encryption_Settings_Save";

        /// <summary>
        /// Runs before Load and the step events, so the passwords step is gone from WizardSteps
        /// before navigation or the sidebar uses it. The step is dropped when the crypto check is
        /// false or every password is already salted. Because CheckCrypto returns false when its
        /// call throws, a server error also removes the step.
        /// </summary>
        protected void Page_Init(object sender, EventArgs e)
        {
            var passwordStep = (WizardStep)WizardFirstSetup.FindControl("PasswordsStep");
            if (passwordStep != null)
            {
                if (!CheckCrypto() || CheckAllSalted())
                {
                    WizardFirstSetup.WizardSteps.Remove(passwordStep);
                }
            }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            var SignInManager = new TwoFactorAuthManager();
            string url = DefaultPage.GetPageUrl(PortalConfiguration.SiteSettings["DefaultPage"]);
            // Unauthenticated users are sent to the site's default page. A Redirect with no
            // endResponse argument ends the request here.
            if (!SignInManager.IsAuthenticated())
            {
                HttpContext.Current.Response.Redirect(url);
            }

            // The user-setup step is never left active: landing on it jumps straight to index 1.
            if (WizardFirstSetup.ActiveStep.ID == firstUserSetupStep.ID)
            {
                WizardFirstSetup.ActiveStepIndex = 1;
            }

            // Attached on every request, so the sidebar repeater is rebound after all step changes
            // of this request.
            WizardFirstSetup.PreRender += FirstLoginWizard_PreRender;

            // Runs on postbacks too. A proxy that the server reports as enabled re-checks both
            // boxes before chkProxyEnable_CheckedChanged runs later in the cycle.
            ProxySettings p = ES.Services.System.GetProxySettings();
            if (p.Enabled)
            {
                chkProxyEnable.Checked = true;
                chkProxyCredentials.Checked = p.UseCredentials;
            }

            ToggleControls();

            string sid = ES.Services.System.GetMachineSID();
            lblMachineSID.Text = sid;
            hlFreeLicenseLimit.NavigateUrl = "https://tallerex.org/pricing/?SID=" + sid;

            // Security, languages and user fields are bound only once; later postbacks keep the
            // posted values.
            if (!IsPostBack)
            { 
                try
                {
                    BindSecurity();
                    BindLanguages();
                    BindUser();
                    SqlEncryptionNotification.HideNotification();
                }
                catch (Exception ex)
                {
                    ShowErrorMessage("SYSTEM_SETTINGS_LOAD", ex);
                }
            }
        }
        /// <summary>
        /// Restores a license already held by the server for this machine. GetExisted returning an
        /// empty string means there is nothing to restore. Otherwise the text is applied with
        /// SetLicense without a separate verify call. A negative code or an exception yields false
        /// with a message shown. On success the license caches are cleared so the new license is
        /// read again.
        /// </summary>
        public bool checkLicenseForCurrentSID()
        {
            string oldLicense = ES.Services.System.GetExisted();
            if (oldLicense == "")
            {
                return false;
            }
            else
            {
                LicenseFile license = LicenseManager.GetLicenseFromString(oldLicense);
                try
                {
                    int val = ES.Services.System.SetLicense(oldLicense);
                    if (val < 0)
                    {
                        ShowResultMessage(val);
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    ShowErrorMessage("SYSTEM_SETTINGS_SAVE", ex);
                    return false;
                }
                ShowSuccessMessage("LICENSE_APLLY");
                ClearCache();
                return true;
            }
            
        }



        /// <summary>
        /// Rebinds the sidebar to the live WizardSteps collection, so a step removed in Page_Init
        /// never appears. Positions are computed against the final ActiveStepIndex of this request.
        /// The method does nothing when the repeater is not present in the header template.
        /// </summary>
        protected void FirstLoginWizard_PreRender(object sender, EventArgs e)
        {
            var steps = WizardFirstSetup.FindControl("HeaderContainer").FindControl("SideBarList") as Repeater;
            if (steps == null)
            {
                return;
            }

            steps.DataSource = WizardFirstSetup.WizardSteps;
            steps.DataBind();
        }

        /// <summary>
        /// Returns false both when the server says no key is available and when the call throws;
        /// the error message is shown in the second case.
        /// </summary>
        protected bool CheckCrypto()
        {
            bool state = false;
            try
            {
                state = ES.Services.System.CheckHasCryptoKeyForUpgrade();
            }
            catch (Exception ex)
            {
                ShowErrorMessage("SYSTEM_SETTINGS_SAVE", ex);
            }
            return state;
        }

        /// <summary>
        /// Same pattern as CheckCrypto: a failed call counts as not all salted, so Page_Init keeps
        /// the passwords step.
        /// </summary>
        protected bool CheckAllSalted()
        {
            bool state = false;
            try
            {
                state = ES.Services.System.AreAllPasswordsSalted();
            }
            catch (Exception ex)
            {
                ShowErrorMessage("SYSTEM_SETTINGS_SAVE", ex);
            }
            return state;
        }

        /// <summary>
        /// Classifies a step by its index relative to the active one. With ActiveStepIndex 2, step
        /// 0 gives prevStep, step 2 gives currentStep and step 4 gives nextStep. A non-WizardStep
        /// argument gives an empty string.
        /// </summary>
        protected string GetClassForWizardStep(object wizardStep)
        {
            var step = wizardStep as WizardStep;
            if (step == null)
            {
                return string.Empty;
            }

            int stepIndex = WizardFirstSetup.WizardSteps.IndexOf(step);

            if (stepIndex < WizardFirstSetup.ActiveStepIndex)
            {
                return "prevStep";
            }
            if (stepIndex > WizardFirstSetup.ActiveStepIndex)
            {
                return "nextStep";
            }

            return "currentStep";
        }


        protected void WizardFirstSetup_OnActiveStepChanged(object sender, EventArgs e)
        {
            if (WizardFirstSetup.ActiveStep == null)
            {
                return;
            }

            // With a cached license and an existing master key, setup has already been done, so
            // the user leaves the wizard at once. Otherwise the license details (if any) and the
            // panels are shown. Query-string flags set by a prior flow add a success message.
            if (WizardFirstSetup.ActiveStep.ID == licensingStep.ID)
            {
                try
                {
                    string licenseXml = LicenseNotification.GetCurrentLicenseCached();
                    bool check = ES.Services.System.MasterKeyExists();
                    if (!string.IsNullOrEmpty(licenseXml) & check)
                    {
                        HttpContext.Current.Response.Redirect(PortalUtils.LoginRedirectUrl);
                    }
                    if (!string.IsNullOrEmpty(licenseXml))
                    {
                        LicenseFile license = LicenseManager.GetLicenseFromString(licenseXml);
                        BindCurrentLicense(license);
                    }                   
                    changeVisisbleLicensePanel();
                    if (Request["LicenseSuccess"] != null)
                    {
                        ShowSuccessMessage("LicenseSuccess");
                    }
                    if (Request["PremiumLicenseSuccess"] != null)
                    {
                        ShowSuccessMessage("LICENSE_PREMIUM_GET");
                    }
                }
                catch (Exception ex)
                {
                    ShowErrorMessage("SYSTEM_SETTINGS_LOAD", ex);
                }
            }
            else if (WizardFirstSetup.ActiveStep.ID == enableEncryptionStep.ID)
            {
                string license = ES.Services.System.GetCurrentLicense();
                if (string.IsNullOrEmpty(license))
                {
                    ShowWarningMessage("AddLicense");
                    WizardFirstSetup.MoveTo(licensingStep);
                }
                else
                {
                    bool check = ES.Services.System.MasterKeyExists();
                    if (!check)
                    { 
                        Button buttonID = (Button)WizardFirstSetup.FindControl("StepNavigationTemplateContainerID").FindControl("StepNextButton");
                        buttonID.Enabled = false;
                    }
                }
            }
            else if (WizardFirstSetup.ActiveStep.ID == accountDetailsStep.ID)
            {
                bool check = ES.Services.System.MasterKeyExists();
                if (!check)
                {
                    ShowWarningMessage("FirstSetupWizard_EnableEncryption");
                    WizardFirstSetup.MoveTo(enableEncryptionStep);
                }
                else
                {
                    Button buttonID = (Button)WizardFirstSetup.FindControl("StepNavigationTemplateContainerID").FindControl("StepNextButton");
                    buttonID.Visible = false;
                }
            }
            else if (WizardFirstSetup.ActiveStep.ID == updateStep.ID)
            {
                LoadLastVersionNumber();
            }
        }

        /// <summary>
        /// Sends the user through the passwords step first while it is still found in the wizard
        /// and not yet active. Otherwise, or from the passwords step itself, it goes to the finish
        /// step.
        /// </summary>
        protected void WizardSetFinishStep(object sender, EventArgs e)
        {
            if (((WizardStep)WizardFirstSetup.FindControl("PasswordsStep")) != null && WizardFirstSetup.ActiveStep.ID != PasswordsStep.ID)
            {
                WizardFirstSetup.MoveTo(PasswordsStep);
            }
            else
            {
                WizardFirstSetup.MoveTo(FinishStep);
            }
        }
        protected void WizardGoToUpdateStep(object sender, EventArgs e)
        {
            WizardFirstSetup.MoveTo(updateStep);
        }

        protected void WizardFirstSetup_OnFinishButtonClick(object sender, WizardNavigationEventArgs e)
        {
            HttpContext.Current.Response.Redirect(PortalUtils.LoginRedirectUrl);
        }

        /// <summary>
        /// With no license, the country list is filled with its default and the clear button
        /// hidden. With a license, it is re-verified and a negative code shown, though the clear
        /// button stays visible either way.
        /// </summary>
        private void BindLicense()
        {
            string licenseXml = ES.Services.System.GetCurrentLicense();
            if (string.IsNullOrEmpty(licenseXml))
            {
                SetCountryList("United States");
                secClearLicense.Visible = false;
            }
            else
            {
                int verifyResult = ES.Services.System.VerifyLicense(licenseXml);
                if (verifyResult < 0)
                {
                    ShowResultMessage(verifyResult);
                }
                secClearLicense.Visible = true;
            }
        }

        protected void btnGetLicense_Click(object sender, EventArgs e)
        {
            Response.Redirect(EditUrl("get_license"));
        }

        protected void btnGetFreeLicense_Click(object sender, EventArgs e)
        {
            // Validators on the request form must pass before anything is sent to the server.
            if (!Page.IsValid)
            {
                ShowErrorMessage("LICENSE_FILL_FIELD");
                return;
            }

            string license;
            try
            {
                license = ES.Services.System.RequestFreeLicense(GatherLicenseFile());
                // A null license is turned into an exception so that it takes the same path as a
                // failed request.
                if (license == null)
                {
                    throw new Exception();
                }
            }
            catch
            {
                ShowErrorMessage("FIRST_LICENSE_GET");
                return;
            }

            // CheckAndApplyLicense shows its own message on failure, so nothing more is shown
            // here.
            if (!CheckAndApplyLicense(license, this))
            {
                return;
            }

            ShowSuccessMessage("LicenseSuccess");
            changeVisisbleLicensePanel();
        }

        private LicenseFile GatherLicenseFile()
        {
            return new LicenseFile
            {
                Address = txtAddress.Text,
                City = txtCity.Text,
                CompanyName = txtCreateCompanyName.Text,
                Country = countryList.SelectedValue,
                Email = EmailcontrolForm.Text,
                Fax = txtFax.Text,
                Name = txtName.Text,
                Phone = txtPhone.Text,
                State = txtState.Text,
                Website = txtWebSite.Text
            };
        }

        /// <summary>
        /// Used per group row of dlGroups. Example: with quotas in groups 2, 2 and 5, groupId 2
        /// yields two rows.
        /// </summary>
        public IEnumerable<LicenseQuotaModel> GetGroupQuotas(int groupId)
        {
            return Quotas.Where(q => q.GroupId == groupId);
        }

        /// <summary>
        /// Verifies and then stores a license, reporting through the given module. It returns true
        /// only when both calls return a non-negative code. A verify exception shows a fixed
        /// message, while a store exception passes the exception to the message. It does not clear
        /// the license caches.
        /// </summary>
        public static bool CheckAndApplyLicense(string licenseXml, TalleRexModuleBase page)
        {
            try
            {
                int verifyResult = ES.Services.System.VerifyLicense(licenseXml);
                if (verifyResult < 0)
                {
                    page.ShowResultMessage(verifyResult);
                    return false;
                }
            }
            catch
            {
                page.ShowErrorMessage("LICENSE_VERIFY");
                return false;
            }

            try
            {
                int setResult = ES.Services.System.SetLicense(licenseXml);
                if (setResult < 0)
                {
                    page.ShowResultMessage(setResult);
                    return false;
                }
            }
            catch (Exception ex)
            {
                page.ShowErrorMessage("SYSTEM_SETTINGS_SAVE", ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Sets the licensing panels from the server's current state. When no license is stored,
        /// the one kept for this machine is restored if possible, and the get-license panels are
        /// shown only if that fails. The license is read again because a restore may have just
        /// stored one. BindLicense and BindSecurity then refresh the dependent controls.
        /// </summary>
        private void changeVisisbleLicensePanel()
        {
            string license = ES.Services.System.GetCurrentLicense();
            if (string.IsNullOrEmpty(license))
            {
                if (checkLicenseForCurrentSID() == false)
                {
                    panGetLicense.Visible = true;
                    secGetLicense.Visible = true;
                }
            }
            license = ES.Services.System.GetCurrentLicense();
            if (!string.IsNullOrEmpty(license))
            {
                secGetLicense.Visible = false;
                panGetLicense.Visible = false;
                BindCurrentLicense(LicenseManager.GetLicenseFromString(license));
                secLicenseQuotas.Visible = true;
                panLicenseQuotas.Visible = true;
            }
            else
            {
                secLicenseQuotas.Visible = false;
                panLicenseQuotas.Visible = false;
            }
            BindLicense();
            BindSecurity();
        }

        /// <summary>
        /// Fills the read-only license fields and rebuilds Quotas. An expiration date without a
        /// value is shown as the localized Unlimited text.
        /// </summary>
        private void BindCurrentLicense(LicenseFile licenseFile)
        {
            secClearLicense.Visible = true;
            ES.Services.System.GetLicenseCommonSettings();

            txtAddressInfo.Text = licenseFile.Address;
            txtCityInfo.Text = licenseFile.City;
            txtCompanyNameInfo.Text = licenseFile.CompanyName;
            txtCountryInfo.Text = licenseFile.Country;
            txtEmailInfo.Text = licenseFile.Email;
            txtFaxInfo.Text = licenseFile.Fax;
            txtLicenseTypeInfo.Text = licenseFile.LicenseTemplate;
            txtNameInfo.Text = licenseFile.Name;
            txtPhoneInfo.Text = licenseFile.Phone;
            txtStateInfo.Text = licenseFile.State;
            txtWebSiteInfo.Text = licenseFile.Website;

            txtCreatedDateInfo.Text = licenseFile.CreatedDate.ToShortDateString();
            txtExpirationDateInfo.Text = licenseFile.ExpirationDate.HasValue
                                             ? licenseFile.ExpirationDate.Value.ToShortDateString()
                                             : GetSharedLocalizedString("Text.Unlimited");

            // Reset on each call, so repeated binds never duplicate rows. The list stays empty
            // when the license carries no quotas.
            Quotas = new List<LicenseQuotaModel>();

            if (licenseFile.Quotas != null)
            {
                // The rows come from table index 1 of the server admin package's quotas, not from
                // the license's own quota data. QuotaAvailable is set to -1 for every row.
                foreach (DataRow row in ES.Services.Packages.GetPackageQuotas(SERVER_ADMIN_PACKAGE_ID).Tables[1].Rows)
                {
                    Quotas.Add(new LicenseQuotaModel
                    {
                        QuotaId = Convert.ToInt32(row["QuotaID"]),
                        QuotaName = row["QuotaName"] as string,
                        GroupId = Convert.ToInt32(row["GroupID"]),
                        GroupName = row["GroupName"] as string,
                        QuotaDescription = row["QuotaDescription"] as string,
                        QuotaTypeID = Convert.ToInt32(row["QuotaTypeID"]),
                        QuotaValue = Convert.ToInt32(row["QuotaValue"]),
                        QuotaUsedValue = Convert.ToInt32(row["QuotaUsedValue"]),
                        QuotaAvailable = -1
                    });
                }
            }

            // One entry per group: the first quota of each GroupId stands for its group. Example:
            // groups 2, 2, 5 give two entries.
            dlGroups.DataSource = Quotas.GroupBy(q => q.GroupId).Select(x => x.First());
            dlGroups.DataBind();
        }

        protected void btnUploadLicense_Click(object sender, EventArgs e)
        {
            UploadLicense();
        }

        /// <summary>
        /// After a successful delete, the quota panels are hidden and the get-license panels shown.
        /// BindLicense then runs its no-license branch and refills the country list.
        /// </summary>
        protected void btnClearLicense_Click(object sender, EventArgs e)
        {
            try
            {
                int result = ES.Services.System.DeleteLicense();

                if (result < 0)
                {
                    ShowResultMessage(result);
                    return;
                }

                secLicenseQuotas.Visible = false;
                panLicenseQuotas.Visible = false;
                panGetLicense.Visible = true;
                secGetLicense.Visible = true;
                BindLicense();
            }
            catch (Exception ex)
            {
                ShowErrorMessage("SYSTEM_SETTINGS_SAVE", ex);
            }
        }

        private void SetCountryList(string defaultValue)
        {
            PortalUtils.LoadCountriesDropDownList(countryList.Items, defaultValue, true);
        }

        private void ClearCache()
        {
            LicensingMessage.ClearCache();
            LicenseNotification.ClearCache();
        }

        /// <summary>
        /// A missing upload returns silently with no message. The whole file is read as text and
        /// verified before it is stored. Reading and verifying share one error message, while
        /// storing has its own. On success the caches are cleared and BindLicense refreshes the
        /// view. The panels are not switched here, unlike the free-license path.
        /// </summary>
        private void UploadLicense()
        {
            string licenseXml;
            try
            {
                if (!LicenseFileUpload.HasFile)
                {
                    return;
                }
                licenseXml = new StreamReader(LicenseFileUpload.FileContent).ReadToEnd();
                int verifyResult = ES.Services.System.VerifyLicense(licenseXml);
                if (verifyResult < 0)
                {
                    ShowResultMessage(verifyResult);
                    return;
                }
            }
            catch (Exception ex)
            {
                ShowErrorMessage("LICENSE_UPLOAD_SAVE", ex);
                return;
            }

            try
            {
                int setResult = ES.Services.System.SetLicense(licenseXml);
                if (setResult < 0)
                {
                    ShowResultMessage(setResult);
                    return;
                }
            }
            catch (Exception ex)
            {
                ShowErrorMessage("SYSTEM_SETTINGS_SAVE", ex);
                return;
            }

            ShowSuccessMessage("LICENSE_UPLOAD_SAVE");
            ClearCache();

            BindLicense();
        }

#region EncryptionSettings

        /// <summary>
        /// Shows exactly one of the two encryption sections, based on whether the server already
        /// has a master key.
        /// </summary>
        private void BindSecurity()
        {
            bool result = ES.Services.System.MasterKeyExists();
            this.SecurityCreateEncryption.Visible = !result;
            this.SecurityConvertedEncryption.Visible = result;
        }

        /// <summary>
        /// The key is created from the password the user enters. A server exception whose message
        /// contains the password-validation text (matched case-insensitively) is shown as a
        /// complexity warning; any other exception becomes an error. On success the user moves
        /// straight to account details, since Next is disabled on this step.
        /// </summary>
        protected void btnCreateMasterKey_OnClick(object sender, EventArgs e)
        {
            try
            {
                ES.Services.System.CreateMasterKey(txtRestorePassword.Text);
            }
            catch (Exception ex)
            {
                if (ex.Message.ToLower().Contains("Password validation failed".ToLower()))
                {
                    ShowWarningMessage("FirstSetupWizard_EncryptionPassswordComplexity");
                }
                else
                {
                    ShowErrorMessage(EnableEncryptionMessage, ex);
                }
                return;
            }
            ShowSuccessMessage(EnableEncryptionMessage);
            BindSecurity();

            WizardFirstSetup.MoveTo(accountDetailsStep);
        }

#endregion

#region DisplayAndAccount

        private void BindLanguages()
        {
            ddlLanguage.Items.Clear();
            PortalUtils.LoadCultureDropDownList(ddlLanguage.Items);
        }

        /// <summary>
        /// Fills the account form from the cached record of the signed-in user. If no user is
        /// found, every field and the items-per-page list are left unfilled.
        /// </summary>
        private void BindUser()
        {
            imageUpload.DefaultImageUrl = PortalUtils.GetThemedIcon("Icons/male.png");

            UserInfo user = UsersHelper.GetCachedUserById(PanelSecurity.LoggedUserId);

            if (user != null)
            {
                // Names pass through DecodeOld before display; other fields are shown as stored.
                txtFirstName.Text = PortalAntiXSS.DecodeOld(user.FirstName);
                txtLastName.Text = PortalAntiXSS.DecodeOld(user.LastName);
                txtEmail.Text = user.Email;
                txtSecondaryEmail.Text = user.SecondaryEmail;
                lblUsername.Text = user.Username;
                // Index 1 of the mail-format list means HTML mail; SaveUser reads it back the same
                // way.
                ddlMailFormat.SelectedIndex = (user.HtmlMail ? 1 : 0);

                txtCompanyName.Text = user.CompanyName;
                imageUpload.FileId = user.PhotoFileId;
                imageUpload.ThumbnailFileId = user.ThumbnailFileId;

                // contact info
                contact.Address = user.Address;
                contact.City = user.City;
                contact.Country = user.Country;
                contact.State = user.State;
                contact.Zip = user.Zip;
                contact.PrimaryPhone = user.PrimaryPhone;
                contact.SecondaryPhone = user.SecondaryPhone;
                contact.Fax = user.Fax;

                // external login configuration
                externalLogin.BindUser(user.UserId);
                externalLogin.RequireExternalLogin = user.RequireExternalLogin;


                // hide locale settings
                if (PortalUtils.GetHideThemeAndLocale())
                {
                    trLanguage.Visible = false;
                }

                // init items per page dropdown
                InitItemPerPageDropdown();
            }
        }

        /// <summary>
        /// Offers 10, 25, 50 and 100 per page. A stored value outside that list is snapped to the
        /// nearest bucket and saved back: 15 becomes 10, 20 becomes 25, 75 becomes 50, and 200
        /// becomes 100.
        /// </summary>
        private void InitItemPerPageDropdown()
        {
            DdlItemsPerPage.Items.Clear();
            int perpage = UsersHelper.GetDisplayItemsPerPage();
            int[] perpagelist = new[] { 10, 25, 50, 100 };
            // set default per page
            if (!perpagelist.Contains(perpage))
            {
                if (perpage < 20)
                {
                    perpage = 10; 
                }
                else if (perpage < 40)
                {
                    perpage = 25;
                }
                else if (perpage < 80)
                {
                    perpage = 50;
                }
                else
                {
                    perpage = 100;
                }

                UsersHelper.SetDisplayItemsPerPage(perpage);
            }
            foreach (int p in perpagelist)
            {
                DdlItemsPerPage.Items.Add(p.ToString());
            }
            // default value
            DdlItemsPerPage.SelectedValue = perpage.ToString();
        }

        /// <summary>
        /// Copies the form back onto the cached user object and saves it, but only when page
        /// validation passed. Language and items-per-page are applied only after the account update
        /// returns a non-negative code. Any exception stops the method before the success message.
        /// </summary>
        private void SaveUser(bool switchUser)
        {
            UserInfo user = UsersHelper.GetCachedUserById(PanelSecurity.LoggedUserId);

            if (Page.IsValid)
            {
                user.FirstName = txtFirstName.Text;
                user.LastName = txtLastName.Text;
                user.Email = txtEmail.Text;
                user.SecondaryEmail = txtSecondaryEmail.Text;
                user.HtmlMail = (ddlMailFormat.SelectedIndex == 1);
                user.CompanyName = txtCompanyName.Text;

                // contact info
                user.Address = contact.Address;
                user.City = contact.City;
                user.Country = contact.Country;
                user.State = contact.State;
                user.Zip = contact.Zip;
                user.PrimaryPhone = contact.PrimaryPhone;
                user.SecondaryPhone = contact.SecondaryPhone;
                user.Fax = contact.Fax;

                user.PhotoFileId = imageUpload.FileId;
                user.ThumbnailFileId = imageUpload.ThumbnailFileId;

                user.RequireExternalLogin = externalLogin.RequireExternalLogin;

                try
                {
                    int result = PortalUtils.UpdateUserAccount(user, false, true);

                    if (result < 0)
                    {
                        ShowResultMessage(result);
                        return;
                    }

                    PortalUtils.SetCurrentLanguage(ddlLanguage.SelectedValue);

                    //save display settings
                    UsersHelper.SetDisplayItemsPerPage(Utils.ParseInt(DdlItemsPerPage.SelectedValue.Trim(), 10));
                }
                catch (Exception ex)
                {
                    ShowErrorMessage("USER_UPDATE_USER", ex);
                    return;
                }

                ShowSuccessMessage("USER_UPDATE_USER");
            }
        }

        /// <summary>
        /// Saves, rebinds the form from the cached user, and advances to the update step whatever
        /// SaveUser reported; its messages stay on the page.
        /// </summary>
        protected void btnUpdate_Click(object sender, EventArgs e)
        {
            SaveUser(false);
            BindUser();
            WizardFirstSetup.MoveTo(updateStep);
        }

#endregion

#region Proxy

        /// <summary>
        /// Enabled settings carry the address, plus credentials only when that box is checked. An
        /// unchecked enable box sends a default ProxySettings object. A return of 0 counts as
        /// success, and the popup closes in both cases.
        /// </summary>
        protected void saveProxy_Click(object sender, EventArgs e)
        {
            ProxySettings p = new ProxySettings();

            if (chkProxyEnable.Checked)
            {
                p.Enabled = true;
                p.Address = txtProxyAddress.Text;
                if (chkProxyCredentials.Checked)
                {
                    p.UseCredentials = true;
                    p.UserName = txtProxyUserName.Text;
                    p.Password = txtProxyPassword.Text;
                }
            }

            if (ES.Services.System.SetProxySettings(p) == 0)
            {
                lblApplyProxy.Visible = true;
                ShowSuccessMessage("PROXY_APLLY");
                ((ModalPopupExtender)asyncTasks.FindControl("ModalPopupProperties")).Hide();
            }
            else
            {
                lblErrorProxy.Visible = true;
                ((ModalPopupExtender)asyncTasks.FindControl("ModalPopupProperties")).Hide();
            }
        }

        /// <summary>
        /// Shows the proxy sections to match the boxes and clears the disabled notice;
        /// chkProxyEnable_CheckedChanged shows it again after disabling.
        /// </summary>
        private void ToggleControls()
        {
            divProxy.Visible = chkProxyEnable.Checked;
            divProxyCredentials.Visible = chkProxyCredentials.Checked;
            lblDisabledProxy.Visible = false;
        }

        /// <summary>
        /// Acts only when the server currently has a proxy enabled. Any change then saves a
        /// disabled setting and clears both boxes. When no proxy is enabled, the posted box state
        /// simply drives ToggleControls during Page_Load.
        /// </summary>
        protected void chkProxyEnable_CheckedChanged(object sender, EventArgs e)
        {
            if (ES.Services.System.GetProxySettings().Enabled)
            {
                ProxySettings p = new ProxySettings();
                p.Enabled = false;

                if (ES.Services.System.SetProxySettings(p) == 0)
                {
                    chkProxyEnable.Checked = false;
                    chkProxyCredentials.Checked = false;
                    ToggleControls();
                    lblDisabledProxy.Visible = true;
                }
            }
        }
#endregion

#region VersionControll
        /// <summary>
        /// Compares the installed version with the latest one reported by the server. An older
        /// install shows the update button and relabels Next. Equal or newer shows the up-to-date
        /// notice. Any exception, for example text that Version cannot parse, leaves both notices
        /// hidden.
        /// </summary>
        private void LoadLastVersionNumber()
        {
            try
            {
                var actualVirsion = ES.Services.System.GetLatestVersionNumber();
                // This reply is answered with the result message for -3401 and sets
                // latestVersionUnknown instead of showing either notice.
                if (actualVirsion == "-3400")
                {
                    ShowResultMessage(-3401);
                    latestVersionUnknown = true;
                    return;
                }
                var currentTalleRexVersion = OS.Setup.CurrentVersion.Version;
                var PortalVersion = new Version(actualVirsion);

                if (currentTalleRexVersion.CompareTo(PortalVersion) < 0)
                {
                    canUpdate.Visible = true;
                    btnUpdateVirsion.Visible = true;
                    btnNext.Text = "Not now";
                }
                else
                {
                    isLatest.Visible = true;
                }
            }
            catch (Exception)
            {
            }
        }

        protected void btnUpdateVirsion_Click(object sender, EventArgs e) 
        {
            // The app-relative page URL is used with every "~" removed.
            HttpContext.Current.Response.Redirect(PortalUtils.NavigatePageURL("UpdateDashboard").Replace("~",""));
        }

        protected void UpgradeLicense_Click(object sender, EventArgs e)
        {
            Response.Redirect("https://tallerex.org/pricing/?SID=" + ES.Services.System.GetMachineSID());
        }

#endregion
        /// <summary>
        /// Salts all stored passwords, then signs the current user out and sends them to the login
        /// page. A server failure shows an error and keeps the user on the wizard.
        /// </summary>
        protected void btnSaltPasswords_OnClick(object sender, EventArgs e)
        {
            try
            {
                ES.Services.System.SaltAllPasswords();
                var AuthManager = new AuthManager();
                AuthManager.SignOut();
                Response.Redirect(PortalUtils.NavigatePageURL("Login"));
            }
            catch (Exception ex)
            {
                ShowErrorMessage("SYSTEM_SETTINGS_SAVE", ex);
            }

        }

    }
}

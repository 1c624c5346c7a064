/*
 * Backs a portal page that links an organization to an Office 365 tenant, either by creating a new
 * tenant or by attaching a free one. It then edits the tenant's profile, sync and notification
 * settings, tenant admin, cloud agreement, Azure subscription and OAuth refresh token. A first GET
 * binds everything through BindSettings. On postbacks, Page_Load rebinds the Azure panel without
 * reloading field values, so typed input survives. SaveSettings routes to CreateCustomer,
 * AttachExistenCustomer or a plain update; the first two end in redirects whose query flags
 * Page_Load turns into messages. O365Settings is fetched anew on every read, so each change
 * follows a read, modify and UpdateOrganizationO365Settings pattern.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Web.UI;
using System.Web.UI.WebControls;
using TalleRex.EnterpriseServer;
using TalleRex.EnterpriseServer.Base.o365.MSCloudAgreement;
using TalleRex.Extensions;
using TalleRex.Portal.Code.OAuth2;
using TalleRex.Portal.ExchangeServer.UserControls;
using TalleRex.Portal.ExchangeServer.UserControls.Office365;
using TalleRex.Portal.SkinControls;
using TalleRex.Portal.UserControls;
using TalleRex.Providers.Common;
using TalleRex.Providers.Common.Enums;
using TalleRex.Providers.HostedSolution;
using TalleRex.Providers.MicrosoftOnlineServices;
using TalleRex.Providers.MicrosoftOnlineServices.AzureBilling;
using TalleRex.Providers.MicrosoftOnlineServices.Office365;
using TalleRex.Providers.MicrosoftOnlineServices.PartnerCenter;
using TalleRex.Providers.MicrosoftOnlineServices.SecurityCenter;
using TalleRex.Providers.Organizations;
// The served (Base) names of the settings, subscriptions, alerts and results this page reads.
using SubscriptionStatus = TalleRex.Providers.Base.MicrosoftOnlineServices.PartnerCenter.SubscriptionStatus;
using MosSubscriptionState = TalleRex.Providers.Base.MicrosoftOnlineServices.MosSubscriptionState;
using AlertSetting = TalleRex.Providers.Base.Common.Enums.AlertSetting;
using OrganizationPasswordSettings = TalleRex.Providers.Base.HostedSolution.OrganizationPasswordSettings;
using IntResult = TalleRex.Providers.Base.ResultObjects.IntResult;
using BoolResult = TalleRex.Providers.Base.ResultObjects.BoolResult;

namespace TalleRex.Portal.ExchangeServer
{
    public partial class OrganizationSettingsO365Settings : TalleRexModuleBase
    {
        private const string OnmicrosoftCom = ".onmicrosoft.com";

        #region Properties

        /// <summary>
        /// Set from PanelSecurity.LoggedUser only after the first-load binding in Page_Load.
        /// BindSettings therefore reads LoggedUser itself instead of this field.
        /// </summary>
        private UserInfo _userInfo;
        private Organization _org;
        private PackageInfo _package;
        /// <summary>
        /// Starts as a success, so SaveSettings reports success when no subscription action ran in
        /// the request. CreateOrAttachSubscription and the suspend call in
        /// rbSubscriptionState_OnCheckedChanged replace it, and SaveSettings returns its IsSuccess
        /// as the final outcome.
        /// </summary>
        private ResultObject _changeSubscriptionResult = new ResultObject { IsSuccess = true };

        /// <summary>
        /// Supplies the organization name label and Package's ID. It is also the org handed to
        /// BindSettings on first load, so the cloud agreement email gets prefilled.
        /// </summary>
        private Organization Org
        {
            get
            {
                // Org and Package are fetched once per request and cached. O365Settings is not
                // cached: each read calls the service again, so changes to one instance must be
                // saved before another read.
                return _org ?? (_org = ES.Services.Organizations.GetOrganization(PanelRequest.ItemID));
            }
        }

        /// <summary>
        /// Looked up from the organization's own PackageId, whereas Cntx and
        /// PrepopulateCreationControls use PanelSecurity.PackageId. BindSettings reads the branding
        /// policy of this package's owner.
        /// </summary>
        private PackageInfo Package
        {
            get
            {
                return _package ?? (_package = ES.Services.Packages.GetPackage(Org.PackageId));
            }
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// Runs on every request, before any control event handler. The first GET does the full
        /// binding and may finish with the OAuth callback redirect. A postback only rebinds the
        /// Azure panel, so posted values are not overwritten. The role, partner-type,
        /// resource-group and refresh-token visibility below is applied in both cases.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {

                // Starts each request with the message box hidden, so only messages raised in this
                // request are shown.
                messageBox.HideMessage();

                if (!IsPostBack)
                {
                    // Called on the first GET only. Failures are swallowed inside, so the page
                    // still binds.
                    AssignRequiredRolesIfNotExists();

                    litOrganizationName.Text = Org.OrganizationId;
                    // The billing profile is looked up by the space, not by the organization item.
                    PartnerBillingProfile partnerBillingProfile = ES.Services.MicrosoftOnline.GetPartnerBillingProfile(PanelRequest.SpaceID);

                    // Kept in a hidden field so the company name is still available on postbacks.
                    // It must be set before BindSettings, because BindAzureSubscriptionSettings
                    // uses it as the prefix for subscription friendly names.
                    hdPartnerCompanyName.Value = partnerBillingProfile.CompanyName;
                    // Shown next to the Azure budget box, which holds only a number.
                    lblCurrency.Text = partnerBillingProfile.BillingCurrency;
                    
                    // Passing Org makes BindCloudAgreementPanel prefill the agreement recipient
                    // with the package owner's email. Later rebinds pass no org and keep whatever
                    // was typed.
                    BindSettings(Org);
                    // Applies the organization's password policy to the password control, which
                    // creation, attachment and admin changes all read.
                    BindPasswordSettings();

                    // These flags are appended by the redirects that end CreateCustomer and
                    // AttachExistenCustomer. Each flag present shows its own message.
                    if (Request.QueryString["WarningCreateCustomerMessage"] != null)
                    {
                        messageBox.ShowWarningMessage("MOS_MUST_UPDATE_O365_USR_PASSWORD");
                    }

                    if (Request.QueryString["WarningChangeAdminMessage"] != null)
                    {
                        messageBox.ShowWarningMessage("MOS_ERROR_WHEN_CHANGE_TENANT_ADMIN_WHEN_CREATE_TENANT");
                    }

                    if (Request.QueryString["SuccessCreateCustomerMessage"] != null)
                    {
                        messageBox.ShowSuccessMessage("MOS_O365_CUSTOMER_CREATED");
                    }

                    if (Request.QueryString["WarningImportTenantAdmin"] != null)
                    {
                        messageBox.ShowWarningMessage("MOS_ERROR_WHEN_IMPORTING_TENANT_ADMIN");
                    }
                    
                    // Appended by ProcessCallBackOAuthRequest after a refresh token has been
                    // saved.
                    if (Request.QueryString["RefreshTokenUpdated"] != null)
                    {
                        messageBox.ShowSuccessMessage("MOS_O365_REFRESH_TOKEN_UPDATED");
                    }

                    // When the request carries an OAuth code or error, this ends in
                    // Response.Redirect, which stops the request. The session clearing at the end
                    // of Page_Load is then skipped, and the stored error reaches the next GET.
                    ProcessCallBackOAuthRequest();
                }
                else
                {
                    // Postbacks rebind only visibility and labels (withFieldsBind false). The
                    // posted dropdown, budget and checkbox values stay in place for the event
                    // handlers.
                    BindAzureSubscriptionSettings(false);
                }

                _userInfo = PanelSecurity.LoggedUser;

                // Only administrators see this box, but SetNotificationAndOtherData copies its
                // Checked value into the settings on every save.
                cbExcludeFromServerAdminReport.Visible = (_userInfo.Role == UserRole.Administrator);

                // Shown when a service level is required. The save and change-admin handlers
                // enforce that requirement through reqServiceLevels.
                AdminServiceLevelRow.Visible = serviceLevelSelector.IsServiceLevelRequired;

                // Runs after BindSettings on first load and again on each postback. For non-direct
                // partners it therefore forces the attach radio button and the full-quota box on
                // every request.
                MakePartnerTypeSettings();


                // Runs after BindSettings, so on first load it replaces the other-settings
                // visibility set by O365CreationCheckedChanged. When O365CreationCheckedChanged
                // runs as a postback event handler, it runs after Page_Load and its value stands.
                colOtherSettings.Visible = panelOtherSettings.Visible = cbNotDisableExchangeOnline.Visible = GroupsContains("Exchange");

                // The state is required in the "o365" validation group, so validation in that
                // group fails until a state is chosen.
                profileControl.GetAddress1Control().StateSelector.Required = true;
                profileControl.GetAddress1Control().StateSelector.ValidationGroup = "o365";

                // Rebound on every request, so the refresh-token status reflects the stored
                // settings each time.
                BindRefreshTokenPanel();
            }
            catch (Exception ex)
            {
                // Ordinary binding errors are shown here, and the session clearing below still
                // runs. Only a redirect skips it.
                messageBox.ShowErrorMessageWithExtractingFromServerException(ex.ToString(), ex);
            }

            // The OAuth error keys are cleared at the end of every load, after
            // ProcessCallBackOAuthRequest has shown them. An error is therefore displayed once and
            // does not come back on the next postback.
            Session[OauthErrorExceptionSessionKey] = "";
            Session[OauthErrorSessionKey] = "";
            Session[OauthErrorDescriptionSessionKey] = "";
        }

        /// <summary>
        /// The refresh-token block appears only for a linked tenant, with one status text when a
        /// token is stored and the other when none is. The reply URL box shows RedirectUrl, the
        /// value lnkRequestRefreshToken_OnClick sends and ProcessCallBackOAuthRequest uses at token
        /// exchange.
        /// </summary>
        private void BindRefreshTokenPanel()
        {
            var settings = O365Settings;

            divRefreshToken.Visible = settings.TenantId != null;
            litRefreshTokenIsCorrect.Visible = !String.IsNullOrEmpty(settings.RefreshToken);
            litRefreshTokenNotExists.Visible = String.IsNullOrEmpty(settings.RefreshToken);
            txtReplyUrl.Text = RedirectUrl;
        }

        private void MakePartnerTypeSettings()
        {
            // Non-direct partners can only attach an existing tenant and always use full-quota
            // subscriptions. The create and full-quota controls are locked accordingly.
            if (!IsDirectPartner)
            {
                rbtnCreateNew.Enabled = false;
                rbtnCreateNew.Checked = false;
                rbtnAttachExisten.Checked = true;

                chkFullQuotaSubscription.Enabled = false;
                chkFullQuotaSubscription.Checked = true;
                
                divCreateNewTenant.Visible = false;
                divFullQuotaSubscription.Visible = false;

                // With no subscription selected, non-direct partners see a different label text,
                // taken from the page's resources.
                if (ddlAzureSubscriptions.SelectedValue.IsNullOrEmpty())
                {
                    lblAzureSubscription.Text = GetLocalizedString("lblAzureSubscriptionInDirect.Text");
                }
            }
        }

        private bool? _cloudAgreementAccepted;

        private bool CloudAgreementAccepted
        {
            // The agreement check is cached for the request. It is not refreshed after sending or
            // resetting the agreement within the same request.
            get { return (_cloudAgreementAccepted ?? (_cloudAgreementAccepted = ES.Services.MicrosoftOnline.CheckCustomerAgreementsExistanse(PanelRequest.ItemID))).Value; }
        }

        /// <summary>
        /// Shows the send panel when a tenant is linked and no agreement is accepted, and the
        /// acceptance panel when one is. Without a tenant, neither shows. When org is given, the
        /// recipient box is prefilled with the email of its package owner; callers passing null
        /// leave the typed address alone. O365Settings is read twice here, which makes two service
        /// calls.
        /// </summary>
        private void BindCloudAgreementPanel(Organization org = null)
        {
            panelSendCloudAgreement.Visible = O365Settings.TenantId != null && !CloudAgreementAccepted;
            panelCloudAgreementAcceptance.Visible = O365Settings.TenantId != null && CloudAgreementAccepted;

            if (org != null)
            {
                // The package comes from the passed organization's PackageId, not from the panel's
                // current package.
                var package = ES.Services.Packages.GetPackage(org.PackageId);
                var user = ES.Services.Users.GetUserById(package.UserId);
                txtEmailForSendCloudAgreement.Text = user.Email;
            }

            if (CloudAgreementAccepted)
            {
                CloudAgreementAcceptance cloudAgreement = ES.Services.MicrosoftOnline.GetCloudAgreementAcceptanceForOrganization(PanelRequest.ItemID);

                // The agreement check can report acceptance while no record is returned. The
                // labels then keep whatever text they had.
                if (cloudAgreement == null)
                {
                    return;
                }
  
                // Formatted with the current culture's default date and time pattern. With no
                // date, the label is left unchanged.
                if (cloudAgreement.DateAgreed.HasValue)
                {
                    lblCloudAgreementDate.Text =
                        cloudAgreement.DateAgreed.Value.ToString(CultureInfo.CurrentCulture);
                }

                // First and last name are joined by one space, so a missing part leaves a stray
                // space.
                lblCloudAgreementDisplayName.Text = cloudAgreement.FirstName + " " + cloudAgreement.LastName;
                lblCloudAgreementEmail.Text = cloudAgreement.Email;
                lblCloudAgreementPhone.Text = cloudAgreement.Phone;
                lblCloudAgreementIp.Text = "from IP: " + cloudAgreement.Ip;
            }
        }

        /// <summary>
        /// Every exception is discarded, so Page_Load continues binding even if the role assignment
        /// fails.
        /// </summary>
        private static void AssignRequiredRolesIfNotExists()
        {
            try
            {
                ES.Services.MicrosoftOnline.AssignRequiredRolesIfNotExists(PanelRequest.ItemID);
            }
            catch (Exception)
            {

            }
        }

        private PackageContext _cntx;

        /// <summary>
        /// Cached for the request and read through PackagesHelper's cache for the panel's package.
        /// It may be null, which GroupsContains treats as every group being enabled.
        /// </summary>
        private PackageContext Cntx
        {
            get { return _cntx ?? (_cntx = PackagesHelper.GetCachedPackageContext(PanelSecurity.PackageId)); }
        }

        protected bool GroupsContains(string resourceGroup)
        {
            // Without a package context every resource group counts as enabled.
            if (Cntx == null)
            {
                return true;
            }

            // True only when a group with that key exists and is enabled. A missing or disabled
            // group gives false.
            return Cntx.Groups.Any((c => c.Key.EqualsCI(resourceGroup) && c.Value.Enabled));
            
        }

        private bool? _azuresubscriptionsEnabled;

        /// <summary>
        /// The quota is checked against Cntx once per request. The answer gates the whole Azure
        /// area in ShowAzureSubscriptionSettingsControls and BindAzureSubscriptionSettings.
        /// </summary>
        private bool AzureSubscriptionsEnabled
        {
            get
            {
                if (_azuresubscriptionsEnabled == null)
                {
                    _azuresubscriptionsEnabled = Utils.CheckQouta("Mos.EnableAzureSubscriptions", Cntx);
                }

                return _azuresubscriptionsEnabled.Value;
            }
        }

        private AzureProductUpgradesEligibility _azureProductUpgradesEligibility;

        /// <summary>
        /// Read by ShowAzureSubscriptionSettingsControls to show the transition block, its button
        /// and its reason. CreateOrAttachSubscription sets the field back to null, so the next read
        /// asks the service again.
        /// </summary>
        private AzureProductUpgradesEligibility AzureProductUpgradesEligibility
        {
            get
            {
                if (_azureProductUpgradesEligibility == null)
                {
                    _azureProductUpgradesEligibility = new AzureProductUpgradesEligibility();
                    // Eligibility is checked only for an attached subscription that is not already
                    // an Azure plan. Otherwise it stays a default instance.
                    string azureSubscriptionId = O365Settings.OrganizationAzureSettings?.SubscriptionId;

                    // SubscriptionIsAzurePlan is called only when a subscription ID is stored,
                    // because && stops at the null check.
                    if (azureSubscriptionId != null && !ES.Services.MicrosoftOnline.SubscriptionIsAzurePlan(PanelRequest.ItemID, azureSubscriptionId))
                    {
                        _azureProductUpgradesEligibility =
                           ES.Services.MicrosoftOnline.CheckAzureProductUpgradeEligibility(PanelRequest.ItemID);
                    }
                }

                return _azureProductUpgradesEligibility;
            }
        }

        private bool? _scheduledTaskQuotaExhaused;

        private bool ScheduledTaskQuotaExhaused
        {
            get
            {
                if (_scheduledTaskQuotaExhaused == null)
                {
                    // The quota name is compared with ==, which is an exact ordinal match.
                    var scheduledTasksQuota = Cntx.QuotasArray.FirstOrDefault(q => q.QuotaName == "OS.ScheduledTasks");
                    // A missing scheduled-tasks quota counts as exhausted, which hides the domain
                    // service panel.
                    _scheduledTaskQuotaExhaused = scheduledTasksQuota == null || scheduledTasksQuota.QuotaExhausted;

                }

                return _scheduledTaskQuotaExhaused.Value;
            }
        }

        private bool? _domainServiceEnabled;

        /// <summary>
        /// A second quota gate, for the domain service panel, checked once per request.
        /// </summary>
        private bool DomainServiceEnabled
        {
            get
            {
                if (_domainServiceEnabled == null)
                {
                    _domainServiceEnabled = Utils.CheckQouta("Mos.EnableAzureDomainService", Cntx);
                }

                return _domainServiceEnabled.Value;
            }
        }

        /// <summary>
        /// Called with false to hide the whole Azure area and with true to show it. Each later row
        /// uses the flag narrowed by quota, agreement and selection, so a true call never shows
        /// more than those allow.
        /// </summary>
        private void ShowAzureSubscriptionSettingsControls(bool visible)
        {
            // The Azure panel shows only when the quota is enabled and the cloud agreement has
            // been accepted. Subscription details also need a selected subscription.
            visible = visible && AzureSubscriptionsEnabled && CloudAgreementAccepted;

            colAzureSubscription.Visible = visible;
            panelAzureSubscription.Visible = visible;

            // &= narrows the flag for the detail rows. With nothing selected, only the outer
            // column and the panel holding the dropdown stay visible.
            visible &= !ddlAzureSubscriptions.SelectedValue.IsNullOrEmpty();

            anchorAzurePortal.Visible = visible;

            chEnableSendingConsumedReport.Visible = visible;
            chDisableBudgetNotifications.Visible = visible;
            trAzureBudget.Visible = visible;
            trAzureBudgetExceedAlert.Visible = visible;
            trAzureBudgetWarningAlert.Visible = visible;
            trUsersRoles.Visible = visible;

            // The domain service panel also needs the scheduled-tasks quota not to be exhausted
            // and its own quota to be enabled.
            colAzureDomainService.Visible = visible && !ScheduledTaskQuotaExhaused && DomainServiceEnabled;
            panelAzureDomainService.Visible = visible && !ScheduledTaskQuotaExhaused && DomainServiceEnabled;
            trSecurityContactEmai.Visible = visible;
            trSubscriptionId.Visible = visible;
            // The status row, with its suspend and reattach radio buttons, is offered only to
            // direct partners.
            trSubscriptionStatus.Visible = visible && IsDirectPartner;
            trCreateDate.Visible = visible;
            trSuspendDate.Visible = visible;
            trSubscriptionName.Visible = visible;
            // The transition block shows when an upgrade is possible or a reason is returned. The
            // button needs eligibility, and the message needs a reason.
            divTransitionToAzurelan.Visible = visible && (AzureProductUpgradesEligibility.IsEligible || !AzureProductUpgradesEligibility.Reason.IsNullOrEmpty());
            divTransitionToAzurelanButton.Visible = visible && AzureProductUpgradesEligibility.IsEligible;
            divTransitionToAzurelanMessage.Visible = visible && !AzureProductUpgradesEligibility.Reason.IsNullOrEmpty();
            // This line runs even on a hiding call. Every call therefore reads
            // AzureProductUpgradesEligibility and may trigger its first service check.
            lblTransitionToAzurelanMessage.Text = AzureProductUpgradesEligibility.Reason;
        }

        /// <summary>
        /// Fills the page from the stored settings. The Azure panel and the agreement panel come
        /// first. Then it shows either the create-or-attach form, when no tenant is linked, or the
        /// linked-tenant view with profile, flags and admin details. Called on first load and again
        /// by ChangeAzureAdmin after an admin change.
        /// </summary>
        private void BindSettings(Organization org = null)
        {
            OrganizationO365Settings settings = O365Settings;
            
            // Full bind of the Azure panel. It reads rbtnCreateNew.Checked before
            // MakePartnerTypeSettings runs later in Page_Load.
            BindAzureSubscriptionSettings(true);

            // Read here because the _userInfo field is set only after this method runs on first
            // load.
            UserInfo userInfo = PanelSecurity.LoggedUser;
            BindCloudAgreementPanel(org);

            // No tenant ID means the organization is not linked yet, and the create or attach form
            // is shown to administrators and resellers only.
            if (settings == null || settings.TenantId == null)
            {
                // SaveSettings and the save handlers choose creation or attachment from this
                // visibility, so it decides which path a save takes.
                O365Creation.Visible = (userInfo.Role == UserRole.Administrator || userInfo.Role == UserRole.Reseller);
                O365SettingsTable.Visible = false;
                usernameEditColumn.Visible = true;

                // Called directly with null arguments, to apply the radio-dependent visibility and
                // the default admin name without a postback.
                O365CreationCheckedChanged(null, null);
                PrepopulateCreationControls();
                PopulateAttachExisten();
                // Save and Exit is hidden on the creation form. Successful creation and attachment
                // redirect back to this page instead.
                buttonPanel.ButtonSaveExitVisible = false;

                tableAdminServices.Visible = false;

                divAdminParametersForImport.Visible = true;
                // Hidden until a tenant exists. The agreement panels are hidden too, because
                // BindCloudAgreementPanel needs a tenant ID.
                btnSendCloudAgreement.Visible = false;

                panelGuestsRedirectUrl.Visible = false;
            }
            else
            {
                tableAdminServices.Visible = true;

                // The part of the stored username after '@', if any, forms the Azure portal
                // link.
                string domain = settings.Username != null && settings.Username.Contains("@") ? settings.Username.Split('@')[1] : "";
                anchorAzurePortal.HRef = "https://portal.azure.com/" + domain;
                // The tenant ID fills the CTID parameter of the partner client-session link.
                // String.Format renders the Guid? in its hyphenated form.
                anchorO365Portal.HRef = String.Format("https://portal.office.com/Partner/BeginClientSession.aspx?CTID={0}&CSDEST=o365admincenter", settings.TenantId);

                O365Creation.Visible = false;
                usernameRow.Visible = false;
  
                btnSetUserPassword.Visible = true;

                O365SettingsTable.Visible = true;
                usernameEditColumn.Visible = true;

                divAdminParametersForImport.Visible = false;

                if (!string.IsNullOrEmpty(settings.Username))
                {
                    txtUsername.Text = settings.Username.Split('@').First();
                    txtDomainPrefix.Text = settings.Username.Split('@').Last().Replace(OnmicrosoftCom, "");
                    lblO365AdminUserNameValue.Text = settings.Username;
                }

                cbEnableMissingNotification.Checked = settings.EnableMissingUsersNotifications;
                cbNotDisableExchangeOnline.Checked = settings.NotDisableExchangeOnlineWhenExchangeOnPrimiseExists;

                txtAddressesToNotify.Text = settings.EmailAddressesToNotify;

                ckGuestsRedirectPage.Text = settings.GuestUsersRedirectPage;

                // The fallback comes from the BrandingPolicy settings of the owner of the
                // organization's package.
                var brandSettings = ES.Services.Users.GetUserSettings(Package.UserId, "BrandingPolicy");

                string brandGuestsRedirectPage = brandSettings["GuestsRedirectPage"];
                
                // An empty guest redirect page falls back to the branding policy's value.
                ckGuestsRedirectPage.Text = settings.GuestUsersRedirectPage.IsNullOrEmptyThen(brandGuestsRedirectPage);

                // Once a tenant is linked, the password control's validators join the "O365Cred"
                // group.
                password.ValidationGroup = "O365Cred";

                // "D" gives the hyphenated 36-character form. SaveSettings parses it back with
                // Guid.Parse when updating the profile.
                lblO365TenantIdValue.Text = settings.TenantId.Value.ToString("D");

                chkO365ImmutableIdSync.Checked = settings.SyncImmutableId;
                chkO365PasswordSync.Checked = settings.SyncPasswords;
                chkFullQuotaSubscription.Checked = settings.FullQuotaSubscription;

                lblFullQuotaSubscription.Visible = userInfo.Role == UserRole.Administrator;
                chkFullQuotaSubscription.Visible = userInfo.Role == UserRole.Administrator;
                
                divUnbindCustomerId.Visible = userInfo.Role == UserRole.Administrator;
                divRegenerateApiCred.Visible = userInfo.Role == UserRole.Administrator;

                // The profile is fetched by tenant ID. Its value feeds profileControl and the
                // security email fallback, even when the call failed.
                ProfileResult result = ES.Services.MicrosoftOnline.O365GetProfileByTenantId(PanelRequest.ItemID, settings.TenantId.Value);

                if (!result.IsSuccess)
                {
                    messageBox.ShowMessage(result, "MOS_GET_CUSTOMER_PROFILE", "Error");
                }
                else if (settings.ClientId == null)
                {
                    // The missing-client warning and the register link appear only when the
                    // profile fetch succeeded.
                    messageBox.ShowWarningMessage("MOS_API_CLIENT_IS_NOT_REGISTERED");
                    RegisterApi.Visible = true;
                }

                // Fills the email box from the Azure security policy. When that leaves it empty,
                // the profile's email is used, or null if the profile call returned no value.
                BindSecurityEmails(settings);

                if (String.IsNullOrEmpty(txtSecurityContactEmails.Text))
                {
                    txtSecurityContactEmails.Text = result.Value?.Email;
                }

                profileControl.SetProfile(result.Value);
            }
        }

        private OrganizationO365Settings O365Settings
        {
            get
            {
                return ES.Services.Organizations.GetOrganizationO365Settings(PanelRequest.ItemID);
            }
        }

        /// <summary>
        /// withFieldsBind true reloads values: the subscription list, the remote subscription
        /// details, budget, checkboxes, alerts and access list. false only sets visibility and
        /// labels from the stored settings, so values posted by the user survive.
        /// </summary>
        private void BindAzureSubscriptionSettings(bool withFieldsBind)
        {
            // Everything is hidden first, and each branch below turns on only what applies. A
            // pending Azure plan transition returns early and shows only the pending panel.
            ShowAzureSubscriptionSettingsControls(false);

            var settings = O365Settings;

            HideOrDisplayTransitionToAzurePlanPending(settings, false);

            if (AzureSubscriptionsEnabled)
            {
                if (HideOrDisplayTransitionToAzurePlanPending(settings, true))
                {
                    return;
                }

                // && binds tighter than ||, so this reads as "creating a new tenant, or a tenant
                // is already linked".
                if (rbtnCreateNew.Checked || settings != null && settings.TenantId != null)
                {
                    if (withFieldsBind)
                    {
                        // The stored ID is passed so the attached subscription stays in the list
                        // even when it is not Active.
                        BindAzureSubscriptionsList(settings?.OrganizationAzureSettings?.SubscriptionId?.ToLower());
                    }

                    // The subscription choice is locked once the organization has Azure settings.
                    // It is selectable only before attachment.
                    ddlAzureSubscriptions.Enabled = settings?.OrganizationAzureSettings == null;
                    ShowAzureSubscriptionSettingsControls(true);
                }

                if (settings != null)
                {
                    if (settings.TenantId != null && settings.OrganizationAzureSettings != null)
                    {
                        if (withFieldsBind)
                        {
                            try
                            {
                                // A failure here shows an error, and the stored details below
                                // still bind.
                                var subscription = ES.Services.MicrosoftOnline.GetCustomerAzureSubscription(PanelRequest.ItemID);

                                // A subscription reported as deleted is unlinked and saved
                                // locally, so the page falls back to offering the attach list.
                                if (subscription.Status == SubscriptionStatus.Deleted)
                                {
                                    settings.OrganizationAzureSettings = null;
                                    // The same instance is checked below, so after unlinking, the
                                    // detail rows are skipped in this pass.
                                    ES.Services.Organizations.UpdateOrganizationO365Settings(PanelRequest.ItemID, settings);
                                }
                                else
                                {
                                    // Non-plan subscriptions get the partner company name as a
                                    // prefix once. The StartsWith check keeps repeated loads from
                                    // adding it again. "Azure plan" subscriptions are not renamed
                                    // but have their plan subscription ID stored once.
                                    if (subscription.FriendlyName != "Azure plan" && !String.IsNullOrEmpty(hdPartnerCompanyName.Value)
                                        && !subscription.FriendlyName.StartsWith(hdPartnerCompanyName.Value))
                                    {
                                        // For example, company "Partner" and name "Dev" give
                                        // "Partner Dev", which is saved remotely and shown.
                                        subscription.FriendlyName = hdPartnerCompanyName.Value + " " + subscription.FriendlyName;
                                        ES.Services.MicrosoftOnline.UpdateAzureSubscriptionFriendlyName(PanelRequest.ItemID, subscription.FriendlyName);
                                    }
                                    else if(subscription.FriendlyName == "Azure plan")
                                    {
                                        if (settings.OrganizationAzureSettings?.AzurePlanSubscriptionId == null && settings.OrganizationAzureSettings != null)
                                        {
                                            string azurePlanSubscription = ES.Services.MicrosoftOnline.GetAzurePlanSubscription(PanelRequest.ItemID);
                                            settings.OrganizationAzureSettings.AzurePlanSubscriptionId = azurePlanSubscription;
                                            ES.Services.Organizations.UpdateOrganizationO365Settings(PanelRequest.ItemID, settings);
                                        }
                                    }
                                    lblSubscriptionName.Text = subscription.FriendlyName;
                                    
                                    
                                    // The "g" format gives the current culture's short date and
                                    // short time.
                                    lblCreateDate.Text = subscription.EffectiveStartDate.ToString("g");
                                }
                            }
                            catch (Exception ex)
                            {
                                messageBox.ShowErrorMessage("GET_CUSTOMER_AZURE_SUBSRIPTION", ex);
                            }
                        }

                        // Checked again because the deleted-subscription step above may have
                        // cleared it.
                        if (settings.OrganizationAzureSettings != null)
                        {
                            lblSubscriptionNameTitle.Visible = lblSubscriptionName.Visible = true;

                            lblSubscriptionIdTitle.Visible = true;
                            lblSubscriptionId.Visible = true;
                            lblSubscriptionId.Text = settings.OrganizationAzureSettings.SubscriptionId;

                            lblSubscriptionStatus.Visible = true;
                            rbActive.Visible = true;
                            rbSuspended.Visible = true;
                            // The radio buttons mirror the stored state. A state other than Active
                            // or Suspended leaves both unchecked.
                            rbActive.Checked = settings.OrganizationAzureSettings.MosSubscriptionState == MosSubscriptionState.Active;
                            rbSuspended.Checked = settings.OrganizationAzureSettings.MosSubscriptionState == MosSubscriptionState.Suspended;

                            lblCreateDateTitle.Visible = lblCreateDate.Visible = true;

                            if (settings.OrganizationAzureSettings.SuspendDateTime != null)
                            {
                                lblSuspendDateTitle.Visible = true;
                                lblSuspendDate.Visible = true;
                                lblSuspendDate.Text = settings.OrganizationAzureSettings.SuspendDateTime.Value.ToString("g");
                            }

                            lblAzureBudget.Visible = txtAzureBudget.Visible = lblCurrency.Visible = true;

                            // Budget, checkboxes and alerts load only on a full bind, so a
                            // postback keeps what the user typed.
                            if (withFieldsBind)
                            {
                                int? budget = settings.OrganizationAzureSettings.Budget;

                                if (budget != null)
                                {
                                    // With "##.00", a budget of 0 shows as ".00" and 5 shows as
                                    // "5.00".
                                    txtAzureBudget.Text = budget.Value.ToString("##.00", CultureInfo.CurrentCulture);
                                }

                                chEnableSendingConsumedReport.Checked = settings.OrganizationAzureSettings.SendConsumptionReport;
                                chDisableBudgetNotifications.Checked = settings.OrganizationAzureSettings.DisableBudgetNotifications;
                            }

                            // The domain service control is bound with the same settings and the
                            // same withFieldsBind flag.
                            AzureDomainServiceControl.BindAzureDomainServiceControls(settings, withFieldsBind);

                            lblSecurityContactEmails.Visible = true;
                            txtSecurityContactEmails.Visible = true;

                            if (withFieldsBind)
                            {
                                // The access control reloads its data only on a full bind.
                                azureSubscriptionAccessControl.BindData();

                                // A stored alert value of 0 is shown as the critical alert.
                                ddlAzureBudgetExceedAlert.SelectedValue = settings.OrganizationAzureSettings.SendBudgetExceedAlert == 0 ? ((int)AlertSetting.Yes).ToString() : ((int)settings.OrganizationAzureSettings.SendBudgetExceedAlert).ToString();
                                ddlAzureBudgetWarningAlert.SelectedValue = settings.OrganizationAzureSettings.SendBudgetWarningAlert == 0 ? ((int)AlertSetting.Yes).ToString() : ((int)settings.OrganizationAzureSettings.SendBudgetWarningAlert).ToString();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns true only when the pending panel was shown. BindAzureSubscriptionSettings then
        /// stops binding.
        /// </summary>
        private bool HideOrDisplayTransitionToAzurePlanPending(OrganizationO365Settings settings, bool checkRequired)
        {
            colTransitionToAzurePlanPending.Visible = false;
            panelTransitionToAzurePlanPending.Visible = false;

            // With checkRequired false, the call only hides the pending panel, so settings may be
            // null there. With it true, settings must not be null.
            if (checkRequired && settings.OrganizationAzureSettings != null && settings.OrganizationAzureSettings.TransitionToAzurePlanPending)
            {
                colTransitionToAzurePlanPending.Visible = true;
                panelTransitionToAzurePlanPending.Visible = true;

                return true;
            }

            return false;
        }

        /// <summary>
        /// Lists Active subscriptions plus the passed one in any state. Values are lowercased "D"
        /// GUID strings, so they compare with the stored ID. A prompt with an empty value heads the
        /// list, and ddlAzureSubscriptions_OnSelectedIndexChanged ignores it.
        /// </summary>
        private void BindAzureSubscriptionsList(string subscriptionId)
        {
            var azureSubscriptions = ES.Services.MicrosoftOnline.GetExistingAzureSubscriptions(PanelRequest.ItemID)
                .Where(s => s.State == MosSubscriptionState.Active || s.Id.ToString("D").ToLower() == subscriptionId)
                .Select(s => new ListItem { Value = s.Id.ToString("D").ToLower(), Text = s.FriendlyName })
                .ToList();

            if (IsDirectPartner)
            {
                if (azureSubscriptions.Any())
                {
                    // Direct partners with no active subscriptions are offered creation through
                    // the Guid.Empty value.
                    azureSubscriptions.Insert(0, new ListItem { Value = String.Empty, Text = "Select Subscription for Attach ..." });
                }
                else
                {
                    azureSubscriptions.Insert(0, new ListItem { Value = String.Empty, Text = "Select Action ..." });
                    azureSubscriptions.Add(new ListItem { Value = Guid.Empty.ToString(), Text = "Create new Subscription" });
                }
            }
            else
            {
                // Non-direct partners get only the attach prompt, never the create entry.
                azureSubscriptions.Insert(0, new ListItem { Value = String.Empty, Text = "Select Subscription for Attach ..." });
            }

            ddlAzureSubscriptions.DataSource = azureSubscriptions;
            ddlAzureSubscriptions.DataBind();

            // The stored ID is lowercased to match the lowercased list values.
            ddlAzureSubscriptions.SelectedValue = subscriptionId;
        }

        /// <summary>
        /// TenantId is the value field, so SelectedValue is the tenant GUID as a string.
        /// GetSettings, SaveSettings and UpdateTenantsAdminDomainsList compare that string with
        /// Guid.Empty.
        /// </summary>
        private void PopulateAttachExisten()
        {
            var tenants = ES.Services.MicrosoftOnline.GetResellerFreeContracts(PanelRequest.ItemID);

            // A placeholder with an empty tenant ID is put first, so nothing is attached until a
            // real tenant is chosen.
            tenants.Value.Insert(0, new O365Contract()
            {
                DisplayName = "Select Tenant for attach...",
                TenantId = Guid.Empty
            });

            ddlFreetenants.DataSource = tenants.Value;
            ddlFreetenants.DataTextField = "DisplayName";
            ddlFreetenants.DataValueField = "TenantId";
            ddlFreetenants.DataBind();

            if (ddlFreetenants.Items.Count > 0)
            {
                ddlFreetenants.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Loads the organization's password policy into the password control. A null result shows
        /// an error and leaves the control without that policy.
        /// </summary>
        private void BindPasswordSettings()
        {
            OrganizationPasswordSettings passwordSettings = ES.Services.Organizations.GetOrganizationPasswordSettings(PanelRequest.ItemID);

            if (passwordSettings != null)
            {
                password.SetUserPolicy(passwordSettings);
            }
            else
            {
                messageBox.ShowErrorMessage("UNABLETOLOADPASSWORDSETTINGS");
            }
        }

        /// <summary>
        /// Prefills the creation profile from the owner of the panel's current package, with the
        /// organization ID as the company name. An organization without an ID gets an empty name.
        /// </summary>
        private void PrepopulateCreationControls()
        {
            Organization org = ES.Services.Organizations.GetOrganization(PanelRequest.ItemID);
            PackageInfo package = ES.Services.Packages.GetPackage(PanelSecurity.PackageId);
            UserInfo user = ES.Services.Users.GetUserById(package.UserId);

            profileControl.GetAddress1Control().SetFirstName(user.FirstName);
            profileControl.GetAddress1Control().SetLastName(user.LastName);
            profileControl.GetAddress1Control().SetAddressLine1(user.Address);
            profileControl.GetAddress1Control().SetCity(user.City);
            profileControl.GetAddress1Control().SetCountry(user.Country);
            profileControl.GetAddress1Control().SetState(user.State);
            profileControl.GetAddress1Control().SetPostalCode(user.Zip);
            profileControl.GetAddress1Control().SetPhoneNumber(user.PrimaryPhone);

            profileControl.SetEmail(user.Email);
            profileControl.SetFirstName(user.FirstName);
            profileControl.SetLastName(user.LastName);

            profileControl.SetCompanyName(org.OrganizationId ?? "");
        }

        /// <summary>
        /// Validation comes first. SaveSettings does the work, and its return value is ignored
        /// here, unlike in btnSaveExit_Click.
        /// </summary>
        protected void btnSave_Click(object sender, EventArgs e)
        {
            if (O365Creation.Visible)
            {
                // The service level is enforced only on the creation form. Elsewhere, the
                // validator keeps whatever state the page set.
                reqServiceLevels.IsValid = !serviceLevelSelector.IsServiceLevelRequired || serviceLevelSelector.ServiceLevelIdInt != 0;
            }

            if (!Page.IsValid)
            {
                return;
            }

            SaveSettings();
        }

        protected void btnSaveExit_Click(object sender, EventArgs e)
        {
            if (O365Creation.Visible)
            {
                reqServiceLevels.IsValid = !serviceLevelSelector.IsServiceLevelRequired || serviceLevelSelector.ServiceLevelIdInt != 0;
            }

            if (!Page.IsValid)
            {
                return;
            }

            // Redirects home only when SaveSettings returns true. On failure the page stays,
            // showing its messages.
            bool saveSuccess = SaveSettings();

            if (saveSuccess)
            {
                Response.Redirect($"/Default.aspx?pid=Home&UserId={PanelSecurity.SelectedUserId}");
            }
        }

        /// <summary>
        /// Builds a new settings object rather than reading O365Settings. Only the tenant ID and
        /// username set here, plus whatever the caller adds, carry values.
        /// </summary>
        private OrganizationO365Settings GetSettings()
        {
            var settings = new OrganizationO365Settings();

            // The placeholder tenant uses Guid.Empty, so it is left out. A value that does not
            // parse as a GUID leaves TenantId unset.
            if (ddlFreetenants.SelectedValue != null && !ddlFreetenants.SelectedValue.EqualsCI(Guid.Empty.ToString("D")))
            {
                Guid tenantId;

                // A value that does not parse as a GUID leaves TenantId null.
                if (Guid.TryParse(ddlFreetenants.SelectedValue, out tenantId))
                {
                    settings.TenantId = tenantId;
                }
            }

            // Callers replace this username: UpdateO365Settings with the general admin name, and
            // AttachExistenCustomer with the attached admin name.
            settings.Username = TenantAdminUserName;

            return settings;
        }

        private string TenantAdminUserName => txtUsername.Text.Trim() + "@" + txtDomainPrefix.Text.Trim().Replace(OnmicrosoftCom, "") + OnmicrosoftCom;
        /// <summary>
        /// Always uses the fixed "admin" account that CreateCustomer creates. Only the domain
        /// prefix comes from the form.
        /// </summary>
        private string TenantGeneralAdminUsername => "admin@" + txtDomainPrefix.Text.Trim().Replace(OnmicrosoftCom, "") + OnmicrosoftCom;

        /// <summary>
        /// When no domain list is shown, the name is used exactly as typed, with no '@'.
        /// </summary>
        private string TenantAdminAttachedUserName => txtUserNameAttachedAdmin.Text.Trim() + (ddlTenantAdminDomains.Visible ? "@" : "") + (ddlTenantAdminDomains.Visible ? ddlTenantAdminDomains.SelectedValue : "");

        /// <summary>
        /// Picks one of three paths from the creation form: create a tenant, attach a free one, or
        /// update the linked tenant's profile and settings. Successful create and attach redirect
        /// inside their methods, and their failures return early, so the code after the branches
        /// serves the update path. Returns false on a failed step, otherwise the subscription
        /// action's result.
        /// </summary>
        private bool SaveSettings()
        {
            // The update branch changes and saves this instance. The full-quota flags below are
            // computed from it first.
            OrganizationO365Settings settings = O365Settings;

            // The full-quota change is compared against the stored value before anything is saved.
            // Only a real transition starts the set or unset task below.
            bool changeFullQuota = !settings.FullQuotaSubscription && chkFullQuotaSubscription.Checked;
            bool unsetFullQuota = settings.FullQuotaSubscription && !chkFullQuotaSubscription.Checked;

            ResultObject result;

            if (O365Creation.Visible && rbtnCreateNew.Checked)
            {
                result = CreateCustomer();

                if (!result.IsSuccess)
                {
                    // After a failed create, the detail rows are hidden while the outer Azure
                    // column and panel follow the quota alone.
                    ShowAzureSubscriptionSettingsControls(false);
                    panelAzureSubscription.Visible = AzureSubscriptionsEnabled;
                    colAzureSubscription.Visible = AzureSubscriptionsEnabled;
                }
            }
            else if (O365Creation.Visible)
            {
                // The placeholder tenant stops the save with a warning before any service call.
                if (ddlFreetenants.SelectedValue.EqualsCI(Guid.Empty.ToString("D")))
                {
                    messageBox.ShowWarningMessage("SELECT_TENANT_FOR_ATTACH");
                    return false;
                }


                result = AttachExistenCustomer();
            }
            else
            {
                O365Profile profile = profileControl.GetProfile();
                // The tenant ID is read back from the label that BindSettings filled; its text
                // persists through view state across postbacks.
                result = ES.Services.MicrosoftOnline.O365UpdateProfile(PanelRequest.ItemID, Guid.Parse(lblO365TenantIdValue.Text), profile);

                // Even when this update fails, the settings below are still saved. The failed
                // result then skips the budget sync and makes SaveSettings return false.
                messageBox.ShowMessage(result, "MOS_UPDATE_CUSTOMER");

                settings.SyncImmutableId = chkO365ImmutableIdSync.Checked;
                settings.SyncPasswords = chkO365PasswordSync.Checked;
                // The stored flag changes here. The set or unset task below is chosen from the
                // comparison made earlier.
                settings.FullQuotaSubscription = chkFullQuotaSubscription.Checked;

                SetNotificationAndOtherData(settings);
                
                // Azure fields are saved only when a subscription is linked; otherwise the Azure
                // inputs are ignored.
                if (settings.OrganizationAzureSettings != null)
                {
                    decimal tmpBudjet;

                    // An empty or unparsable budget leaves the stored budget unchanged and skips
                    // both the early save and the sync.
                    if (decimal.TryParse(txtAzureBudget.Text, out tmpBudjet))
                    {
                        // The budget is stored as a whole number, so the fraction is cut off. For
                        // example, 120.75 becomes 120. Parsing uses the current culture, as does
                        // filling the field.
                        settings.OrganizationAzureSettings.Budget = (int)tmpBudjet;

                        try
                        {
                            // The settings are saved before the budget sync, because the sync
                            // reads the stored budget. The save at 829 repeats it with the report,
                            // email and alert fields set afterwards.
                            ES.Services.Organizations.UpdateOrganizationO365Settings(PanelRequest.ItemID, settings);
                        }
                        catch (Exception)
                        {
                            result.IsSuccess = false;
                        }

                        if (result.IsSuccess)
                        {
                            // The sync runs only if both the profile update and the early save
                            // succeeded.
                            result.IsSuccess = SyncAzureCustomerBudget();
                        }
                    }
                    
                    settings.OrganizationAzureSettings.SendConsumptionReport = chEnableSendingConsumedReport.Checked;
                    settings.OrganizationAzureSettings.DisableBudgetNotifications = chDisableBudgetNotifications.Checked;

                    // The comma-separated emails are split and trimmed. An empty box yields a list
                    // holding one empty string.
                    settings.OrganizationAzureSettings.SecurityContactEmails = txtSecurityContactEmails.Text.Split(',').Select(e => e.Trim()).ToList();

                    try
                    {
                        // The Azure plan subscription ID is used when present, otherwise the
                        // attached subscription ID. GetSubscriptionId applies the same choice when
                        // reading.
                        string subscriptionId = settings.OrganizationAzureSettings.AzurePlanSubscriptionId.IsNullOrEmpty() ?
                            settings.OrganizationAzureSettings.SubscriptionId : settings.OrganizationAzureSettings.AzurePlanSubscriptionId;

                        // Errors here only warn, so the settings save below still happens.
                        ES.Services.MicrosoftOnline.UpdateSecurityPolicySecurityContactEmails(PanelRequest.ItemID, subscriptionId, 
                            settings.OrganizationAzureSettings.SecurityContactEmails.ToArray(), settings.TenantId.ToString());
                    }
                    catch (Exception ex)
                    {
                        messageBox.ShowWarningMessage("MOS_UPDATE_SECURITY_POLICY", ex);
                    }

                    // The dropdown values are AlertSetting numbers as strings, the same form
                    // BindAzureSubscriptionSettings selects.
                    settings.OrganizationAzureSettings.SendBudgetExceedAlert = (AlertSetting)int.Parse(ddlAzureBudgetExceedAlert.SelectedValue);
                    settings.OrganizationAzureSettings.SendBudgetWarningAlert = (AlertSetting)int.Parse(ddlAzureBudgetWarningAlert.SelectedValue);
                }

                ES.Services.Organizations.UpdateOrganizationO365Settings(PanelRequest.ItemID, settings);
                
                // Tasks start only for direct partners; for others the flag is saved without
                // starting a task. The message is shown with the current result.
                if (IsDirectPartner)
                {
                    if (changeFullQuota)
                    {
                        ES.Services.MicrosoftOnline.SetFullQuotaSubscriptions(PanelRequest.ItemID);
                        messageBox.ShowMessage(result, "MOS_UPDATE_CUSTOMER_AND_START_SET_FULL_QUOTA_TASK");
                    }
                    else if (unsetFullQuota)
                    {
                        ES.Services.MicrosoftOnline.UnsetFullQuotaSubscriptions(PanelRequest.ItemID);
                        messageBox.ShowMessage(result, "MOS_UPDATE_CUSTOMER_AND_START_UNSET_FULL_QUOTA_TASK");
                    }
                }
            }

            if (!result.IsSuccess)
            {
                return result.IsSuccess;
            }

            // A subscription is created or attached only when the dropdown changed to a non-empty
            // value during this postback. Otherwise the Azure panel is only rebound without
            // reloading field values.
            if (_createSubscriptionRequestIsReceived)
            {
                // Attaches or creates using the dropdown's value, then reloads every Azure field
                // so the new subscription shows.
                CreateOrAttachSubscription("AZURE_SUBSCRIPTION_CREATE_OR_ATTACH");
                BindAzureSubscriptionSettings(true);
            }
            else
            {
                BindAzureSubscriptionSettings(false);
            }
            
            // The returned success reflects the subscription create, attach or status change,
            // which stays true unless one of those ran and failed. A failed profile or settings
            // save returns earlier.
            result = _changeSubscriptionResult;

            return result.IsSuccess;
        }

        /// <summary>
        /// Service errors are shown and reported as false; nothing is rethrown.
        /// </summary>
        private bool SyncAzureCustomerBudget()
        {
            try
            {
                ES.Services.MicrosoftOnline.SyncAzureCustomerBudget(PanelRequest.ItemID);
            }
            catch (Exception ex)
            {
                messageBox.ShowErrorMessage("MOS_SYNC_AZURE_BUDGET", ex);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Creates the tenant with the default "admin" account. It then records the tenant,
        /// registers the API client, sends the agreement, sets the password and imports the admin.
        /// If another name was typed, it finally changes the admin to that name.
        /// </summary>
        private ResultObject CreateCustomer()
        {
            var customer = new O365CreateCustomer
            {
                Domain = txtDomainPrefix.Text.Replace(OnmicrosoftCom, ""),
                UserName = "admin", // DEFAULT
                Password = password.Password,
                Profile = profileControl.GetProfile()
            };

            O365CustomerCreateResult createResult = ES.Services.MicrosoftOnline.O365CreateCustomer(PanelRequest.ItemID, customer);

            if (createResult.IsSuccess)
            {
                messageBox.ShowSuccessMessage("MOS_CREATE_CUSTOMER");

                // Must run first. RegisterNewApiClient reads the settings saved here to add the
                // client ID, and SetAdminPassword uses the Username stored here.
                UpdateO365Settings(createResult);
                RegisterNewApiClient();
                // The pause gives the newly registered API client time to take effect before the
                // cloud agreement and password calls use it. The same 10 second wait follows
                // registration when attaching.
                System.Threading.Thread.Sleep(10000);
                
                TryToSendCloudAgreement();

                // With isNewCustomer true, the password is set on the stored general admin name.
                ResultObject changePasswordResult = SetAdminPassword(true);

                if (changePasswordResult.IsSuccess)
                {
                    int attempts = 0;

                    // The import is retried only when it throws. Exceptions before a fourth retry
                    // sleep 5 seconds and loop. The fourth exception gives up with a failed
                    // result. A returned failure is not retried, because the code breaks after any
                    // call that does not throw.
                    do
                    {
                        try
                        {
                            changePasswordResult = ImportTenantDomainsAndAdminUser(TenantGeneralAdminUsername);
                        }
                        catch (Exception)
                        {
                            if (++attempts > 3)
                            {
                                changePasswordResult = new ResultObject { IsSuccess = false };
                                break;
                            }

                            System.Threading.Thread.Sleep(5000);
                            continue;
                        }

                        break;
                    } while (attempts <= 3);



                    // Every branch below ends in Response.Redirect, so CreateCustomer returns
                    // normally only when creation itself failed. The redirect flags are read back
                    // on the next GET in Page_Load.
                    if (changePasswordResult.IsSuccess)
                    {
                        if (!txtUsername.Text.EqualsCI("admin"))
                        {
                            // The typed name becomes the tenant admin. ChangeAzureAdmin also
                            // imports it and marks its password for autorenewal.
                            changePasswordResult = ChangeAzureAdmin(TenantAdminUserName);

                            if (changePasswordResult.IsSuccess)
                            {
                                Response.Redirect(RawUrlCleaned + "&SuccessCreateCustomerMessage=true");
                            }
                            else
                            {
                                Response.Redirect(RawUrlCleaned + "&WarningChangeAdminMessage=true");
                            }
                        }
                        else
                        {
                            // With the default "admin" account, no admin change is needed. The
                            // general admin's password is marked for autorenewal directly.
                            ES.Services.Organizations.SetUserPasswordAutorenewed(PanelRequest.ItemID, TenantGeneralAdminUsername, AdminPassword);
                        }

                        Response.Redirect(RawUrlCleaned + "&SuccessCreateCustomerMessage=true");
                    }
                    else
                    {
                        Response.Redirect(RawUrlCleaned + "&WarningImportTenantAdmin=true");
                    }
                }
                else
                {
                    Response.Redirect(RawUrlCleaned + "&WarningCreateCustomerMessage=true");
                }
            }
            else
            {
                // Builds an HTML fragment from the info messages, skipping lines that trim to
                // "details:". For ["details:", "Domain taken"], the text is "<br/><br/>Domain
                // taken".
                string message = "<br/>";

                foreach (var m in createResult.InfoMessages)
                {
                    if (!m.Trim().Equals("details:"))
                    {
                        message += "<br/>" + m;
                    }
                }

                messageBox.ShowErrorMessage("MOS_CREATE_CUSTOMER", null, message);
            }

            return createResult;
        }

        /// <summary>
        /// Saves a fresh settings object for the new tenant: its ID from the create result, both
        /// sync flags on, and the typed password, which AdminPassword later falls back to.
        /// </summary>
        private void UpdateO365Settings(O365CustomerCreateResult createResult)
        {
            var settings = GetSettings();
             // A newly created tenant is always recorded under the default "admin" account,
             // whatever name was typed. The typed name is applied later through ChangeAzureAdmin.
             settings.Username = TenantGeneralAdminUsername;
            
            settings.TenantId = createResult.TenantId;
            settings.SyncImmutableId = true;
            settings.SyncPasswords = true;
            settings.Password = password.Password;

            SetNotificationAndOtherData(settings);

            ES.Services.Organizations.UpdateOrganizationO365Settings(PanelRequest.ItemID, settings);
        }

        /// <summary>
        /// These flags are stripped before appending a new one, so repeated redirects do not pile
        /// them up. WarningImportTenantAdmin and RefreshTokenUpdated are not in this list and stay
        /// in the URL.
        /// </summary>
        private string RawUrlCleaned => Request.RawUrl.Replace("&WarningChangeAdminMessage=true", "").Replace("&WarningCreateCustomerMessage=true", "").Replace("&SuccessCreateCustomerMessage=true", "");

        /// <summary>
        /// Checks with O365CustomerExist that the chosen tenant exists, then saves new settings for
        /// it and registers an API client. It sends the agreement if none exists and syncs domains.
        /// Finally it either changes the tenant admin to the typed name or sets the password of the
        /// matching existing admin. Each success path redirects; an exception after the check is
        /// shown and makes the returned result fail.
        /// </summary>
        private ResultObject AttachExistenCustomer()
        {
            // SaveSettings has already rejected the placeholder. A value that is not a GUID makes
            // Guid.Parse throw here, before the try block.
            BoolResult attachResult = ES.Services.MicrosoftOnline.O365CustomerExist(PanelRequest.ItemID, Guid.Parse(ddlFreetenants.SelectedValue));

            // The existence result is shown either way; only a success continues.
            messageBox.ShowMessage(attachResult, "MOS_ATTACH_EXISTEN_CUSTOMER");

            try
            {
                if (attachResult.IsSuccess)
                {
                    // GetSettings takes the tenant ID from the same dropdown.
                    var settings = GetSettings();

                    settings.Username = TenantAdminAttachedUserName;
                    settings.SyncImmutableId = true;
                    settings.SyncPasswords = true;


                    SetNotificationAndOtherData(settings);

                    // Saved before RegisterNewApiClient, which reads these settings back to add
                    // the client credentials.
                    ES.Services.Organizations.UpdateOrganizationO365Settings(PanelRequest.ItemID, settings);

                    // Users are read before API client registration and agreement sending. The
                    // list is used afterwards to decide between changing the admin and only
                    // setting the password.
                    var tenantUsers = ES.Services.MicrosoftOnline.GetO365Users(PanelRequest.ItemID, ddlFreetenants.SelectedValue);

                    RegisterNewApiClient();
                    System.Threading.Thread.Sleep(10000);

                    // Checked fresh here, not through the cached CloudAgreementAccepted, so the
                    // answer does not come from an earlier read in this request.
                    if (!ES.Services.MicrosoftOnline.CheckCustomerAgreementsExistanse(PanelRequest.ItemID))
                    {
                        TryToSendCloudAgreement();
                    }

                    ES.Services.MicrosoftOnline.SyncOrgDomainsWithO365Domains(PanelRequest.ItemID);


                    // An existing admin is matched only if it is an .onmicrosoft.com account
                    // equal, ignoring case, to the name typed for the attached admin. Otherwise
                    // that name is made the tenant admin through ChangeAzureAdmin.
                    string exsistingAdmin = tenantUsers.FirstOrDefault(u => u.Contains(OnmicrosoftCom) && u.EqualsCI(TenantAdminAttachedUserName));

                    if (exsistingAdmin == null)
                    {
                        ResultObject result = ChangeAzureAdmin(TenantAdminAttachedUserName);

                        if (result.IsSuccess)
                        {
                            // The status change runs only when the customer already has a
                            // subscription with an ID. It uses the dropdown's selected value as
                            // the subscription.
                            var subscription = ES.Services.MicrosoftOnline.GetCustomerAzureSubscription(PanelRequest.ItemID);

                            if (!String.IsNullOrEmpty(subscription?.Id))
                            {
                                CreateOrAttachSubscription("AZURE_CHANGE_SUBSCRIPTION_STATUS");
                            }

                            Response.Redirect(RawUrlCleaned + "&SuccessCreateCustomerMessage=true");
                        }
                        else
                        {
                            Response.Redirect(RawUrlCleaned + "&WarningChangeAdminMessage=true");
                        }
                    }
                    else
                    {
                        // SetAdminPassword works on the stored Username, which is the attached
                        // admin name saved above.
                        ResultObject changePasswordResult = SetAdminPassword(false);

                        if (changePasswordResult.IsSuccess)
                        {
                            var subscription = ES.Services.MicrosoftOnline.GetCustomerAzureSubscription(PanelRequest.ItemID);

                            if (!String.IsNullOrEmpty(subscription?.Id))
                            {
                                CreateOrAttachSubscription("AZURE_CHANGE_SUBSCRIPTION_STATUS");
                            }

                            try
                            {
                                changePasswordResult = ImportTenantDomainsAndAdminUser(TenantAdminAttachedUserName);

                                // Marked for autorenewal with AdminPassword: the typed password,
                                // or the stored one when none was typed.
                                ES.Services.Organizations.SetUserPasswordAutorenewed(PanelRequest.ItemID, TenantAdminAttachedUserName, AdminPassword);
                            }
                            catch (Exception)
                            {
                                changePasswordResult = new ResultObject { IsSuccess = false };
                            }

                            if (changePasswordResult.IsSuccess)
                            {
                                Response.Redirect(RawUrlCleaned + "&SuccessCreateCustomerMessage=true");
                            }
                            else
                            {
                                Response.Redirect(RawUrlCleaned + "&WarningImportTenantAdmin=true");
                            }

                        }
                        else
                        {
                            Response.Redirect(RawUrlCleaned + "&WarningCreateCustomerMessage=true");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                messageBox.ShowErrorMessageWithExtractingFromServerException("SELECT_TENANT_USERS", ex);
                // Forces the update panel to re-render, so the error shows during a partial
                // postback.
                upatePanel.Update();

                attachResult.IsSuccess = false;
            }

            return attachResult;
        }

        /// <summary>
        /// All exceptions are dropped, so creation and attachment continue without an agreement.
        /// btnSendCloudAgreement_OnClick calls SendCloudAgreement directly, so there errors are
        /// shown.
        /// </summary>
        private void TryToSendCloudAgreement()
        {
            try
            {
                SendCloudAgreement();
            }
            catch { }
        }

        /// <summary>
        /// Syncs the tenant's user domains, then imports the one account whose name matches.
        /// Returns the first failing service result, or a new success result.
        /// </summary>
        private ResultObject ImportTenantDomainsAndAdminUser(string tenantAdminUserName)
        {

            var accounts = ES.Services.MicrosoftOnline.GetO365UsersForImport(PanelRequest.ItemID);

            // The domain list is taken from the part after '@' of every non-empty UPN, without
            // duplicates. It is passed to the AAD domain sync before the admin is imported.
            string[] allownedDomains = accounts.Where(u => !String.IsNullOrEmpty(u.UserPrincipalName)).Select(u => u.UserPrincipalName.Split('@')[1]).Distinct().ToArray();

            ResultObject syncDomainsResult = ES.Services.MicrosoftOnline.SyncDomainsWithAAD(PanelRequest.ItemID, allownedDomains);

            if (!syncDomainsResult.IsSuccess)
            {
                // Returned as is, so callers see the service's own errors.
                return syncDomainsResult;
            }

            // If no account matches the admin name, null is passed inside the array to
            // ImportO365Users. UserPrincipalName is not null-checked here, unlike in the domain
            // list above.
            var importAccounts = accounts.FirstOrDefault(u => u.UserPrincipalName.EqualsCI(tenantAdminUserName));

            // Service level and location come from their selectors on the form.
            int serviceLevelId = serviceLevelSelector.ServiceLevelIdInt;

            IntResult importResult = ES.Services.MicrosoftOnline.ImportO365Users(PanelRequest.ItemID, new [] {importAccounts} , locationSelector.LocationIdInt, serviceLevelId, PanelSecurity.SelectedUser, false);

            if (!importResult.IsSuccess)
            {
                return importResult;
            }

            return new ResultObject { IsSuccess = true };
        }
        
        /// <summary>
        /// Shared by the create, attach and update paths, so all three save the same five form
        /// values.
        /// </summary>
        private void SetNotificationAndOtherData(OrganizationO365Settings settings)
        {
            settings.EnableMissingUsersNotifications = cbEnableMissingNotification.Checked;
            settings.EmailAddressesToNotify = txtAddressesToNotify.Text;
            settings.ExcludeFromServerAdminReport = cbExcludeFromServerAdminReport.Checked;
            settings.NotDisableExchangeOnlineWhenExchangeOnPrimiseExists = cbNotDisableExchangeOnline.Checked;
            settings.GuestUsersRedirectPage = ckGuestsRedirectPage.Text;
        }

        /// <summary>
        /// Registers a new API client and stores its credentials. On failure both are cleared and
        /// saved, so the next BindSettings shows the register link. It reads O365Settings itself,
        /// so the caller must have saved the settings already.
        /// </summary>
        private O365RegisterNewApiClientResult RegisterNewApiClient()
        {
            OrganizationO365Settings settings = O365Settings;
            O365RegisterNewApiClientResult result = ES.Services.MicrosoftOnline.O365RegisterNewApiClient(PanelRequest.ItemID);

            if (result.IsSuccess)
            {
                settings.ClientId = result.ClientId;
                settings.ClientSecret = result.ClientSecret;
            }
            else
            {
                settings.ClientId = null;
                settings.ClientSecret = null;
            }

            ES.Services.Organizations.UpdateOrganizationO365Settings(PanelRequest.ItemID, settings);

            return result;
        }

        /// <summary>
        /// Toggles the form between creating and attaching, and sets the default admin name from
        /// the billing policy. Also called from BindSettings with null arguments.
        /// </summary>
        protected void O365CreationCheckedChanged(object sender, EventArgs e)
        {
            attachTable.Visible = !rbtnCreateNew.Checked;

            // Profile, notification and other-settings sections show only for a new tenant.
            // Attaching shows the tenant picker and the admin column instead.
            colO365Settings.Visible = rbtnCreateNew.Checked;
            profileControl.Visible = rbtnCreateNew.Checked;
            colNotificationSettings.Visible = rbtnCreateNew.Checked;
            panelNotificationSettings.Visible = rbtnCreateNew.Checked;
            colOtherSettings.Visible = rbtnCreateNew.Checked;
            panelOtherSettings.Visible = rbtnCreateNew.Checked;

            usernameEditColumn.Visible = rbtnCreateNew.Checked;
            tenantAdminsColumn.Visible = rbtnAttachExisten.Checked;

            // AzureBillingPolicy is a ';'-separated list. Index 5 holds a default admin user name,
            // and index 1 is read as the budget in CreateOrAttachSubscription. A list with five or
            // fewer parts gives an empty name, so "admin" is used for new tenants.
            string[] policy = ES.Services.Users.GetUserSettings(PanelSecurity.SelectedUserId, "AzurePolicy")["AzureBillingPolicy"].Split(';');

            // For "a;100;b;c;d;a1" there are six parts: the name is "a1" and the budget read
            // elsewhere is 100. "a;100" gives "".
            string adminUserName = policy.Length > 5 ? policy[5] : "";

            if (rbtnCreateNew.Checked)
            {
                txtUsername.Text = String.IsNullOrEmpty(adminUserName) ? "admin" : adminUserName;
            }
            else
            {
                // An empty policy name leaves the attached admin box empty rather than using
                // "admin".
                txtUserNameAttachedAdmin.Text = String.IsNullOrEmpty(adminUserName) ? "" : adminUserName;
                txtUsername.Enabled = true;
                // Reloads the admin domain list for the tenant currently selected.
                UpdateTenantsAdminDomainsList();
            }
        }

        /// <summary>
        /// Returns early for an empty list or the placeholder, leaving any earlier domain items in
        /// place. Otherwise it replaces the list with the distinct .onmicrosoft.com domains of the
        /// tenant's users.
        /// </summary>
        private void UpdateTenantsAdminDomainsList()
        {
            if (ddlFreetenants.Items.Count == 0)
            {
                return;
            }

            if (ddlFreetenants.SelectedValue.EqualsCI(Guid.Empty.ToString("D")))
            {
                return;
            }
            
            ddlTenantAdminDomains.Items.Clear();
            
            try
            {
                var tenantUsers = ES.Services.MicrosoftOnline.GetO365Users(PanelRequest.ItemID, ddlFreetenants.SelectedValue)
                .Where(u => u.EndsWith(OnmicrosoftCom))
                .Select(u => new { domain = u.Split('@')[1] })
                .Distinct();

                ddlTenantAdminDomains.DataTextField = "domain";
                ddlTenantAdminDomains.DataValueField = "domain";
                ddlTenantAdminDomains.DataSource = tenantUsers;
                ddlTenantAdminDomains.DataBind();
                // Only .onmicrosoft.com users give domains, so the list shows only when such users
                // exist.
                divTenantAdminDomains.Visible = tenantUsers.Any();
            }
            catch (Exception ex)
            {
                messageBox.ShowErrorMessageWithExtractingFromServerException("SELECT_TENANT_USERS", ex);
                upatePanel.Update();
            }
        }

        protected void lnkUnbindCustomerId_OnClick(object sender, EventArgs e)
        {
            // Calls CleanUpO365LocalOnly, then reloads the page with the flags stripped, so the
            // page binds from the settings as they now are.
            ES.Services.MicrosoftOnline.CleanUpO365LocalOnly(PanelRequest.ItemID);

            Response.Redirect(RawUrlCleaned);
        }

        protected void lnkRegisterApi_OnClick(object sender, EventArgs e)
        {
            // On success the page reloads, and BindSettings no longer finds ClientId null. On
            // failure the result is shown and the page stays.
            O365RegisterNewApiClientResult result = RegisterNewApiClient();

            if (!result.IsSuccess)
            {
                messageBox.ShowMessage(result, "MOS_REGISTER_API_CLIENT");
                return;
            }

            Response.Redirect(RawUrlCleaned);
        }

        protected void lnkRegenerateApiCred_OnClick(object sender, EventArgs e)
        {
            // Shows the result without reloading; the stored settings are not touched here.
            ResultObject result = ES.Services.MicrosoftOnline.RegenerateO365ApiClientCredential(PanelRequest.ItemID);

            messageBox.ShowMessage(result, "MOS_REGENERATE_API_CLIENT_CREDENTIAL");
        }

        /// <summary>
        /// Sets the typed password on the stored admin name after page validation.
        /// </summary>
        protected void btnSetUserPassword_Click(object sender, EventArgs e)
        {
            if (!Page.IsValid)
            {
                return;
            }

            SetAdminPassword(false);
        }

        /// <summary>
        /// Sends the stored Username with the typed password; isNewCustomer is passed through to
        /// the service unchanged.
        /// </summary>
        private ResultObject SetAdminPassword(bool isNewCustomer)
        {
            OrganizationO365Settings settings = O365Settings;
            ResultObject result = ES.Services.MicrosoftOnline.SetO365CustomerPassword(PanelRequest.ItemID, settings.Username, password.Password, isNewCustomer);

            if (result.IsSuccess)
            {
                messageBox.ShowMessage(result, "MOS_UPDATE_O365_USR_PASSWORD");
            }
            else
            {
                // Only the first error code is shown. The result is assumed to hold at least one
                // error code when it fails.
                messageBox.ShowWarningMessage("MOS_REPEAT_UPDATE_O365_USR_PASSWORD", result.ErrorCodes[0]);
            }

            return result;
        }

        /// <summary>
        /// Set by ddlAzureSubscriptions_OnSelectedIndexChanged, which ASP.NET raises before a
        /// button click when both occur in one postback. Read by SaveSettings to decide whether to
        /// create or attach.
        /// </summary>
        private bool _createSubscriptionRequestIsReceived;

        private bool? _isDirectPartner;

        /// <summary>
        /// Cached per request; true only for the Direct partner type of the effective user.
        /// </summary>
        private bool IsDirectPartner
        {
            get { return (_isDirectPartner ?? (_isDirectPartner = (ES.Services.MicrosoftOnline.GetCloudSolutionPartnerType(PanelSecurity.EffectiveUserId) == EnterpriseServer.Base.Azure.CloudSolutionPartnerType.Direct))).Value; }
        }

        /// <summary>
        /// The prompt entries have empty values, so only picking a real subscription or the create
        /// entry flags a request.
        /// </summary>
        protected void ddlAzureSubscriptions_OnSelectedIndexChanged(object sender, EventArgs e)
        {
            if (!ddlAzureSubscriptions.SelectedValue.IsNullOrEmpty())
                _createSubscriptionRequestIsReceived = true;
        }

        protected void rbSubscriptionState_OnCheckedChanged(object sender, EventArgs e)
        {
            // The handler runs after the radio state has changed, so rbActive is checked when the
            // user chose Active. Yet that branch suspends the subscription, and the other branch
            // reattaches it.
            if (rbActive.Checked)
            {
                var result = ES.Services.MicrosoftOnline.SuspendAzureSubscription(PanelRequest.ItemID);
                messageBox.ShowMessage(result, "AZURE_CHANGE_SUBSCRIPTION_STATUS");
                _changeSubscriptionResult = result;
            }
            else
            {
                CreateOrAttachSubscription("AZURE_CHANGE_SUBSCRIPTION_STATUS");
            }
        }

        /// <summary>
        /// Creates or attaches a subscription with the first Azure offer and records the result for
        /// SaveSettings. On success it sets and syncs the budget from the AzurePolicy settings,
        /// then fully rebinds. The mode string only chooses the message.
        /// </summary>
        private void CreateOrAttachSubscription(string azureSubscriptionMode, string subscriptionId = null)
        {
            // The first offer returned is used. If there are none, a null offer ID is passed.
            string offerId = ES.Services.MicrosoftOnline.GetAzureOffers().FirstOrDefault()?.OfferId;

            // Without an explicit ID, the dropdown's value is used, including Guid.Empty from the
            // create entry.
            subscriptionId = subscriptionId ?? ddlAzureSubscriptions.SelectedValue;

            var result = ES.Services.MicrosoftOnline.AddOrAttachAzureSubscription(PanelRequest.ItemID, offerId, PanelSecurity.EffectiveUserId, subscriptionId);
            // The cached upgrade eligibility is dropped because the subscription may have changed.
            // The next rebind queries it again.
            _azureProductUpgradesEligibility = null;

            messageBox.ShowMessage(result, azureSubscriptionMode);

            _changeSubscriptionResult = result;
            if (result.IsSuccess)
            {
                // A missing or non-numeric budget element yields 0, so a newly attached
                // subscription gets a zero budget. The budget is saved locally before
                // SyncAzureCustomerBudget pushes it.
                int azureCustomerBudjet = ES.Services.Users
                        .GetUserSettings(PanelSecurity.EffectiveUserId, "AzurePolicy")
                        .GetIntArrayElementOrZero("AzureBillingPolicy", ';', 1);

                var settings = O365Settings;
                settings.OrganizationAzureSettings.Budget = azureCustomerBudjet;
                ES.Services.Organizations.UpdateOrganizationO365Settings(PanelRequest.ItemID, settings);

                SyncAzureCustomerBudget();

                BindAzureSubscriptionSettings(true);
            }
        }

        /// <summary>
        /// Same service call and reload as lnkUnbindCustomerId_OnClick.
        /// </summary>
        protected void lnkForceDisconnect_OnClick(object sender, EventArgs e)
        {
            ES.Services.MicrosoftOnline.CleanUpO365LocalOnly(PanelRequest.ItemID);
            Response.Redirect(RawUrlCleaned);
        }

        /// <summary>
        /// Fills the email box from the subscription's security policy, joined with commas, the
        /// form SaveSettings splits. Without Azure settings the box is left as it is; errors only
        /// warn.
        /// </summary>
        private void BindSecurityEmails(OrganizationO365Settings settings)
        {
            try
            {
                if (settings.OrganizationAzureSettings == null)
                {
                    return;
                }

                string subscriptionId = GetSubscriptionId(settings);

                SecurityPolicy securityPolicy = ES.Services.MicrosoftOnline.GetSecurityPolicy(PanelRequest.ItemID, subscriptionId, settings.TenantId.ToString());
                
                if (securityPolicy != null)
                {
                    txtSecurityContactEmails.Text = String.Join(",", securityPolicy.Properties.SecurityContactConfiguration.SecurityContactEmails);
                }
            }
            catch (Exception ex)
            {
                messageBox.ShowWarningMessage("MOS_GET_SECURITY_POLICY", ex);
            }
        }

        /// <summary>
        /// Unlike SaveSettings, which reads the stored AzurePlanSubscriptionId, this asks the
        /// service both whether the subscription is a plan and which plan subscription to use.
        /// </summary>
        private string GetSubscriptionId(OrganizationO365Settings settings)
        {
            string subscriptionId = settings.OrganizationAzureSettings.SubscriptionId;

            if (ES.Services.MicrosoftOnline.SubscriptionIsAzurePlan(PanelRequest.ItemID, subscriptionId))
            {
                subscriptionId = ES.Services.MicrosoftOnline.GetAzurePlanSubscription(PanelRequest.ItemID);
            }
            return subscriptionId;
        }

        protected void AzureDomainServiceControl_OnShowResultMessage(object sender, MessageEventArgs e)
        {
            ShowResultMessage(e);
        }

        /// <summary>
        /// Message types other than error and success leave the box hidden after the reset.
        /// </summary>
        private void ShowResultMessage(MessageEventArgs e)
        {
            messageBox.HideMessage();

            if (e.Type == MessageBoxType.Error)
            {
                messageBox.ShowErrorMessage(e.Message);
            }
            else if (e.Type == MessageBoxType.Success)
            {
                messageBox.ShowSuccessMessage(e.Message);
            }
        }

        /// <summary>
        /// Switches to admin-change mode: the edit boxes and import parameters show, while the
        /// password button and the agreement and redirect panels hide. HideChangeAdminControls
        /// reverses most of this.
        /// </summary>
        protected void lnkChangeAdmin_OnClick(object sender, EventArgs e)
        {
            usernameRow.Visible = true;
            tenantAdminsColumn.Visible = false;
            usernameEditColumn.Visible = true;

            btnSetUserPassword.Visible = false;

            divChangeAdmin.Visible = false;
            divChangeAdminControls.Visible = true;
            divAdminParametersForImport.Visible = true;

            panelSendCloudAgreement.Visible = false;
            panelCloudAgreementAcceptance.Visible = false;

            panelGuestsRedirectUrl.Visible = false;
        }

        protected void btnChangeAdmin_OnClick(object sender, EventArgs e)
        {
            // ChangeAzureAdmin imports the new admin with the selected service level, so the
            // requirement applies on every change, not only on the creation form.
            reqServiceLevels.IsValid = !serviceLevelSelector.IsServiceLevelRequired || serviceLevelSelector.ServiceLevelIdInt != 0;

            if (!Page.IsValid)
            {
                return;
            }

            // No name is passed, so TenantAdminUserName is built from the edit boxes.
            ChangeAzureAdmin();
        }

        /// <summary>
        /// The typed password wins. Otherwise the password stored in the O365 settings is used.
        /// </summary>
        private string AdminPassword => !string.IsNullOrEmpty(password.Password) ? password.Password : O365Settings.Password;

        /// <summary>
        /// Makes userName the tenant admin with AdminPassword, imports it and marks its password
        /// for autorenewal. A failed change still hides the controls, rebinds and shows the failed
        /// result.
        /// </summary>
        private ResultObject ChangeAzureAdmin(string userName = null)
        {
            userName = userName ?? TenantAdminUserName;

            ResultObject changeAdminResult = ES.Services.MicrosoftOnline.ChangeTenantAzureAdmin(PanelRequest.ItemID, userName, AdminPassword);

            // On success the new admin is imported and its password marked for autorenewal. A
            // failure there is returned without rebinding, so the admin fields stay open.
            if (changeAdminResult.IsSuccess)
            {
                HideChangeAdminControls();

                try
                {
                    changeAdminResult = ImportTenantDomainsAndAdminUser(userName);

                    ES.Services.Organizations.SetUserPasswordAutorenewed(PanelRequest.ItemID, userName, AdminPassword);
                }
                catch (Exception ex)
                {
                    changeAdminResult = new ResultObject { IsSuccess = false };
                    // The exception is attached under an empty error code.
                    changeAdminResult.AddError("", ex);
                }


                if (!changeAdminResult.IsSuccess)
                {
                    messageBox.ShowMessage(changeAdminResult, "MOS_ERROR_WHEN_CHANGE_TENANT_ADMIN");
                    return changeAdminResult;
                }
            }

            HideChangeAdminControls();

            // Rebinds without an org, so the agreement email box keeps its text.
            BindSettings();

            messageBox.ShowMessage(changeAdminResult, "MOS_CHANGE_AZURE_ADMIN");

            return changeAdminResult;
        }

        /// <summary>
        /// Restores the normal linked-tenant view and rebinds the agreement panels from the cached
        /// acceptance check.
        /// </summary>
        private void HideChangeAdminControls()
        {
            

            usernameRow.Visible = false;
            btnSetUserPassword.Visible = true;

            divChangeAdmin.Visible = true;
            divChangeAdminControls.Visible = false;

            divAdminParametersForImport.Visible = false;

            BindCloudAgreementPanel(null);
        }
        protected void btCancelChangeAdmin_OnClick(object sender, EventArgs e)
        {
            HideChangeAdminControls();
        }

        protected void btnSendCloudAgreement_OnClick(object sender, EventArgs e)
        {
            // Only these two validators are consulted, not Page.IsValid, so other validators on
            // the page do not block sending.
            if (!RequiredFieldValidatorEmailCloudAgreement.IsValid || !RegularExpressionValidatorCloudAgreement.IsValid)
            {
                return;
            }

            try
            {
                SendCloudAgreement();

                messageBox.ShowSuccessMessage("SEND_CLOUD_AGREEMENT_MESSAGE");
            }
            catch (Exception ex)
            {
                messageBox.ShowErrorMessage("SEND_CLOUD_AGREEMENT_MESSAGE", ex);
            }
        }

        /// <summary>
        /// Sends the agreement messages with the site's base URL and the typed email, then rebinds
        /// the agreement panels.
        /// </summary>
        private void SendCloudAgreement()
        {
            string fullAppUrl = Request.Url.AbsoluteUri;
            // The base URL ends just before "/default.aspx", found ignoring case. For example,
            // ".../portal/Default.aspx?x=1" gives ".../portal". If the text is absent, IndexOf
            // returns -1 and Substring throws ArgumentOutOfRangeException.
            string appUrl = fullAppUrl.Substring(0, fullAppUrl.IndexOf("default.aspx", StringComparison.OrdinalIgnoreCase) - 1);
            ES.Services.MicrosoftOnline.SendMSCloudAgreementMessages(PanelRequest.ItemID, appUrl, txtEmailForSendCloudAgreement.Text);
            BindCloudAgreementPanel();
        }

        protected void btnResetCloudAgreement_OnClick(object sender, EventArgs e)
        {
            // Resets the acceptance remotely, then rebinds with a freshly read organization so the
            // owner's email is prefilled again.
            ES.Services.MicrosoftOnline.ResetCloudAgreementAcceptance(PanelRequest.ItemID);
            Organization org = ES.Services.Organizations.GetOrganization(PanelRequest.ItemID);
            BindCloudAgreementPanel(org);
        }

        protected void ddlFreetenants_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Choosing the placeholder does not reload the domain list;
            // UpdateTenantsAdminDomainsList checks for it as well.
            if (!ddlFreetenants.SelectedValue.EqualsCI(Guid.Empty.ToString("D")))
            {
                UpdateTenantsAdminDomainsList();
            }
        }

        protected void btnTransitionToAzurePlan_OnClick(object sender, EventArgs e)
        {
            try
            {
                var settings = O365Settings;

                // The transition task is started only once. The pending flag is saved after a
                // non-negative task result and blocks repeats until it is cancelled.
                if (!settings.OrganizationAzureSettings.TransitionToAzurePlanPending)
                {
                    int result = ES.Services.MicrosoftOnline.RunAzureTransitionToAzurePlanTask(PanelRequest.ItemID);

                    if (result >= 0)
                    {
                        settings.OrganizationAzureSettings.TransitionToAzurePlanPending = true;
                        ES.Services.Organizations.UpdateOrganizationO365Settings(PanelRequest.ItemID, settings);
                        messageBox.ShowSuccessMessage("AZURE_TRANSITION_TO_AZURE_PLAN");
                    }
                    else
                    {
                        // A negative task result is an error code and is shown with its sign
                        // flipped.
                        messageBox.ShowResultMessage(-result);
                    }
                    
                }

                // Rebinds visibility only, so a saved pending flag now shows just the pending
                // panel.
                BindAzureSubscriptionSettings(false);
            }
            catch (Exception ex)
            {
                messageBox.ShowErrorMessage("AZURE_TRANSITION_TO_AZURE_PLAN", ex);
            }
        }

        /// <summary>
        /// Clears the pending flag and fully rebinds, bringing back the subscription details and
        /// the transition block.
        /// </summary>
        protected void btCancelTransitionToAzurePlanPending_OnClick(object sender, EventArgs e)
        {
            var settings = O365Settings;
            settings.OrganizationAzureSettings.TransitionToAzurePlanPending = false;
            ES.Services.Organizations.UpdateOrganizationO365Settings(PanelRequest.ItemID, settings);
            BindAzureSubscriptionSettings(true);
        }

        #endregion

        #region OAuth 2 region
        /// <summary>
        /// The scheme and authority of the current request replace the local prefix, keeping the
        /// path "/api/TenantAdminOAuth/". The same value must be sent when asking for the code and
        /// again when exchanging it.
        /// </summary>
        private string RedirectUrl => RedirectUrlLocal.Replace("http://localhost", Request.Url.Scheme + "://" + Request.Url.Authority);

        private const string RedirectUrlLocal = "http://localhost/api/TenantAdminOAuth/";

        /// <summary>
        /// Sent as the resource in both the authorization request and the token exchange.
        /// </summary>
        private const string Resource = "https://api.partnercenter.microsoft.com";

        private const string Oauth2Authorize = "oauth2/authorize";

        /// <summary>
        /// Written by ProcessCallBackOAuthRequest and cleared at the end of every Page_Load that is
        /// not cut short by a redirect.
        /// </summary>
        public const string OauthErrorExceptionSessionKey = "_TenantOAuthErrorException";
        public const string OauthErrorSessionKey = "_TenantOAuthError";
        public const string OauthErrorDescriptionSessionKey = "_TenantOAuthErrorDescription";

        /// <summary>
        /// Null when the session key is unset. Both OAuth callback redirects go to this stored form
        /// URL.
        /// </summary>
        private string AzurePolicyFormUrlInSession => Session["_AzureSettingsFormUrl"]?.ToString();
        
        private UserSettings _azurePolicy;

        /// <summary>
        /// Cached per request for the selected user. It supplies the application client ID and
        /// secret for both OAuth steps.
        /// </summary>
        private UserSettings AzurePolicy => _azurePolicy ?? (_azurePolicy = ES.Services.Users.GetUserSettings(PanelSecurity.SelectedUserId, "AzurePolicy"));

        protected void lnkRequestRefreshToken_OnClick(object sender, EventArgs e)
        {
            // Four random bytes from the cryptographic generator are turned into the OAuth nonce.
            // The id_token is requested together with the code, so the nonce must be
            // unpredictable.
            var nonceBytes = new byte[4];

            using (var rng = new RNGCryptoServiceProvider())
            {
                rng.GetBytes(nonceBytes);
            }

            // Masking with int.MaxValue clears the sign bit, so the nonce is always a non-negative
            // Int32. For example, bytes FF FF FF FF read as -1 and become 2147483647.
            int nonce = BitConverter.ToInt32(nonceBytes, 0) & int.MaxValue;

            // The same policy entry is read again at token exchange, so both steps use one client.
            string clientId = AzurePolicy["TalleRexApplicationClientId"];

            // send the request ...
            Response.Redirect($"{ "https://login.microsoftonline.com" }/{ O365Settings.TenantId }/{ Oauth2Authorize }?"
                                + "client_id=" + clientId
                                + "&response_type=id_token+code"
                                + "&redirect_uri=" + RedirectUrl
                                + "&response_mode=form_post"
                                + "&scope=openid"
                                + "&resource=" + Resource
                                + String.Format("&state={0}.{1}", PanelRequest.ItemID, PanelRequest.SpaceID)
                                + String.Format("&nonce={0}", nonce)
                                + "&prompt=select_account");
        }

        /// <summary>
        /// This handles the return from the OAuth endpoint. An exception stored in the session is
        /// shown first, then a stored provider error, and only then are the authCode and error
        /// request parameters read. Every path that finds a code or an error ends in a redirect, so
        /// this runs again on a fresh GET that reads the session values.
        /// </summary>
        private void ProcessCallBackOAuthRequest()
        {
            if (!String.IsNullOrEmpty(Session[OauthErrorExceptionSessionKey]?.ToString()))
            {
                ShowErrorMessage(Session[OauthErrorExceptionSessionKey]?.ToString());
                return;
            }

            // The error key only marks that a provider error occurred; the description stored
            // beside it is what is shown.
            if (!String.IsNullOrEmpty(Session[OauthErrorSessionKey]?.ToString()))
            {
                ShowErrorMessage(Session[OauthErrorDescriptionSessionKey]?.ToString());
                return;
            }

            // Request.Params merges query string, form, cookies and server variables, so either a
            // posted field or a query value is accepted.
            var authCode = Request.Params["authCode"];
            var error = Request.Params["error"];

            // Once an authCode or error is present, the final redirect below is always reached
            // unless the token succeeded. The outcome travels through the session, not the query
            // string.
            if (!String.IsNullOrEmpty(error) || !String.IsNullOrEmpty(authCode))
            {
                if (!String.IsNullOrEmpty(error))
                {
                    // Stored for the next GET, which shows the description and then clears both
                    // keys.
                    Session[OauthErrorSessionKey] = error;
                    Session[OauthErrorDescriptionSessionKey] = Request.Params["errorDescription"];
                }
                else if (!String.IsNullOrEmpty(authCode))
                {
                    bool isAccessTokenReceived = false;
                    try
                    {
                        var clientId = AzurePolicy["TalleRexApplicationClientId"];
                        var clientSecret = AzurePolicy["TalleRexApplicationClientSecret"];

                        // The code is exchanged with the same RedirectUrl and Resource used when
                        // requesting it. The new refresh token is stored on the organization's
                        // O365 settings.
                        AccessToken accessToken = OAuth2Utils.GetAccessToken(clientId, clientSecret,
                            O365Settings.TenantId.Value.ToString("D"), authCode, RedirectUrl, Resource);

                        // Read again after the exchange, and the token is stored on this latest
                        // instance.
                        var settings = O365Settings;
                        settings.RefreshToken = accessToken.RefreshToken;

                        ES.Services.Organizations.UpdateOrganizationO365Settings(PanelRequest.ItemID, settings);

                        isAccessTokenReceived = true;
                    }
                    catch (Exception ex)
                    {
                        // Only the message is kept; the redirect below carries it to the next GET.
                        Session[OauthErrorExceptionSessionKey] = ex.Message;
                    }

                    if (isAccessTokenReceived)
                    {
                        // Response.Redirect ends the request by default. The fallback redirect
                        // below therefore runs only when no token was received.
                        Response.Redirect(AzurePolicyFormUrlInSession + "&RefreshTokenUpdated=true");
                    }
                }

                // Reached after a provider error or a failed exchange. The next GET shows the
                // stored error once.
                Response.Redirect(AzurePolicyFormUrlInSession);
            }
        }

        #endregion


    }
}

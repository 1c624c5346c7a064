/*
 * Edits a service's connection settings: endpoint URLs, default domain, client ids and secret,
 * account id, partner credentials, a reseller client pair, and Azure region and currency. All
 * these fields sit in panelObsoleteSettings. Page_Load shows that panel only when the enterprise
 * server reports existing properties for the service. The panel's visibility switches every
 * validator and decides whether SaveSettings writes anything at all. Stored secrets are never sent
 * back to the page; instead, "use existing" checkboxes hide their boxes, and SaveSettings re-reads
 * the stored values from the enterprise server. The control also shows the partner password's
 * expiry, tests the stored settings and links to the Azure policy page.
 */
using System;
using System.Web.UI.WebControls;
using TalleRex.EnterpriseServer;
using TalleRex.Providers.MicrosoftOnlineServices;
using TalleRex.Portal.UserControls;
using TalleRex.Portal.SkinControls;
using TalleRex.Extensions;
using System.Collections.Specialized;
using System.Drawing;
using TalleRex.Providers.ResultObjects;

namespace TalleRex.Portal.ProviderControls
{
    public class MicrosoftOnlineServices_Settings : TalleRexControlBase, IHostingServiceProviderSettings
    {

        #region Controls

        protected SimpleMessageBox wspMessageBox;

        protected System.Web.UI.UpdatePanel updatePanelSettings;
        protected Panel panelObsoleteSettings;

        protected Localize locO365CustomerId;
        protected TextBox txtApiBaseUrl;
        protected RequiredFieldValidator valReqO365CustomerId;

        protected Localize locResourceUrl;
        protected TextBox txtResourceUrl;
        protected RequiredFieldValidator RequiredFieldValidator1;

        protected Localize locCommunicationUrl;
        protected TextBox txtCommunicationUrl;
        protected RequiredFieldValidator CommunicationValidator;

        protected Localize locMicrosoftLoginUrl;
        protected TextBox txtMicrosoftLoginUrl;
        protected RequiredFieldValidator RequiredFieldValidator2;

        protected Localize locDefaultDomain;
        protected TextBox txtDefaultDomain;
        protected RequiredFieldValidator RequiredFieldValidator3;

        protected Localize locClientId;
        protected TextBox txtClientId;
        protected RequiredFieldValidator RequiredFieldValidator4;

        protected Localize locClientSecret;
        protected TextBox txtClientSecret;
        protected RequiredFieldValidator reqClientSecret;
        protected SimpleCheckBox chkClientSecretUseExisting;

        protected Localize locClientIdNative;
        protected TextBox txtClientIdNative;
        protected RequiredFieldValidator RequiredFieldValidator5;

        protected Localize locAccountId;
        protected TextBox txtAccountId;
        protected RequiredFieldValidator RequiredFieldValidator6;

        protected Localize locPartnerUsername;
        protected TextBox txtPartnerUsername;
        protected RequiredFieldValidator RequiredFieldValidator7;

        protected Localize locPartnerPassword;
        protected PasswordControl txtPartnerPassword;
        protected RequiredFieldValidator reqPartnerPassword;
        protected SimpleCheckBox chkPartnerPasswordUseExisting;
        protected Localize locPasswordExpirationTime;
        protected Label lblPasswordExpirationTime;

        protected Localize locRegisterResellerClient;
        protected SimpleCheckBox chkUseExistingResellerClient;

        protected Label locAzureCurrency;
        protected TextBox txtAzureCurrency;
        protected Label locAzureRegion;
        protected TextBox txtAzureRegion;
        protected Panel pnlTestSettings;
        protected SimpleButton btnTestSettings;

        protected Localize locPolicySettingRequired;
        protected LinkButton lnkGoToPolicy;

        #endregion

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                btnTestSettings.Click += btnTestSettings_OnClick;
            }

            // This is asked of the enterprise server on every request, postbacks included, using
            // the ServiceID request value. All the validator switching below and all of
            // SaveSettings depend on it.
            panelObsoleteSettings.Visible = ES.Services.MicrosoftOnline.IsExistsMsolServiceProperties(PanelRequest.GetInt("ServiceID"));

            // All ten required-field validators follow the panel. Hidden settings are therefore
            // never validated, and the page can be submitted without them.
            reqClientSecret.Enabled = reqPartnerPassword.Enabled = RequiredFieldValidator1.Enabled =
                RequiredFieldValidator2.Enabled = RequiredFieldValidator3.Enabled = RequiredFieldValidator4.Enabled =
                RequiredFieldValidator5.Enabled = RequiredFieldValidator6.Enabled = RequiredFieldValidator7.Enabled =
                CommunicationValidator.Enabled = panelObsoleteSettings.Visible;

            // The two secret boxes are then narrowed further: each is shown and required only
            // while its checkbox is unticked and the panel is visible. For example, panel visible
            // with the checkbox ticked gives a hidden box and a disabled validator. The checkbox
            // states come from the posted form, so this follows the user's latest choice.
            txtClientSecret.Visible = reqClientSecret.Enabled = !chkClientSecretUseExisting.Checked && panelObsoleteSettings.Visible;
            txtPartnerPassword.Visible = reqPartnerPassword.Enabled = !chkPartnerPasswordUseExisting.Checked && panelObsoleteSettings.Visible;
        }

        public void BindSettings(System.Collections.Specialized.StringDictionary settings)
        {
            // When IsNullOrEmpty reports a stored URL as missing or empty, the public default
            // endpoint is shown. The other text fields are copied as stored.
            txtApiBaseUrl.Text = settings["ApiBaseUrl"].IsNullOrEmpty() ? "https://api.cp.microsoft.com" : settings["ApiBaseUrl"];
            txtResourceUrl.Text = settings["ResourceUrl"].IsNullOrEmpty() ? "https://graph.windows.net" : settings["ResourceUrl"];
            txtCommunicationUrl.Text = settings["CommunicationApiUrl"].IsNullOrEmpty() ? "https://api.admin.microsoftonline.com" : settings["CommunicationApiUrl"];
            txtMicrosoftLoginUrl.Text = settings["MicrosoftLoginUrl"].IsNullOrEmpty() ? "https://login.microsoftonline.com" : settings["MicrosoftLoginUrl"];
            txtDefaultDomain.Text = settings["DefaultDomain"];
            txtClientId.Text = settings["ClientId"];
            txtAccountId.Text = settings["AccountId"];
            txtClientIdNative.Text = settings["ClientIdNative"];
            // StringDictionary keys are case-insensitive, so "PartnerUserName" matches the key
            // however its case was stored.
            txtPartnerUsername.Text = settings["PartnerUserName"];
            // An existing secret is not put into the page. Its box is hidden, its validator is
            // off, and the ticked checkbox tells SaveSettings to reuse the stored value.
            if (!string.IsNullOrEmpty(settings["ClientSecret"]))
            {
                txtClientSecret.Visible = reqClientSecret.Enabled = false;
                chkClientSecretUseExisting.Visible = true;
                chkClientSecretUseExisting.Checked = true;
            }
            else
            {
                chkClientSecretUseExisting.Visible = false;
            }
            // The partner password follows the same rule as the client secret above.
            if (!string.IsNullOrEmpty(settings["PartnerPassword"]))
            {
                txtPartnerPassword.Visible = reqPartnerPassword.Enabled = false;
                chkPartnerPasswordUseExisting.Visible = true;
                chkPartnerPasswordUseExisting.Checked = true;
            }
            else
            {
                chkPartnerPasswordUseExisting.Visible = false;
            }

            // Without a stored reseller client id there is no pair to reuse, so the checkbox is
            // disabled. Otherwise it starts ticked so the stored pair is kept.
            if (string.IsNullOrEmpty(settings["ResellerClientId"]))
            {
                chkUseExistingResellerClient.Enabled = false;
            }
            else
            {
                chkUseExistingResellerClient.Checked = true;
            }

            // The ?? default applies only to a missing key (null). An empty stored value stays
            // empty, unlike the URL defaults above.
            txtAzureCurrency.Text = settings["AzureCurrency"] ?? "USD";
            txtAzureRegion.Text = settings["AzureRegion"] ?? "US";

            // Expiry info is fetched on every bind. TimeSpan.Days truncates toward zero: an expiry
            // 10.5 days ahead shows "10 Days left", and one half a day past shows 0. With no
            // expiry date, the label asks for configuration instead.
            MsolUserPasswordExpiryInfo resultExpirationInfo = ES.Services.MicrosoftOnline.GetPartnerPasswordExpiryInfo(PanelRequest.ServiceId);
            lblPasswordExpirationTime.Text = resultExpirationInfo.PasswordExpiryLocalTime != null
                ? $"{resultExpirationInfo.PasswordExpiryLocalTime} ({resultExpirationInfo.PasswordExpiryLocalTime.Value.Subtract(DateTime.Now).Days} Days left)"
                : "Requires Configuring on portal.microsoft.com";
            // The enterprise server decides when to warn. The colour is only ever set here, not
            // cleared.
            if (resultExpirationInfo.IsNeedNotification)
            {
                lblPasswordExpirationTime.ForeColor = Color.OrangeRed;
            }
        }

        public void SaveSettings(StringDictionary settings)
        {
            // While the panel is hidden, nothing is written, so the caller's dictionary keeps
            // whatever it already held for these keys.
            if (panelObsoleteSettings.Visible)
            {
                settings["ApiBaseUrl"] = txtApiBaseUrl.Text;
                settings["ResourceUrl"] = txtResourceUrl.Text;
                settings["CommunicationApiUrl"] = txtCommunicationUrl.Text;
                settings["MicrosoftLoginUrl"] = txtMicrosoftLoginUrl.Text;
                settings["DefaultDomain"] = txtDefaultDomain.Text;
                settings["ClientId"] = txtClientId.Text;
                settings["ClientIdNative"] = txtClientIdNative.Text;
                settings["AccountId"] = txtAccountId.Text;
                settings["PartnerUserName"] = txtPartnerUsername.Text;

                // The stored settings are read again because the page never holds the existing
                // secrets. They supply ClientSecret, PartnerPassword and the reseller pair
                // whenever these are reused.
                var serviceSettings = ES.Services.Servers.GetServiceSettings(PanelRequest.ServiceId);
                var settingsDictionary = ConvertArrayToDictionary(serviceSettings);

                // Ticked reuses the stored secret and unticked saves the box text. For example,
                // ticked with "s" stored saves "s", and unticked with "t" typed saves "t".
                if (chkClientSecretUseExisting.Checked)
                {
                    settings["ClientSecret"] = settingsDictionary["ClientSecret"];
                }
                else
                {
                    settings["ClientSecret"] = txtClientSecret.Text;
                }

                if (chkPartnerPasswordUseExisting.Checked)
                {
                    settings["PartnerPassword"] = settingsDictionary["PartnerPassword"];
                }
                else
                {
                    settings["PartnerPassword"] = txtPartnerPassword.Text;
                }

                // A fresh client id and key are made on save unless the checkbox keeps the stored
                // ones; the checkbox also sets RegisterResellerClient to "True" or "False". The "n"
                // format gives 32 hex digits without hyphens.
                if (chkUseExistingResellerClient.Checked)
                {
                    settings["ResellerClientId"] = settingsDictionary["ResellerClientId"];
                    settings["ResellerClientSecret"] = settingsDictionary["ResellerClientSecret"];
                }
                else
                {
                    settings["ResellerClientId"] = Guid.NewGuid().ToString("n");
                    settings["ResellerClientSecret"] = MosProviderHelper.GenerateAes256BitKey();
                }
                settings["RegisterResellerClient"] = (!chkUseExistingResellerClient.Checked).ToString();
                settings["AzureRegion"] = txtAzureRegion.Text;
                settings["AzureCurrency"] = txtAzureCurrency.Text;

                // After saving, each secret that now has a value is switched to the reuse state,
                // so a later postback does not require retyping it. SaveSettings therefore changes
                // the controls as well as the dictionary.
                if (!settings["ClientSecret"].IsNullOrEmpty())
                {
                    txtClientSecret.Visible = reqClientSecret.Enabled = false;
                    chkClientSecretUseExisting.Checked = true;
                }

                if (!settings["PartnerPassword"].IsNullOrEmpty())
                {
                    txtPartnerPassword.Visible = reqPartnerPassword.Enabled = false;
                    chkPartnerPasswordUseExisting.Checked = true;
                }
            }
        }

        #region Event Handlers

        protected void btnTestSettings_OnClick(object sender, EventArgs e)
        {
            // Page.IsValid is meaningful only after validation has run. The test itself passes
            // only the service id, so it checks the settings stored on the enterprise server, not
            // unsaved field values.
            if (!Page.IsValid)
            {
                return;
            }

            var setting = ES.Services.MicrosoftOnline.VerifyServiceSettings(PanelRequest.ServiceId);
            // The result is shown through the message box under the MOS_SERVICE_SETTINGS message
            // key.
            wspMessageBox.ShowMessage(setting, "MOS_SERVICE_SETTINGS", null);
        }

        protected void chkPartnerPasswordUseExisting_OnCheckedChanged(object sender, EventArgs e)
        {
            // The expiry text is shown only while the stored password is reused; typing a new
            // password hides it.
            txtPartnerPassword.Visible = reqPartnerPassword.Enabled = !chkPartnerPasswordUseExisting.Checked;
            locPasswordExpirationTime.Visible =  chkPartnerPasswordUseExisting.Checked;
            lblPasswordExpirationTime.Visible = chkPartnerPasswordUseExisting.Checked;
        }
        
        protected void chkClientSecretUseExisting_OnCheckedChanged(object sender, EventArgs e)
        {
            // Ticked hides the secret box and drops its requirement; unticked shows it and makes
            // it required. Page_Load applies the same rule on later requests.
            txtClientSecret.Visible = reqClientSecret.Enabled = !chkClientSecretUseExisting.Checked;
        }

        #endregion

        #region Auxiliary Methods

        /// <summary>
        /// This is the same parser as in ExchangeOnline_Settings: each item is split at the first
        /// '='. For example, "ClientSecret=a=b" gives key ClientSecret and value "a=b". Keys are
        /// case-insensitive, and Add throws on a duplicate key.
        /// </summary>
        private StringDictionary ConvertArrayToDictionary(string[] settings)
        {
            var dictionary = new StringDictionary();
            foreach (var item in settings)
            {
                var delimiterInd = item.IndexOf('=');
                dictionary.Add(item.Substring(0, delimiterInd), item.Substring(delimiterInd + 1));
            }

            return dictionary;
        }

        // GetServiceSettings answers key/value pairs (as ExchangeOnline_Settings' overload takes them).
        private StringDictionary ConvertArrayToDictionary(TalleRex.Providers.Base.Common.KeyValue[] settings) => ConvertArrayToDictionary(System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(settings, s => s.Key + "=" + s.Value)));

        #endregion

        protected void lnkGoToPolicy_OnClick(object sender, EventArgs e)
        {
            // Builds a link to the AzurePolicy account policy settings of the user selected in the
            // panel. Response.Redirect then ends the current request, so no code after it runs.
            var url = PortalUtils.NavigateURL("UserAccountPolicySettings",
                "UserAccountPolicySettings",
                "edit_settings",
                "SettingsControl=SettingsAzurePolicy",
                "SettingsName=AzurePolicy",
                string.Format("UserID={0}", PanelSecurity.SelectedUserId)
                                );

            Response.Redirect(url);
        }
    }
}

/*
 * Sends a password reset for a peer account, either by email or by text message to a mobile
 * number. On the first request the form is filled from the peer's user record, and the mobile
 * choice is shown only when the Twilio settings are complete. The radio handler swaps which input
 * row is visible. The reset button passes the chosen destination, the reason and a link base built
 * from the current request to the enterprise server, then returns to the browse page.
 */
using System;
using TalleRex.EnterpriseServer;
using TalleRex.Portal.Code.Helpers;
using PhoneNumbers;
using TalleRex.Portal.Code;

namespace TalleRex.Portal
{
    public class PeerResetPassword : TalleRexModuleBase
    {
        #region Controls
        protected System.Web.UI.UpdatePanel PasswrodResetUpdatePanel;
        protected System.Web.UI.WebControls.Localize locSendTo;
        protected System.Web.UI.WebControls.RadioButton rbtnEmail;
        protected System.Web.UI.WebControls.RadioButton rbtnMobile;
        protected System.Web.UI.HtmlControls.HtmlGenericControl EmailRow;
        protected System.Web.UI.WebControls.Localize locEmailAddress;
        protected System.Web.UI.WebControls.TextBox txtEmailAddress;
        protected System.Web.UI.WebControls.RequiredFieldValidator valEmailAddress;
        protected System.Web.UI.WebControls.RegularExpressionValidator regexEmailValid;
        protected System.Web.UI.HtmlControls.HtmlGenericControl MobileRow;
        protected System.Web.UI.WebControls.Localize locMobile;
        protected System.Web.UI.WebControls.TextBox txtMobile;
        protected TalleRex.Portal.SkinControls.SimpleCheckBox chkSaveAsMobile;
        protected System.Web.UI.WebControls.RequiredFieldValidator valMobile;
        protected System.Web.UI.WebControls.RegularExpressionValidator regexMobileValid;
        protected System.Web.UI.WebControls.Localize locReason;
        protected System.Web.UI.WebControls.TextBox txtReason;
        protected System.Web.UI.WebControls.RequiredFieldValidator valReason;
        protected TalleRex.Portal.SkinControls.SimpleButton btnResetPassoword;
        #endregion

        #region Page load functions

        protected void Page_Load(object sender, System.EventArgs e)
        {
            if (!IsPostBack)
            {
                BindSettings();
            }
        }
        #endregion

        #region Data binding
        private void BindSettings()
        {
            UserInfo peerUser = ES.Services.Users.GetUserById(PanelRequest.PeerID);

            PhoneNumberUtil phoneUtil = PhoneNumberUtil.GetInstance();

            // The stored phone number is formatted for the peer's country, then its dashes are
            // removed before display.
            var phone = PhoneNumberFormattingHelper.FormatForDisplaying(peerUser.PrimaryPhone, peerUser.Country);

            txtEmailAddress.Text = peerUser.Email;
            txtMobile.Text = phone.Replace("-", "");
            var twillioSettings = ES.Services.System.GetSystemSettingsActive("TwilioSettings", false);
            // All three Twilio values must be non-empty for the mobile choice to appear. A missing
            // settings object or any empty value hides it.
            bool hasTwillioProvider = twillioSettings != null &&
                                      !string.IsNullOrEmpty(twillioSettings.GetValueOrDefault<string>("TwilioAccountSid", string.Empty)) &&
                                      !string.IsNullOrEmpty(twillioSettings.GetValueOrDefault<string>("TwilioAuthToken", string.Empty)) &&
                                      !string.IsNullOrEmpty(twillioSettings.GetValueOrDefault<string>("TwilioPhoneFrom", string.Empty));
            rbtnMobile.Visible = hasTwillioProvider;

        }
        #endregion

        protected void btnResetPassoword_Click(object sender, EventArgs e)
        {
            // Stops here when any validator on the page fails, so nothing is sent.
            if (!Page.IsValid)
            {
                return;
            }
            // The email radio decides both the destination text and the boolean passed to the
            // service. When it is unchecked, the mobile text is used.
            var peerSendTo = rbtnEmail.Checked ? txtEmailAddress.Text : txtMobile.Text;
            var url = System.Web.HttpContext.Current.Request.Url;
            var newPasswordBaseUrl = url.Scheme + "://" + url.Authority + url.AbsolutePath + "?pid=Login&peerreset=";
            ES.Services.Users.SendPeerResetNotification(PanelRequest.PeerID, txtReason.Text, peerSendTo, rbtnEmail.Checked, newPasswordBaseUrl);
            RedirectToBrowsePage();
        }

        /// <summary>
        /// Shows exactly one of the two input rows, following the email radio.
        /// </summary>
        protected void SendToGroupCheckedChanged(object sender, EventArgs e)
        {
            EmailRow.Visible = rbtnEmail.Checked;
            MobileRow.Visible = !rbtnEmail.Checked;
        }
    }
}

/*
 * Loads one named mail template for the selected user into an edit form, lets the user change it
 * or pull the defaults back in, and writes it back through the enterprise server. On the first
 * request the page stores the referring URL in view state and binds the template. BindSettings
 * fills the fields, builds the AIP label list from the effective user's "AzurePolicy" settings,
 * and shows extra sections only for certain template names. Save builds a fresh MailTemplateItem
 * from every field and sends it; on a non-negative result it returns to the stored URL or to the
 * browse page.
 */
using System;
using System.Collections.Generic;
using System.Net.Mail;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using TalleRex.EnterpriseServer;
using TalleRex.EnterpriseServer.Base.MailTemplate;
using TalleRex.Portal.Code.Helpers;
using TalleRex.Portal.SkinControls;

namespace TalleRex.Portal
{
    public partial class MailTemplateEditor : TalleRexModuleBase
    {
        protected SimpleCheckBox chkEnableLetter;
        protected HtmlGenericControl divResellerEnable;
        protected SimpleCheckBox chkResellerEnable;

        protected Label lblFrom;
        protected TextBox txtFrom;
        protected HtmlGenericControl divTo;
        protected Label lblTo;
        protected TextBox txtTo;
        protected Label lblCC;
        protected TextBox txtCC;
        protected Label lblSubject;
        protected TextBox txtSubject;
        protected Label lblPriority;
        protected BootstrapDropDownList ddlPriority;
        protected HtmlGenericControl divAipLabels;
        protected Label lblAipLabel;
        protected BootstrapDropDownList ddlAipLabel;
        protected HtmlGenericControl divNoitificationDays;
        protected Label lblNotificationDays;
        protected TextBox txtNoitificationDays;
        protected SimpleButton btnResetToDefault;
        protected Label lblHtmlBody;
        protected CynedexCKEditor ckEditor;
        protected Label lblTextBody;
        protected TextBox txtTextBody;
        protected HtmlGenericControl divLblSmsBody;
        protected Label lblSmsBody;
        protected HtmlGenericControl divSmsBody;
        protected TextBox txtSmsBody;
        protected SimpleButton btnSave;
        protected SimpleButton btnCancel;

        protected void Page_Load(object sender, EventArgs e)
        {
            // The title label is searched for across the whole page, not just this control. It is
            // replaced only when a localized "<SettingsName>.Text" string exists, so an unknown
            // template name keeps the existing title.
            var moduleTitleLabel = Utils.FindControlRecursive(this.Page, "lblModuleTitle") as Label;
            if (moduleTitleLabel != null && !string.IsNullOrEmpty(SettingsName))
            {
                var title = GetLocalizedString($"{SettingsName}.Text");
                if (!string.IsNullOrEmpty(title))
                {
                    moduleTitleLabel.Text = title;
                }
            }

            try
            {
                if (!IsPostBack)
                {
                    // Stored once, on the first request, so RedirectBack can still return to the
                    // referring page after any number of postbacks.
                    ViewState["ReturnURL"] = PortalUtils.GetReferredUrl();
                    BindSettings();
                }

                // Set on every request, postbacks included, not only when the form is first bound.
                ckEditor.TemplateModelType = EmailTemplateType;
            }
            catch (Exception ex)
            {
                ShowErrorMessage("USER_SETTINGS_GET", ex);
            }
        }


        #region BindDataFields

        private void BindSettings()
        {
            // The template is read for the selected user, while BindAipLabelsList reads its label
            // settings for the effective user.
            MailTemplateItem mailTemplate = ES.Services.Users.GetMailTemplate(PanelSecurity.SelectedUserId, SettingsName);

            // Runs before the fields are filled. It may hide the AIP section, and SaveSettings
            // later checks that visibility to decide whether to send a label id.
            BindAipLabelsList(mailTemplate);

            chkEnableLetter.Checked = mailTemplate.Enable;
            txtFrom.Text = mailTemplate.From;
            txtTo.Text = mailTemplate.To;
            txtCC.Text = mailTemplate.CC;
            txtSubject.Text = mailTemplate.Subject;
            Utils.SelectListItem(ddlPriority, mailTemplate.Priority);
            txtTextBody.Text = mailTemplate.TextBody;
            ckEditor.Text = mailTemplate.HtmlBody;
            chkResellerEnable.Checked = mailTemplate.ResellerEnable;
            txtSmsBody.Text = mailTemplate.SmsBody;
            // The integer is shown as text; SaveSettings parses it back with Utils.ParseInt.
            txtNoitificationDays.Text = mailTemplate.NoitificationDays.ToString();

            // Every optional section starts hidden, and the switch below turns on at most one of
            // them. divTo is never made visible here.
            divResellerEnable.Visible = false;
            divLblSmsBody.Visible = divSmsBody.Visible = false;
            divNoitificationDays.Visible = false;
            divTo.Visible = false;

            // Names not listed keep all optional sections hidden. For example,
            // "PasswordReminderLetter" shows only the SMS body, and "PeerPasswordExpirationLetter"
            // shows only the notification days.
            switch (SettingsName)
            {
                case "AntiVirusAdminLetter":
                    divResellerEnable.Visible = true;
                    break;
                case "UserPasswordResetLetter":
                case "UserPasswordResetPincodeLetter":
                case "PasswordReminderLetter":
                case "UserPeerPasswordResetLetter":
                case "UserPasswordResetReminderLetter":
                case "OrganizationUserPasswordRequestLetter":
                case "PeerTwoFactorCodeLetter":
                    divLblSmsBody.Visible = divSmsBody.Visible = true;
                    break;
                case "PeerPasswordExpirationLetter":
                    divNoitificationDays.Visible = true;
                    break;
            }
        }

        /// <summary>
        /// Up to three numbered label slots are read. A slot counts only when its "Use" value is
        /// present and true, because GetBool is called only after the empty check passes.
        /// </summary>
        private void BindAipLabelsList(MailTemplateItem mailTemplate)
        {
            UserSettings settings = ES.Services.Users.GetUserSettings(PanelSecurity.EffectiveUserId, "AzurePolicy");

            ddlAipLabel.Items.Clear();
            List<ListItem> items = new List<ListItem>();

            bool enabledLabel1 = !string.IsNullOrEmpty(settings["MsolAipLabel1Use"]) && settings.GetBool("MsolAipLabel1Use");
            bool enabledLabel2 = !string.IsNullOrEmpty(settings["MsolAipLabel2Use"]) && settings.GetBool("MsolAipLabel2Use");
            bool enabledLabel3 = !string.IsNullOrEmpty(settings["MsolAipLabel3Use"]) && settings.GetBool("MsolAipLabel3Use");

            // With no slot enabled the section is hidden and the list stays empty, so SaveSettings
            // sends a null label id.
            if (enabledLabel1 || enabledLabel2 || enabledLabel3)
            {
                // The prompt item has an empty value, so leaving it selected saves an empty label
                // id rather than null.
                items.Add(new ListItem("Select AIP Label Protection", ""));
                divAipLabels.Visible = true;
            }
            else
            {
                divAipLabels.Visible = false;
                return;
            }

            if (enabledLabel1)
            {
                var valuef = settings["MsolAipLabel1Id"];
                var textf = settings["MsolAipLabel1Name"];
                items.Add(new ListItem(textf, valuef));
            }

            if (enabledLabel2)
            {
                string val = settings["MsolAipLabel2Id"];
                string text = settings["MsolAipLabel2Name"];
                items.Add(new ListItem(text, val));
            }

            if (enabledLabel3)
            {
                string val = settings["MsolAipLabel3Id"];
                string text = settings["MsolAipLabel3Name"];
                items.Add(new ListItem(text, val));
            }

            ddlAipLabel.DataSource = items;
            ddlAipLabel.DataBind();
            // Slots are added in the order 1, 2, 3. With slots 1 and 3 enabled, for example, the
            // list is the prompt, label 1, label 3, and the saved id is then selected.
            Utils.SelectListItem(ddlAipLabel, mailTemplate.AipLabelId);
        }

        private void SaveSettings()
        {
            try
            {
                // A new item is built from the form rather than from the loaded one, so every
                // field is sent from the current control values, including fields in hidden
                // sections.
                MailTemplateItem mailTemplate = new MailTemplateItem();

                mailTemplate.Name = SettingsName;
                mailTemplate.Enable = chkEnableLetter.Checked;
                mailTemplate.From = txtFrom.Text;
                mailTemplate.To = txtTo.Text;
                mailTemplate.CC = txtCC.Text;
                mailTemplate.Subject = txtSubject.Text;
                // The priority is parsed case-insensitively from the dropdown value. A value that
                // is not a MailPriority name throws, and the catch below reports it.
                mailTemplate.Priority = (MailPriority)Enum.Parse(typeof(MailPriority), ddlPriority.SelectedValue, true);
                mailTemplate.HtmlBody = ckEditor.Text;
                mailTemplate.TextBody = txtTextBody.Text;
                mailTemplate.ResellerEnable = chkResellerEnable.Checked;
                mailTemplate.SmsBody = txtSmsBody.Text;
                mailTemplate.NoitificationDays = Utils.ParseInt(txtNoitificationDays.Text);
                // The label id is sent only when BindAipLabelsList left the section visible;
                // otherwise it is null.
                mailTemplate.AipLabelId = divAipLabels.Visible ? ddlAipLabel.SelectedValue : null;

                int result = ES.Services.Users.SetMailTemplate(PanelSecurity.SelectedUserId, mailTemplate);

                // A negative result is passed to ShowResultMessage and the page stays open. Zero
                // or more counts as success.
                if (result < 0)
                {
                    ShowResultMessage(result);
                    return;
                }

                RedirectBack();
            }
            catch (Exception ex)
            {
                ShowErrorMessage("USER_SETTINGS_UPDATE", ex);
            }
        }
        #endregion

        protected void btnSave_Click(object sender, EventArgs e)
        {
            SaveSettings();
        }

        protected void btnCancel_Click(object sender, EventArgs e)
        {
            RedirectBack();
        }

        /// <summary>
        /// Goes to the URL stored on the first request, or to the browse page when none was stored.
        /// </summary>
        private void RedirectBack()
        {
            if (ViewState["ReturnURL"] != null)
            {
                Response.Redirect((string)ViewState["ReturnURL"]);
            }
            else
            {
                RedirectToBrowsePage();
            }
        }

        /// <summary>
        /// Fetches the defaults for the same template name and copies only the subject, priority,
        /// bodies and SMS text into the form. Sender, recipients and flags are left as they are.
        /// Nothing is saved until Save is pressed, and a null default leaves the form unchanged.
        /// </summary>
        protected void btnResetToDefault_Click(object sender, EventArgs e)
        {
            MailTemplateItem mailTemplate = ES.Services.Users.GetDefaultMailTemplate(PanelSecurity.SelectedUserId, SettingsName);

            if (mailTemplate == null)
            {
                return;
            }

            txtSubject.Text = mailTemplate.Subject;
            Utils.SelectListItem(ddlPriority, mailTemplate.Priority);
            txtTextBody.Text = mailTemplate.TextBody;
            ckEditor.Text = mailTemplate.HtmlBody;
            txtSmsBody.Text = mailTemplate.SmsBody;
        }
    }
}

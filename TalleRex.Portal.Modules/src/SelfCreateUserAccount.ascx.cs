/*
 * Runs a public sign-up form. On first load, BindForm sets up the welcome-letter checkbox and the
 * two-factor provider list. Create first checks the reCAPTCHA and then calls SaveUser, which
 * builds a UserInfo from the form and a link to the user's details page and hands both to
 * PortalUtils.AddSelfCreatedUserAccount. A negative result shows a message, a non-empty result log
 * is listed on the page, and otherwise the browser goes to the thank-you page.
 */
using TalleRex.Extensions;
using TalleRex.EnterpriseServer.Base.Common.WebPortal;
using TalleRex.EnterpriseServer.Base.ExchangeServer;
using TalleRex.WebPortal.Code.NetIdentity.TwoFactor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace TalleRex.Portal
{
	public class SelfCreateUserAccount : TalleRexModuleBase
	{
		/// <summary>
		/// Stands in for "no provider" in the dropdown. SaveUser turns it back into a null
		/// TwoFactorProvider.
		/// </summary>
		private const string NONE_PROVIDER_CODE = "NoneCode";

		protected EnableAsyncTasksSupport asyncTasks;
		protected UserControls.JQueryLockScreenMessage lockScreenMessage;
		protected ValidationSummary summary;
		protected BulletedList blLog;
		protected Panel UserCreateUserAccountPanel;
		protected Label lblUsername1;
		protected TextBox txtUsername;
		protected RequiredFieldValidator valRequireUsername;
		protected RegularExpressionValidator valCorrectMinLength;
		protected RegularExpressionValidator valCorrectUsernameSpace;
		protected RegularExpressionValidator valCorrectUsername;
		protected HtmlGenericControl divImageUpload;
		protected UserControls.ImageUploadSimple imageUpload;
		protected Label lblFirstName;
		protected TextBox txtFirstName;
		protected RequiredFieldValidator firstNameValidator;
		protected Label lblLastName;
		protected TextBox txtLastName;
		protected RequiredFieldValidator lastNameValidator;
		protected HtmlGenericControl divAccountNumber;
		protected Label lblSubscriberNumber;
		protected TextBox txtSubscriberNumber;
		protected Label lblCompanyName;
		protected TextBox txtCompanyName;
		protected Label lblEmail;
		protected UserControls.EmailControl txtEmail;
		protected Label lblSecondaryEmail;
		protected UserControls.EmailControl txtSecondaryEmail;
		protected HtmlGenericControl divMailFormat;
		protected Label lblMailFormat;
		protected SkinControls.BootstrapDropDownList ddlMailFormat;
		protected HtmlGenericControl divRole;
		protected Label lblRole;
		protected SkinControls.BootstrapDropDownList role;
		protected HtmlGenericControl rowStatus;
		protected Label lblStatus;
		protected SkinControls.BootstrapDropDownList status;
		protected HtmlGenericControl divSendWelcomeLetter;
		protected SkinControls.SimpleCheckBox chkAccountLetter;
		protected Label lblProvider;
		protected SkinControls.BootstrapDropDownList ddlProviders;
		protected Panel pnlContact;
		protected ContactDetails contact;
		protected Recaptcha inputRecaptcha;
		protected SkinControls.SimpleButton btnCreate;
		protected ValidationSummary ValidationSummary1;

		protected void Page_Load(object sender, EventArgs e)
		{
			//provide possibility to edit manager 
			contact.ManagedByVisible = true;
			// The form is bound only on the first request, so postbacks keep whatever the controls
			// already hold.
			if (!IsPostBack)
			{
				BindForm();
			}
		}

		#region bind form

		/// <summary>
		/// BindForm uses this only to list the available two-factor providers.
		/// </summary>
		readonly TwoFactorAuthManager _authManager = new TwoFactorAuthManager();

		private void BindForm()
		{
			var portalSettings = ES.Services.UsersNoSecure.GetUserSettings(1, "AccountSummaryLetter");

			//enable letters 
			var flag = !string.IsNullOrEmpty(portalSettings["EnableLetter"]) &&
					   Utils.ParseBool(portalSettings["EnableLetter"], false);
			chkAccountLetter.Enabled = flag;

			imageUpload.DefaultImageUrl = PortalUtils.GetThemedIcon("Icons/male.png");

			//two factor providers
			ddlProviders.Items.Clear();

			//dropdown starts with "not set"
			var host = ES.Services.Authentication.GetTwoFactorRequiredProvider(1);
			// When a required provider comes back, the None option is left out, so the user cannot
			// opt out, and that provider is preselected. When null comes back, None comes first in
			// the list and is selected.
			if (host == null)
			{
				//set "None" choice
				ddlProviders.Items.Add(new ListItem(GetProviderLocalizedString(NONE_PROVIDER_CODE), NONE_PROVIDER_CODE));
			}

			//other values
			ListItem[] providerValues = _authManager.GetAllTwoFactorProviders()
				.OrderBy(p => p.Key)
				.Select(p => new ListItem(GetProviderLocalizedString(p.Key), p.Key))
				.ToArray();

			// Provider items are sorted by key, and each one's text is the localized
			// "TwoFactor.<key>" string.
			ddlProviders.Items.AddRange(providerValues);

			//set up current value
			ddlProviders.SelectedValue = host ?? NONE_PROVIDER_CODE;
		}

		#endregion

		#region Load/Save form values

		private void SaveUser()
		{
			// When validation fails, nothing is sent and no message is added here; the validation
			// summaries show the errors.
			if (!Page.IsValid)
			{
				return;
			}

			var newUser = new UserInfo
			{
				UserId = 0,
				Role = (UserRole)Enum.Parse(typeof(UserRole), role.SelectedValue),
				StatusId = int.Parse(status.SelectedValue),
				OwnerId = 1,
				IsPeer = false,

				FirstName = txtFirstName.Text,
				LastName = txtLastName.Text,
				SubscriberNumber = txtSubscriberNumber.Text,
				Email = txtEmail.Text,
				SecondaryEmail = txtSecondaryEmail.Text,
				HtmlMail = (ddlMailFormat.SelectedIndex == 1),
				Username = txtUsername.Text.Trim(),
				CompanyName = txtCompanyName.Text,
				Address = contact.Address,
				City = contact.City,
				Country = contact.Country,
				State = contact.State,
				Zip = contact.Zip,
				PrimaryPhone = contact.PrimaryPhone,
				SecondaryPhone = contact.SecondaryPhone,
				Fax = contact.Fax,

				PhotoFileId = null,
				ThumbnailFileId = null,
				PhotoImageBase64 = imageUpload.PhotoImageBase64,
				ThumbnailPhotoBase64 = imageUpload.ThumbnailPhotoBase64,
				PhotoImageMimeType = imageUpload.PhotoImageMimeType,
				ThumbnailPhotoMimeType = imageUpload.ThumbnailPhotoMimeType,
				RequireExternalLogin = false,
				TwoFactorProvider = ddlProviders.SelectedValue == NONE_PROVIDER_CODE ? null : ddlProviders.SelectedValue
			};

			var resultLog = new List<string>();

			try
			{
				//prepare link to user details
				Uri uri = HttpContext.Current.Request.Url;
				string path = PortalUtils.NavigateURL("Home", "UserDetails", "edit_details").Replace("~", "");
				string url = uri.Scheme + "://" + uri.Authority + path + "&UserID=";

				int result = PortalUtils.AddSelfCreatedUserAccount(resultLog, newUser, chkAccountLetter.Checked, url);
				if (result == -111)
				{
					ShowResultMessage(-111);
					return;
				}

				// Any negative result code, -111 included, is passed to ShowResultMessage, and no
				// redirect happens.
				if (result < 0)
				{
					ShowResultMessage(result);
					return;
				}

				// When the log has messages, they replace the bulleted list and the user stays on
				// the page. Only an empty log leads to the thank-you redirect.
				if (resultLog.Count > 0)
				{
					blLog.Items.Clear();
					foreach (var message in resultLog)
					{
						blLog.Items.Add(message);
					}
				}
				else
				{
					//redirect to Thanks page 
					Response.Redirect(PortalUtils.NavigateURL("PublicPage", "PublicPage", "self_create_thank_you").Replace("~", ""));
				}
			}
			catch (Exception ex)
			{
				// Any exception from building the link or creating the account is shown under
				// USER_ADD_USER.
				ShowErrorMessage("USER_ADD_USER", ex);
			}
		}

		#endregion

		#region Event Handlers

		protected void btnCreate_Click(object sender, EventArgs e)
		{
			// Any reCAPTCHA result other than Success leaves the form as it is and does not save.
			if (inputRecaptcha.Result() == EnterpriseServer.Base.Common.WebPortal.Recaptcha.RecaptchaVerificationResult.Success)
			{
				SaveUser();
			}
		}
		#endregion

		private static string GetProviderLocalizedString(string text)
		{
			// For example, "NoneCode" looks up the key "TwoFactor.NoneCode" in the shared
			// "TalleRex" strings.
			return PortalUtils.GetSharedLocalizedString("TalleRex", string.Format("TwoFactor.{0}", text));
		}
	}
}

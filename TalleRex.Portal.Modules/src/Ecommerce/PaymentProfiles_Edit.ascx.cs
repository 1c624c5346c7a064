/*
 * Edits or creates a customer payment profile for the selected user. A positive RecordId puts the
 * page in edit mode: Page_Load loads the stored profile and builds an actions menu. Otherwise a
 * new profile is prefilled from the user's cached contact details. Save validates the page and
 * sends the profile to the enterprise server, and the button handlers choose where to go next. A
 * CheckoutUrl that passes IsLocalUrl makes save and cancel return to that URL instead of the
 * profile list.
 */
using System;
using System.Linq;
using System.Web;
using TalleRex.EnterpriseServer;
using TalleRex.EnterpriseServer.Base.Ecommerce;
using TalleRex.Extensions;
using TalleRex.Providers.Common;
using TalleRex.Utility;

namespace TalleRex.Portal.Ecommerce
{
	public partial class PaymentProfiles_Edit : TalleRexModuleBase
	{
		/// <summary>
		/// Read and decoded from the query string on every access; callers get either a URL
		/// accepted by IsLocalUrl or null.
		/// </summary>
		private string CheckOutUrl
		{
			get
			{
				var url = Server.UrlDecode(PanelRequest.GetString("CheckoutUrl"));
				return IsLocalUrl(url) ? url : null;
			}
		}

		/// <summary>
		/// Accepts an absolute http or https URL whose host matches the current request's host,
		/// ignoring case. It also accepts a relative URL that has no colon and does not start with
		/// "//", "/\" or "\". Empty input, control characters or leading whitespace give false, so
		/// "/Default.aspx" passes while "//other.host/x" does not.
		/// </summary>
		private bool IsLocalUrl(string url)
		{
			if (String.IsNullOrEmpty(url) || url.Any(Char.IsControl) || Char.IsWhiteSpace(url[0]))
			{
				return false;
			}

			Uri uri;
			if (Uri.TryCreate(url, UriKind.Absolute, out uri))
			{
				return (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps)
					&& String.Equals(uri.Host, Request.Url.Host, StringComparison.OrdinalIgnoreCase);
			}

			return !url.StartsWith("//") && !url.StartsWith("/\\") && !url.StartsWith("\\") && url.IndexOf(':') < 0;
		}

		protected void Page_Load(object sender, EventArgs e)
		{
			if (!IsPostBack)
			{
				if (!IsEditMode)
				{
					var user = UsersHelper.GetCachedUserById(PanelSecurity.SelectedUserId);
					// Only the sub-object matching the default type is created; for any other
					// default both stay null.
					var defPaymentProfileType = ES.Services.Ecommerce.GetDefaultPaymentProfileType(PanelSecurity.SelectedUserId);

					profile.Profile = new EsCustomerPaymentProfile
					{
						FirstName = user.FirstName,
						LastName = user.LastName,
						Company = user.CompanyName,
						Phone = user.PrimaryPhone,
						Fax = user.Fax,
						Address = user.Address,
						City = user.City,
						State = user.State,
						Zip = user.Zip,
						Country = user.Country,
						BankAccount = defPaymentProfileType == PaymentProfileType.BankAccount ?
							new Providers.Ecommerce.CustomerPaymentProfileBankAccount() :
							null,
						CreditCard = defPaymentProfileType == PaymentProfileType.CreditCard ?
							new Providers.Ecommerce.CustomerPaymentProfileCreditCard() :
							null
					};
				}
				else
				{
					var customerPaymentProfile = ES.Services.Ecommerce.GetCustomerPaymentProfile(PanelSecurity.SelectedUserId, RecordId);
					profile.Profile = customerPaymentProfile;
					paymentProfileTab.IsLocalPaymentProfile = customerPaymentProfile.IsLocal();

					BindMenu(customerPaymentProfile);
				}

				// With a checkout URL only the save button remains, relabelled, because a
				// successful create then goes straight to checkout.
				buttonPanel.ButtonSaveExitVisible = CheckOutUrl.IsNullOrEmpty();
				if (!CheckOutUrl.IsNullOrEmpty())
				{
					buttonPanel.ButtonSaveText = "Checkout";
					ShowWarningMessage("PAYMENT_PROFILE_SHOULD_BE_CREATED");
				}
			}
		}

		private void BindMenu(EsCustomerPaymentProfile pr)
		{
			// The menu is shown only when editing a profile for which IsLocal() is true; in every
			// other case it is hidden.
			if (IsEditMode && pr.IsLocal())
			{
				menu.Items.Clear();

				var miActions = new System.Web.UI.WebControls.MenuItem(GetLocalizedString("miActions.Text"));
				miActions.Selectable = false;

				miActions.ChildItems.Add(new System.Web.UI.WebControls.MenuItem(GetLocalizedString("miPayment.Text"), null, null,
					EditUrl("UserID", PanelRequest.UserID.ToString(), "payment_profiles_payment", "RecordId=" + RecordId.ToString())));

				// Offline payment and balance adjustment are offered only when the signed-in user
				// differs from the selected user.
				if (PanelSecurity.EffectiveUserId != PanelSecurity.SelectedUserId)
				{
					miActions.ChildItems.Add(new System.Web.UI.WebControls.MenuItem(GetLocalizedString("miOfflinePayment.Text"), null, null,
						EditUrl("UserID", PanelRequest.UserID.ToString(), "payment_profiles_offline_payment", "RecordId=" + RecordId.ToString())));

					miActions.ChildItems.Add(new System.Web.UI.WebControls.MenuItem(GetLocalizedString("miAdjustBalance.Text"), null, null,
						EditUrl("UserID", PanelRequest.UserID.ToString(), "payment_profiles_adjustment", "RecordId=" + RecordId.ToString())));
				}

				menu.Items.Add(miActions);

				menu.DataBind();
			}
			else
			{
				menu.Visible = false;
			}
		}

		#region Utilitites
		private int RecordId
		{
			get { return PanelRequest.GetInt("RecordId"); }
		}

		private bool IsEditMode
		{
			get
			{
				// Zero or a negative RecordId means a new profile is being created.
				return RecordId > 0;
			}
		}

		public bool Save()
		{
			// Validates the default (empty-named) validation group; an invalid page returns false
			// before any server call.
			Page.Validate("");

			if (!Page.IsValid)
			{
				return false;
			}

			try
			{
				var pr = profile.Profile;
				// In create mode this assigns the non-positive RecordId.
				pr.Id = RecordId;

				if (IsEditMode)
				{
					ES.Services.Ecommerce.UpdateCustomerPaymentProfile(PanelSecurity.SelectedUserId, pr);
				}
				else
				{
					ES.Services.Ecommerce.CreateCustomerPaymentProfile(PanelSecurity.SelectedUserId, pr);
				}

				return true;
			}
			catch (Exception ex)
			{
				// Server failures are shown to the user and reported as false, so the click
				// handlers never redirect after a failed save.
				ShowErrorMessage("REQUEST_COMPLETE", ex);
				return false;
			}
		}

		private void RedirectToList()
		{
			Response.Redirect(EditUrl("UserID", PanelRequest.UserID.ToString(), "payment_profiles"));
		}
		#endregion

		#region Event Handlers

		protected void btnSave_Click(object sender, EventArgs e)
		{
			if (Save())
			{
				// After an update the user stays on the page; after a create the page leaves, to
				// checkout if a URL is present or else to the list.
				if (IsEditMode)
				{
					ShowSuccessMessage("REQUEST_COMPLETE");
				}
				else
				{
					if(CheckOutUrl.IsNullOrEmpty())
					{
						RedirectToList();
					}
					else
					{
						Response.Redirect(CheckOutUrl);
					}
				}
			}
		}

		protected void btnSaveExit_Click(object sender, EventArgs e)
		{
			if (Save())
			{
				RedirectToList();
			}
		}

		protected void btnCancel_Click(object sender, EventArgs e)
		{
			if (CheckOutUrl.IsNullOrEmpty())
			{
				RedirectToList();
			}
			else
			{
				Response.Redirect(CheckOutUrl);
			}
		}
		#endregion
	}
}

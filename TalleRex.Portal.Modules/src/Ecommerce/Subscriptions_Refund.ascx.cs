/*
 * Lets a user refund part of a subscription. On first load it fills the payment-profile list and
 * the caption. On save it sends the chosen profile, amount and comment to the ecommerce service,
 * then returns to the subscription edit page. RecordId and ParentId are read from the request on
 * every access, and both save and cancel go back through RedirectToSubscription so the add-on
 * context survives the round trip.
 */
using TalleRex.Portal.Code.Helpers;
using System;
using System.Linq;
using System.Web.UI.WebControls;
using TalleRex.EnterpriseServer;
using TalleRex.Portal.UserControls;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.Ecommerce;

namespace TalleRex.Portal.Ecommerce
{
	public partial class Subscriptions_Refund : TalleRexModuleBase
	{
		protected void Page_Load(object sender, EventArgs e)
		{
			// Binding only on first load keeps the user's dropdown choice on postback; rebinding
			// would reset it to the subscription's stored profile.
			if (!IsPostBack)
			{
				BindPaymentProfiles();
				lblCaption.Text = ES.Services.Ecommerce.GetEcSubscriptionCaption(PanelSecurity.SelectedUserId, RecordId);
			}
		}

		#region Actions

		protected void btnSave_Click(object sender, EventArgs e)
		{
			// Stops when the amount validators fail, so decimal.Parse below only sees text they
			// accepted.
			if (!Page.IsValid) return;
			try
			{
				// An empty value is the "Credit Account" entry, which is sent as a null profile
				// id.
				int? paymentProfileId = !string.IsNullOrEmpty(ddlPaymentProfile.SelectedValue) ? int.Parse(ddlPaymentProfile.SelectedValue) : (int?)null;
				ES.Services.Ecommerce.ProcessEcSubscriptionRefund(PanelSecurity.SelectedUserId, RecordId, paymentProfileId, decimal.Parse(txtAmount.Text.Trim()), txtComment.Text);
				RedirectToSubscription();
			}
			catch (Exception ex)
			{
				// Parse errors and service failures both land here; the page stays put and shows
				// the error instead of redirecting.
				ShowErrorMessage("REQUEST_COMPLETE", ex);
			}
		}

		protected void btnCancel_Click(object sender, EventArgs e)
		{
			RedirectToSubscription();
		} 
		#endregion

		#region Status

		public int RecordId => PanelRequest.GetInt("RecordId");

		public int ParentId => PanelRequest.GetInt("ParentId");

		private void RedirectToSubscription()
		{
			// ParentId is appended only when non-zero; an empty string is passed otherwise.
			Response.Redirect(EditUrl(
				"UserID",
				PanelRequest.UserID.ToString(),
				"subscriptions_edit",
				$"RecordId={RecordId}",
				(ParentId == 0) ? "" : $"ParentId={ParentId.ToString()}"
			));
		}

		#endregion

		#region Utils

		private bool IsCreditLimitEnabled()
		{
			var creditLimitSettings = ES.Services.Users.GetUserSettings(PanelRequest.UserID, "SettingsEcCreditLimitPolicy");
			// Both checks are needed, because a missing "Enabled" key counts as disabled.
			return creditLimitSettings["Enabled"] != null
				&& creditLimitSettings.GetBool("Enabled");
		}

		private void BindPaymentProfiles()
		{
			// Bind payment profiles
			var paymentProfiles = (IsCreditLimitEnabled()
				? new[] { new
				{
					Text = "Credit Account",
					ProfileId = ""
				}}.Union(ES.Services.Ecommerce.GetCustomerPaymentProfiles(PanelSecurity.SelectedUserId)
					.Select(o => new
					{
						Text = o.ToString(),
						ProfileId = o.Id.ToString()
					}))
				: ES.Services.Ecommerce.GetCustomerPaymentProfiles(PanelSecurity.SelectedUserId)
					.Select(o => new
					{
						Text = o.ToString(),
						ProfileId = o.Id.ToString()
					})).ToArray();
			ddlPaymentProfile.DataSource = paymentProfiles;
			ddlPaymentProfile.DataBind();

			var subscription = ES.Services.Ecommerce.GetEcSubscription(PanelSecurity.SelectedUserId, RecordId);
			if (subscription != null)
			{
				// Preselects the profile the subscription already uses, so a refund defaults to
				// its original payment method.
				ddlPaymentProfile.SelectedValue = subscription.PaymentProfileId?.ToString();
			}
		}
        #endregion
    }
}

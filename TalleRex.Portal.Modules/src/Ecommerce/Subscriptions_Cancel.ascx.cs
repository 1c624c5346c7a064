/*
 * First step of cancelling a subscription. It shows the end-of-period date, and shows the
 * immediate-cancel choice only when quota and role access allow it. It also shows a cancellation
 * note when the user's ecommerce policy settings contain one. Next passes the chosen mode to the
 * summary page; Cancel returns to the subscription's edit page.
 */
using System;
using TalleRex.EnterpriseServer;
using TalleRex.Portal.Code.Helpers;
using TalleRex.EnterpriseServer.Base.Ecommerce;
using TalleRex.Portal.Ecommerce.Code;

namespace TalleRex.Portal.Ecommerce
{
	public partial class Subscriptions_Cancel : TalleRexModuleBase
	{
		/// <summary>
		/// Per-request caches filled lazily by Subscription and ParentSubscription, so each is
		/// fetched from the server at most once per request.
		/// </summary>
		private Subscription _subscription;
		private Subscription _parentSubscription;

		protected void Page_Load(object sender, EventArgs e)
		{
			if (!IsPostBack)
			{
				lblCaption.Text = ES.Services.Ecommerce.GetEcSubscriptionCaption(PanelSecurity.SelectedUserId, RecordId);
				// First access of Subscription, which fetches and caches it.
				lblEndOfPeriodValue.Text = Subscription.NextBillingAt.ToString();

				rowCancelImmediately.Visible = IsCancelImmediatelyAllowed();
				rowCancellationNote.Visible = IsCancellationNoteExist();
			}
		}

		protected void btnNext_Click(object sender, EventArgs e)
		{
			if (!Page.IsValid)
				return;

			RedirectToSummary();
		}

		protected void btnCancel_Click(object sender, EventArgs e)
		{
			RedirectToSubscription();
		}
		private Subscription Subscription => _subscription ?? (_subscription = ES.Services.Ecommerce.GetEcSubscription(PanelSecurity.SelectedUserId, RecordId));

		private Subscription ParentSubscription => _parentSubscription ?? (_parentSubscription = ES.Services.Ecommerce.GetEcSubscription(PanelSecurity.SelectedUserId, ParentId));

		public int RecordId => PanelRequest.GetInt("RecordId");

		public int ParentId => PanelRequest.GetInt("ParentId");

		private void RedirectToSubscription()
		{
			Response.Redirect(EditUrl("UserID", PanelRequest.UserID.ToString(), "subscriptions_edit",
				"RecordId=" + RecordId,
				ParentId == 0 ? "" : "ParentId=" + ParentId));
		}

		private void RedirectToSummary()
		{
			// Mode 1 when end of period is checked, otherwise 2, so an unchecked end-of-period
			// option always means immediate.
			var cancellationMode = rbCancelAtEndOfPeriod.Checked ? 1 : 2;

			Response.Redirect(EditUrl("UserID", PanelRequest.UserID.ToString(), "subscriptions_cancel_summary",
				"RecordId=" + RecordId,
				ParentId == 0 ? "" : "ParentId=" + ParentId,
				"CancellationMode=" + cancellationMode));
		}

		private void RedirectToList()
		{
			if (ParentId != 0)
				Response.Redirect(EditUrl("UserID", PanelRequest.UserID.ToString(), "subscriptions_addons", "RecordId=" + ParentId));
			else
				Response.Redirect(EditUrl("UserID", PanelRequest.UserID.ToString(), "subscriptions"));
		}

		private bool IsCancelImmediatelyAllowed()
		{
			// Add-ons use the parent's package, so the quota comes from the parent. A null
			// PackageId becomes -1 for the quota check.
			var packageId = ParentId > 0 ? ParentSubscription.PackageId : Subscription.PackageId;
			var immediateCancel = PackagesHelper.IsQuotaEnabled(packageId ?? -1, "Ec.SubscriptionsImmediateCancelAllowed");

			if (!immediateCancel)
				return false;

			var immediateCancelAccess = PeerRoleHelper.GetRoleAccess("Ecommerce", "rowCancelImmediately");
			// Full or Read access both allow immediate cancel; any other access level hides the
			// row.
			immediateCancel = immediateCancelAccess == RoleAccessType.Full || immediateCancelAccess == RoleAccessType.Read;

			return immediateCancel;
		}

		private bool IsCancellationNoteExist()
		{
			var settings = ES.Services.Users.GetUserSettings(PanelSecurity.SelectedUserId, "SettingsEcommercePolicy");
			// Sets the label as a side effect, so the row shown is already filled; an empty or
			// missing note hides the row.
			lblCancellationNote.Text = settings["SubscriptionsCancellationNote"];

			return !string.IsNullOrEmpty(lblCancellationNote.Text);
		}
	}
}

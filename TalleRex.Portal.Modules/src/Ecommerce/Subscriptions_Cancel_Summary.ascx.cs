/*
 * Shows a summary page for cancelling a subscription or an add-on and then carries out the
 * cancellation. On first load it reads the cancellation mode, record id and parent id from the
 * request and fetches the subscription once through a cached property. It then fills the labels
 * with the cancellation date and the plan or add-on names. Confirming validates the page, calls
 * the cancel service with two flags derived from the mode, and redirects to the list after an
 * immediate cancellation or back to the subscription edit page otherwise; any exception is shown
 * as an error message instead.
 */
using System;
using System.Linq;
using System.Web.UI.WebControls;

namespace TalleRex.Portal.Ecommerce
{
    public partial class Subscriptions_Cancel_Summary : TalleRexModuleBase
    {
        public enum CancellationMode
        {
            DoNotCancel,
            EndOfPeriod,
            Immediately
        }

        private EnterpriseServer.Base.Ecommerce.Subscription _subscription;

        /// <summary>
        /// Fetched on first read and kept in the field, so repeated reads during one request make a
        /// single service call.
        /// </summary>
        private EnterpriseServer.Base.Ecommerce.Subscription Subscription => _subscription ?? (_subscription =
            ES.Services.Ecommerce.GetEcSubscription(PanelSecurity.SelectedUserId, RecordId));

        public int RecordId => PanelRequest.GetInt("RecordId");
        public int ParentId => PanelRequest.GetInt("ParentId");

        /// <summary>
        /// The raw request integer is cast by declaration order: 0 is DoNotCancel, 1 is EndOfPeriod
        /// and 2 is Immediately.
        /// </summary>
        public CancellationMode Mode => (CancellationMode)PanelRequest.GetInt("CancellationMode");

        protected void Page_Load(object sender, EventArgs e)
        {
            if (IsPostBack)
            {
                return;
            }

            // Immediately shows the current server time and EndOfPeriod shows the next billing
            // date. DoNotCancel uses a different localized format, also filled with the next
            // billing date.
            lblCancelAtValue.Text = Mode != CancellationMode.DoNotCancel
                ? string.Format(GetLocalizedString("lblCancelAtValue.Text"),
                    Mode != CancellationMode.EndOfPeriod ? DateTime.Now.ToString() : Subscription.NextBillingAt.ToString())
                : string.Format(GetLocalizedString("lblDoNotCancelValue.Text"), Subscription.NextBillingAt.ToString());

            //addons
            if (ParentId > 0)
            {
                rowSubscription.Visible = false;
                // For an add-on the plan row is hidden, and the label combines the add-on caption
                // with the quantity of its package add-on.
                lblAddonsName.Text = $"{ES.Services.Ecommerce.GetEcSubscriptionCaption(PanelSecurity.SelectedUserId, RecordId)}: {ES.Services.Packages.GetPackageAddon(Subscription.PackageAddonId.Value).Quantity}";
            }
            //subscription
            else
            {
                rowSubscription.Visible = true;
                lblPlanName.Text = ES.Services.Ecommerce.GetEcSubscriptionCaption(PanelSecurity.SelectedUserId, RecordId);

                var addons = ES.Services.Ecommerce.GetSubscriptionsDataSource(PanelSecurity.SelectedUserId, RecordId, false);
                // Each row becomes "Product: Quantity" and the rows are joined with commas, so two
                // rows give "A: 1, B: 3". The add-ons row is hidden when there are no rows.
                lblAddonsName.Text = string.Join(", ", addons.Rows.Cast<System.Data.DataRow>().Select(o => o["Product"] + ": " + o["Quantity"]));
                rowAddons.Visible = addons.Rows.Count > 0;
            }
        }

        protected void btnCancel_Click(object sender, EventArgs e)
        {
            RedirectToSubscription();
        }

        protected void btnConfirm_Click(object sender, EventArgs e)
        {
            Page.Validate("");
            if (!Page.IsValid)
            {
                return;
            }
            try
            {
                // EndOfPeriod sets only the first flag and Immediately only the second;
                // DoNotCancel passes both as false.
                ES.Services.Ecommerce.CancelEcSubscription(
                    PanelSecurity.SelectedUserId,
                    RecordId,
                    Mode == CancellationMode.EndOfPeriod,
                    Mode == CancellationMode.Immediately);

                if (Mode == CancellationMode.Immediately)
                {
                    RedirectToList();
                }
                else
                {
                    RedirectToSubscription();
                }
            }
            catch (Exception ex)
            {
                ShowErrorMessage("REQUEST_COMPLETE", ex);
            }
        }

        private void RedirectToList()
        {
            // An add-on returns to its parent's add-on list, and a top-level subscription returns
            // to the subscription list.
            Response.Redirect(ParentId != 0 ? EditUrl("UserID", PanelRequest.UserID.ToString(), "subscriptions_addons", "RecordId=" + ParentId) : EditUrl("UserID", PanelRequest.UserID.ToString(), "subscriptions"));
        }

        private void RedirectToSubscription()
        {
            // For a top-level subscription the ParentId argument is an empty string.
            Response.Redirect(EditUrl("UserID", PanelRequest.UserID.ToString(), "subscriptions_edit",
                "RecordId=" + RecordId.ToString(), ParentId == 0 ? "" : "ParentId=" + ParentId));
        }
    }
}

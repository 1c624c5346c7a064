/*
 * Lets a user switch an existing subscription to a different price term and payment profile,
 * previews the recurring price and one-time surcharge, and saves the change. A request with a
 * positive ParentId is redirected straight to the subscription edit page. On first load the
 * current term and next billing date are shown, the payment-profile and term lists are bound, and
 * prices are computed; changing the term posts back to recompute them. GetSubscription builds a
 * new subscription object from the cached original plus the current dropdown selections, and both
 * the price preview and the purchase use it.
 */
using System;
using System.Linq;
using System.Web.UI.WebControls;

namespace TalleRex.Portal.Ecommerce
{
    public partial class Subscriptions_Change_Term : TalleRexModuleBase
    {
        private EnterpriseServer.Base.Ecommerce.Subscription _subscription;
        private EnterpriseServer.Base.Ecommerce.ProductPrice _subscriptionPrice;

        /// <summary>
        /// When RecordId is 0 the result is null without a service call. Because a null result is
        /// not cached, it is evaluated again on every read.
        /// </summary>
        private EnterpriseServer.Base.Ecommerce.Subscription Subscription => _subscription ?? (_subscription =
            RecordId == 0 ? null : ES.Services.Ecommerce.GetEcSubscription(PanelSecurity.SelectedUserId, RecordId));

        /// <summary>
        /// Holds the price record of the current term; its PlanId decides which other terms
        /// BindTerms offers.
        /// </summary>
        private EnterpriseServer.Base.Ecommerce.ProductPrice SubscriptionPrice => _subscriptionPrice ?? (_subscriptionPrice = ES.Services.Ecommerce.GetProductPrice(Subscription.PriceId));

        private int RecordId => PanelRequest.GetInt("RecordId");
        /// <summary>
        /// Nullable so that an absent value differs from zero: only a positive value triggers the
        /// redirect in Page_Load, and only an absent one drops the parameter from the edit URL.
        /// </summary>
        private int? ParentId => Request["ParentId"] != null ? int.Parse(Request["ParentId"]) : (int?)null;

        protected void Page_Load(object sender, EventArgs e)
        {
            // This check runs before the postback check, so it applies on every request; a null
            // ParentId compares as not greater than 0.
            if (ParentId > 0)
            {
                RedirectToSubscriptionEdit();
            }

            if (IsPostBack)
            {
                return;
            }

            lblTermValue.Text = SubscriptionPrice.Name;
            lblNextBillingAtValue.Text = Subscription.NextBillingAt.ToString();
            BindPaymentProfiles();
            BindTerms();
            RefreshPrices();

            // The client-side handler shows a progress dialog while a term change posts back to
            // recalculate prices.
            ddlTerm.Attributes["onchange"] = "ShowProgressDialogUpdatePanel('Calculating charges...');";
        }

        private EnterpriseServer.Base.Ecommerce.Subscription GetSubscription()
        {
            var subscription = new EnterpriseServer.Base.Ecommerce.Subscription
            {
                Id = RecordId,
                NextBillingAt = Subscription.NextBillingAt,
                PackageId = Subscription.PackageId,
            };
            // An empty term selection keeps the current price. An empty payment-profile value,
            // such as the Credit Account entry, becomes null.
            subscription.PriceId = string.IsNullOrEmpty(ddlTerm.SelectedValue) ? Subscription.PriceId : int.Parse(ddlTerm.SelectedValue);
            subscription.PaymentProfileId = !string.IsNullOrEmpty(ddlPaymentProfile.SelectedValue) ? int.Parse(ddlPaymentProfile.SelectedValue) : (int?)null;
            subscription.UserId = PanelSecurity.SelectedUserId;

            return subscription;
        }

        private void RefreshPrices()
        {
            var subscription = GetSubscription();
            lblRecurringPaymentValue.Text = Subscriptions_Add.FormatMoney(ES.Services.Ecommerce.GetProductPrice(subscription.PriceId).Price);
            // The surcharge is computed for the newly built subscription, so it reflects the term
            // currently selected in the dropdown.
            lblOneTimePaymentValue.Text = Subscriptions_Add.FormatMoney(ES.Services.Ecommerce.GetSubscriptionSurcharge(subscription, 1));
        }

        private bool IsCreditLimitEnabled()
        {
            var policySettings = ES.Services.Users.GetUserSettings(PanelRequest.UserID, "SettingsEcCreditLimitPolicy");
            // A missing Enabled entry counts as disabled, because GetBool is read only when the
            // key exists.
            return policySettings["Enabled"] != null && policySettings.GetBool("Enabled");
        }

        private void BindPaymentProfiles()
        {
            // With the credit limit policy enabled, Credit Account is listed first with an empty
            // value, ahead of the customer's profiles.
            var paymentProfiles = IsCreditLimitEnabled() ?
                new[] { new { Key = "Credit Account", Value = "" } }.Union(ES.Services.Ecommerce.GetCustomerPaymentProfiles(PanelSecurity.SelectedUserId).Select(o => new { Key = o.ToString(), Value = o.Id.ToString() })).ToArray() :
                ES.Services.Ecommerce.GetCustomerPaymentProfiles(PanelSecurity.SelectedUserId).Select(o => new { Key = o.ToString(), Value = o.Id.ToString() }).ToArray();

            // The selection is saved before rebinding so that a refresh keeps the chosen profile.
            var paymentProfileId = ddlPaymentProfile.SelectedValue;
            ddlPaymentProfile.DataSource = paymentProfiles;
            ddlPaymentProfile.DataBind();
            if (!string.IsNullOrEmpty(paymentProfileId))
            {
                ddlPaymentProfile.SelectedValue = paymentProfileId;
            }
            // The edit link appears only for a real profile id; the Credit Account entry has an
            // empty value and hides it.
            lnkPaymentProfileEdit.Visible = !string.IsNullOrEmpty(ddlPaymentProfile.SelectedValue);
            lnkPaymentProfileEdit.HRef = EditUrl("UserID", PanelSecurity.SelectedUserId.ToString(), "payment_profiles_edit", $"RecordId={ddlPaymentProfile.SelectedValue}");
            lnkPaymentProfileCreate.HRef = EditUrl("UserID", PanelSecurity.SelectedUserId.ToString(), "payment_profiles_edit");
        }

        private void BindTerms()
        {
            // The current price is excluded, so any selected term differs from the one the
            // subscription already has.
            var terms = ES.Services.Ecommerce.GetProductPrices(SubscriptionPrice.PlanId, false).Where(x => x.PriceId != Subscription.PriceId);
            ddlTerm.DataSource = terms.Select(o => new { Key = o.Name, Value = o.PriceId }).ToArray();
            ddlTerm.DataBind();
        }

        private void RedirectToSubscriptionEdit()
        {
            Response.Redirect(EditUrl("UserID", PanelSecurity.SelectedUserId.ToString(), "subscriptions_edit",
                "RecordId=" + RecordId.ToString(), !ParentId.HasValue ? null : "ParentId=" + ParentId));
        }

        protected void btnCancel_Click(object sender, EventArgs e)
        {
            RedirectToSubscriptionEdit();
        }

        protected void btnPurchase_Click(object sender, EventArgs e)
        {
            Page.Validate("");
            if (!Page.IsValid)
            {
                return;
            }
            try
            {
                ES.Services.Ecommerce.UpdateEcSubscription(GetSubscription(), null);
                // After saving, the page goes to the subscription list rather than back to the
                // edit page.
                Response.Redirect(EditUrl("UserID", PanelSecurity.SelectedUserId.ToString(), "subscriptions"));
            }
            catch (Exception ex)
            {
                ShowErrorMessage("REQUEST_COMPLETE", ex);
            }
        }

        protected void lnkPaymentProfileRefresh_OnClick(object sender, EventArgs e)
        {
            // Rebinds the list so that newly created profiles appear while the current selection
            // is kept.
            BindPaymentProfiles();
        }

        protected void ddlTerm_OnSelectedIndexChanged(object sender, EventArgs e)
        {
            RefreshPrices();
        }
    }
}

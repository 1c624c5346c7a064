/*
 * Reactivates a canceled subscription. First load shows the cancellation date, proposes a next
 * billing date, fills the term and payment-profile dropdowns with the subscription's current
 * values, and computes the surcharge and price. A nonzero ParentId marks an add-on: quantity is
 * shown and required, and the payment profile is hidden. When billing dates are shared, the date
 * is locked to the parent's and terms are limited to the parent's interval. Each input change
 * recomputes through service calls and refreshes the confirmation dialog, and save sends
 * everything to the service, then redirects.
 */
using System;
using System.Linq;
using System.Web.UI.WebControls;
using ES = TalleRex.Portal.Code.ES;
using TalleRex.EnterpriseServer.Base.Ecommerce;
using TalleRex.Portal.Code.Helpers;

namespace TalleRex.Portal.Ecommerce
{
    public partial class Subscriptions_Reactivate : TalleRexModuleBase
    {
        #region Fields

        /// <summary>
        /// Per-request caches, each loaded lazily by the property of the same purpose.
        /// </summary>
        private Subscription _subscription;
        private ProductPrice _subscriptionPrice;
        private bool? _isSameBillingDates;
        private Subscription _parentSubscription;
        #endregion

        #region Events

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                lblCaption.Text = ES.Services.Ecommerce.GetEcSubscriptionCaption(PanelSecurity.SelectedUserId, RecordId);

                // Requires that the subscription has a cancellation date, because .Value throws
                // when CanceledAt is null.
                this.lblCanceledAtValue.Text = Subscription.CanceledAt.Value.ToString();
                // An add-on with shared billing dates inherits the parent's next billing date and
                // cannot edit it. Every other case starts from the current time.
                this.txtNextBillingAt.Text = (IsAddon && IsSameBillingDates ? ParentSubscription.NextBillingAt : DateTime.Now).ToString();
                if (IsAddon && IsSameBillingDates)
                {
                    this.txtNextBillingAt.Enabled = false;
                }
                // Quantity validators are enabled only for add-ons, so hidden fields do not fail
                // validation for other subscriptions.
                this.rowQuantity.Visible = this.valRequiredQuantity.Enabled = this.valRegexQuantity.Enabled = IsAddon;

                BindTerms();
                BindPaymentProfiles();
                this.rowPaymentProfile.Visible = this.valRequiredPaymentProfile.Enabled = !IsAddon;

                // Preselection runs after both binds so the current profile and price ids can
                // match items that now exist.
                ddlPaymentProfile.SelectedValue = Subscription.PaymentProfileId.ToString();
                ddlTerm.SelectedValue = Subscription.PriceId.ToString();
                // Quantity is 1 when there is no package add-on, otherwise the add-on's stored
                // quantity.
                txtQuantity.Text = (!Subscription.PackageAddonId.HasValue ? 1 : ES.Services.Packages.GetPackageAddon(Subscription.PackageAddonId.Value).Quantity).ToString();

                RefreshSurcharge();
                RefreshPrice();
                RefreshUi();
            }
        }

        private void BindPaymentProfiles()
        {
            var paymentProfiles = ES.Services.Ecommerce.GetCustomerPaymentProfiles(PanelSecurity.SelectedUserId)
                .Select(o => new
                {
                    Text = o.ToString(),
                    Value = o.Id
                }).ToArray();

            ddlPaymentProfile.DataSource = paymentProfiles;
            ddlPaymentProfile.DataBind();
        }

        private void BindTerms()
        {
            // Archived prices are dropped, except the subscription's own price, which stays listed
            // so it can still be preselected.
            var terms = ES.Services.Ecommerce.GetProductPrices(SubscriptionPrice.PlanId, true)
                .Where(o => !o.ArchivedAt.HasValue || o.PriceId == Subscription?.PriceId);
            if (IsAddon && IsSameBillingDates)
            {
                var parentPrice = ES.Services.Ecommerce.GetProductPrice(ParentSubscription.PriceId);
                // && binds tighter than ||, so a term is kept if it matches both the parent's
                // Interval and IntervalUnit, or if it is the current price.
                terms = terms.Where(o => o.Interval == parentPrice.Interval && o.IntervalUnit == parentPrice.IntervalUnit || o.PriceId == Subscription?.PriceId);
            }
            var ddlData = terms.Select(o => new
            {
                Text = o.Name,
                Value = o.PriceId
            }).ToArray();

            ddlTerm.DataSource = ddlData;
            ddlTerm.DataBind();
        }

        protected void btnSave_Click(object sender, EventArgs e)
        {
            if (!Page.IsValid)
            {
                return;
            }
            try
            {
                // Quantity is null for non-add-ons. DateTime.Parse uses the current culture, and
                // any parse or service failure lands in the catch.
                ES.Services.Ecommerce.ReactivateEcSubscription(PanelSecurity.SelectedUserId, RecordId, Int32.Parse(this.ddlTerm.SelectedValue),
                    Int32.Parse(this.ddlPaymentProfile.SelectedValue),
                    Quantity,
                    DateTime.Parse(this.txtNextBillingAt.Text)
                    );

                RedirectToSubscription();
            }
            catch (Exception ex)
            {
                ShowErrorMessage("REQUEST_COMPLETE", ex);
            }
        }

        protected void btnCancel_Click(object sender, EventArgs e)
        {
            RedirectToSubscription();
        }

        private Subscription Subscription
        {
            get { return this._subscription ?? (this._subscription = ES.Services.Ecommerce.GetEcSubscription(PanelSecurity.SelectedUserId, RecordId)); }
        }

        private ProductPrice SubscriptionPrice
        {
            get { return _subscriptionPrice ?? (_subscriptionPrice = ES.Services.Ecommerce.GetProductPrice(Subscription.PriceId)); }
        }

        #endregion

        #region Properties

        public int RecordId
        {
            get
            {
                return PanelRequest.GetInt("RecordId");
            }
        }

        public int ParentId
        {
            get { return PanelRequest.GetInt("ParentId"); }
        }

        /// <summary>
        /// Null marks "not applicable" for non-add-ons. RefreshPrice treats that as 1, and
        /// RefreshUi treats it as satisfied.
        /// </summary>
        private int? Quantity
        {
            get
            {
                if (!IsAddon)
                {
                    return null;
                }
                return Int32.Parse(this.txtQuantity.Text);
            }
        }

        private bool IsAddon
        {
            get    {
                return ParentId > 0;
            }
        }

        private bool IsSameBillingDates
        {
            get
            {
                // The service answer is cached in the nullable field after the first call, so
                // later reads skip the service.
                return _isSameBillingDates ?? (bool)(_isSameBillingDates = ES.Services.Ecommerce.IsSameBillingDates(PanelSecurity.SelectedUserId));
            }
        }

        private Subscription ParentSubscription
        {
            get { return _parentSubscription ?? (_parentSubscription = ES.Services.Ecommerce.GetEcSubscription(PanelSecurity.SelectedUserId, ParentId)); }
        }

        private void RedirectToSubscription()
        {
            Response.Redirect(EditUrl("UserID", PanelRequest.UserID.ToString(), "subscriptions_edit", String.Concat("RecordId=", RecordId.ToString()),
                ParentId == 0 ? "" : String.Concat("ParentId=", ParentId.ToString())));
        }

        #endregion

        #region Controls

        protected void txtNextBillingAt_OnTextChanged(object sender, EventArgs e)
        {
            RefreshSurcharge();
            RefreshUi();
        }

        protected void RefreshSurcharge()
        {
            // No selected term gives a zero surcharge. A zero surcharge hides its row, and both
            // labels show the amount with two decimals.
            var surcharge = String.IsNullOrEmpty(this.ddlTerm.SelectedValue)
                ? 0
                : ES.Services.Ecommerce.GetReactivationSurcharge(PanelSecurity.SelectedUserId, RecordId, int.Parse(this.ddlTerm.SelectedValue), this.NextBillingAt);

            this.rowSurcharge.Visible = surcharge != 0;
            this.lblSurchargeValue.Text = this.lblConfirmSurcharge.Text = surcharge.ToString("F");
        }

        protected void ddlTerm_OnSelectedIndexChanged(object sender, EventArgs e)
        {
            RefreshPrice();
            RefreshUi();
        }

        protected void ddlPaymentProfile_OnSelectedIndexChanged(object sender, EventArgs e)
        {
            RefreshUi();
        }

        protected void txtQuantity_OnTextChanged(object sender, EventArgs e)
        {
            RefreshPrice();
            RefreshUi();
        }

        private void RefreshPrice()
        {
            // The price of the selected term is computed for the quantity (1 when none applies).
            // For add-ons the private-domain count of the package add-on is also passed. A missing
            // price shows as 0.00.
            var price = !String.IsNullOrEmpty(ddlTerm.SelectedValue) 
                ? ES.Services.Ecommerce.GetProductPrice(int.Parse(this.ddlTerm.SelectedValue))?.GetPrice(this.Quantity ?? 1, null,
                    Subscription.IsAddon()
                        ? ES.Services.Ecommerce.GetPackageAddonPrivateDomainsQuantity(Subscription.PackageAddonId.Value)
                        : 0)
                : 0;

            this.lblPriceValue.Text = this.lblConfirmPrice.Text = (price ?? 0).ToString("F");
        }

        private DateTime NextBillingAt
        {
            get
            {
                // An empty date box falls back to the current time, so surcharge and confirmation
                // still get a date.
                return !String.IsNullOrEmpty(this.txtNextBillingAt.Text) ? DateTime.Parse(this.txtNextBillingAt.Text) : DateTime.Now;
            }
        }

        private void RefreshUi()
        {
            // The dialog's show attribute becomes the string "true" only when a term and profile
            // are chosen, a visible date box is filled, and add-ons have a quantity. Otherwise it
            // is "false".
            confilrmDialog.Attributes["show"] =
                (!String.IsNullOrEmpty(this.ddlTerm.SelectedValue) 
                && !String.IsNullOrEmpty(this.ddlPaymentProfile.SelectedValue)
                && (!this.txtNextBillingAt.Visible || !String.IsNullOrEmpty(this.txtNextBillingAt.Text))
                && (!IsAddon || this.Quantity != null)).ToString().ToLower();
            this.lblConfirmNextBillingAt.Text = NextBillingAt.ToString();
            this.lblConfirmTerm.Text = this.ddlTerm?.SelectedItem.Text;
        }
        #endregion
    }
}

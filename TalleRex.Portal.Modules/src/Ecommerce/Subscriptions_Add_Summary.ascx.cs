/*
 * Runs the final step of a subscription purchase wizard, in one of two modes chosen by the request
 * context. In the default mode it prices and creates a new subscription from the session cart; in
 * "Qty" mode it re-prices and updates the quantity of one existing addon. On first load it either
 * prefills a billing address step or skips to the summary step and prices at once. Next verifies
 * the address through the Ecommerce service, keeps it in view state and re-prices. RefreshPrices
 * fills the totals and calls BindCartItems for the cart rows, and Finish submits, clears the cart
 * and redirects.
 */
using System;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Collections.Generic;
using TalleRex.EnterpriseServer;
using TalleRex.EnterpriseServer.Base.Ecommerce;
using TalleRex.Portal.Ecommerce.Code;
using TalleRex.Portal.Code.Helpers;
using TalleRex.Portal.ExchangeServer.UserControls.Locations;
using TalleRex.Providers.Ecommerce;

namespace TalleRex.Portal.Ecommerce
{
    public partial class Subscriptions_Add_Summary : TalleRexModuleBase
    {
        /// <summary>
        /// Cache for HostingPlan; only a non-null result is kept, so a null lookup is repeated on
        /// the next read.
        /// </summary>
        private Product _hostingPlan;
        /// <summary>
        /// Sum of surcharge tax and plan tax, set only by the new-subscription branch of
        /// RefreshPrices; fields reset on every request, so in "Qty" mode it is still zero when
        /// RefreshPrices adds it to the total.
        /// </summary>
        public decimal Tax = 0;
        public string TaxAmount = "";
        /// <summary>
        /// Per-request cache for ParentSubscription; every read of that property in this class is
        /// guarded by ParentId.HasValue.
        /// </summary>
        private Subscription _parentSubscription;
        private EcSubscriptionBillingAddress _subscriptionBillingAddress;

        /// <summary>
        /// Not cached: each read calls the service again, and it yields null when the cart holds no
        /// hosting plan price id.
        /// </summary>
        private ProductPrice CartHostingPlanPrice =>
            CartData.HostingPlanPriceId.HasValue
                ? ES.Services.Ecommerce.GetProductPrice(CartData.HostingPlanPriceId.Value)
                : null;

        private Product HostingPlan
        {
            get
            {
                // With a parent subscription the plan comes from that subscription's price's
                // PlanId; otherwise it comes from the first hosting plan key in the cart, and an
                // empty cart gives null.
                return _hostingPlan ?? (_hostingPlan = ParentId.HasValue
                    ? ES.Services.Ecommerce.GetEcProduct(ES.Services.Ecommerce.GetProductPrice(ParentSubscription.PriceId).PlanId)
                    : CartData.HostingPlan.Count == 0
                        ? null
                        : ES.Services.Ecommerce.GetEcProduct(CartData.HostingPlan.Keys.First()));
            }
        }

        /// <summary>
        /// Selects the cart type, the branch in RefreshPrices, BindCartItems and Finish, and the
        /// cancel target.
        /// </summary>
        protected bool IsChangingQuantity => PanelRequest.Context == "Qty";

        protected void Page_Load(object sender, EventArgs e)
        {
            var user = UsersHelper.GetUser(PanelSecurity.SelectedUserId, false);

            if (!IsPostBack)
            {
                BindPaymentProfiles();
                // AddMonths clamps to the last day of a shorter month; the "d" format is read back
                // later with DateTime.Parse under the same culture.
                txtNextBillingAt.Text = (ParentId.HasValue ? ParentSubscription.NextBillingAt : DateTime.Today.AddMonths(1)).ToString("d");
                txtNextBillingAt.Enabled = IsSettingBillingDateEnabled();
                // Payment profiles are offered only for top-level subscriptions; child purchases
                // are not shown this row.
                rowPaymentProfile.Visible = !ParentId.HasValue;
                // Prefers the parent subscription's billing email, falling back to the user's
                // account email.
                lblConfirmationEmailValue.Text = (SubscriptionBillingAddress == null ? user.Email : SubscriptionBillingAddress.Email);

                // Check if bill address panel is enabled
                if (!IsBillingAddressEnabled())
                {
                    // Index 1 is the summary step, so the billing address step is skipped when it
                    // is not needed.
                    wizard.ActiveStepIndex = 1;
                    ((Button)wizard.FindControl("FinishNavigationTemplateContainerID").FindControl("btnPrevious")).Visible = false;   // Disable Previous button

                    // Prices are computed here only when the address step is skipped; otherwise
                    // Next triggers RefreshPrices.
                    RefreshPrices();
                }
                else
                {

                    FillLocationAddress();

                }

            }
        }

        /// <summary>
        /// True for an administrator, or when the logged-in user owns the selected user; it decides
        /// whether PackageId comes from the request.
        /// </summary>
        protected bool AllowAttachSpace
        {
            get
            {
                var user = PanelSecurity.EffectiveUser;
                return user?.Role == UserRole.Administrator || PanelSecurity.SelectedUser?.OwnerId == PanelSecurity.LoggedUserId;
            }
        }

        private int PriceId => int.Parse(Request["PriceId"]);
        private int PlanId => PanelRequest.PlanID;
        /// <summary>
        /// -1 marks "no package"; Finish sets the minimum Azure billing date only when this is
        /// greater than zero.
        /// </summary>
        private int PackageId => AllowAttachSpace ? PanelRequest.PackageID : -1;
        /// <summary>
        /// Parses "planId|qty" or "planId|qty|existingPackageAddonId" entries separated by commas,
        /// e.g. "12|3,15|1|40" gives [[12,3],[15,1,40]]; empty pieces are skipped, while a missing
        /// parameter or non-numeric part throws.
        /// </summary>
        private int[][] Addons => Request["Addons"].Split(',').Where(o => !string.IsNullOrEmpty(o)).Select(o => o.Split('|').Select(int.Parse).ToArray()).ToArray();

        private CartData CartData => CartData.Get(IsChangingQuantity ? CartDataType.ChangeQty : CartDataType.General);

        /// <summary>
        /// Each parsed entry is joined to the cart entry with the same plan id for domains, price
        /// id and override; a missing third value becomes 0.
        /// </summary>
        private EcAddonInfo[] AddonsInfo => Addons
            .Select(o => new EcAddonInfo
            {
                PlanId = o[0],
                Qty = o[1],
                ExistingPackageAddonId = o.Length >= 3 ? o[2] : 0,
                Domains = CartData.Addons[o[0]].Domains.ToArray(),
                PriceId = CartData.Addons[o[0]].PriceId.GetValueOrDefault(),
                OverridenPrice = CartData.Addons[o[0]].OverridenPrice,
            }).ToArray();


        /// <summary>
        /// Never returns a past time: empty or past text gives DateTime.Now, a future date gives
        /// its midnight. Text equal to today parses to midnight, which is not later than now, so
        /// Now is returned; Finish strips the time with .Date.
        /// </summary>
        private DateTime NextBillingAt => string.IsNullOrEmpty(txtNextBillingAt.Text) ? DateTime.Now : (DateTime.Parse(txtNextBillingAt.Text) > DateTime.Now ? DateTime.Parse(txtNextBillingAt.Text) : DateTime.Now);

        /// <summary>
        /// Present when the purchase belongs to an existing subscription; a non-numeric value
        /// throws.
        /// </summary>
        private int? ParentId => Request["ParentId"] != null ? int.Parse(Request["ParentId"]) : (int?)null;

        private Subscription ParentSubscription => _parentSubscription ?? (_parentSubscription = ES.Services.Ecommerce.GetEcSubscription(PanelSecurity.SelectedUserId, ParentId.GetValueOrDefault()));
        /// <summary>
        /// Stays null for top-level subscriptions, so the email and tax address fall back
        /// elsewhere.
        /// </summary>
        private EcSubscriptionBillingAddress SubscriptionBillingAddress => _subscriptionBillingAddress ?? (_subscriptionBillingAddress = ParentId.HasValue ? ES.Services.Ecommerce.GetEcSubscriptionBillingAddress(PanelSecurity.SelectedUserId, ParentId.GetValueOrDefault()) : null);

        /// <summary>
        /// A verified address stored by wizard_NextButtonClick wins; otherwise, with TaxJar
        /// enabled, one is built from the parent billing address each read but not stored. Values
        /// kept in view state must be serializable.
        /// </summary>
        private TaxJarAddress TaxAddress
        {
            get
            {
                if (ViewState["TaxAddress"] != null)
                {
                    return (TaxJarAddress) ViewState["TaxAddress"];
                }
                else if (ES.Services.Ecommerce.IsTaxJarEnabled())
                {
                    if (SubscriptionBillingAddress != null)
                    {
                        return new TaxJarAddress
                        {
                            Zip = SubscriptionBillingAddress.Zip,
                            Street = SubscriptionBillingAddress.Street,
                            City = SubscriptionBillingAddress.City,
                            State = SubscriptionBillingAddress.State,
                            Country = SubscriptionBillingAddress.Country,
                        };
                    }

                    return null;
                }


                return null;
            }
            set => ViewState["TaxAddress"] = value;
        }

        private void FillLocationAddress()
        {
            var user = UsersHelper.GetUser(PanelSecurity.SelectedUserId, false);
            if (user != null)
            {
                locationAddress.Street = user.Address;
                locationAddress.City = user.City;
                locationAddress.Country = user.Country;
                // Called after Country and before State, so whatever the control does on a country
                // change happens before the state is set.
                locationAddress.CountrySelectedIndexChanged();
                locationAddress.State = user.State;
                locationAddress.PostalCode = user.Zip;
                txtBillingEmail.Text = user.Email;
            }
        }

        /// <summary>
        /// Constructs and Binds the Cart show information
        /// This functions works for New and Quantity Subscriptions
        /// </summary>
        /// <param name="surcharge">Surcharge is needed only for New subscriptions not for Quantity</param>
        private void BindCartItems(TaxJarOrderPrice surcharge)
        {
            // The selected price's name becomes the term column of the hosting plan row.
            var hostingPlanName = ES.Services.Ecommerce.GetProductPrice(PriceId).Name;

            var cartHostingPlanPrice = CartHostingPlanPrice;

            // The hosting row is null for child purchases or an empty cart and is dropped by the
            // final Where. Union compares anonymous rows by value, so two addon rows with
            // identical fields collapse into one.
            var orderItems = new[]
                {
                    !ParentId.HasValue && HostingPlan != null ? new
                    {
                        PlanId = HostingPlan.PlanId,
                        Name = HostingPlan.Name,
                        CurCh = surcharge.OrderItems.Where(p => p.Id == HostingPlan.PlanId).Sum(x => x.UnitPrice),
                        Quantity = 1,
                        SubtotalVal = cartHostingPlanPrice?.GetPrice(1, CartData.HostingPlan.Select(o => o.Value.OverridenPrice).FirstOrDefault()) ?? 0,
                        TermValue = hostingPlanName,
                        NextBilling = DateTime.Parse(txtNextBillingAt.Text),
                    } : null
                }
                .Union(CartData.Addons.Select(o => new
                {
                    Item = IsChangingQuantity
                        ? ES.Services.Ecommerce.GetEcProductWitArchivedPrices(o.Key)
                        : ES.Services.Ecommerce.GetEcProduct(o.Key),
                    Qty = o.Value.Qty,
                    IsDomain = o.Value.IsDomain,
                    Domains = o.Value.Domains,
                    PriceId = o.Value.PriceId,
                    OverridenPrice = o.Value.OverridenPrice,
                }).Select(o1 => new
                {
                    PlanId = o1.Item.PlanId,
                    Name = o1.Item.Name + (o1.IsDomain ? " (" + string.Join(", ", o1.Domains.Select(o2 => o2.Name)) + ")" : ""),
                    CurCh = IsChangingQuantity ? surcharge.Amount : surcharge.OrderItems.Where(p => p.Id == o1.Item.PlanId).Sum(x => x.UnitPrice * x.Quantity),
                    Quantity = o1.Qty,
                    SubtotalVal = o1.Item.Prices.First(o => o.PriceId == o1.PriceId).GetPrice(o1.Qty, o1.OverridenPrice, o1.Domains?.Count(o2 => o2.IsPrivate) ?? 0),
                    TermValue = o1.Item.Prices.FirstOrDefault(o => o.PriceId == o1.PriceId).Name,
                    NextBilling = DateTime.Parse(txtNextBillingAt.Text)
                })).Where(o => o != null).ToArray();

            // Price shows the per-unit value SubtotalVal / Quantity, so quantity must be nonzero.
            // Example: subtotal 30, quantity 3, surcharge 5 gives price 10 and subtotal 35.
            repeaterCart.DataSource = orderItems.Select(o => new
            {
                o.PlanId,
                o.NextBilling,
                o.Name,
                o.TermValue,
                CurCh = Subscriptions_Add.FormatMoney(o.CurCh),
                o.Quantity,
                SubtotalVal = Subscriptions_Add.FormatMoney(o.SubtotalVal / o.Quantity),
                Subtotal = Subscriptions_Add.FormatMoney(o.SubtotalVal + o.CurCh)
            }).ToArray();
            // Rebinding replaces the rows from any earlier RefreshPrices on the same page.
            repeaterCart.DataBind();
        }

        /// <summary>
        /// Get from the server the new Prices and update the UI
        /// </summary>
        private void RefreshPrices()
        {

            // Quantity mode prices only the first addon in the request and needs an existing
            // subscription addon with the same price id.
            if (IsChangingQuantity)
            {
                // order for existing addon : update PackageAddon with additional quantity
                if (Addons.Any())
                {
                    // AddonsInfo is parsed from the request again on each read, so it is stored
                    // once here.
                    var addon = AddonsInfo.First();
                    var addonSubscription = ES.Services.Ecommerce.GetEcSubscriptionAddons(PanelSecurity.SelectedUserId, ParentId.GetValueOrDefault())
                        .Where(x => x.PriceId == addon.PriceId)
                        .FirstOrDefault();

                    // plan price
                    decimal planPrice = default(decimal);
                    var pr = ES.Services.Ecommerce.GetProductPrice(addon.PriceId);
                    if (pr != null)
                    {
                        // The private domain count comes from the existing package addon, not from
                        // the cart.
                        planPrice = pr.GetPrice(addon.Qty, addon.OverridenPrice, ES.Services.Ecommerce.GetPackageAddonPrivateDomainsQuantity(addonSubscription.PackageAddonId.Value));
                    }
                    lblRecurringPaymentValue.Text = Subscriptions_Add.FormatMoney(planPrice);
                    // A price id of 0, which AddonsInfo produces when the cart entry has no price,
                    // means no surcharge.
                    decimal surchage = addon.PriceId == 0 ? 0 : ES.Services.Ecommerce.GetSubscriptionSurcharge(addonSubscription, addon.Qty);

                    lblOneTimePaymentValue.Text = Subscriptions_Add.FormatMoney(surchage);
                    lblTotalPriceValue.Text = Subscriptions_Add.FormatMoney(planPrice + surchage + Tax);

                    // Only Amount is filled; in quantity mode BindCartItems reads the addon's
                    // surcharge from Amount rather than from OrderItems.
                    var cart = new TaxJarOrderPrice
                    {
                        Amount = surchage,
                    };

                    BindCartItems(cart);
                }

            }
            else
            {
                // get from ES new price for the hosting
                var planPrice = ES.Services.Ecommerce.GetNewSubscriptionPrice(PanelSecurity.SelectedUserId, PlanId, PriceId, CartData.HostingPlan.Select(o => o.Value?.OverridenPrice).FirstOrDefault(), AddonsInfo, ParentId, TaxAddress);

                // Both payment labels include tax, e.g. plan 100 with tax 8 shows 108.
                lblRecurringPaymentValue.Text = Subscriptions_Add.FormatMoney(planPrice.Amount + planPrice.TaxAmount);

                // get from ES new surcharge
                var surchage = ES.Services.Ecommerce.GetNewSubscriptionSurcharge(PanelSecurity.SelectedUserId, PlanId, PriceId, CartData.HostingPlan.Select(o => o.Value?.OverridenPrice).FirstOrDefault(), NextBillingAt, PackageId, AddonsInfo, ParentId, TaxAddress);
                lblOneTimePaymentValue.Text = Subscriptions_Add.FormatMoney(surchage.Amount + surchage.TaxAmount);

                Tax = surchage.TaxAmount + planPrice.TaxAmount;
                TaxAmount = Subscriptions_Add.FormatMoney(Tax);

                // Equals the sum of both labels, e.g. 100 + 8 and 20 + 1.6 gives a total of 129.6.
                lblTotalPriceValue.Text = Subscriptions_Add.FormatMoney(planPrice.Amount + surchage.Amount + Tax);

                // construct and bind cart items
                BindCartItems(surchage);

            }
        }

        private bool IsCreditLimitEnabled()
        {
            var policies = ES.Services.Users.GetUserSettings(PanelRequest.UserID, "SettingsEcCreditLimitPolicy");
            // The policy must both contain "Enabled" and have it true.
            return policies["Enabled"] != null && policies.GetBool("Enabled");
        }

        private bool IsBillingAddressEnabled()
        {
            // The address step applies only to top-level subscriptions when TaxJar tax is enabled.
            return !ParentId.HasValue && ES.Services.Ecommerce.IsTaxJarEnabled();
        }

        private bool IsSettingBillingDateEnabled()
        {
            var folderAccess = TalleRex.Portal.Code.Helpers.PeerRoleHelper.GetRoleAccess("Ecommerce", "txtNextBillingAt");
            if (folderAccess == RoleAccessType.Full || folderAccess == RoleAccessType.Read)
            {
                // With Full or Read access the date is editable for top-level subscriptions; for
                // child purchases it is editable only when IsSameBillingDates reports false for
                // the user.
                return !ParentId.HasValue || !ES.Services.Ecommerce.IsSameBillingDates(PanelSecurity.SelectedUserId);
            }
            return false;
        }

        private void BindPaymentProfiles()
        {
            // The "Credit Account" entry has an empty value, so it binds as an empty selection and
            // leads to a null payment profile id on finish.
            var paymentProfiles = IsCreditLimitEnabled()
                ? new[] { new { Title = "Credit Account", Value = "" } }.Union(
                        ES.Services.Ecommerce.GetCustomerPaymentProfiles(PanelSecurity.SelectedUserId)
                            .Select(o => new { Title = o.ToString(), Value = o.Id.ToString() })).ToArray()
                : ES.Services.Ecommerce.GetCustomerPaymentProfiles(PanelSecurity.SelectedUserId)
                    .Select(o => new { Title = o.ToString(), Value = o.Id.ToString() }).ToArray();

            // The current selection is remembered so a rebind after editing profiles keeps it.
            var pp = ddlPaymentProfile.SelectedValue;
            ddlPaymentProfile.DataSource = paymentProfiles;
            ddlPaymentProfile.DataBind();
            if (!string.IsNullOrEmpty(pp))
				ddlPaymentProfile.SelectedValue = pp;

            // Hidden when nothing or "Credit Account" is selected, since the edit link needs a
            // record id.
            lnkPaymentProfileEdit.Visible = !string.IsNullOrEmpty(ddlPaymentProfile.SelectedValue);
			lnkPaymentProfileEdit.HRef = EditUrl("UserID", PanelSecurity.SelectedUserId.ToString(), "payment_profiles_edit", "RecordId=" + ddlPaymentProfile.SelectedValue);
			lnkPaymentProfileCreate.HRef = EditUrl("UserID", PanelSecurity.SelectedUserId.ToString(), "payment_profiles_edit");
        }



        protected void btnCancel_Click(object sender, EventArgs e)
        {
            // Returns to the purchase page, carrying the parent id so an addon purchase stays
            // attached to its subscription.
            Response.Redirect(
                EditUrl("UserID", PanelSecurity.SelectedUserId.ToString(),
                "subscriptions_buy",
                !ParentId.HasValue ? null : "ParentId=" + ParentId));
        }

        protected void lnkPaymentProfileRefresh_OnClick(object sender, EventArgs e)
        {
            // Rebinds so profiles created or edited through the links appear without leaving the
            // wizard.
            BindPaymentProfiles();
        }

        protected void txtNextBillingAt_OnTextChanged(object sender, EventArgs e)
        {
            // Unparsable text throws here; a valid past date is raised to today before re-pricing.
            var s = DateTime.Parse(txtNextBillingAt.Text);
            s = s >= DateTime.Today ? s : DateTime.Today;
            txtNextBillingAt.Text = s.Date.ToString("d");
            RefreshPrices();
        }

        /// <summary>
        /// Validates the addresses in the Bill Address panel and continues to the next step
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void wizard_NextButtonClick(object sender, WizardNavigationEventArgs e)
        {
            // Cancel blocks navigation, but the method goes on to verify the address and re-price.
            if (!Page.IsValid)
            {
                e.Cancel = true;
            }

            // A null result means the service could not verify the address.
            var taxJarAddress = ES.Services.Ecommerce.VerifyTaxJarAddress(PanelSecurity.SelectedUserId, new TaxJarAddress()
            {
                Zip = locationAddress.PostalCode,
                Street = locationAddress.Street,
                City = locationAddress.City,
                State = locationAddress.State,
                Country = locationAddress.Country,
            });

            if (taxJarAddress == null)
            {
                ShowErrorMessage("TAXJAR_ADDRESS_INVALID");
                e.Cancel = true;
            }
            else
            {
                // Stored in view state so the verified address survives to the Finish postback and
                // feeds pricing and the billing record.
                TaxAddress = taxJarAddress;
            }

            // Finish reads this label as the billing email, so the typed address is copied here.
            lblConfirmationEmailValue.Text = txtBillingEmail.Text;
            RefreshPrices();
        }

        protected bool PriceOverrideAllowed => CartData.PriceOverrideAllowed();

        /// <summary>
        /// Completes the wizard and creates or updates the subscription
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void wizard_FinishButtonClick(object sender, WizardNavigationEventArgs e)
        {
            // Validates controls without a validation group before submitting.
            Page.Validate("");
            if (!Page.IsValid)
            {
                e.Cancel = true;
                return;
            }

            try
            {
                if (IsChangingQuantity)
                {
                    // Mirrors RefreshPrices: only the first addon is updated, to its new quantity.
                    var addon = AddonsInfo.First();

                    // get existing subscription for addon
                    var addonSubscription = ES.Services.Ecommerce.GetEcSubscriptionAddons(PanelSecurity.SelectedUserId, ParentId.GetValueOrDefault())
                        .Where(x => x.PriceId == addon.PriceId)
                        .FirstOrDefault();

                    ES.Services.Ecommerce.UpdateEcSubscription(addonSubscription, addon.Qty);
                }
                else
                {
                    // An empty selection, which is the "Credit Account" entry, sends a null
                    // payment profile id.
                    var paymentProfileId = !string.IsNullOrEmpty(ddlPaymentProfile.SelectedValue) ? int.Parse(ddlPaymentProfile.SelectedValue) : (int?)null;
                    // A billing address is saved only when a tax address is known, with the email
                    // taken from the confirmation label.
                    var address = TaxAddress != null ? new EcSubscriptionBillingAddress
                    {
                        UserId = PanelSecurity.SelectedUserId,
                        Zip = TaxAddress.Zip,
                        Street = TaxAddress.Street,
                        City = TaxAddress.City,
                        State = TaxAddress.State,
                        Country = TaxAddress.Country,
                        Email = lblConfirmationEmailValue.Text,
                    } : null;

                    // NextBillingAt.Date drops the time that NextBillingAt adds for today or past
                    // dates.
                    ES.Services.Ecommerce.NewSubscription(PanelSecurity.SelectedUserId, PlanId, PriceId, CartData.HostingPlan?.Select(o => o.Value?.OverridenPrice).FirstOrDefault(), paymentProfileId, NextBillingAt.Date, PackageId, AddonsInfo, ParentId, address);
                }

                // Update MinAzureBillingDate
                if (PackageId > 0)
                {
                    // Applies only with a positive PackageId, which requires AllowAttachSpace.
                    if (CartData.MinAzureBillingDate.HasValue)
                    {
                        ES.Services.MicrosoftOnline.SetMinAzureBillingDate(PackageId, CartData.MinAzureBillingDate.Value);
                    }
                }

                // Runs only after the server calls succeed; an exception skips it and leaves the
                // cart for another attempt.
                CartData.Clear(IsChangingQuantity ? CartDataType.Qty : CartDataType.New);

                // Top-level purchases go to the subscription list; child purchases go back to the
                // parent's addons page.
                if (!ParentId.HasValue)
                    Response.Redirect(EditUrl("UserID", PanelSecurity.SelectedUserId.ToString(), "subscriptions"));
                else
                    Response.Redirect(EditUrl("UserID", PanelSecurity.SelectedUserId.ToString(), "subscriptions_addons", "RecordId=" + ParentId.ToString()));
            }
            catch (Exception ex)
            {
                // Server failures are shown as a message instead of leaving the page.
                ShowErrorMessage("REQUEST_COMPLETE", ex);
            }
        }

        protected void btnCancel_OnClick(object sender, EventArgs e)
        {
            // Quantity changes go back to the subscription list, new purchases back to the cart.
            var url =
                EditUrlStat("Ecommerce", "Ecommerce", "UserID", PanelRequest.UserID.ToString(),
                IsChangingQuantity ? "subscriptions" : "subscriptions_cart");
            Response.Redirect(url);
        }

    }
}

/*
 * Shows and edits one e-commerce subscription, either a main subscription or an add-on. The add-on
 * case is chosen by a ParentId above zero in the request, and RecordId names the record. On the
 * first load Page_Load fills the payment profiles, balance, revenue, quantity, price, image and
 * billing address from the enterprise server, and BindMenu shows action buttons on every request
 * according to peer-role access. Lazily cached properties such as Subscription, SubscriptionPrice
 * and PlanId fetch server data once per page instance and are shared by every method. Save
 * validates the page, stores the billing address when tax addresses are enabled, and then sends a
 * rebuilt Subscription to the server. The price override links store a total-price override and
 * then redraw the prices.
 */
using System;
using System.Linq;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using TalleRex.Portal.Code.Helpers;
using TalleRex.Portal.Ecommerce.Code;
using TalleRex.Portal.Ecommerce.UserControls;
using TalleRex.EnterpriseServer;
using TalleRex.EnterpriseServer.Base.Ecommerce;
using TalleRex.Providers.Ecommerce;

namespace TalleRex.Portal.Ecommerce
{
    public class Subscriptions_Edit : TalleRexModuleBase
    {
        /// <summary>
        /// Cache for the Subscription property, filled on first access and kept for the rest of
        /// this page instance.
        /// </summary>
        private Subscription _subscription;
        private Subscription _parentSubscription;
        private ProductPrice _subscriptionPrice;
        /// <summary>
        /// Stays null for add-ons and whenever the server returns no address, so in those cases the
        /// property queries again on each access.
        /// </summary>
        private EcSubscriptionBillingAddress _subscriptionBillingAddress;

        protected EnableAsyncTasksSupport asyncTasks;
        protected UserControls.SubscriptionsBriefInfo briefInfo;
        protected SubscriptionTab subscripitonTab;
        protected Label lblCaption;
        protected TalleRex.Portal.UserControls.SimpleMessageBox messageBox;
        protected TalleRex.Portal.SkinControls.SimpleButton btnOfflinePayment;
        protected TalleRex.Portal.SkinControls.SimpleButton btnAdjustBalance;
        protected TalleRex.Portal.SkinControls.SimpleButton btnRefund;
        protected TalleRex.Portal.SkinControls.SimpleButton btnReactivate;
        protected TalleRex.Portal.SkinControls.SimpleButton btnCancelSubscription;
        protected CollapsiblePanel secGeneral;
        protected Panel pnlGeneral;
        protected Label lblDescription;
        protected TalleRex.Portal.UserControls.ImageUpload imgProduct;
        protected Label lblProductDescription;
        protected Label lblTerm;
        protected Label lblTermValue;
        protected LinkButton btnChangeTerm;
        protected HtmlGenericControl rowQuantity;
        protected Label lblQuantity;
        protected Label lblQuantityValue;
        protected LinkButton btnChangeQuantity;
        protected HtmlGenericControl rowUnitPrice;
        protected Label lblUnitPrice;
        protected HtmlGenericControl divUnitPriceReadonly;
        protected Label lblUnitPriceValue;
        protected LinkButton linkOverrideUnitPrice;
        protected HtmlGenericControl divUnitPriceEditable;
        protected TextBox txtOverriddenUnitPrice;
        protected LinkButton linkOverrideUnitPriceOk;
        protected LinkButton linkOverrideUnitPriceCancel;
        protected LinkButton linkOverrideUnitPriceReset;
        protected Label lblPrice;
        protected HtmlGenericControl divPriceReadonly;
        protected Label lblPriceValue;
        protected LinkButton linkOverridePrice;
        protected HtmlGenericControl divPriceEditable;
        protected TextBox txtOverriddenPrice;
        protected LinkButton linkOverridePriceOk;
        protected LinkButton linkOverridePriceCancel;
        protected LinkButton linkOverridePriceReset;
        protected HtmlGenericControl rowTotalRevenue;
        protected Label lblTotalRevenue;
        protected Label lblTotalRevenueValue;
        protected HtmlGenericControl rowCurrentBalance;
        protected Label lblCurrentBalance;
        protected Label lblCurrentBalanceValue;
        protected HtmlGenericControl rowPaymentProfile;
        protected Label lblPaymentProfile;
        protected DropDownList ddlPaymentProfile;
        protected RequiredFieldValidator valRequiredPaymentProfile;
        protected TalleRex.Portal.ExchangeServer.UserControls.PaymentProfilePopup paymentProfilePopup;
        protected HtmlGenericControl rowNextBillingAt;
        protected Label lblNextBillingAt;
        protected Label lblNextBillingAtValue;
        protected HtmlGenericControl rowCanceled;
        protected Label lblCanceledValue;
        protected LinkButton btnDoNotCancel;
        protected CollapsiblePanel secBillingAddress;
        protected Panel pnlBillingAddress;
        protected TalleRex.Portal.ExchangeServer.UserControls.Locations.LocationAddress locationAddress;
        protected Label lblBillingEmail;
        protected TalleRex.Portal.UserControls.EmailControl txtBillingEmail;
        protected ItemButtonPanel buttonPanel;

        /// <summary>
        /// The first-load steps run in a set order. BindPaymentProfiles must fill the list before
        /// its selection is set, and RefreshQuantity must fill lblQuantityValue before RefreshPrice
        /// reads Quantity from it. RefreshUi must also run before BindMenu, which reads
        /// rowCanceled.Visible.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            // Without a positive RecordId there is nothing to edit. A one-argument
            // Response.Redirect ends the response, so the rest of the method does not run.
            if (!IsEditMode)
            {
                RedirectToList();
            }

            if (!IsPostBack)
            {
                BindPaymentProfiles();

                if (!IsAddon)
                {
                    // A main subscription shows two revenue figures, so it swaps in a caption for
                    // the whole total.
                    lblTotalRevenue.Text = GetLocalizedString("lblTotalRevenueWhole.Text");
                }

                // Overrides any selection kept by BindPaymentProfiles with the stored profile. A
                // null profile id is passed on as null.
                ddlPaymentProfile.SelectedValue = Subscription.PaymentProfileId?.ToString();
                paymentProfilePopup.PaymentProfileId = ddlPaymentProfile.SelectedValue;

                lblNextBillingAtValue.Text = Subscription.NextBillingAt.ToString();
                lblCurrentBalanceValue.Text =
                    string.Format("{0:F}", ES.Services.Ecommerce.GetSubscriptionBalance(PanelSecurity.SelectedUserId, RecordId));
                // An add-on shows only the revenue for the false flag. A main subscription shows
                // "false / true" figures, for example "12.50 / 40.00".
                lblTotalRevenueValue.Text = IsAddon
                    ? string.Format("{0:F}", ES.Services.Ecommerce.GetSubscriptionRevenue(PanelSecurity.SelectedUserId, RecordId, false))
                    : string.Format("{0:F} / {1:F}",
                        ES.Services.Ecommerce.GetSubscriptionRevenue(PanelSecurity.SelectedUserId, RecordId, false),
                        ES.Services.Ecommerce.GetSubscriptionRevenue(PanelSecurity.SelectedUserId, RecordId, true));

                RefreshQuantity();
                RefreshUi();
                RefreshPrice();
                RefreshImage();

                if (IsBillingAddressEnabled())
                {
                    BindBillingAddress();
                }
                else
                {
                    // Hides both the collapsible header and its panel, so an add-on or a setup
                    // without tax addresses shows no address fields at all.
                    secBillingAddress.Visible = pnlBillingAddress.Visible = false;
                }

                if (IsAddon)
                {
                    rowUnitPrice.Visible = true;
                    lblPrice.Text = GetLocalizedString("lblTotalPrice.Text");
                }

                btnChangeTerm.Visible = IsChangeTermAllowed();
            }

            // bind menu
            BindMenu();
        }

        /// <summary>
        /// Billing addresses exist only for main subscriptions, and only when the server reports
        /// TaxJar as enabled.
        /// </summary>
        private bool IsBillingAddressEnabled()
        {
            return !IsAddon && ES.Services.Ecommerce.IsTaxJarEnabled();
        }

        /// <summary>
        /// A missing "Enabled" key counts as disabled, because GetBool is reached only when the key
        /// is present. This check uses PanelRequest.UserID, while most other calls use
        /// PanelSecurity.SelectedUserId.
        /// </summary>
        private bool IsCreditLimitEnabled()
        {
            UserSettings settings = ES.Services.Users.GetUserSettings(PanelRequest.UserID, "SettingsEcCreditLimitPolicy");
            return settings["Enabled"] != null && settings.GetBool("Enabled");
        }

        /// <summary>
        /// The term can change only when the role has All or Full access and at least two prices
        /// are available. Available prices are the unarchived ones plus the subscription's current
        /// price, even if that price is archived. Example: three prices, two of them archived and
        /// one of those current, gives a count of 2, so the change is allowed.
        /// </summary>
        private bool IsChangeTermAllowed()
        {
            if (IsAddon)
                return false;

            RoleAccessType access = PeerRoleHelper.GetRoleAccess("Ecommerce", "subscriptions_change_term");
            
            return (access == RoleAccessType.All || access == RoleAccessType.Full) &&
                   ES.Services.Ecommerce.GetProductPrices(PlanId, true).Where(o => !o.ArchivedAt.HasValue || o.PriceId == Subscription?.PriceId).Count() > 1;
        }

        /// <summary>
        /// Copies the stored address into the location control. Nothing is copied when none is
        /// stored, and the fields keep their markup defaults.
        /// </summary>
        private void BindBillingAddress()
        {
            if (SubscriptionBillingAddress != null)
            {
                locationAddress.Street = SubscriptionBillingAddress.Street;
                locationAddress.City = SubscriptionBillingAddress.City;

                if (!string.IsNullOrEmpty(SubscriptionBillingAddress.Country))
                {
                    // The country is assigned and its change handler is run before State is set,
                    // so the state is applied after the country-dependent handling.
                    locationAddress.Country = SubscriptionBillingAddress.Country;
                    locationAddress.CountrySelectedIndexChanged();
                }

                if (!string.IsNullOrEmpty(SubscriptionBillingAddress.State))
                {
                    locationAddress.State = SubscriptionBillingAddress.State;
                }

                locationAddress.PostalCode = SubscriptionBillingAddress.Zip;

                txtBillingEmail.Text = SubscriptionBillingAddress.Email;
            }
        }

        private void BindPaymentProfiles()
        {
            // With credit limits on, a "Credit Account" entry with an empty value goes first, so the
            // subscription can run without a profile. Union compares the anonymous items by value,
            // so duplicate entries collapse.
            var paymentProfiles = (IsCreditLimitEnabled()
                    ? new[] {new {Text = "Credit Account", Value = ""}}.Union(
                        ES.Services.Ecommerce.GetCustomerPaymentProfiles(PanelSecurity.SelectedUserId)
                            .Select(o => new {Text = o.ToString(), Value = o.Id.ToString()})).ToArray()
                    : ES.Services.Ecommerce.GetCustomerPaymentProfiles(PanelSecurity.SelectedUserId)
                        .Select(o => new {Text = o.ToString(), Value = o.Id.ToString()}).ToArray());


            // Keeps the selection made before rebinding, so a refresh after editing a profile does
            // not reset the choice. An empty old value, including the Credit Account entry, leaves
            // the list's default selection.
            var oldVal = ddlPaymentProfile.SelectedValue;
            ddlPaymentProfile.DataSource = paymentProfiles;
            ddlPaymentProfile.DataBind();
            if (!string.IsNullOrEmpty(oldVal))
            {
                ddlPaymentProfile.SelectedValue = oldVal;
            }
            // Keeps the popup pointed at whatever profile is now selected.
            paymentProfilePopup.PaymentProfileId = ddlPaymentProfile.SelectedValue;
        }

        /// <summary>
        /// When the price record is missing, the total stays at zero and the term label keeps its
        /// old text. Otherwise the total comes from the price for the quantity, with non-add-ons
        /// treated as quantity 1, together with any stored override and the private-domain count
        /// for add-ons.
        /// </summary>
        private void RefreshPrice()
        {
            decimal totalPrice = default(decimal);
            
            ProductPrice price = ES.Services.Ecommerce.GetProductPrice(Subscription.PriceId);
            ProductOverriddenPrice overriden = ES.Services.Ecommerce.GetOverriddenPrice(Subscription.UserId, Subscription.Id);
            if (price != null)
            {
                totalPrice = price.GetPrice(Quantity ?? 1, overriden, Subscription.IsAddon() ? ES.Services.Ecommerce.GetPackageAddonPrivateDomainsQuantity(Subscription.PackageAddonId.Value) : 0);
                lblTermValue.Text = price.Name;
            }

            lblPriceValue.Text = totalPrice.ToString("F");
            // The override box starts with the stored override when there is one, or with the
            // computed total.
            txtOverriddenPrice.Text = (overriden?.Price ?? totalPrice).ToString("F");


            if (IsAddon)
            {
                // Guards division by zero for a quantity of 0. Example: a total of 30.00 at
                // quantity 3 shows a unit price of 10.00.
                decimal unitPrice = Quantity == 0 ? decimal.Zero : totalPrice / (Quantity ?? 1);
                lblUnitPriceValue.Text = unitPrice.ToString("F");
                txtOverriddenUnitPrice.Text = (overriden?.Price ?? unitPrice).ToString("F");
            }
        }

        protected bool PriceOverrideAllowed => CartData.PriceOverrideAllowed();

        /// <summary>
        /// The label is the only source of the add-on quantity. The Quantity property parses this
        /// text, so it must be filled before any price work.
        /// </summary>
        private void RefreshQuantity()
        {
            lblQuantityValue.Text = PackageAddonId == null ? "1" : ES.Services.Packages.GetPackageAddon(PackageAddonId.Value).Quantity.ToString();
        }

        private void RefreshImage()
        {
            var product = ES.Services.Ecommerce.GetEcProduct(PlanId);
            imgProduct.FileId = product?.ImageId;
            lblProductDescription.Text = product?.Description;
        }

        /// <summary>
        /// Add-ons return to their parent's add-on list, using ParentId as that page's RecordId.
        /// Main subscriptions return to the subscription list.
        /// </summary>
        private void RedirectToList()
        {
            if (ParentId > 0)
            {
                Response.Redirect(EditUrl("UserID", PanelSecurity.SelectedUserId.ToString(), "subscriptions_addons",
                    $"RecordId={ParentId}"));
            }
            else
            {
                Response.Redirect(EditUrl("UserID", PanelSecurity.SelectedUserId.ToString(), "subscriptions"));
            }
        }

        protected void btnSave_Click(object sender, EventArgs e)
        {
            if (Save())
                ShowSuccessMessage("REQUEST_COMPLETE");
        }

        protected void btnSaveExit_Click(object sender, EventArgs e)
        {
            if (Save())
                RedirectToList();
        }

        protected void btnCancel_Click(object sender, EventArgs e)
        {
            // redirect back to list
            RedirectToList();
        }

        /// <summary>
        /// Returns null when RecordId is 0. A null result is not cached, so each access then
        /// queries again.
        /// </summary>
        private Subscription Subscription =>
            _subscription ??
            (_subscription = RecordId == 0 ? null : ES.Services.Ecommerce.GetEcSubscription(PanelSecurity.SelectedUserId, RecordId));

        /// <summary>
        /// Only meaningful for add-ons. GetSubscription reads it only when IsAddon is true.
        /// </summary>
        private Subscription ParentSubscription =>
            _parentSubscription ??
            (_parentSubscription = ES.Services.Ecommerce.GetEcSubscription(PanelSecurity.SelectedUserId, ParentId));

        /// <summary>
        /// Throws if Subscription is null, and PlanId depends on this, so it needs a valid
        /// RecordId.
        /// </summary>
        private ProductPrice SubscriptionPrice =>
            _subscriptionPrice ??
            (_subscriptionPrice = ES.Services.Ecommerce.GetProductPrice(Subscription.PriceId));

        private EcSubscriptionBillingAddress SubscriptionBillingAddress =>
            _subscriptionBillingAddress ??
            (_subscriptionBillingAddress = IsAddon
                ? null
                : ES.Services.Ecommerce.GetEcSubscriptionBillingAddress(PanelSecurity.SelectedUserId, RecordId));

        /// <summary>
        /// Validation uses the empty (default) group. The billing address is written before the
        /// subscription, so if the subscription update then fails, the address change has already
        /// been stored.
        /// </summary>
        private bool Save()
        {
            string groupName = string.Empty;
            Page.Validate(groupName);
            if (!Page.IsValid)
                return false;

            try
            {
                if (IsBillingAddressEnabled())
                {
                    TaxJarAddress address = new TaxJarAddress
                    {
                        Zip = locationAddress.PostalCode,
                        Street = locationAddress.Street,
                        City = locationAddress.City,
                        State = locationAddress.State,
                        Country = locationAddress.Country,
                    };

                    // A null result means the address was rejected. The values stored afterwards
                    // are the entered ones, not the ones returned here.
                    TaxJarAddress verifiedAddress = ES.Services.Ecommerce.VerifyTaxJarAddress(PanelSecurity.SelectedUserId, address);
                    if (verifiedAddress is null)
                    {
                        ShowErrorMessage("TAXJAR_ADDRESS_INVALID");
                        return false;
                    }

                    EcSubscriptionBillingAddress subscriptionAddress = new EcSubscriptionBillingAddress()
                    {
                        UserId = PanelSecurity.SelectedUserId,
                        SubscriptionId = RecordId,

                        Zip = locationAddress.PostalCode,
                        Street = locationAddress.Street,
                        City = locationAddress.City,
                        State = locationAddress.State,
                        Country = locationAddress.Country,
                        Email = txtBillingEmail.Text,
                    };
                    // Creates a new row the first time. Later saves reuse the stored Id so the
                    // existing row is updated.
                    if (SubscriptionBillingAddress == null)
                    {
                        ES.Services.Ecommerce.CreateEcSubscriptionBillingAddress(subscriptionAddress);
                    }
                    else
                    {
                        subscriptionAddress.Id = SubscriptionBillingAddress.Id;
                        ES.Services.Ecommerce.UpdateEcSubscriptionBillingAddress(subscriptionAddress);
                    }
                }

                ES.Services.Ecommerce.UpdateEcSubscription(GetSubscription(), Quantity);

                // Reloads the quantity label from the stored add-on after the update.
                RefreshQuantity();


                return true;
            }
            catch (Exception ex)
            {
                ShowErrorMessage("REQUEST_COMPLETE", ex);
                return false;
            }
        }

        /// <summary>
        /// Builds a new object rather than changing the cached one. An add-on takes its PackageId
        /// from the parent subscription, and the empty Credit Account value becomes a null
        /// PaymentProfileId.
        /// </summary>
        private Subscription GetSubscription()
        {
            return new Subscription
            {
                Id = RecordId,
                PackageId = IsAddon ? ParentSubscription.PackageId : Subscription.PackageId,
                PackageAddonId = PackageAddonId,
                PriceId = Subscription?.PriceId ?? 0,
                PaymentProfileId = string.IsNullOrEmpty(ddlPaymentProfile.SelectedValue) ? (int?)null : int.Parse(ddlPaymentProfile.SelectedValue),
                UserId = PanelSecurity.SelectedUserId,
                ParentId = IsAddon ? ParentId : (int?) null, // no parent for main tariff
                NextBillingAt = Subscription.NextBillingAt,
            };
        }

        /// <summary>
        /// Main subscriptions send no add-on id, even if the stored record carries one.
        /// </summary>
        private int? PackageAddonId => IsAddon ? Subscription.PackageAddonId : null;

        private int RecordId => PanelRequest.GetInt("RecordId");

        private int ParentId => PanelRequest.GetInt("ParentId");
        /// <summary>
        /// Read from the label, not from the server. int.Parse throws if the label is empty or not
        /// numeric.
        /// </summary>
        private int? Quantity => IsAddon ? int.Parse(lblQuantityValue.Text) : (int?) null;

        private bool IsEditMode => RecordId > 0;

        private bool IsAddon => ParentId > 0;

        private int PlanId => SubscriptionPrice.PlanId;

        /// <summary>
        /// A past cancellation shows its date. A cancellation set for the end of the period shows
        /// the next billing date as the cancel date. In both cases the next-billing row is hidden.
        /// </summary>
        private void RefreshUi()
        {
            lblCaption.Text = ES.Services.Ecommerce.GetEcSubscriptionCaption(PanelSecurity.SelectedUserId, RecordId);

            if (Subscription.CanceledAt.HasValue)
            {
                lblCanceledValue.Text = string.Format(GetLocalizedString("lblCancelPast.Text"), Subscription.CanceledAt.ToString());
                rowCanceled.Visible = true;
                rowNextBillingAt.Visible = false;
            }
            else if (Subscription.CancelAtEndOfPeriod)
            {
                lblCanceledValue.Text = string.Format(GetLocalizedString("lblCancelFuture.Text"), Subscription.NextBillingAt.ToString());
                rowCanceled.Visible = true;
                rowNextBillingAt.Visible = false;
            }
            else
            {
                rowCanceled.Visible = false;
                rowNextBillingAt.Visible = true;
            }


            rowTotalRevenue.Visible = true;
            rowCurrentBalance.Visible = !IsAddon;
            rowQuantity.Visible = IsAddon;
            rowPaymentProfile.Visible = !IsAddon;

            // The profile becomes optional when credit limits allow the empty Credit Account
            // entry, and it is never required for add-ons, which hide the row.
            valRequiredPaymentProfile.Enabled = !IsAddon && !IsCreditLimitEnabled();


            // A canceled subscription becomes read-only: both save buttons and the profile list
            // are turned off together.
            ddlPaymentProfile.Enabled = 
                buttonPanel.ButtonSaveVisible =
                    buttonPanel.ButtonSaveExitVisible = Subscription == null || Subscription.CanceledAt == null;

            btnChangeQuantity.Visible = ES.Services.Ecommerce.AllowChangeQuantity(Subscription?.UserId ?? 0, Subscription?.Id ?? 0) ;

            // Read once so both links below use the same answer.
            var priceOverrideAllowed = PriceOverrideAllowed;

            linkOverridePrice.Visible = !IsAddon && priceOverrideAllowed;
            linkOverrideUnitPrice.Visible = IsAddon && priceOverrideAllowed;
            
        }
        /// <summary>
        /// The popup offers profile editing only when a real profile, not the empty entry, is
        /// selected.
        /// </summary>
        protected void ddlPaymentProfile_OnSelectedIndexChanged(object sender, EventArgs e)
        {
            RefreshUi();
            paymentProfilePopup.PaymentProfileId = ddlPaymentProfile.SelectedValue;
            paymentProfilePopup.ShowEditProfile(!string.IsNullOrEmpty(ddlPaymentProfile.SelectedValue));
        }

        /// <summary>
        /// Runs on every request. A canceled subscription offers only Reactivate. An active one
        /// offers Cancel unless a cancellation is already shown, plus the balance, refund and
        /// offline-payment actions for main subscriptions only.
        /// </summary>
        private void BindMenu()
        {
            // retrieve menu, bind items
            if (!IsEditMode)
                return;

            if (Subscription.CanceledAt == null)
            {
                RoleAccessType cancelAccess = PeerRoleHelper.GetRoleAccess("Ecommerce", "subscriptions_cancel");
                btnCancelSubscription.Visible = !rowCanceled.Visible && (cancelAccess == RoleAccessType.All || cancelAccess == RoleAccessType.Full);
                
                if (!IsAddon)
                {
                    RoleAccessType adjustAccess = PeerRoleHelper.GetRoleAccess("Ecommerce", "subscriptions_adjust");
                    btnAdjustBalance.Visible = (adjustAccess == RoleAccessType.All || adjustAccess == RoleAccessType.Full);

                    RoleAccessType refundAccess = PeerRoleHelper.GetRoleAccess("Ecommerce", "subscriptions_refund");
                    btnRefund.Visible = (refundAccess == RoleAccessType.All || refundAccess == RoleAccessType.Full);

                    RoleAccessType offlineAccess = PeerRoleHelper.GetRoleAccess("Ecommerce", "subscriptions_offline_payment");
                    btnOfflinePayment.Visible = (offlineAccess == RoleAccessType.All || offlineAccess == RoleAccessType.Full);
                }
            }
            else
            {
                RoleAccessType reactivateAccess = PeerRoleHelper.GetRoleAccess("Ecommerce", "subscriptions_reactivate");
                btnReactivate.Visible = (reactivateAccess == RoleAccessType.All || reactivateAccess == RoleAccessType.Full);
            }
        }
        protected void chkCreateNewPaymentProfile_OnCheckedChanged(object sender, EventArgs e)
        {
            RefreshUi();
        }

        protected void lnkPaymentProfileRefresh_OnClick(object sender, EventArgs e)
        {
            BindPaymentProfiles();
        }

        protected void paymentProfilePopup_OnProfileUpdatedSuccess(object sender, EventArgs e)
        {
            messageBox.ShowSuccessMessage("REQUEST_COMPLETE");
            BindPaymentProfiles();
        }

        protected void paymentProfilePopup_OnProfileUpdatedWithError(object sender, EventArgs e)
        {
            // Shows an error only when the event carries MessageEventArgs. Any other args are
            // ignored silently.
            if (e is TalleRex.Portal.ExchangeServer.UserControls.MessageEventArgs me)
            {
                messageBox.ShowErrorMessage("REQUEST_COMPLETE", me.Exception);
            }

        }

        /// <summary>
        /// Every action handler passes RecordId, and passes ParentId only for add-ons. An empty
        /// string is given otherwise.
        /// </summary>
        protected void btnOfflinePayment_Click(object sender, EventArgs e)
        {
            Response.Redirect(EditUrl("UserID", PanelRequest.UserID.ToString(), "subscriptions_offline_payment", $"RecordId={RecordId}", ParentId == 0 ? "" : $"ParentId={ParentId}"));
        }

        protected void btnAdjustBalance_Click(object sender, EventArgs e)
        {
            Response.Redirect(EditUrl("UserID", PanelRequest.UserID.ToString(), "subscriptions_adjust", $"RecordId={RecordId}", ParentId == 0 ? "" : $"ParentId={ParentId}"));
        }

        protected void btnRefund_Click(object sender, EventArgs e)
        {
            Response.Redirect(EditUrl("UserID", PanelRequest.UserID.ToString(), "subscriptions_refund", $"RecordId={RecordId}", ParentId == 0 ? "" : $"ParentId={ParentId}"));
        }

        protected void btnReactivate_Click(object sender, EventArgs e)
        {
            Response.Redirect(EditUrl("UserID", PanelRequest.UserID.ToString(), "subscriptions_reactivate", $"RecordId={RecordId}", ParentId == 0 ? "" : $"ParentId={ParentId}"));
        }

        protected void btnCancelSubscription_Click(object sender, EventArgs e)
        {
            Response.Redirect(EditUrl("UserID", PanelRequest.UserID.ToString(), "subscriptions_cancel", $"RecordId={RecordId}", ParentId == 0 ? "" : $"ParentId={ParentId}"));
        }

        protected void btnChangeTerm_OnClick(object sender, EventArgs e)
        {
            Response.Redirect(EditUrl("UserID", PanelRequest.UserID.ToString(), "subscriptions_change_term", $"RecordId={RecordId}", ParentId == 0 ? "" : $"ParentId={ParentId}"));
        }

        /// <summary>
        /// Starts a fresh change-quantity cart entry for this plan, using -1 as the package id when
        /// there is no add-on and quantity 1 for main subscriptions. It then opens the cart page
        /// with Context=Qty, which carries no RecordId.
        /// </summary>
        protected void btnChangeQuantity_OnClick(object sender, EventArgs e)
        {
            CartData.Clear(CartDataType.ChangeQty);

            CartData cd = CartData.Get(CartDataType.ChangeQty);

            cd.ParentSubscriptionId = ParentId;
            if (!cd.Addons.ContainsKey(PlanId))
            {
                cd.Addons.Add(PlanId, new CartProductInfo
                {
                    ExistingPackageId = PackageAddonId ?? -1,
                    Qty = Quantity ?? 1,
                    PriceId = Subscription.PriceId,
                    OverridenPrice = ES.Services.Ecommerce.GetOverriddenPrice(Subscription.UserId, Subscription.Id),

                });
            }

            Response.Redirect(EditUrl("UserID", PanelSecurity.SelectedUserId.ToString(), "subscriptions_cart",
                                (ParentId == 0 ? "" : $"ParentId={ParentId}"), $"Context=Qty"));
        }

        protected void btnDoNotCancel_Click(object sender, EventArgs e)
        {
            // Sends CancellationMode=0 to the cancel summary page so the pending cancellation is
            // undone.
            Response.Redirect(EditUrl("UserID", PanelRequest.UserID.ToString(), "subscriptions_cancel_summary", $"RecordId={RecordId}", ParentId == 0 ? "" : $"ParentId={ParentId}", $"CancellationMode={0}"));
        }

        protected void linkOverridePrice_OnClick(object sender, EventArgs e)
        {
            divPriceEditable.Visible = true;
            divPriceReadonly.Visible = false;
        }

        /// <summary>
        /// Text that does not parse becomes null, which removes the override just as Reset does.
        /// Example: entering "abc" clears any stored override.
        /// </summary>
        protected void linkOverridePriceOk_OnClick(object sender, EventArgs e)
        {
            decimal price;
            var overriden = decimal.TryParse(txtOverriddenPrice.Text, out price) ? decimal.Parse(txtOverriddenPrice.Text) : (decimal?) null;
            SaveOverridenPrice(overriden);
        }

        protected void linkOverridePriceReset_OnClick(object sender, EventArgs e)
        {
            SaveOverridenPrice(null);
        }

        /// <summary>
        /// A null price removes the override. On success the editor closes and the recalculated
        /// prices are shown. On failure the editor stays open with the entered text.
        /// </summary>
        private void SaveOverridenPrice(decimal? price)
        {
            try
            {
                ES.Services.Ecommerce.SetOverriddenPriceValue(Subscription.UserId, Subscription.Id, price, ProductPriceValueType.TotalPrice);

                RefreshPrice();

                divPriceEditable.Visible = false;
                divPriceReadonly.Visible = true;

                ShowSuccessMessage("REQUEST_COMPLETE");
            }
            catch (Exception exception)
            {
                ShowErrorMessage("REQUEST_COMPLETE", exception);
            }
        }

        private void SaveOverridenUnitPrice(decimal? price)
        {
            try
            {
                // The unit price is stored as a total. Example: 10.00 at quantity 3 is saved as
                // 30.00. A null price stays null after the multiplication, so Reset removes the
                // override.
                ES.Services.Ecommerce.SetOverriddenPriceValue(Subscription.UserId, Subscription.Id, price * (Quantity ?? 1), ProductPriceValueType.TotalPrice);

                RefreshPrice();

                divUnitPriceEditable.Visible = false;
                divUnitPriceReadonly.Visible = true;

                ShowSuccessMessage("REQUEST_COMPLETE");
            }
            catch (Exception exception)
            {
                ShowErrorMessage("REQUEST_COMPLETE", exception);
            }
        }

        protected void linkOverrideUnitPrice_OnClick(object sender, EventArgs e)
        {
            divUnitPriceEditable.Visible = true;
            divUnitPriceReadonly.Visible = false;
        }

        protected void linkOverrideUnitPriceOk_OnClick(object sender, EventArgs e)
        {
            decimal price;
            var overriden = decimal.TryParse(txtOverriddenUnitPrice.Text, out price) ? decimal.Parse(txtOverriddenUnitPrice.Text) : (decimal?)null;
            SaveOverridenUnitPrice(overriden);
        }

        protected void linkOverrideUnitPriceReset_OnClick(object sender, EventArgs e)
        {
            SaveOverridenUnitPrice(null);
        }

        /// <summary>
        /// Discards the typed value by reloading both override boxes from the stored prices before
        /// the editor is hidden.
        /// </summary>
        protected void linkOverridePriceCancel_OnClick(object sender, EventArgs e)
        {
            RefreshPrice();

            divPriceEditable.Visible = false;
            divPriceReadonly.Visible = true;
        }

        protected void linkOverrideUnitPriceCancel_OnClick(object sender, EventArgs e)
        {
            RefreshPrice();

            divUnitPriceEditable.Visible = false;
            divUnitPriceReadonly.Visible = true;
        }
    }
}

/*
 * Lets a user register a new domain, transfer one in with an auth code, or transfer an
 * already-known domain, with the mode taken from the DialogType request value. Page_Load sends
 * users who are not ecommerce customers to the payment profiles page and binds the form. The Check
 * button makes sure a shopper record exists, runs Validate, then shows the price and, for
 * registration, other suggested names. Adding to the cart, from the form or from a suggestion row,
 * reruns Validate and then AddToCart, which edits the General cart that CartData holds.
 * SearchQuery builds the domain name from the text box plus the selected extension, or reads it
 * from the Domain request value.
 */
using TalleRex.EnterpriseServer;
using TalleRex.EnterpriseServer.Base.DomainRegistrar;
using TalleRex.EnterpriseServer.Base.Ecommerce;
using TalleRex.Portal.Ecommerce.Code;
using TalleRex.Portal.SkinControls;
using TalleRex.Portal.UserControls;
using TalleRex.WebPortal;
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace TalleRex.Portal.DomainRegistrar
{
    public partial class Domains_Add : TalleRexModuleBase
    {
        /// <summary>
        /// Mode of the dialog, parsed by Type; it decides which rows and validators show and
        /// whether the checks treat the domain as a transfer.
        /// </summary>
        protected enum DialogType
        {
            Transfer,

            Register,

            TransferExisting
        }

        #region Event Handlers

        /// <summary>
        /// The title key is built from the mode, e.g. DomainRegistrar_Domains_Add_Transfer. The
        /// cart button is refreshed on every request, not only on first load.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            ((Label)Parent.Parent.FindControl("lblModuleTitle")).Text = DefaultPage.GetLocalizedModuleTitle($"DomainRegistrar_Domains_Add_{Type}");
            if (!IsPostBack)
            {
                if (!ES.Services.Ecommerce.IsEcommerceCustomer(PanelSecurity.SelectedUserId))
                {
                    Response.Redirect(EditUrlStat("Ecommerce", "Ecommerce", "UserID",
                        PanelSecurity.SelectedUserId.ToString(), "payment_profiles", null));
                }
                Bind();
            }
            btnGoToCart.Visible = !CartIsEmpty;
        }

        private void Bind()
        {
            // Extensions for the package, limited to the request's plan unless PlanID is 0, which
            // passes null. Each item shows its name with a leading dot, e.g. .com, so SearchQuery
            // can append the text straight to the typed name.
            ddlTopLevelDomain.DataSource = ES.Services.DomainRegistrar.GetEcProductTopLevelDomains(PackageId,
                    PanelRequest.PlanID == 0 ? (int?)null : PanelRequest.PlanID)
                .Select(o => new { Text = $".{o.Name}", Value = o.Flag })
                .ToArray();
            // Validators are switched off together with their rows, so hidden required fields
            // cannot block Page.IsValid. TransferExisting asks only for the auth code, and
            // Register asks for no auth code.
            rowDomain.Visible = valRequiredDomain.Enabled = valRequiredTopLevelDomain.Enabled = Type != DialogType.TransferExisting;
            rowAuthCode.Visible = valRequiredAuthCode.Enabled = Type == DialogType.Transfer || Type == DialogType.TransferExisting;
            rowExistingDomain.Visible = Type == DialogType.TransferExisting;
            if (Type == DialogType.TransferExisting)
            {
                // The name comes from the request, so it is HTML-encoded before it is displayed.
                lblExistingDomainValue.Text = HttpUtility.HtmlEncode(SearchQuery);
            }
            Page.DataBind();
        }

        #endregion

        #region Properties
        private int PackageId
        {
            get { return PanelSecurity.PackageId; }
        }

        /// <summary>
        /// On first use, creates the package's shopper record with a generated 10-character
        /// password that has at least 3 non-alphanumeric characters. Any service error is shown and
        /// returned as false, so the caller stops.
        /// </summary>
        private bool SaveShopper()
        {
            try
            {
                if (!ES.Services.DomainRegistrar.ShopperExists(PackageId))
                {
                    ES.Services.DomainRegistrar.CreateOrUpdateShopper(PackageId, System.Web.Security.Membership.GeneratePassword(10, 3));
                }
                return true;
            }
            catch (Exception ex)
            {
                ShowErrorMessage("REQUEST_COMPLETE", ex);
                return false;
            }
        }

        protected bool CartIsEmpty
        {
            get
            {
                // Treated as empty when the General cart has a null addon collection or no addons.
                return (CartData.Get(CartDataType.General).Addons?.Count ?? 0) == 0;
            }
        }

        protected DialogType Type
        {
            get
            {
                // Enum.Parse is case-sensitive and throws when DialogType is missing or names no
                // member, so every request to this control needs a valid value.
                return (DialogType)Enum.Parse(typeof(DialogType), Request["DialogType"]);
            }
        }
        #endregion

        #region Validate

        /// <summary>
        /// Runs the checks in order and stops at the first failure, showing its localized message.
        /// The checks are: the domain already exists (skipped for TransferExisting), availability
        /// for the chosen mode, contact data, purchase rules including the auth code, and a
        /// case-insensitive duplicate already in the cart.
        /// </summary>
        private bool Validate(int packageId, string domainName, string authCode, DialogType dialogType)
        {
            if (dialogType != DialogType.TransferExisting && ES.Services.DomainRegistrar.DomainExists(domainName))
            {
                ShowErrorMessage(GetLocalizedString("DomainExists.Text"));
                return false;
            }

            var searchResult = ES.Services.DomainRegistrar.CheckDomain(packageId, domainName, dialogType == DialogType.Transfer || dialogType == DialogType.TransferExisting);
            if (!searchResult.Avail)
            {
                ShowErrorMessage(GetLocalizedString($"DomainIsNotAvailable.{dialogType}.Text"));
                return false;
            }

            try
            {
                ES.Services.DomainRegistrar.ValidateContactByPackageId(packageId, domainName);
            }
            catch (Exception exc)
            {
                ShowErrorMessage(GetLocalizedString("ContactValidationError.Text"), exc);
                return false;
            }
            try
            {
                ES.Services.DomainRegistrar.ValidateDomainPurchase(packageId, domainName, dialogType == DialogType.Transfer || dialogType == DialogType.TransferExisting, authCode);
            }
            catch (Exception exc)
            {
                ShowErrorMessage(GetLocalizedString("PurchaseValidationError.Text"), exc);
                return false;
            }
            if (CartDomains.Any(o => o.Equals(domainName, StringComparison.CurrentCultureIgnoreCase)))
            {
                ShowErrorMessage(GetLocalizedString("DomainAlreadyInCart.Text"));
                return false;
            }
            return true;
        }

        private string[] CartDomains
        {
            get
            {
                // Flattens the domain names across all addon products; a product whose Domains
                // list is null adds nothing.
                return CartData.Get(CartDataType.General).Addons.SelectMany(o => o.Value.Domains?.Select(o1 => o1.Name) ?? new string[] { }).ToArray();
            }
        }

        private string SearchQuery
        {
            get
            {
                if (Type != DialogType.TransferExisting)
                {
                    // E.g. " example " with .com selected gives example.com; if nothing is
                    // selected, nothing is appended.
                    return txtDomain.Text?.Trim() + ddlTopLevelDomain.SelectedItem?.Text;
                }
                else
                {
                    return Request["Domain"];
                }
            }
        }
        #endregion

        /// <summary>
        /// If the package has no subscription, the cart becomes a new hosting order: addons for a
        /// different package are dropped, and the package's plan becomes the single hosting item at
        /// its first price. Otherwise the domain is attached to the existing subscription through
        /// ParentSubscriptionId. Errors surface as exceptions for the calling handler.
        /// </summary>
        private bool AddToCart(int packageId, string domainName, string authCode, DialogType type, bool @private)
        {
            var cart = CartData.Get(CartDataType.General);

            var psubscriptionId = ES.Services.Ecommerce.GetEcSubscriptionIdByPackageId(packageId);
            if (!psubscriptionId.HasValue)
            {
                // new service
                PackageInfo package = ES.Services.Packages.GetPackage(packageId);
                if ((cart.PackageId ?? 0) > 0 && cart.PackageId != packageId)
                {
                    cart.Addons.Clear();
                }
                cart.PackageId = packageId;
                cart.HostingPlan.Clear();
                cart.HostingPlan.Add(package.PlanId, new CartProductInfo { ExistingPackageId = -1, Qty = 1 });
                cart.HostingPlanPriceId = ES.Services.Ecommerce.GetProductPrices(package.PlanId, false).FirstOrDefault()?.PriceId;
            }
            else
            {
                // existing service
                cart.ParentSubscriptionId = psubscriptionId.Value;
            }

            // The extension is matched by the last dot-separated label, e.g. shop.example.co.uk
            // matches a TLD named uk; First throws when nothing matches. A TLD without its own
            // ProductId falls back to a product looked up by its flag.
            PolicyTopLevelDoman tld = ES.Services.DomainRegistrar.GetEcProductTopLevelDomains(packageId, null)
                .First(o => domainName.Split('.').Last() == o.Name);
            int domainProductId = tld.ProductId ?? ES.Services.DomainRegistrar.GetEcProductId(packageId, tld.Flag);
            // There is one cart line per domain product, so a second domain with the same
            // extension raises Qty to 2 and is added to the same Domains list.
            if (!cart.Addons.ContainsKey(domainProductId))
            {
                cart.Addons.Add(domainProductId, new CartProductInfo() { ExistingPackageId = -1, Qty = 1 });
            }
            else
            {
                var cr = cart.Addons[domainProductId];
                cr.Qty += 1;
            }
            cart.Addons[domainProductId].Domains.Add(new EcAddonDomainInfo() { Name = domainName, AuthCode = authCode, IsTransfer = type == DialogType.Transfer || type == DialogType.TransferExisting, IsPrivate = @private });
            ShoppingCartIcon.UpdateIconTitle();
            return true;
        }

        /// <summary>
        /// Goes to the subscription purchase page for that parent when SubscriptionId is given.
        /// Otherwise it goes to ReturnURL if IsLocalReturnUrl accepts it, and else to the package's
        /// add-domain page.
        /// </summary>
        private void GoBack()
        {
            if (!String.IsNullOrEmpty(Request["SubscriptionId"]))
            {
                Response.Redirect(EditUrlStat("Ecommerce", "Ecommerce", "UserID", PanelSecurity.SelectedUserId.ToString(), "subscriptions_buy", $"ParentId={Request["SubscriptionId"]}"));
            }
            else
            {
                var returnUrl = Request["ReturnURL"];
                if (!string.IsNullOrEmpty(returnUrl) && IsLocalReturnUrl(returnUrl))
                {
                    Response.Redirect(returnUrl);
                }
                else
                {
                    Response.Redirect(EditUrl("SpaceID", PackageId.ToString(), "add_domain"));
                }
            }
        }

        /// <summary>
        /// Rejects URLs that start with // or a backslash form, and any URL with control
        /// characters, since browsers may read these as pointing to another host. Accepts any
        /// parsed relative URL, but an absolute one only for http or https on the current request's
        /// host.
        /// </summary>
        private bool IsLocalReturnUrl(string url)
        {
            if (url.StartsWith("//") || url.StartsWith("/\\") || url.StartsWith("\\") || url.Any(char.IsControl))
            {
                return false;
            }
            Uri uri;
            if (!Uri.TryCreate(url, UriKind.RelativeOrAbsolute, out uri))
            {
                return false;
            }
            if (!uri.IsAbsoluteUri)
            {
                return true;
            }
            return (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps)
                && string.Equals(uri.Host, Request.Url.Host, StringComparison.OrdinalIgnoreCase);
        }

        private void GoToCart()
        {
            var parentId = CartData.Get(CartDataType.General).ParentSubscriptionId;
            // The parent subscription, which AddToCart sets for an existing service, is passed as
            // ParentId so the cart opens under it.
            Response.Redirect(EditUrlStat("Ecommerce", "Ecommerce", "UserID", PanelSecurity.SelectedUserId.ToString(), "subscriptions_cart", parentId.HasValue ? new[] { $"ParentId={parentId}" } : new string[] { }));
        }

        /// <summary>
        /// Server validators must pass first. SaveShopper runs before Validate so that a shopper
        /// exists for the service checks. The price line shows only when a price comes back,
        /// formatted as currency. For Register, suggestions are rebound even when validation fails.
        /// </summary>
        protected void btnCheck_OnClick(object sender, EventArgs e)
        {
            if (!Page.IsValid)
            {
                return;
            }
            try
            {
                if (!SaveShopper())
                {
                    return;
                }
                if (Validate(PackageId, SearchQuery, txtAuthCode.Text, Type))
                {
                    divAavailable.Visible = true;
                    DomainPrice price = ES.Services.DomainRegistrar.GetDomainPrice(PackageId, SearchQuery);
                    spanPrice.Visible = price.Price.HasValue;
                    spanPrice.InnerText = string.Format(GetLocalizedString("spanPrice.Text"), price.Price?.ToString("C"));
                    spanDomainName.InnerText = price.Domain;

                    ShowSuccessMessage(GetLocalizedString($"CheckAvailibility.{Type}.Success.Text"));
                }
                else
                {
                    divAavailable.Visible = false;
                }

                if (Type == DialogType.Register)
                {
                    BindSuggestions();
                }
            }
            catch (Exception ex)
            {
                ShowErrorMessage("REQUEST_COMPLETE", ex);
            }
        }

        protected void btnCancel_Click(object sender, EventArgs e)
        {
            GoBack();
        }

        protected void btnGoToCart_Click(object sender, EventArgs e)
        {
            GoToCart();
        }

        /// <summary>
        /// Validate is rerun here, so a domain that is already in the cart is refused. On success
        /// the result panel is hidden.
        /// </summary>
        protected void btnAddToCart_Click(object sender, EventArgs e)
        {
            try
            {
                if (Validate(PackageId, SearchQuery, txtAuthCode.Text, Type))
                {
                    if (AddToCart(PackageId, SearchQuery, txtAuthCode.Text, Type, chkPrivate.Checked))
                    {
                        ShowSuccessMessage("REQUEST_COMPLETE");
                        btnGoToCart.Visible = true;
                        divAavailable.Visible = false;
                    }
                }
            }
            catch (Exception ex)
            {
                ShowErrorMessage("REQUEST_COMPLETE", ex);
            }
        }

        /// <summary>
        /// Requests suggestions with a count of 25, then drops the searched name itself and any
        /// name already in the cart, both compared case-insensitively. The panel hides when nothing
        /// is left.
        /// </summary>
        private void BindSuggestions()
        {
            var suggestions = ES.Services.DomainRegistrar
                .Suggest(PackageId, SearchQuery, 25)
                .Where(o => !o.Domain.Equals(SearchQuery, StringComparison.CurrentCultureIgnoreCase) && !CartDomains.Any(o1 => o1.Equals(o.Domain, StringComparison.CurrentCultureIgnoreCase))).ToArray();
            repeaterSuggestions.DataSource = suggestions;
            repeaterSuggestions.DataBind();
            divSuggestions.Visible = suggestions?.Length != 0;
        }

        protected void repeaterSuggestions_OnItemCommand(object source, RepeaterCommandEventArgs e)
        {
            try
            {
                // The command argument holds the suggested domain name, and suggestions are always
                // handled as registrations without an auth code.
                if (e.CommandName == "AddToCart" && Validate(PackageId, e.CommandArgument.ToString(), null, DialogType.Register))
                {
                    // Only the item's direct child controls are searched, and First throws if
                    // chkSuggestionPrivate is not among them.
                    var chkSuggestionPrivate = (CheckBox)(e.Item.Controls.Cast<System.Web.UI.Control>().First(o => o.ID == "chkSuggestionPrivate"));
                    if (AddToCart(PackageId, e.CommandArgument.ToString(), null, DialogType.Register, chkSuggestionPrivate.Checked))
                    {
                        // Rebinding removes the domain just added, because BindSuggestions filters
                        // out names that are in the cart.
                        BindSuggestions();
                        ShowSuccessMessage("REQUEST_COMPLETE");
                        btnGoToCart.Visible = true;
                    }
                }
            }
            catch (Exception ex)
            {
                ShowErrorMessage("REQUEST_COMPLETE", ex);
            }
        }
    }
}

/*
 * Runs a purchase page where a customer first picks a hosting plan and then add-on products,
 * keeping every choice in the general cart data. On first load, an optional ParentId query value
 * ties the cart to an existing subscription and its space. BindDdlUserSpaces and then BindPage
 * decide whether the hosting plan grid or the add-on catalogue is shown. Add-ons are grouped by
 * category and split into rows of four cards. Category and subcategory tabs filter them, and the
 * current tab names travel in two hidden fields that two buttons post back. Several fields cache
 * service lookups for the life of the control instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using TalleRex.EnterpriseServer;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using TalleRex.EnterpriseServer.Base.Ecommerce;
using TalleRex.Portal.Ecommerce.UserControls;
using TalleRex.Extensions;
using TalleRex.Portal.Ecommerce.Code;
using TalleRex.WebPortal;
using TalleRex.WebPortal.Models;
using Product = TalleRex.EnterpriseServer.Base.Ecommerce.Product;

namespace TalleRex.Portal.Ecommerce
{
    public partial class Subscriptions_Buy : TalleRexModuleBase
    {
        /// <summary>
        /// CSS classes for card panels. A card takes the entry at the last decimal digit of its
        /// position within its group, so indexes run 0 to 9 and repeat every ten cards; for
        /// example, position 13 takes index 3, "panel-darken".
        /// </summary>
        private readonly string[] _colors = {
            "panel-success", // Green
            "panel-teal", // Teal
            "panel-primary", // Blue
            "panel-darken", // Black
            "panel-greenLight", // LightGreen
            "panel-orange", // Orange
            "panel-purple", // Purple
            "panel-greenLight", // LightGreen
            "panel-blue", // Intencive Blue
            "panel-redLight", // Red
            "panel-pink" // Pink
        };

        private Subscription _parentSubscription;
        private Product _parentHostingPlan;
        private string _defaultHostingPlan;
        /// <summary>
        /// The join of the selected user's spaces with that user's subscriptions. Both service
        /// calls run once, when the join is first built, but the in-memory join is re-run each time
        /// the cached enumerable is enumerated.
        /// </summary>
        private IEnumerable<PackageInfo> _selectedUserSpacesConnectedWithSubscriptions;
        protected DropDownList ddlUserSpaces;
        protected ShoppingCartIcon ShoppingCartIcon;
        protected HtmlGenericControl divHostingPlans;
        protected Repeater rep1HostingPlan;
        protected HtmlGenericControl divAddons;
        protected Repeater rpOptionsCategoryNames;
        protected UpdatePanel updCategoryNames;
        protected Repeater rpCategoryTabsNames;
        protected Repeater rpSubcategoryTabsNames;
        protected UpdatePanel updAddons;
        protected HiddenField hdnAddonsCurrentCategory;
        protected HiddenField hdnAddonsCurrentSubcategory;
        protected Button btnSelectCategory;
        protected Button btnSelectSubcategory;
        protected Repeater rpAddonCards;

        /// <summary>
        /// Each read calls CartData.Get for the general cart type; the control holds no copy of its
        /// own, so every read and write goes through what Get returns.
        /// </summary>
        private CartData CartData
        {
            get
            {
                return CartData.Get(CartDataType.General);
            }
        }

        private string CurrentUrl => Request.RawUrl;

        /// <summary>
        /// Fetched on the first read and reused afterwards. With no ParentSubscriptionId,
        /// GetValueOrDefault asks for subscription id 0.
        /// </summary>
        private Subscription ParentSubscription
        {
            get
            {
                return _parentSubscription ?? (_parentSubscription =
                           ES.Services.Ecommerce.GetEcSubscription(PanelSecurity.SelectedUserId,
                               CartData.ParentSubscriptionId.GetValueOrDefault()));
            }
        }

        /// <summary>
        /// With a parent subscription, the subscription's PriceId is resolved to a price, and that
        /// price's PlanId to the product. Without one, the first hosting plan key in the cart is
        /// used, or null when the cart holds none. A null result is not cached, so a plan added to
        /// the cart later in the same request is picked up on the next read.
        /// </summary>
        private Product ParentHostingPlan
        {
            get
            {
                return _parentHostingPlan ?? (_parentHostingPlan = CartData.ParentSubscriptionId.HasValue
                                                                       ? ES.Services.Ecommerce.GetEcProduct(ES.Services
                                                                           .Ecommerce
                                                                                                                .GetProductPrice(
                                                                                                                ParentSubscription
                                                                                                                    .PriceId)
                                                                                                                .PlanId)
                                                                       : CartData.HostingPlan.Count == 0
                                                                           ? null
                                                                           : ES.Services.Ecommerce.GetEcProduct(CartData
                                                                               .HostingPlan.Keys.First()));
            }
        }

        /// <summary>
        /// The parent subscription's space wins over the space stored in the cart whenever a parent
        /// subscription id is set.
        /// </summary>
        private int? PackageId => CartData.ParentSubscriptionId.HasValue ? ParentSubscription.PackageId : CartData.PackageId;


        /// <summary>
        /// True for an administrator acting as the effective user, or when the logged-in user owns
        /// the selected user; a missing user makes its side of the test false.
        /// </summary>
        protected bool AllowAttachSpace => (PanelSecurity.EffectiveUser?.Role == UserRole.Administrator) || (PanelSecurity.SelectedUser?.OwnerId == PanelSecurity.LoggedUserId);

        /// <summary>
        /// Setting a positive id stores it as both the selected space and the cart's PackageId.
        /// Zero or a negative id, such as the -1 "Create New Subscription" option, keeps the
        /// selected id but clears PackageId. Null clears both.
        /// </summary>
        private int? SelectedSubscriptionSpaceId
        {
            get
            {
                return CartData.SelectedSubscriptionSpaceId;
            }

            set
            {
                if (value.HasValue)
                {
                    CartData.SelectedSubscriptionSpaceId = value;
                    CartData.PackageId = value.Value > 0 ? value : new int?();
                }
                else
                {
                    CartData.SelectedSubscriptionSpaceId = null;
                    CartData.PackageId = null;
                }
            }
        }


        /// <summary>
        /// Binding happens only on the first request; postbacks rebind through the event handlers.
        /// The cart icon title is refreshed on every request.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                ValidatePageLoading();

                if ((Request["ParentId"]) != null)
                {
                    // A ParentId that is not an integer makes int.Parse throw.
                    CartData.ParentSubscriptionId = int.Parse(Request["ParentId"]);
                    var existingSubscription = ES.Services.Ecommerce.GetEcSubscription(PanelRequest.UserID, CartData.ParentSubscriptionId.Value);
                    // The existing subscription's space becomes the selected space, which also
                    // sets PackageId when that space id is positive.
                    SelectedSubscriptionSpaceId = existingSubscription.PackageId;
                }

                BindDdlUserSpaces();
                BindPage();
            }

            ShoppingCartIcon.UpdateIconTitle();
        }

        /// <summary>
        /// Read from the user's ecommerce policy settings; only a non-null value is cached.
        /// </summary>
        private string DefaultHostingPlan => _defaultHostingPlan ?? (_defaultHostingPlan = ES.Services.Users.GetUserSettings(PanelRequest.UserID, "SettingsEcommercePolicy")["DefaultHostingPlan"]);

        /// <summary>
        /// Decides between the plan grid and the add-on view. For example, a user with no
        /// subscribed spaces, an empty cart and no default plan gets only the plan grid. With a
        /// default plan of 12 and an empty cart, plan 12 is added, which binds both views, and then
        /// BindAddonsInit runs again.
        /// </summary>
        private void BindPage()
        {
            // ToArray forces the join to run so that its rows can be counted.
            int selectedUserSpacesCount = GetSelectedUserSpacesConnectedWithSubscriptions().ToArray().Count();

            if (selectedUserSpacesCount == 0 || CartData.IsNewSubscriptionMode)
            {
                if (!CartData.HostingPlan.Any() && DefaultHostingPlan.IsNullOrEmpty())
                {
                    BindHostingPlans();

                    divAddons.Visible = false;

                    return;
                }
            }

            if (!DefaultHostingPlan.IsNullOrEmpty() && !CartData.HostingPlan.Any())
                AddHostingPlanToCart(int.Parse(DefaultHostingPlan));

            if (selectedUserSpacesCount > 0)
            {
                // An existing space that is neither tied to a subscription nor in new-subscription
                // mode gets linked to the subscription that owns the selected space. That lookup
                // may return no id.
                if (!CartData.ParentSubscriptionId.HasValue && !CartData.IsNewSubscriptionMode)
                {
                    if (SelectedSubscriptionSpaceId.HasValue)
                    {
                        CartData.ParentSubscriptionId =
                            ES.Services.Ecommerce.GetEcSubscriptionIdByPackageId(SelectedSubscriptionSpaceId.Value);
                    }
                }

                BindAddonsInit();
                return;
            }

            // Reached with no subscribed spaces but with a hosting plan in the cart or a default
            // plan configured.
            BindAddonsInit();
        }

        private void ValidatePageLoading()
        {
        }

        private IEnumerable<PackageInfo> GetSelectedUserSpaces() => ES.Services.Packages.GetMyPackages(PanelSecurity.SelectedUserId);

        /// <summary>
        /// True as soon as one of the selected user's spaces has a subscription.
        /// </summary>
        protected bool HasSelectedUserMultipleSpaces() => GetSelectedUserSpacesConnectedWithSubscriptions().Count() > 0;

        protected bool EnableMoreThanOneSubscription()
        {
            // False without a PackageId; otherwise the Ec.EnableMoreThanOneSubscriptions quota is
            // checked against the space's cached package context.
            return PackageId.HasValue && Utils.CheckQouta("Ec.EnableMoreThanOneSubscriptions", PackagesHelper.GetCachedPackageContext(PackageId.Value));
        }

        private IEnumerable<PackageInfo> GetSelectedUserSpacesConnectedWithSubscriptions()
        {
            if (_selectedUserSpacesConnectedWithSubscriptions == null)
            {
                var userSpaces = GetSelectedUserSpaces();
                // An inner join on PackageId. A space with two subscriptions appears twice, and a
                // space with none is dropped. Subscriptions whose PackageId is null match no
                // space, because the space key is cast to int? only to make the key types agree.
                _selectedUserSpacesConnectedWithSubscriptions = userSpaces.Join(
                    ES.Services.Ecommerce.GetEcSubscriptionsByUserId(PanelSecurity.SelectedUserId),
                    space => (int?)space.PackageId,
                    subscr => subscr.PackageId,
                    (space, subscr) => space
                    );
            }

            return _selectedUserSpacesConnectedWithSubscriptions;
        }

        /// <summary>
        /// Groups the customer's products by category; products with no category form one group
        /// with an empty name. Each group becomes rows of four, so 6 products at positions 0 to 5
        /// fill row 0 (positions 0 to 3) and row 1 (positions 4 and 5). Every product costs a price
        /// lookup, and every categorized group costs a category lookup.
        /// </summary>
        private void BindHostingPlans()
        {
            // Plans can be bought only when no hosting plan is resolved yet or the cart is in
            // new-subscription mode.
            var plans = ES.Services.Ecommerce.GetCustomerProducts(PanelSecurity.SelectedUserId, false)
                .GroupBy(o => o.CategoryId)
                .Select(pg => new
                {
                    Name = pg.Key.HasValue ? ES.Services.Ecommerce.GetEcProductCategory(pg.Key.Value).Name : string.Empty,
                    ProductsCount = pg.Count(),
                    Items = pg.Zip(Enumerable.Range(0, pg.Count()),
                                   (s, r) => new
                                   {
                                       Group = r / 4,
                                       Item = new
                                       {
                                           PlanId = s.PlanId,
                                           Name = s.Name,
                                           Description = s.ProductInfo,
                                           Price = GetPriceLabel(ES.Services.Ecommerce.GetProductPrices(s.PlanId, false)),
                                           Color = _colors[int.Parse(r.ToString().Last().ToString())],
                                           Popular = s.Popular == true,
                                           Enabled = ParentHostingPlan == null || CartData.IsNewSubscriptionMode,
                                           IsInCart = CartData.HostingPlan.ContainsKey(s.PlanId)
                                       }
                                   }
                        ).GroupBy(i => i.Group,
                        (g) => g.Item
                        ).ToList()
                });

            // The items are anonymous types, so the nested repeaters reach Items by reflection in
            // rep1HostingPlan_OnItemDataBound.
            rep1HostingPlan.DataSource = plans;
            rep1HostingPlan.DataBind();
        }

        /// <summary>
        /// Builds one h1 heading per price, for example "$9.99" with a "/Monthly" subscript for a
        /// price named Monthly. An empty array fails the Any test and joins to an empty string.
        /// </summary>
        private string GetPriceLabel(ProductPrice[] prices)
        {
            // FREE if every price is zero and never expires
            if (prices.Any() && prices.All(o => o.Price.GetValueOrDefault() == 0 && o.PricingScheme == PricingScheme.Forever))
            {
                return "<h1>" + GetLocalizedString("lblFree.Text") + "</h1>";
            }

            return string.Join("", prices.Select(o => "<h1>" + FormatMoney(o.Price) + "<span class='subscript'>/" + o.Name + "</span></h1>"));
        }

        /// <summary>
        /// A null amount prints as $0.00. "F" uses the current culture's number format, so in en-US
        /// an amount of 5 becomes "$5.00".
        /// </summary>
        private static string FormatMoney(decimal? amount) => "$" + amount.GetValueOrDefault().ToString("F");

        /// <summary>
        /// With no resolved plan, the plan grid is shown instead. Otherwise the tab list starts
        /// with an "All" tab holding every product group. One tab follows for each top-level
        /// category that has products directly or in any subcategory. Tabs are matched to product
        /// groups by cleaned name, and a category whose products sit only in subcategories gets an
        /// empty placeholder with a count of 0.
        /// </summary>
        private void BindAddonsInit()
        {
            if (ParentHostingPlan == null)
            {
                divHostingPlans.Visible = true;
                divAddons.Visible = false;

                return;
            }

            var addons = GetAddons();
            var categories = GetProductCategories();
            var categoriesWithProducts = ExtractCategoriesWithProducts(null, categories, addons);
            var prodsByCats = GetProductsByCategories(addons);

            // Get all addons
            var items = prodsByCats.SelectMany(cat => cat.Items).ToArray();
            // The total includes the uncategorized group, whose products appear under "All" even
            // though it has no tab of its own.
            var productsCount = prodsByCats.Sum(cat => cat.ProductsCount);

            AddonProductCategory allAddons =
                new AddonProductCategory()
                {
                    CategoryName = "All",
                    ProductsCount = productsCount,
                    Items = items.ToList()
                };


            // The cards are rows of four within each category, so a row never mixes categories.
            rpAddonCards.DataSource = (allAddons).Items;
            rpAddonCards.DataBind();

            var fullAddonsList = categoriesWithProducts
                .GroupJoin(prodsByCats, cat => cat.Name, prodsByCat => prodsByCat.CategoryName,
                    (cat, category) => new
                    {
                        cat,
                        category
                    }).SelectMany(a => a.category.DefaultIfEmpty(new AddonProductCategory()
                    {
                        CategoryName = a.cat.Name,
                        ProductsCount = 0,
                        Items = new List<IGrouping<int, AddonProduct>>()
                    }), (a, c) => c).ToList();

            // Inserting "All" first makes it the first tab in both the tab repeater and the
            // options repeater.
            fullAddonsList.Insert(0, allAddons);

            rpCategoryTabsNames.DataSource = fullAddonsList;
            rpCategoryTabsNames.DataBind();
            rpOptionsCategoryNames.DataSource = fullAddonsList;
            rpOptionsCategoryNames.DataBind();

            // This state shows the top-level tabs and hides the subcategory tabs;
            // BindAddonsOfCategoryAndSubcategories swaps the two.
            divHostingPlans.Visible = false;
            rpSubcategoryTabsNames.Visible = false;
            rpCategoryTabsNames.Visible = true;
            divAddons.Visible = true;
        }

        private Product[] GetAddons()
        {
            // Without a plan, the customer product list is requested with its flag set to true.
            // With a plan, that plan's add-ons are requested. The second argument is the result of
            // the DomainRegistrar.AllowRegister quota check, which is false when there is no
            // PackageId.
            return ParentHostingPlan == null
                ? ES.Services.Ecommerce.GetCustomerProducts(PanelSecurity.SelectedUserId, true)
                : ES.Services.Ecommerce.GetAddonProducts(ParentHostingPlan.PlanId,
                    PackageId.HasValue &&
                    Utils.CheckQouta("DomainRegistrar.AllowRegister", PackagesHelper.GetCachedPackageContext(
                        PackageId.Value)));
        }

        /// <summary>
        /// Shows the direct subcategories of the named category that hold products anywhere below
        /// them, led by an "All" tab whose cards are those subcategories' products. The "All" count
        /// still sums every product group, not only those subcategories.
        /// </summary>
        private void BindAddonsOfCategoryAndSubcategories(string categoryName)
        {
            var addons = GetAddons();
            var categories = GetProductCategories();

            // If the product category does not exist - reload the page and show all products
            var parentCategory = categories.SingleOrDefault(c => c.Name == categoryName);
            if (parentCategory == null)
                return;

            var prodsByCats = GetProductsByCategories(addons);
            var subcatsWithProducts = ExtractCategoriesWithProducts(parentCategory.Id, categories, addons);

            var fullAddonsList = subcatsWithProducts
                .GroupJoin(prodsByCats, cat => cat.Name, prodsByCat => prodsByCat.CategoryName,
                    (cat, category) => new
                    {
                        cat,
                        category
                    }).SelectMany(a => a.category.DefaultIfEmpty(new AddonProductCategory()
                    {
                        CategoryName = a.cat.Name,
                        ProductsCount = 0,
                        Items = new List<IGrouping<int, AddonProduct>>()
                    }), (a, c) => c).ToList();

            // Get all addons
            var items = fullAddonsList.SelectMany(cat => cat.Items).ToArray();
            var productsCount = prodsByCats.Sum(cat => cat.ProductsCount);

            AddonProductCategory allAddons =
                new AddonProductCategory()
                {
                    CategoryName = "All",
                    ProductsCount = productsCount,
                    Items = items.ToList()
                };

            fullAddonsList.Insert(0, allAddons);


            // The cards first show the products filed directly under the chosen category. When
            // there are none, they show the subcategory products instead and mark "All" as the
            // current subcategory.
            var addonsToBind = prodsByCats.SingleOrDefault(x => x.CategoryName == parentCategory.Name).Items?.ToArray()
                               ?? new IGrouping<int, AddonProduct>[0];

            // These hidden fields carry the current tab names to the later category and
            // subcategory button postbacks.
            hdnAddonsCurrentSubcategory.Value = string.Empty;
            hdnAddonsCurrentCategory.Value = parentCategory.Name;

            if (!addonsToBind.Any())
            {
                addonsToBind = items.ToArray();
                hdnAddonsCurrentSubcategory.Value = "All";
            }

            rpAddonCards.DataSource = addonsToBind;
            rpAddonCards.DataBind();
            rpSubcategoryTabsNames.DataSource = fullAddonsList;
            rpSubcategoryTabsNames.DataBind();

            // Swaps the tab strips, so subcategory tabs replace the top-level ones until
            // BindAddonsInit runs again.
            rpSubcategoryTabsNames.Visible = true;
            rpCategoryTabsNames.Visible = false;
        }

        private void BindAddonsOfSubcategoryExactly(string subcategoryName)
        {
            var addons = GetAddons();
            var prodsByCats = GetProductsByCategories(addons);

            // For "All", the cards cover the parent category's own products plus those of its
            // direct subcategories that have products. The parent category is found again by the
            // name saved in the hidden field, and nothing is rebound if it is gone.
            if (subcategoryName == "All")
            {
                var categories = GetProductCategories();
                var parentCategory = categories.SingleOrDefault(c => c.Name == hdnAddonsCurrentCategory.Value);

                if (parentCategory == null)
                    return;

                var subcatsWithProducts = ExtractCategoriesWithProducts(parentCategory.Id, categories, addons).ToList();
                subcatsWithProducts.Add(parentCategory);
                var items = subcatsWithProducts
                    .GroupJoin(prodsByCats, cat => cat.Name, prodsByCat => prodsByCat.CategoryName,
                        (cat, category) => new
                        {
                            cat,
                            category
                        }).SelectMany(a => a.category.DefaultIfEmpty(new AddonProductCategory()
                        {
                            CategoryName = a.cat.Name,
                            ProductsCount = 0,
                            Items = new List<IGrouping<int, AddonProduct>>()
                        }), (a, c) => c).ToList().SelectMany(cat => cat.Items).ToArray();

                rpAddonCards.DataSource = items;
            }
            else
            {
                // A subcategory with no product group of its own shows no cards.
                rpAddonCards.DataSource = prodsByCats.SingleOrDefault(x => x.CategoryName == subcategoryName).Items;
            }
            rpAddonCards.DataBind();
            // Records the shown subcategory so that the next postback knows the current tab.
            hdnAddonsCurrentSubcategory.Value = subcategoryName;
        }

        /// <summary>
        /// Names are cleaned in place with the same rule GetProductsByCategories applies to group
        /// names, which lets the name-based joins match categories to their product groups.
        /// </summary>
        private static ProductCategory[] GetProductCategories()
        {
            ProductCategory[] categories = ES.Services.Ecommerce.GetEcProductCategories(PanelSecurity.EffectiveUserId);
            categories.ForEach(cat => cat.Name = CleanCategoryName(cat.Name));
            return categories;
        }

        private static string CleanCategoryName(string name)
        {
            // Strip HTML tags and &nbsp; from the category name, trim it and remove runs of whitespace.
            string transformatedString = Regex.Replace(name, @"<[^>]+>|&nbsp;", "").Trim();
            // For example, "<b>Web&nbsp;  Hosting</b>" loses its tags and entity and becomes "Web
            // Hosting". This step then deletes the two-space run entirely, giving "WebHosting";
            // single spaces stay.
            return Regex.Replace(transformatedString, @"\s{2,}", "");
        }

        /// <summary>
        /// Fetches each product's prices and keeps only enabled prices that belong to the resolved
        /// plan (all enabled prices when there is no plan). Products left with no price are
        /// dropped. The rest are grouped by category into rows of four. GroupBy buffers the
        /// projected items, so the price service is called once per product, while the deferred
        /// price filter re-runs at each Any and ToArray. A product already among the cart add-ons
        /// is shown as in the cart and not enabled.
        /// </summary>
        private List<AddonProductCategory> GetProductsByCategories(Product[] products)
        {
            return products
                .Select(o => new
                {
                    o.CategoryId,
                    o.PlanId,
                    o.Name,
                    o.Description,
                    Prices = ES.Services.Ecommerce.GetProductPrices(o.PlanId, false)
                        .Where(
                            o1 =>
                                (ParentHostingPlan == null ||
                                     o1.ParentPlanId == ParentHostingPlan.PlanId) &&
                                    !o1.Disabled),
                    o.ProductInfo,
                    Popular = o.Popular == true,
                    o.ImageId
                })
                .Where(o => o.Prices.Any()).GroupBy(o => o.CategoryId)
                .Select(o => new AddonProductCategory
                {
                    CategoryName = o.Key.HasValue
                            ? CleanCategoryName(ES.Services.Ecommerce.GetEcProductCategory(o.Key.Value).Name)
                            : string.Empty,
                    ProductsCount = o.Count(),
                    Items = o.Zip(Enumerable.Range(0, o.Count()), (s, r) =>
                            new
                            {
                                Group = r / 4,
                                Item = new AddonProduct
                                {
                                    PlanId = s.PlanId,
                                    Name = s.Name,
                                    Description = s.Description,
                                    ProductInfo = s.ProductInfo,
                                    Popular = s.Popular,
                                    ImageId = s.ImageId,
                                    DefaultImageUrl = "~/App_Themes/" + Page.Theme + "/images/defaultproduct64.png",
                                    Prices = s.Prices.ToArray(),
                                    Price = GetPriceLabel(s.Prices.ToArray()),
                                    Color =
                                        _colors[int.Parse(r.ToString().Last().ToString())],
                                    Enabled = !CartData.Addons.ContainsKey(s.PlanId),
                                    IsInCart = CartData.Addons.ContainsKey(s.PlanId)
                                }
                            }
                        ).GroupBy(i => i.Group,
                            (g) => g.Item
                        ).ToList()
                }).ToList();
        }

        /// <summary>
        /// Returns the direct children of parentCategoryId (top-level categories when it is null)
        /// that hold a product themselves or in any descendant. For example, with A above B above C
        /// and a product only in C, a null parent yields A and parent A yields B. The recursion
        /// re-walks a subtree for each category it checks.
        /// </summary>
        private ProductCategory[] ExtractCategoriesWithProducts(int? parentCategoryId, ProductCategory[] categories, Product[] products)
        {
            HashSet<ProductCategory> result = new HashSet<ProductCategory>();
            foreach (var category in categories.Where(c => c.ParentId == parentCategoryId))
            {
                if (products.Any(p => p.CategoryId == category.Id))
                {
                    result.Add(category);
                }
                else if (ExtractCategoriesWithProducts(category.Id, categories, products).Any())
                {
                    result.Add(category);
                }
            }

            return result.ToArray();
        }

        protected void rp3_Addons_OnItemCommand(object source, RepeaterCommandEventArgs e)
        {
            if (e.CommandName == "Purchase")
            {
                int planId = int.Parse(e.CommandArgument.ToString());

                // Domain products are not put in the cart; the customer is sent to the domain
                // registration dialog of the space, with the plan id and the parent subscription
                // id, which is empty when there is none.
                if (ES.Services.Ecommerce.IsDomainProduct(planId))
                {
                    string target = PortalControlBase.EditUrlStat("SpaceDomains", "Domains", "SpaceID", (CartData.ParentSubscriptionId.HasValue ? ParentSubscription.PackageId : CartData.PackageId).ToString(), "register_domain", "DialogType=Register", "PlanId=" + planId.ToString(), "SubscriptionId=" + CartData.ParentSubscriptionId.ToString());
                    Response.Redirect(target);
                    return;
                }

                // An empty term selection leaves PriceId null, and a repeated purchase of the same
                // plan is ignored.
                var ddlTerm = (DropDownList)e.Item.FindControl("ddlTerm");

                if (!CartData.Addons.ContainsKey(planId))
                    CartData.Addons.Add(planId, new CartProductInfo()
                    {
                        ExistingPackageId = -1,
                        PriceId = string.IsNullOrEmpty(ddlTerm.SelectedValue) ? new int?() : int.Parse(ddlTerm.SelectedValue),
                        Qty = 1
                    }
                );


                // Rebinding returns the catalogue to the "All" view. The space list is locked once
                // any add-on is in the cart, so the space cannot change under it.
                BindAddonsInit();
                ShoppingCartIcon.UpdateIconTitle();
                ddlUserSpaces.Enabled = CartData.Addons.Count < 1;
            }

        }

        protected void OnQuantityTextChanged(object sender, EventArgs e)
        {
            var tb = (TextBox)sender;
            // The plan id comes from the hidden field in the same repeater item; the indexer below
            // throws when that plan is not in the cart's add-ons.
            int planId = int.Parse(((HiddenField)tb.NamingContainer.FindControl("hdnPlanId")).Value);

            int qty;
            // Text that is not an integer, including empty text, becomes a quantity of 1.
            if (!int.TryParse(tb.Text.Trim(), out qty))
                qty = 1;

            CartData.Addons[planId].Qty = qty;
        }

        protected void btnCancel_Click(object sender, EventArgs e)
        {
            // The parent id is captured before Clear, which is what decides where the user is sent
            // back: to the subscription list, or to that subscription's add-on page.
            int? parentSubscriptionId = CartData.ParentSubscriptionId;
            CartData.Clear(CartDataType.General);

            if (!parentSubscriptionId.HasValue)
            {
                Response.Redirect(EditUrl("UserID", PanelSecurity.SelectedUserId.ToString(), "subscriptions"));
            }
            else
            {
                Response.Redirect(EditUrl("UserID", PanelSecurity.SelectedUserId.ToString(), "subscriptions_addons", "RecordId=" + parentSubscriptionId.ToString()));
            }
        }

        protected void rep1HostingPlan_OnItemDataBound(object sender, RepeaterItemEventArgs args)
        {
            if (args.Item.ItemType == ListItemType.Item || args.Item.ItemType == ListItemType.AlternatingItem)
            {
                var rep2HostingPlan = (Repeater)args.Item.FindControl("rep2HostingPlan");
                // Each data item is an anonymous type, so Items, the list of rows of four, is read
                // by reflection.
                rep2HostingPlan.DataSource = args.Item.DataItem.GetType().GetProperty("Items").GetValue(args.Item.DataItem);
                rep2HostingPlan.DataBind();
            }
        }

        protected void rep2HostingPlan_OnItemDataBound(object sender, RepeaterItemEventArgs args)
        {
            if (args.Item.ItemType == ListItemType.Item || args.Item.ItemType == ListItemType.AlternatingItem)
            {
                Repeater rep3HostingPlan = (Repeater)args.Item.FindControl("rep3HostingPlan");
                // Each row is a grouping of up to four plans, bound directly as the card
                // repeater's source.
                rep3HostingPlan.DataSource = args.Item.DataItem;
                rep3HostingPlan.DataBind();
            }
        }

        protected void rep3HostingPlan_OnItemCommand(object source, RepeaterCommandEventArgs e)
        {
            if (e.CommandName == "Purchase")
            {
                int planId = int.Parse(e.CommandArgument.ToString());

                AddHostingPlanToCart(planId);
            }
        }

        /// <summary>
        /// Adding a plan that is already in the cart is ignored. The plan grid is rebound so that
        /// the flags for plans already in the cart and for plans that can still be bought are
        /// current. BindAddonsInit then switches to the add-on view, because a null
        /// ParentHostingPlan is never cached and now resolves to the cart's plan.
        /// </summary>
        private void AddHostingPlanToCart(int planId)
        {
            if (!CartData.HostingPlan.ContainsKey(planId))
            {
                CartData.HostingPlan.Add(planId, new CartProductInfo()
                {
                    ExistingPackageId = -1,
                    Qty = 1
                });
            }

            BindHostingPlans();
            BindAddonsInit();
            ShoppingCartIcon.UpdateIconTitle();
        }

        protected void rpAddonCards_OnItemDataBound(object sender, RepeaterItemEventArgs args)
        {
            if (args.Item.ItemType == ListItemType.Item || args.Item.ItemType == ListItemType.AlternatingItem)
            {
                var rp3 = (Repeater)args.Item.FindControl("rp3");
                // Each data item is one row of up to four add-on products.
                rp3.DataSource = args.Item.DataItem;
                rp3.DataBind();
            }
        }

        protected void btnSelectCategory_OnClick(object sender, EventArgs e)
        {
            // "All" rebuilds the full top-level view; any other name narrows the view to that
            // category.
            string currentCategory = hdnAddonsCurrentCategory.Value.Trim();

            if (currentCategory == "All")
            {
                BindAddonsInit();
            }
            else
            {
                BindAddonsOfCategoryAndSubcategories(currentCategory);
            }
        }

        protected void btnSelectSubcategory_OnClick(object sender, EventArgs e)
        {
            string currentSubcategory = hdnAddonsCurrentSubcategory.Value.Trim();
            BindAddonsOfSubcategoryExactly(currentSubcategory);
        }

        /// <summary>
        /// Lists the subscribed spaces and appends the -1 option. It selects -1 in new-subscription
        /// mode, otherwise the saved space, otherwise the first listed space. The Count test is
        /// above 1 because the -1 option always counts, so for example two spaces give three items
        /// and the first space is picked. Picking a space sets PackageId before the quota check
        /// below reads it.
        /// </summary>
        protected void BindDdlUserSpaces()
        {
            IEnumerable<PackageInfo> items = GetSelectedUserSpacesConnectedWithSubscriptions();
            ddlUserSpaces.DataSource = items;
            ddlUserSpaces.DataBind();
            ddlUserSpaces.Items.Add(new ListItem("Create New Subscription...", "-1"));

            if (CartData.IsNewSubscriptionMode)
            {
                ddlUserSpaces.SelectedValue = "-1";
            }
            else
            {
                if (SelectedSubscriptionSpaceId.HasValue)
                {
                    ddlUserSpaces.SelectedValue = SelectedSubscriptionSpaceId.Value.ToString();
                }
                else
                {
                    if (ddlUserSpaces.Items.Count > 1)
                        SelectedSubscriptionSpaceId = int.Parse(ddlUserSpaces.Items[0].Value);
                }
            }

            // A second subscription is offered only where the selected space's quota allows it.
            if (!CartData.IsNewSubscriptionMode && !EnableMoreThanOneSubscription())
                ddlUserSpaces.Items.Remove(ddlUserSpaces.Items.FindByValue("-1"));
        }

        protected void ddlUserSpaces_OnSelectedIndexChanged(object sender, EventArgs e)
        {
            // "-1" converts to -1, which the setter keeps as the selected id while clearing
            // PackageId; comparisons with a null id are false.
            SelectedSubscriptionSpaceId = Convert.ToInt32((sender as DropDownList).SelectedValue);
            if (SelectedSubscriptionSpaceId < 0 && !CartData.IsNewSubscriptionMode)
            {
                // Entering new-subscription mode drops the parent link and reloads the same URL,
                // so the page binds again through its first-load path.
                CartData.IsNewSubscriptionMode = true;
                CartData.ParentSubscriptionId = null;
                Response.Redirect(CurrentUrl);
            }
            else if (SelectedSubscriptionSpaceId > 0)
            {
                // Choosing an existing space empties the cart's hosting plans and ties the cart to
                // the subscription that owns that space, if there is one.
                int? subscriptionId = ES.Services.Ecommerce.GetEcSubscriptionIdByPackageId(SelectedSubscriptionSpaceId.Value);
                CartData.HostingPlan.Clear();

                ShoppingCartIcon.UpdateIconTitle();

                CartData.IsNewSubscriptionMode = false;
                CartData.ParentSubscriptionId = subscriptionId;
            }
            BindPage();
        }
    }
}

/*
 * Builds the details step of adding a subscription: the user picks a billing term, browses addon
 * plans priced for that term, adds them to a cart, sets quantities and may attach the base plan
 * and addons to existing spaces before going to a summary page. Chosen addons live in ViewState as
 * a dictionary keyed by plan id, next to the chosen package id. Between pages they travel in an
 * Addons query value of comma-separated plan|qty|id entries, which FormatAddon writes and
 * Page_Load reads back. Term, addon, quantity and base-space changes rebind the cart through
 * BindCartItems. Adding or removing addons also rebinds the offered list through BindAddons. With
 * a ParentId, the base product comes from the parent subscription and the cart holds only addons.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using TalleRex.EnterpriseServer;
using TalleRex.EnterpriseServer.Base.Ecommerce;
using TalleRex.Portal;
using TalleRex.Portal.Code;
using TalleRex.Portal.Ecommerce.Code;
using TalleRex.Portal.SkinControls;

namespace TalleRex.Portal.Ecommerce
{
    public partial class Subscriptions_Add_Details : TalleRexModuleBase
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // The query string is read only on the first load; after that ViewState and the term
            // dropdown hold the state, so postbacks do not overwrite user edits.
            if (!IsPostBack)
            {
                ddlTerm.DataSource = Product.Prices.Select(o => new {Id = o.PriceId, Name = o.Name}).ToArray();
                ddlTerm.DataBind();

                // Each entry is split on '|', for example "12|2|5" gives plan 12 with quantity 2
                // and space id 5. The third field is read only when AllowAttachSpace is true,
                // matching what FormatAddon writes; otherwise the id is -1. Empty entries from a
                // trailing comma are skipped.
                if (ViewState["Addons"] == null && Request["Addons"] != null)
                {
                    Addons =
                        Request["Addons"].Split(',')
                            .Where(o => !string.IsNullOrEmpty(o))
                            .Select(o => o.Split('|'))
                            .ToDictionary(o => int.Parse(o[0]), o => new CartAddonInfo {Qty = int.Parse(o[1]), Id = AllowAttachSpace ? int.Parse(o[2]) : -1});
                }

                if (Request["PackageId"] != null)
                {
                    PackageId = int.Parse(Request["PackageId"]);
                }

                if (Request["PriceId"] != null)
                {
                    ddlTerm.SelectedValue = Request["PriceId"];
                }

                BindAddons();
                // Both binds rely on ddlTerm already holding its selection, because Price is read
                // from it.
                BindCartItems();
            }

            // Set on every request, not just the first, so the space column follows the current
            // user's rights.
            cellSpace.Visible = AllowAttachSpace;
        }

        private int? ParentId
        {
            get
            {
                // Read from the request on each access, so it stays available on postbacks without
                // being kept in ViewState.
                return Request["ParentId"] != null ? int.Parse(Request["ParentId"]) : new int?();
            }
        }

        private EnterpriseServer.Base.Ecommerce.Subscription _parentSubscription;

        private EnterpriseServer.Base.Ecommerce.Subscription ParentSubscription
        {
            get
            {
                // Fetched once per request and cached. When ParentId is absent, the lookup uses 0.
                return _parentSubscription ?? (_parentSubscription = ES.Services.Ecommerce.GetEcSubscription(PanelSecurity.SelectedUserId, ParentId.GetValueOrDefault()));
            }
        }

        protected bool AllowAttachSpace
        {
            get
            {
                // && binds tighter than ||, so this is true for an administrator effective user,
                // or when the selected user's owner is the logged-in user.
                return PanelSecurity.EffectiveUser != null && PanelSecurity.EffectiveUser.Role == UserRole.Administrator || PanelSecurity.SelectedUser?.OwnerId == PanelSecurity.LoggedUserId;
            }
        }

        private void BindAddons()
        {
            EnterpriseServer.Base.Ecommerce.ProductPrice price = Price;
            if (price == null)
            {
                repeater1.DataSource = null;
                repeater1.DataBind();
                return;
            }
            // A product's colour is chosen by the last digit of its index within its category, so
            // index 13 uses "panel-darken".
            var colors = new[] {"panel-success", "panel-teal", "panel-primary", "panel-darken", "panel-greenLight", "panel-orange", "panel-purple", "panel-greenLight", "panel-blue", "panel-redLight", "panel-pink"};
            // Offers the customer's products that have a price with the same interval and unit as
            // the selected term and are not already in the cart. They are grouped by category, and
            // each category's items are split into rows of four by index / 4, so index 13 falls
            // into row 3.
            var categories = ES.Services.Ecommerce.GetCustomerProducts(PanelSecurity.SelectedUserId, true)
                .Select(o => new {o.CategoryId, o.PlanId, o.Name, o.Description, Price = ES.Services.Ecommerce.GetProductPrices(o.PlanId, false).FirstOrDefault(o1 => o1.IntervalUnit == price.IntervalUnit && o1.Interval == price.Interval), o.ProductInfo, Popular = o.Popular.GetValueOrDefault(), o.ImageId})
                .Where(o => o.Price != null && !Addons.ContainsKey(o.PlanId)).GroupBy(o => o.CategoryId)
                .Select(o => new
                {
                    Category = o.Key == null ? string.Empty : ES.Services.Ecommerce.GetEcProductCategory(o.Key.Value).Name,
                    Count = o.Count(),
                    Items = o.Zip(Enumerable.Range(0, o.Count()), (s, r) => new { Group = r / 4, Item = new { s.PlanId, s.Name, s.Description, s.ProductInfo, s.Popular, s.ImageId, Image = "~/App_Themes/" + Page.Theme + "/images/defaultproduct64.png", Info = GetProductPriceLabel(s.Price), Color = colors[int.Parse(r.ToString().Last().ToString())]}}).GroupBy(i => i.Group, g => g.Item).ToList()
                });

            repeater1.DataSource = categories;
            repeater1.DataBind();
            // The addon section is hidden when no product matches the selected term.
            divAddons.Visible = categories.Any();
        }

        private int? PriceId
        {
            get
            {
                return string.IsNullOrEmpty(ddlTerm.SelectedValue) ? new int?() : int.Parse(ddlTerm.SelectedValue);
            }
        }

        private EnterpriseServer.Base.Ecommerce.ProductPrice Price
        {
            get
            {
                // Not cached: every access calls the service again with the current dropdown
                // value.
                return PriceId.HasValue ? ES.Services.Ecommerce.GetProductPrice(PriceId.Value) : null;
            }
        }

        private string GetProductPriceLabel(EnterpriseServer.Base.Ecommerce.ProductPrice price)
        {
            // A flat price of zero, or no price at all, is shown as the localized free label
            // instead of an amount.
            return price.PricingScheme == PricingScheme.Flat && price.Price.GetValueOrDefault() == 0 ? "<h1>" + GetLocalizedString("lblFree.Text") + "</h1>" : GetPriceLabel(price);
        }

        private static string GetPriceLabel(EnterpriseServer.Base.Ecommerce.ProductPrice price)
        {
            // Tiered schemes list each quantity band. A band with no start and an end of 10 reads
            // "1-10 : " followed by the formatted price, and a band with no end shows "max".
            return price.PricingScheme == PricingScheme.Flat
                ? "<h1>" + Subscriptions_Add.FormatMoney(price.Price) + "<span class='subscript'>/" + price.Name + "</span></h1>"
                : "<h1>" + price.PricingScheme + "<span class='subscript'>/" + price.Name + "</span></h1>" +
                  "<ul><li>" + string.Join("</li><li>", price.QuantityIntervals.Select(o => string.Format("{0}-{1} : {2}", o.StartingQuantity ?? 1, o.EndingQuantity.HasValue ? o.EndingQuantity.Value.ToString() : "max", Subscriptions_Add.FormatMoney(o.Price)))) + "</li></ul>";
        }

        protected void repeater1_OnItemDataBound(object sender, RepeaterItemEventArgs args)
        {
            if (args.Item.ItemType == ListItemType.Item || args.Item.ItemType == ListItemType.AlternatingItem)
            {
                var repeater = (Repeater) args.Item.FindControl("repeater2");
                // The category rows are anonymous objects, so Items is read by reflection. It
                // holds the groups of up to four products.
                repeater.DataSource = args.Item.DataItem.GetType().GetProperty("Items").GetValue(args.Item.DataItem);
                repeater.DataBind();
            }
        }

        protected void repeater2_OnItemDataBound(object sender, RepeaterItemEventArgs args)
        {
            if (args.Item.ItemType == ListItemType.Item || args.Item.ItemType == ListItemType.AlternatingItem)
            {
                var repeater = (Repeater) args.Item.FindControl("repeater3");
                // Each data item is one row group, which enumerates its products, so the innermost
                // repeater binds straight to it.
                repeater.DataSource = args.Item.DataItem;
                repeater.DataBind();
            }
        }

        protected void repeater3_OnItemCommand(object source, RepeaterCommandEventArgs e)
        {
            if (e.CommandName == "Purchase")
            {
                var planId = int.Parse(e.CommandArgument.ToString());
                // A new addon starts with quantity 1 and id -1, meaning no existing space addon is
                // attached. Rebinding the addons afterwards drops this plan from the offered list.
                Addons.Add(planId, new CartAddonInfo {Id = -1, Qty = 1});
                BindCartItems();
                BindAddons();
            }
        }

        private EnterpriseServer.Base.Ecommerce.Product _product;

        private EnterpriseServer.Base.Ecommerce.Product Product
        {
            get
            {
                // Cached per request. With a parent subscription, the product is the plan behind
                // the parent's price, not the plan in the request.
                return _product ??
                       (_product = ES.Services.Ecommerce.GetEcProduct(
                           !ParentId.HasValue
                               ? PanelRequest.PlanID
                               : ES.Services.Ecommerce.GetProductPrice(ParentSubscription.PriceId).PlanId));
            }
        }

        protected void ddlTerm_OnSelectedIndexChanged(object sender, EventArgs e)
        {
            // Addon prices are matched by the term's interval, so both lists must be rebuilt when
            // the term changes.
            BindAddons();
            BindCartItems();
        }

        private void BindCartItems()
        {
            EnterpriseServer.Base.Ecommerce.ProductPrice price = Price;
            // Without a term there are no prices to show, so the cart is cleared.
            if (price == null)
            {
                repeaterCart.DataSource = null;
                repeaterCart.DataBind();
                divCart.Visible = false;
                btnProceed.Visible = false;
                return;
            }
            // The base product appears as a read-only line at quantity 1 only when there is no
            // parent. The null placeholder used for the parent case is filtered out after the
            // union.
            var cartItems = new[]
            {
                !ParentId.HasValue
                    ? new {PlanId = Product.PlanId, Product.ImageId, Product.Name, Quantity = 1,
                        Price = price.GetPrice(1, null, 0), ReadOnly = true}
                    : null
            }
                .Union(Addons.Select(o => new {Plan = ES.Services.Ecommerce.GetEcProduct(o.Key), Qty = o.Value.Qty}).Select(o1 =>
                    new
                    {
                        PlanId = o1.Plan.PlanId,
                        o1.Plan.ImageId,
                        o1.Plan.Name,
                        Quantity = o1.Qty,
                        Price = o1.Plan.Prices.First(
                            o => o.Interval == price.Interval && o.IntervalUnit == price.IntervalUnit)
                            .GetPrice(o1.Qty, null,
                                TalleRex.Portal.Ecommerce.Code.CartData.Get(CartDataType.General).Addons[o1.Plan.PlanId].Domains?.Count(o => o.IsPrivate) ?? 0),
                        ReadOnly = false
                    })).Where(o => o != null).ToArray();
            lblTotalValue.Text = Subscriptions_Add.FormatMoney(cartItems.Sum(o => o.Price));
            repeaterCart.DataSource =
                cartItems.Select(
                    o =>
                        new {o.PlanId, o.ImageId, Image = "~/App_Themes/" + Page.Theme + "/images/defaultproduct64.png", o.Name, o.Quantity, UnitPrice = Subscriptions_Add.FormatMoney(o.Price/o.Quantity), Price = Subscriptions_Add.FormatMoney(o.Price), o.ReadOnly}).ToArray();
            repeaterCart.DataBind();
            // The term is locked once addons are in the cart or a parent is set, because addon
            // prices were chosen for the current interval.
            ddlTerm.Enabled = Addons.Count == 0 && !ParentId.HasValue;
            divCart.Visible = cartItems.Any();
            btnProceed.Visible = cartItems.Any();
        }

        protected void repeaterCart_OnItemCommand(object source, RepeaterCommandEventArgs e)
        {
            if (e.CommandName == "DeleteItem")
            {
                int planId = int.Parse(e.CommandArgument.ToString());
                // Rebinding the addons after removal puts the removed plan back into the offered
                // list.
                Addons.Remove(planId);
                BindCartItems();
                BindAddons();
            }
        }

        protected void OnQuantityTextChanged(object sender, EventArgs e)
        {
            var obj = ((TextBox) sender);
            var planId = int.Parse(((HiddenField) obj.NamingContainer.FindControl("hdnPlanId")).Value);
            var qty = 1;

            // Blank, non-numeric, zero or negative input all become 1, so "0" and "abc" both give
            // quantity 1.
            if (!int.TryParse(obj.Text.Trim(), out qty) || qty < 1)
            {
                qty = 1;
            }

            // Indexes Addons directly, so the plan id from the row's hidden field must belong to
            // an addon line in the cart.
            Addons[planId].Qty = qty;
            BindCartItems();
        }

        /// <summary>
        /// Serializable because instances are stored in ViewState through Addons.
        /// </summary>
        [Serializable]
        private class CartAddonInfo
        {
            public int Qty { get; set; }
            /// <summary>
            /// Id of the chosen existing package addon, or -1 for a new addon.
            /// </summary>
            public int Id { get; set; }
        }

        private Dictionary<int, CartAddonInfo> Addons
        {
            // Creates and stores an empty dictionary on first access, so callers can add to it
            // without a null check and changes persist across postbacks.
            get { return (Dictionary<int, CartAddonInfo>) (ViewState["Addons"] ?? (ViewState["Addons"] = new Dictionary<int, CartAddonInfo>())); }
            set { ViewState["Addons"] = value; }
        }

        private int PackageId
        {
            // -1 stands for a new space when no existing package has been chosen.
            get { return (int?) ViewState["PackageId"] ?? -1; }
            set { ViewState["PackageId"] = value; }
        }

        protected void bntProceed_Click(object sender, EventArgs e)
        {
            // Parameters that do not apply are given as null entries: PlanId when there is a
            // parent, PackageId when it is -1, and ParentId when there is none. Addons are
            // serialized with FormatAddon so the summary page gets the same format Page_Load
            // parses.
            Response.Redirect(EditUrl("UserID", PanelSecurity.SelectedUserId.ToString(), "subscriptions_add_summary",
                new[]
                {
                    !ParentId.HasValue ? "PlanId=" + PanelRequest.PlanID : null, "PriceId=" + ddlTerm.SelectedValue,
                    "Addons=" + string.Join(",", Addons.Select(FormatAddon)),
                    PackageId == -1 ? null : "PackageId=" + PackageId, !ParentId.HasValue ? null : "ParentId=" + ParentId
                }));
        }

        protected void btnCancel_Click(object sender, EventArgs e)
        {
            if (ParentId == null)
            {
                Response.Redirect(EditUrl("UserID", PanelSecurity.SelectedUserId.ToString(), "subscriptions_add"));
                return;
            }

            // With a parent subscription, cancel returns to that subscription's addon page rather
            // than the plan list.
            Response.Redirect(EditUrl("UserID", PanelSecurity.SelectedUserId.ToString(),
                "subscriptions_addons", "RecordId=" + ParentId.ToString()));
        }

        protected void repeaterCart_OnItemDataBound(object sender, RepeaterItemEventArgs args)
        {
            if (args.Item.ItemType == ListItemType.Item || args.Item.ItemType == ListItemType.AlternatingItem)
            {
                var planId = (int) args.Item.DataItem.GetType().GetProperty("PlanId").GetValue(args.Item.DataItem);
                var dbSpaces = (DropDownList) args.Item.FindControl("ddlSpace");

                // The base product row lists packages without a subscription for this plan. Addon
                // rows list the addons of the chosen package that have no subscription. Each list
                // starts with a -1 entry for a new space or new addon, and the current choice is
                // preselected.
                if (planId == PanelRequest.PlanID) {
                    dbSpaces.DataSource = new[]
                    {
                        new {Id = -1, Name = GetLocalizedString("lblNewSpace.Text")}
                    }.Union(ES.Services.Ecommerce.GetPackagesWithoutSubscriptions(PanelSecurity.SelectedUserId, planId).Select(o => new {Id = o.PackageId, Name = o.PackageName}));
                    dbSpaces.SelectedValue = PackageId.ToString();
                }
                else
                {
                    dbSpaces.DataSource = new[]
                    {
                        new {Id = -1, Name = GetLocalizedString("lblNewAddon.Text")}
                    }.Union(ES.Services.Ecommerce.GetPackageAddonsWithoutSubscriptions(PackageId, planId).Select(o => new { Id = o.PackageAddonId, Name = o.PlanName }));
                    dbSpaces.SelectedValue = Addons[planId].Id.ToString();
                }

                dbSpaces.DataBind();
            }
        }

        protected void ddlSpace_OnSelectedIndexChanged(object sender, EventArgs e)
        {
            var ddlSpace = (DropDownList)sender;
            var container = (RepeaterItem) ddlSpace.NamingContainer;
            var planId = int.Parse(((HiddenField)container.FindControl("hdnPlanId")).Value);
            var packageId = string.IsNullOrEmpty(ddlSpace.SelectedValue) ? -1 : int.Parse(ddlSpace.SelectedValue);

            // Changing the base space invalidates any chosen package addons, because they belonged
            // to the previous package. Every addon id is therefore reset to -1, and the cart is
            // rebound to reload the addon lists.
            if (planId == PanelRequest.PlanID)
            {
                PackageId = packageId;
                foreach (var addon in Addons)
                {
                    addon.Value.Id = -1;
                }
                BindCartItems();
            }
            else
            {
                // Choosing an existing package addon copies its quantity into the text box. The
                // stored quantity in Addons is not changed here.
                if (packageId > 0)
                {
                    var txtQuantity = (TextBox) container.FindControl("txtQuantity");
                    txtQuantity.Text = ES.Services.Packages.GetPackageAddon(packageId).Quantity.ToString();
                }

                Addons[planId].Id = packageId;
            }
        }

        private string FormatAddon(KeyValuePair<int, CartAddonInfo> o)
        {
            // Plan 12 at quantity 2 with id -1 becomes "12|2|-1", or "12|2" when spaces cannot be
            // attached.
            return o.Key.ToString() + "|" + o.Value.Qty + (AllowAttachSpace ? "|" + o.Value.Id : "");
        }
    }
}

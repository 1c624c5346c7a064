/*
 * Shows the products offered to the selected customer as cards in three levels: by category, then
 * in rows of four, then one card per product. Each card carries an id, name, info, price label,
 * color and popular flag. Nested repeaters bind category, row and card in turn. The Purchase
 * command redirects to the details page for the chosen plan.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.EnterpriseServer;
using TalleRex.EnterpriseServer.Base.Ecommerce;

namespace TalleRex.Portal.Ecommerce
{
    public partial class Subscriptions_Add : TalleRexModuleBase
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                // A card's color is picked by the last decimal digit of its position in the
                // category, so position 13 takes entry 3, panel-darken.
                var colors = new[] { "panel-success", "panel-teal", "panel-primary", "panel-darken",
                                     "panel-greenLight", "panel-orange", "panel-purple", "panel-greenLight",
                                     "panel-blue", "panel-redLight", "panel-pink" };

                // The query is deferred, so the service calls run while repeater1 binds: one
                // category lookup per non-null category and one price lookup per product. Zipping
                // with an index gives each product its position r, and r / 4 puts positions 0 to 3
                // in row 0 and 4 to 7 in row 1.
                var src = ES.Services.Ecommerce.GetCustomerProducts(PanelSecurity.SelectedUserId, false)
                    .GroupBy(o => o.CategoryId).Select(pg => new
                    {
                        CategoryName = !pg.Key.HasValue ? string.Empty : ES.Services.Ecommerce.GetEcProductCategory(pg.Key.Value).Name,
                        Count = pg.Count(),
                        Items = pg.Zip(Enumerable.Range(0, pg.Count()), (s, r) => new
                        {
                            Group = r / 4,
                            Item = new
                            {
                                Id = s.PlanId,
                                Name = s.Name,
                                Info = s.ProductInfo,
                                PriceValue = GetProductPriceLabel(ES.Services.Ecommerce.GetProductPrices(s.PlanId, false)),
                                Color = colors[int.Parse(r.ToString().Last().ToString())],
                                Popular = s.Popular == true
                            }
                        }).GroupBy(i => i.Group, g => g.Item).ToList(),
                    });

                repeater1.DataSource = src;
                repeater1.DataBind();
            }
        }

        private string GetProductPriceLabel(IEnumerable<ProductPrice> prices)
        {
            string result;
            // A product is shown as free when it has no prices, or when every price is one-time
            // with a null or zero amount. Otherwise each price gets its own heading with the
            // amount and the price name.
            if (prices.Any() && !prices.All(o => (o.Price ?? 0) == 0 && o.PricingScheme == PricingScheme.OneTime))
            {
                result = string.Join("", prices.Select(o => "<h1>" + FormatMoney(o.Price) + "<span class='subscript'>/" + o.Name + "</span></h1>"));
            }
            else
            {
                result = "<h1>" + GetLocalizedString("lblFree.Text") + "</h1>";
            }
            return result;
        }



        protected void repeater1_OnItemDataBound(object sender, System.Web.UI.WebControls.RepeaterItemEventArgs args)
        {
            if (args.Item.ItemType == System.Web.UI.WebControls.ListItemType.Item ||
                args.Item.ItemType == System.Web.UI.WebControls.ListItemType.AlternatingItem)
            {
                var repeater2 = (System.Web.UI.WebControls.Repeater)args.Item.FindControl("repeater2");
                // The category items are anonymous objects, so their Items list of rows is read by
                // reflection.
                repeater2.DataSource = args.Item.DataItem.GetType().GetProperty("Items").GetValue(args.Item.DataItem);
                repeater2.DataBind();
            }
        }

        protected void repeater2_OnItemDataBound(object sender, System.Web.UI.WebControls.RepeaterItemEventArgs args)
        {
            if (args.Item.ItemType == System.Web.UI.WebControls.ListItemType.Item ||
                args.Item.ItemType == System.Web.UI.WebControls.ListItemType.AlternatingItem)
            {
                var repeater3 = (System.Web.UI.WebControls.Repeater)args.Item.FindControl("repeater3");
                // Each row is a grouping of cards; it is enumerable itself and binds directly as
                // the source of repeater3.
                repeater3.DataSource = args.Item.DataItem;
                repeater3.DataBind();
            }
        }

        protected void repeater3_OnItemCommand(object source, System.Web.UI.WebControls.RepeaterCommandEventArgs e)
        {
            if (e.CommandName == "Purchase")
            {
                // The command argument carries the product's plan id.
                var productId = int.Parse(e.CommandArgument.ToString());

                Response.Redirect(EditUrl("UserID", PanelSecurity.SelectedUserId.ToString(), "subscriptions_add_details", "PlanId=" + productId));
            }
        }

        public static string FormatMoney(decimal? amount)
        {
            // A null amount is shown as zero. F prints the culture's default number of decimal
            // digits, so 12.5 gives $12.50 where that default is two.
            return "$" + (amount ?? 0).ToString("F");
        }
    }
}

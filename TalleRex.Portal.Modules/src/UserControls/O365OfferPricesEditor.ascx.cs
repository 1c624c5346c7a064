/*
 * Inline editor for a list of Office 365 offer prices whose only store is the gvPrices grid
 * itself. Each add, edit or delete reads the current rows back with GetPrices, changes that list
 * and rebinds the grid. ViewState holds the ID of the price being edited, where 0 means a new
 * record. ShowPanels switches between the edit panel and the grid with its buttons. Callers load
 * prices with SetPrices and read them with GetPrices, which can stamp an offer ID on each price.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using TalleRex.Providers.MicrosoftOnlineServices.Office365;
using O365OfferPrice = TalleRex.Providers.Base.MicrosoftOnlineServices.Office365.O365OfferPrice;

namespace TalleRex.Portal.UserControls
{
    public partial class O365PricesEditorControl : TalleRexControlBase
    {
        private const string PriceIdKey = "O365OfferPriceId";

        protected void Page_Load(object sender, EventArgs e)
        {
            if (IsPostBack)
            {
            }
            else
            {
                ShowPanels(false);
            }
        }

        #region Actions

        protected void btnAdd_Click(object sender, EventArgs e)
        {
            // An ID of 0 tells SaveRecord to create a new price instead of replacing one.
            ViewState[PriceIdKey] = 0;
            txtCurrency.Text = "";
            txtErpPrice.Text = "";
            txtListPrice.Text = "";
            ShowPanels(true);
        }

        protected void btnSave_Click(object sender, EventArgs e)
        {
            SaveRecord();
        }

        protected void btnCancel_Click(object sender, EventArgs e)
        {
            ShowPanels(false);
        }

        private void SaveRecord()
        {
            if (!Page.IsValid)
            {
                return;
            }

            O365OfferPrice price = new O365OfferPrice();
            // Unboxing needs PriceIdKey to have been set by btnAdd_Click or the EditItem command.
            price.Id = (int)ViewState[PriceIdKey];
            price.Currency = txtCurrency.Text.Trim();
            // float.Parse uses the current culture and throws on text it can't read, so this
            // depends on the page validators checked above.
            price.ErpPrice = float.Parse(txtErpPrice.Text.Trim());
            price.ListPrice = float.Parse(txtListPrice.Text.Trim());

            var prices = GetPrices();

            // New IDs are the current maximum plus one: with IDs 1 and 3, a new price gets 4, and
            // with an empty grid it gets 1. An edit removes the old row with the same ID and
            // appends the new one, so the edited price moves to the end.
            if (price.Id == 0 && prices.Any())
            {
                price.Id = prices.Max(x => x.Id) + 1;
            }
            else if (price.Id == 0)
            {
                price.Id = 1;
            }
            else
            {
                prices = prices.Where(x => x.Id != price.Id).ToList();
            }

            prices.Add(price);
            // Binding before ShowPanels matters, because ShowPanels hides the grid based on its
            // row count.
            BindO365OfferPrices(prices);
            ShowPanels(false);
        }

        private void DeletePrice(int priceId)
        {
            // Rows are re-read from the grid, so removing the matching ID and rebinding is all a
            // delete needs.
            var prices = GetPrices().Where(x => x.Id != priceId);

            BindO365OfferPrices(prices);
            ShowPanels(false);
        }

        #endregion

        #region Grid

        private void BindO365OfferPrices(IEnumerable<O365OfferPrice> prices)
        {
            gvPrices.DataSource = prices;
            gvPrices.DataBind();
        }

        private O365OfferPrice GetGridViewOfferPrice(int priceId)
        {
            // First throws if no row has this ID.
            return GetPrices().First(x => x.Id == priceId);
        }

        #endregion

        public void SetPrices(IEnumerable<O365OfferPrice> prices)
        {
            BindO365OfferPrices(prices);
            ShowPanels(false);
        }

        /// <summary>
        /// Rebuilds prices from each row's DataKeys and literal texts, so the grid must have the Id
        /// as its first data key. Each price gets offerId trimmed, or an empty string when offerId
        /// is null or empty. Prices go through ToString and float.Parse, both in the current
        /// culture.
        /// </summary>
        public List<O365OfferPrice> GetPrices(string offerId = null)
        {
            var items = new List<O365OfferPrice>();

            for (int i = 0; i < gvPrices.Rows.Count; i++)
            {
                GridViewRow row = gvPrices.Rows[i];
                var price = new O365OfferPrice();
                price.Id = (int)gvPrices.DataKeys[i][0];
                price.OfferId = string.IsNullOrEmpty(offerId) ? string.Empty : offerId.Trim();
                price.Currency = ((Literal)row.FindControl("litCurrency")).Text;
                price.ListPrice = float.Parse(((Literal)row.FindControl("litListPrice")).Text);
                price.ErpPrice = float.Parse(((Literal)row.FindControl("litErpPrice")).Text);
                items.Add(price);
            }
            return items;
        }
        public void ClearPrices()
        {
            BindO365OfferPrices(new List<O365OfferPrice>());
            ShowPanels(false);
        }

        private void ShowPanels(bool editMode)
        {
            pnlEdit.Visible = editMode;
            // The grid stays hidden when it has no rows, even outside edit mode.
            gvPrices.Visible = !editMode && gvPrices.Rows.Count > 0;
            pnlButtons.Visible = !editMode;
        }

        protected void gvPrices_RowCommand(object sender, GridViewCommandEventArgs e)
        {
            int priceId = Utils.ParseInt(e.CommandArgument.ToString(), 0);
            switch (e.CommandName)
            {
                case "DeleteItem":
                    DeletePrice(priceId);
                    break;
                case "EditItem":
                    // Remembering the ID makes SaveRecord replace this price rather than add a new
                    // one.
                    ViewState[PriceIdKey] = priceId;
                    var price = GetGridViewOfferPrice(priceId);
                    txtCurrency.Text = price.Currency;
                    txtListPrice.Text = price.ListPrice.ToString();
                    txtErpPrice.Text = price.ErpPrice.ToString();
                    ShowPanels(true);
                    break;
            }
        }
    }
}

/*
 * Shows a grid of add-on products that the user fills from a product selector and trims by ticking
 * rows and deleting them, with the grid's contents kept by the base grid class. After every change
 * (initial bind, page load, add, delete), the products now in the grid are passed to the
 * selector's SetDisabledProducts. The delete button is shown only while the grid has rows.
 * Disabled is kept in view state and, on the first request, hides both buttons and the grid's
 * first column. PlanAdded is raised after new items are bound; PlanDeleted is raised before the
 * selected rows are removed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI.WebControls;
using TalleRex.Portal.UserControls;
using TalleRex.EnterpriseServer.Base.Ecommerce;
using TalleRex.Providers.Ecommerce;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using EcProduct = TalleRex.EnterpriseServer.Base.Ecommerce.Product;

namespace TalleRex.Portal.Ecommerce.UserControls
{
    public partial class AddonPrices : TalleRex.Portal.UserControls.ItemsGridBase<EcProduct>
    {
        public bool Disabled
        {
            get
            {
                // A control whose Disabled was never set counts as enabled.
                if (ViewState["Disabled"] == null)
                    return false;

                return (bool)ViewState["Disabled"];
            }
            set
            {
                ViewState["Disabled"] = value;
            }
        }

        public List<EcProduct> AllGridItems
        {
            get
            {
                return GetGridViewItems(SelectedState.All);
            }
        }

        protected override GridView Grid
        {
            get
            {
                return gvProducts;
            }
        }

        public List<EcProduct> SelectedGridItems
        {
            get
            {
                return GetGridViewItems(SelectedState.Selected);
            }
        }

        public List<EcProduct> UnselectedGridItems
        {
            get
            {
                return GetGridViewItems(SelectedState.Unselected);
            }
        }

        public event EventHandler PlanAdded;
        public event EventHandler PlanDeleted;
        /// <summary>
        /// Rebuilds a product from one grid row. A row with no checkbox is always skipped. Selected
        /// keeps only ticked rows, Unselected keeps only unticked ones, and All keeps every row
        /// that has a checkbox. Only PlanId, from the row's first data key, and Name, from the
        /// litName literal, are restored; every other product field keeps its default.
        /// </summary>
        protected override EcProduct GetGridItem(GridViewRow row, SelectedState state)
        {
            CheckBox chkSelect = row.FindControl("chkSelect") as CheckBox;

            // check state
            if (chkSelect == null || ((state == SelectedState.Selected && !chkSelect.Checked)
                || (state == SelectedState.Unselected && chkSelect.Checked)))
                return null;

            // create new item
            EcProduct item = new EcProduct();
            item.PlanId = Convert.ToInt32(gvProducts.DataKeys[row.RowIndex][0]);
            item.Name = ((Literal)row.FindControl("litName")).Text;
            return item;
        }

        public void SetProducts(EcProduct[] accounts)
        {
            BindItems(accounts, false);
            productSelectorField.SetDisabledProducts(this.GetItems(SelectedState.All).ToArray());
            btnDelete.Visible = GetGridViewItems(SelectedState.All).Any();

        }
    /// <summary>
    /// Two products match when their PlanIds match. The ids are compared as decimal text, so 7 and
    /// 7 give "7" and "7" and a result of 0; case-insensitivity has no effect on digits.
    /// </summary>
    protected override bool Compare(EcProduct first, EcProduct second)
        {
            return String.Compare(first.PlanId.ToString(), second.PlanId.ToString(), true) == 0;
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack && Disabled)
            {
                // This runs only on the first request.
                btnDelete.Visible = btnAdd.Visible = gvProducts.Columns[0].Visible = false;
            }
            base.Page_Load(sender, e);
            // Runs after the base load has restored the grid, so the selector sees the rows that
            // are actually present.
            productSelectorField.SetDisabledProducts(this.GetItems(SelectedState.All).ToArray());
            // This runs after the Disabled check, so it shows the delete button only while the
            // control is enabled and the grid has rows.
            btnDelete.Visible = !Disabled && GetGridViewItems(SelectedState.All).Any();
        }

        protected void btnAdd_Click(object sender, EventArgs e)
        {
            BindItems(productSelectorField.SelectedItems, true);
            productSelectorField.SetDisabledProducts(this.GetItems(SelectedState.All).ToArray());
            btnDelete.Visible = GetGridViewItems(SelectedState.All).Any();
            // The grid changed inside an event handler, so the update panel is refreshed
            // explicitly to send the new rows back.
            updPanelAddonPrices.Update();
            if (PlanAdded != null)
                PlanAdded(this, e);
        }

        protected void btnDelete_Click(object sender, EventArgs e)
        {
            // Handlers run while the rows to be deleted are still present, so they can still read
            // SelectedGridItems.
            if (PlanDeleted != null)
                PlanDeleted(this, e);
            RemoveSelectedItems();
            productSelectorField.SetDisabledProducts(this.GetItems(SelectedState.All).ToArray());
            btnDelete.Visible = GetGridViewItems(SelectedState.All).Any();
        }
    }
}

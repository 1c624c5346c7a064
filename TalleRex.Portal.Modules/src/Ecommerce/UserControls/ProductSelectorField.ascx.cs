/*
 * A product picker built on a ListBox with the chosen jQuery plugin, filled with the selected
 * customer's products sorted by PlanId. ListItem attributes such as "disabled" do not survive
 * postbacks on their own, so the control keeps each item's attributes in ViewState["ddItems"] and
 * restores them by position on every load through GetDDListCollection. Anything that rebuilds the
 * list must call SetDDListCollection afterwards to keep that array in step. Selected products are
 * turned into Product objects with prices fetched from the ecommerce service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI.WebControls;
using TalleRex.EnterpriseServer.Base.Ecommerce;
using TalleRex.EnterpriseServer.Base;
using EcProduct = TalleRex.EnterpriseServer.Base.Ecommerce.Product;

namespace TalleRex.Portal.Ecommerce.UserControls
{
	public partial class ProductSelectorField : System.Web.UI.UserControl
	{
		public const string DirectionString = "DirectionString";

		#region Public properties

		/// <summary>
		/// Reads through GetProducts, so with AutoResetSelection on, each read clears the list's
		/// selection and a second read returns null.
		/// </summary>
		public EcProduct SelectedItem => GetProducts().FirstOrDefault();


		public List<EcProduct> SelectedItems => GetProducts();

		public ListSelectionMode SelectionMode
		{
			get => ViewState["SelectionMode"] as ListSelectionMode? ?? ListSelectionMode.Single;
			set => ViewState["SelectionMode"] = value;
		}

		public int Width
		{
			get => ViewState["Width"] as int? ?? 200;
			set => ViewState["Width"] = value;
		}

		public bool AutoResetSelection
		{
			get => ViewState["AutoResetSelection"] as bool? ?? true;
			set => ViewState["AutoResetSelection"] = value;
		}
		#endregion

		#region Control methods

		private void RegisterStatusScript()
		{
			// The includes are keyed, so several selectors on one page register the scripts once.
			Page.ClientScript.RegisterClientScriptInclude("chosen", ResolveUrl("~/Scripts/chosen.jquery.min.js"));
			Page.ClientScript.RegisterClientScriptInclude("chosenHelper", ResolveUrl("~/Scripts/ChosenHelper.js"));
		}

		protected void Page_Load(object sender, EventArgs e)
		{
			RegisterStatusScript();
			// Restores the saved item attributes before anything else reads the list.
			GetDDListCollection();
			ddlProduct.SelectionMode = SelectionMode;
			ddlProduct.Width = Width;
			if (!IsPostBack)
				BindProducts();
		}
		#endregion

		#region Public methods

		public void SetSelectedItem(ListItem item)
		{
			if (item == null)
				return;

			// Matches by Value and selects only the first item with that value; the list is then
			// rebuilt and its attributes saved. A null item does nothing.
			var items = GetDDListCollection();
			foreach (var elem in items)
			{
				if (elem.Value == item.Value)
				{
					elem.Selected = true;
					break;
				}
			}
			ddlProduct.Items.Clear();
			ddlProduct.Items.AddRange(items);
			SetDDListCollection(items);
		}

		public void SetSelectedItems(ListItem[] items)
		{
			// Ignored in single-selection mode.
			if (SelectionMode == ListSelectionMode.Multiple)
				foreach (var item in items)
					SetSelectedItem(item);
		}

		public List<EcProduct> GetProducts(bool isOnlySelected = true)
		{
			var products = new List<EcProduct>();
			foreach (var item in GetDDListCollection())
			{
				if (item.Selected || !isOnlySelected)
				{
					// Skips the empty placeholder item added in single-selection mode. Each kept
					// item costs one GetProductPrices call.
					if (!string.IsNullOrEmpty(item.Value))
					{
						var productId = Convert.ToInt32(item.Value);
						products.Add(new EcProduct
						{
							PlanId = productId,
							Name = item.Text,
							Prices = ES.Services.Ecommerce.GetProductPrices(productId, false).ToList()
						});
					}
				}
			}
			if (AutoResetSelection)
				ResetDDList();

			return products;
		}

		private void ResetDDList()
		{
			foreach (ListItem item in ddlProduct.Items)
				item.Selected = false;
		}

		public void SetDisabledProducts(EcProduct[] products)
		{
			// Only PlanIds are kept, so BindProducts can mark those items disabled later; the
			// current list is updated right away.
			ViewState["DisabledProducts"] = (from a in products select a.PlanId).ToArray();
			BindDisabledProducts(products);
		}

		public int[] GetDisabledProducts()
		{
			var obj = ViewState["DisabledProducts"];
			return (obj == null) ? new int[] { } : (int[])obj;
		}

		#endregion

		#region Control utils

		public void BindProducts()
		{
			var products = ES.Services.Ecommerce.GetCustomerProducts(PanelSecurity.SelectedUserId, false).ToArray();

			// Sorts by PlanId as text, so 10 comes before 9.
			Array.Sort(products, CompareProduct);
			if (Direction == SortDirection.Descending)
				Array.Reverse(products);

			var items = GetDDListItems(products);
			ddlProduct.Items.Clear();
			ddlProduct.Items.AddRange(items);
			SetDDListCollection(items);
		}

		protected static int CompareProduct(EcProduct product1, EcProduct product2)
		{
			return string.Compare(product1.PlanId.ToString(), product2.PlanId.ToString());
		}

		private ListItem[] GetDDListCollection()
		{
			var items = (object[])ViewState["ddItems"];
			if (items != null)
			{
				var pos = 0;
				// The n-th saved attribute array goes to the n-th list item, so stored arrays and
				// items must stay in the same order.
				foreach (ListItem item in ddlProduct.Items)
					foreach (var attr in (string[][])items[pos++])
						item.Attributes[attr[0]] = attr[1];
			}

			return ddlProduct.Items.Cast<ListItem>().ToArray();
		}

		private void BindDisabledProducts(EcProduct[] products)
		{
			if (products == null)
				return;

			var items = GetDDListCollection();
			foreach (var item in items)
			{
				if (products.Any(a => string.Equals(a.PlanId.ToString(), item.Value)))
				{
					item.Attributes.Add("disabled", "disabled");
					continue;
				}
				item.Attributes.Remove("disabled");
			}
			SetDDListCollection(items);
		}

		private ListItem[] GetDDListItems(EcProduct[] products)
		{
			var items = new List<ListItem>();

			// Single mode gets a leading empty item that means no choice.
			if (SelectionMode == ListSelectionMode.Single)
				items.Add(new ListItem());

			var disabledProducts = GetDisabledProducts();
			foreach (var product in products)
			{
				var item = new ListItem { Text = product.Name, Value = product.PlanId.ToString() };

				if (disabledProducts.Contains(product.PlanId))
					item.Attributes.Add("disabled", "disabled");

				items.Add(item);
			}
			return items.ToArray();
		}

		protected void ddlProduct_SelectedIndexChanged(object sender, EventArgs e)
		{
			var items = ((ListBox)sender).Items.Cast<ListItem>().ToArray();
			var changedItems = GetDDListCollection();

			// Copies the posted selection onto the attribute-restored items by index.
			for (var i = 0; i < items.Length; i++)
				changedItems[i].Selected = items[i].Selected;

			SetDDListCollection(changedItems);
		}

		private void SetDDListCollection(ListItem[] items)
		{
			var obj = new object[items.Length];
			var pos = 0;
			foreach (var item in items)
			{
				var propNumber = 0;
				var attrFlat = new string[item.Attributes.Count][];
				// Each attribute is stored as a [key, value] pair.
				foreach (string key in item.Attributes.Keys)
					attrFlat[propNumber++] = new[] { key, item.Attributes[key] };
				obj[pos++] = attrFlat;
			}
			ViewState["ddItems"] = obj;
		}

		private SortDirection Direction
		{
			get
			{
				// Defaults to ascending when never set; only this class can set it.
				return (ViewState[DirectionString] != null)
					? (SortDirection)ViewState[DirectionString]
					: SortDirection.Ascending;
			}

			set
			{
				ViewState[DirectionString] = value;
			}
		} 
		#endregion
	}
}

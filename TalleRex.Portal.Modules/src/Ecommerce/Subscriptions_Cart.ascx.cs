/*
 * Shows the subscription shopping cart: one hosting plan row plus one row per add-on, read from
 * CartData, priced through the Ecommerce service and bound to repeaterCart with a grand total.
 * Page_Load binds the rows on the first request. Later postbacks from quantity boxes, term and
 * space dropdowns, delete buttons and price overrides first change CartData and then call
 * BindCartItems again, which rebuilds every row. repeaterCart_OnItemDataBound fills the per-row
 * dropdowns and writes default price ids back into CartData, so binding also changes the cart.
 * Proceed validates billing dates and redirects to the summary page, or first to payment profile
 * editing for users who are not ecommerce customers.
 */
using TalleRex.EnterpriseServer;
using TalleRex.EnterpriseServer.Base.Ecommerce;
using TalleRex.Portal.Ecommerce.Code;
using TalleRex.WebPortal;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace TalleRex.Portal.Ecommerce
{
	public partial class Subscriptions_Cart : TalleRexModuleBase
	{
		/// <summary>
		/// Calls CartData.Get on every access, asking for the ChangeQty cart when the request
		/// context is "Qty" and for the General cart otherwise.
		/// </summary>
		private CartData CartData => CartData.Get(IsChangingQuantity ? CartDataType.ChangeQty : CartDataType.General);
		/// <summary>
		/// Not cached: each access calls the service again while HostingPlanPriceId is set, and
		/// yields null when it is not.
		/// </summary>
		private ProductPrice CartHostingPlanPrice => CartData.HostingPlanPriceId != null ? ES.Services.Ecommerce.GetProductPrice(CartData.HostingPlanPriceId.Value) : null;
		private Subscription _parentSubscription;
		/// <summary>
		/// Cached per control instance; with no ParentSubscriptionId the lookup is made with id 0
		/// through GetValueOrDefault.
		/// </summary>
		private Subscription ParentSubscription => _parentSubscription ?? (_parentSubscription = ES.Services.Ecommerce.GetEcSubscription(PanelSecurity.SelectedUserId, CartData.ParentSubscriptionId.GetValueOrDefault()));
		private Product _parentHostingPlan;
		/// <summary>
		/// With no parent subscription, this is the product of the first key in
		/// CartData.HostingPlan, or null when that is empty; otherwise it is the plan behind the
		/// parent subscription's price. A null result is not kept by ??, so it is looked up again
		/// on the next access, and ClearCart resets the cache.
		/// </summary>
		private Product ParentHostingPlan => _parentHostingPlan ?? (_parentHostingPlan = CartData.ParentSubscriptionId == null ? CartData.HostingPlan.Count == 0 ? null : ES.Services.Ecommerce.GetEcProduct(CartData.HostingPlan.Keys.First()) : ES.Services.Ecommerce.GetEcProduct(ES.Services.Ecommerce.GetProductPrice(ParentSubscription.PriceId).PlanId));

		bool? _isEcommerceCustomer;
		/// <summary>
		/// Looked up once per control instance, then reused for the rest of the request.
		/// </summary>
		bool IsEcommerceCustomer => (_isEcommerceCustomer ?? (_isEcommerceCustomer = ES.Services.Ecommerce.IsEcommerceCustomer(PanelSecurity.SelectedUserId))).Value;

		protected void Page_Load(object sender, EventArgs e)
		{
			// Initial binding and visibility setup happen only on the first request; postback
			// handlers rebind on their own.
			if (!IsPostBack)
			{
				try
				{
					// Binding reads services and cart entries, and ParentHostingPlan may be null
					// here.
					BindCartItems();
				}
				catch (Exception)
				{
					// Any binding failure empties the cart, and ClearCart then binds the empty
					// cart again.
					ClearCart();
				}

				// Runs after the first bind; it gives a cart that extends a parent subscription
				// that subscription's price, so the Proceed URL carries a PriceId.
				if (CartData.HostingPlanPriceId == null && ParentSubscription != null)
				{
					CartData.HostingPlanPriceId = ParentSubscription.PriceId;
				}

				cellSpace.Visible = AllowAttachSpace;

				if (IsChangingQuantity)
				{
					cellActions.Visible = false;
					btnPurchaseDomain.Visible = btnContinueShopping.Visible = btnClearCart.Visible = false;
					// The hidden field keeps the first add-on's quantity from the first load
					// across postbacks, as the baseline for pricing only the change in quantity.
					hdnOldQty.Value = CartData.Addons.Select(x => x.Value.Qty.ToString()).FirstOrDefault();
					ModuleTitleName("ChangeAddonQuantity");
				}
				else
				{
					cellOldQty.Visible = false;
					// Domain purchase needs a package or a parent subscription, plus the
					// DomainRegistrar.AllowRegister quota in the first package found among the
					// cart's package, the parent subscription's package and the panel's current
					// package.
					btnPurchaseDomain.Visible = (CartData.PackageId ?? CartData.ParentSubscriptionId) != null && Utils.CheckQouta("DomainRegistrar.AllowRegister", PackagesHelper.GetCachedPackageContext(CartData.PackageId ?? ParentSubscription.PackageId ?? PanelSecurity.PackageId));
				}
				ShoppingCartIcon.Visible = !IsChangingQuantity;
			}
			// Runs on every request; Page_PreRender hides the column again when no row shows a
			// calendar.
			ShowMinBillingDatesColumn(true);
		}

		int PackageId
		{
			// -1 means no existing space is chosen; it matches the "new space" entry in the space
			// dropdown and keeps PackageId out of redirect URLs.
			get => CartData.PackageId ?? -1;
			set => CartData.PackageId = value;
		}

		/// <summary>
		/// Attaching to existing spaces is allowed for administrators or for the owner of the
		/// selected user, and never while changing quantity.
		/// </summary>
		protected bool AllowAttachSpace => (PanelSecurity.EffectiveUser?.Role == UserRole.Administrator || PanelSecurity.SelectedUser?.OwnerId == PanelSecurity.LoggedUserId) && !IsChangingQuantity;

		protected bool IsChangingQuantity => PanelRequest.Context == "Qty";

		void BindCartItems()
		{
			// The hosting row's price is the cart's chosen price, then the plan's first price from
			// GetProductPrices, then an empty ProductPrice when there is no plan; FirstOrDefault
			// may still give null, which the ?. below handles.
			var parentHostingPlanPrice = CartHostingPlanPrice ?? (ParentHostingPlan == null ? new ProductPrice() : ES.Services.Ecommerce.GetProductPrices(ParentHostingPlan.PlanId, false).FirstOrDefault());
			// The hosting row exists only for a new subscription (no ParentSubscriptionId) with a
			// known plan; otherwise it is null and removed by the Where below. Union can join both
			// sequences because the two anonymous types have identical property names and types.
			var items = new[] {
					  !CartData.ParentSubscriptionId.HasValue && ParentHostingPlan != null ? new {
						  PlanId = ParentHostingPlan.PlanId,
						  ImageId = ParentHostingPlan.ImageId,
						  Name = ParentHostingPlan.Name,
						  SetupFee = ParentHostingPlan.SetupFee.GetValueOrDefault(),
						  Quantity = 1,
						  OverridenPrice = CartData.HostingPlan.Select(o => o.Value.OverridenPrice).FirstOrDefault(),
						  SubtotalVal = parentHostingPlanPrice?.GetPrice(1, CartData.HostingPlan.Select(o => o.Value.OverridenPrice).FirstOrDefault(), 0) ?? decimal.Zero,
						  ReadOnly = true,
						  AllowDelete = false
					  } : null
			  }
			.Union(
							CartData.Addons.Select(o => new
							{
								Item = IsChangingQuantity ? ES.Services.Ecommerce.GetEcProductWitArchivedPrices(o.Key) : ES.Services.Ecommerce.GetEcProduct(o.Key),
								Qty = o.Value.Qty,
								IsDomain = o.Value.IsDomain,
								Domains = o.Value.Domains,
								PriceId = o.Value.PriceId,
								OverridenPrice = o.Value.OverridenPrice,
								QtyReadonly = o.Value.QtyReadonly
							})
							.Select(o1 =>
							{
								int planId = o1.Item.PlanId;
								int? imageId = o1.Item.ImageId;
								// Domain add-ons list their domain names, e.g. a product "Domain"
								// with a.com and b.net shows "Domain (a.com, b.net)".
								string name = o1.Item.Name + (o1.IsDomain ? " (" + string.Join(", ", o1.Domains.Select(o2 => o2.Name)) + ")" : "");
								// Without a product setup fee, one DomainTransferFee is charged
								// per transfer domain, e.g. two transfers at 10 each give 20.
								var setupFee = o1.Item.SetupFee ?? (o1.Domains?.Where(o2 => o2.IsTransfer).Sum(o2 => o1.Item.DomainTransferFee) ?? 0);
								int quantity = o1.Qty;
								var overridenPrice = o1.OverridenPrice;
								// Takes an enabled price tied to the parent hosting plan when the
								// add-on has no PriceId, or any price whose id equals the add-on's
								// PriceId.
								var price = o1.Item.Prices.FirstOrDefault(o => (!o.Disabled && (o1.PriceId == null && o.ParentPlanId == ParentHostingPlan.PlanId) || o.PriceId == o1.PriceId));
								// When changing quantity, only the difference is priced: old 3 and
								// new 5 give 2, and an empty baseline gives 0; otherwise the full
								// quantity is priced.
								int qtyForCalculatePrice = IsChangingQuantity ? string.IsNullOrEmpty(hdnOldQty.Value) ? 0 : o1.Qty - int.Parse(hdnOldQty.Value) : o1.Qty;
								var overriddenSetupFee = o1.OverridenPrice;
								// Private domains are counted separately because GetPrice takes
								// their number as an extra input.
								int privateDomainsCount = o1.Domains?.Count(o2 => o2.IsPrivate) ?? 0;
								decimal subtotalVal = price.GetPrice(qtyForCalculatePrice, overriddenSetupFee, privateDomainsCount);
								return new
								{
									PlanId = planId,
									ImageId = imageId,
									Name = name,
									SetupFee = setupFee,
									Quantity = quantity,
									OverridenPrice = overridenPrice,
									SubtotalVal = subtotalVal,
									ReadOnly = o1.IsDomain || o1.QtyReadonly,
									AllowDelete = true
								};
							})
						)
						.Where(o => o != null)
						.ToArray();

			// Grand total adds each row's subtotal and its setup fee, with an overridden setup fee
			// taking priority: subtotal 30, setup fee 5 and an override of 0 give 30.
			lblTotalValue.Text = Subscriptions_Add.FormatMoney(items.Sum(o => o.SubtotalVal + (o.OverridenPrice?.SetupFee ?? o.SetupFee)));
			repeaterCart.DataSource = items
						.Select(o =>
						{
							// Unit price divides the subtotal by the quantity that was priced,
							// e.g. subtotal 20 over a change of 2 gives 10. A zero subtotal shows
							// 0 without dividing, and UnitPriceVal prefers an overridden price.
							return new
							{
								PlanId = o.PlanId,
								ImageId = o.ImageId,
								DefaultImage = "~/App_Themes/" + Page.Theme + "/images/defaultproduct64.png",
								TotalHeader = o.Name,
								SetupFee = Subscriptions_Add.FormatMoney(o.OverridenPrice?.SetupFee ?? o.SetupFee),
								Quantity = o.Quantity,
								Total = o.OverridenPrice?.SetupFee ?? o.SetupFee,
								UnitPriceVal = o.OverridenPrice.Price ?? (o.SubtotalVal != decimal.Zero ? o.SubtotalVal / (IsChangingQuantity ? string.IsNullOrEmpty(hdnOldQty.Value) ? 1 : o.Quantity - int.Parse(hdnOldQty.Value) : o.Quantity) : 0),
								UnitPrice = Subscriptions_Add.FormatMoney(o.SubtotalVal == decimal.Zero ? decimal.Zero : o.SubtotalVal / (IsChangingQuantity ? string.IsNullOrEmpty(hdnOldQty.Value) ? 1 : o.Quantity - int.Parse(hdnOldQty.Value) : o.Quantity)),
								SubtotalVal = Subscriptions_Add.FormatMoney(o.SubtotalVal + (o.OverridenPrice?.SetupFee ?? o.SetupFee)),
								ReadOnly = o.ReadOnly,
								AllowDelete = o.AllowDelete
							};
						})
						.ToArray();
			repeaterCart.DataBind();
			// The cart, Proceed and Clear are shown only when at least one row remains; Clear also
			// stays hidden while changing quantity.
			divCart.Visible = items.Any();
			btnProceed.Visible = items.Any();
			btnClearCart.Visible = items.Any() && !IsChangingQuantity;
		}

		int[] _azureEnabledPlanIds;
		/// <summary>
		/// Plan ids that have the Mos.EnableAzureSubscriptions boolean quota, fetched once per
		/// instance; these rows can show the minimum billing date calendar.
		/// </summary>
		public int[] AzureEnabledPlansIds => _azureEnabledPlanIds ?? (_azureEnabledPlanIds = ES.Services.Ecommerce.GetHostingPlanIdsWithEnabledBooleanQuota("Mos.EnableAzureSubscriptions"));

		protected void repeaterCart_OnItemCommand(object source, RepeaterCommandEventArgs e)
		{
			if (e.CommandName == "DeleteItem")
			{
				// CommandArgument carries the plan id; only add-ons are removed, because the
				// hosting row has AllowDelete set to false.
				int planId = int.Parse(e.CommandArgument.ToString());
				CartData.Addons.Remove(planId);
				BindCartItems();
				ShoppingCartIcon.UpdateIconTitle();
			}
		}

		protected void OnQuantityTextChanged(object sender, EventArgs e)
		{
			var txt = (TextBox)sender;
			// The row's plan id comes from the hidden field in the same repeater item.
			int addonId = int.Parse(((HiddenField)txt.NamingContainer.FindControl("hdnPlanId")).Value);

			int qty;
			// Text that does not parse becomes 1; any integer that parses is stored as typed.
			if (!int.TryParse(txt.Text.Trim(), out qty))
			{
				qty = 1;
			}
			CartData.Addons[addonId].Qty = qty;
			BindCartItems();
		}

		protected void bntProceed_Click(object sender, EventArgs e)
		{
			// Server validators in the billingDates group must pass before any redirect.
			Page.Validate("billingDates");
			if (!Page.IsValid)
			{
				return;
			}

			// Addons is a comma list of "planId|qty", with "|existingPackageId" added when
			// attaching is allowed, e.g. "12|3|-1,15|1|-1"; PlanId is sent only for a new
			// subscription.
			var url = EditUrl("UserID", PanelSecurity.SelectedUserId.ToString(), "subscriptions_add_summary",
							CartData.ParentSubscriptionId == null ? "PlanId=" + ParentHostingPlan.PlanId : null,
							"PriceId=" + CartData.HostingPlanPriceId,
							// пара значений "План-количество" разделенных символом |, склеенных запятой
							"Addons=" + String.Join(",", CartData.Addons.Select(o => o.Key.ToString() + "|" + o.Value.Qty.ToString() + (AllowAttachSpace ? "|" + o.Value.ExistingPackageId.ToString() : ""))),
							PackageId != -1 ? "PackageId=" + PackageId : null,
							CartData.ParentSubscriptionId.HasValue ? "ParentId=" + CartData.ParentSubscriptionId : null,
							String.IsNullOrEmpty(PanelRequest.Context) ? null : "Context=" + PanelRequest.Context);

			// The first visible calendar's date is kept in the cart for the next page, before the
			// redirect ends this request.
			CartData.MinAzureBillingDate = GetSelectedMinAzureBillingDate();

			if (IsEcommerceCustomer)
			{
				Response.Redirect(url);
			}
			else
			{
				// Non-customers set up a payment profile first, with the summary URL passed
				// encoded as CheckoutUrl.
				string checkoutUrl = Server.UrlEncode(url);
				Response.Redirect(EditUrl("UserID", PanelSecurity.SelectedUserId.ToString(), "payment_profiles_edit", "CheckoutUrl=" + checkoutUrl));
			}
		}

		// выбор тарифов и Space-ов
		protected void repeaterCart_OnItemDataBound(object sender, RepeaterItemEventArgs args)
		{
			if (args.Item.ItemType == ListItemType.Item || args.Item.ItemType == ListItemType.AlternatingItem)
			{
				// Data items are anonymous types, so PlanId is read through reflection.
				var productItemPlanId = (int)args.Item.DataItem.GetType().GetProperty("PlanId").GetValue(args.Item.DataItem);

				if (!IsChangingQuantity)
				{
					BindSpacesForProductItem(args, productItemPlanId);
					BindTermsForProductItem(args, productItemPlanId);
				}
				else
				{
					// While changing quantity the term is fixed: the dropdown is hidden and the
					// add-on's current price name is shown instead.
					var ddlTermItem = (DropDownList)args.Item.FindControl("ddlTerm");
					ddlTermItem.Visible = false;

					var lblTermItem = (Label)args.Item.FindControl("lblTermValue");
					var productPrice = ES.Services.Ecommerce.GetProductPrice(CartData.Addons[productItemPlanId].PriceId.GetValueOrDefault());
					if (productPrice != null)
					{
						lblTermItem.Text = productPrice.Name;
						lblTermItem.Visible = true;
					}

					var txtItemOldQty = (TextBox)args.Item.FindControl("txtOldQuantity");
					// The old quantity shows the stored baseline, or the current cart quantity
					// when no baseline has been kept yet.
					txtItemOldQty.Text = String.IsNullOrEmpty(hdnOldQty.Value) ? CartData.Addons[productItemPlanId].Qty.ToString() : hdnOldQty.Value;
				}
			}
		}

		private void BindTermsForProductItem(RepeaterItemEventArgs args, int productItemPlanId)
		{
			var termsDdl = (DropDownList)args.Item.FindControl("ddlTerm");
			// Only enabled prices are offered; add-on rows also need prices tied to the parent
			// hosting plan.
			var availableTerms = (
				from x in ES.Services.Ecommerce.GetProductPrices(productItemPlanId, false)
				where false == x.Disabled && (productItemPlanId != ParentHostingPlan.PlanId ? x.ParentPlanId == ParentHostingPlan.PlanId : true)
				select new
				{
					name = x.Name,
					id = x.PriceId
				}
				).ToArray();
			termsDdl.DataSource = availableTerms;

			if (availableTerms.Any())
			{
				// When no term is chosen yet, the first one is selected and stored in CartData; a
				// SelectedValue set before DataBind is applied once the list binds.
				if (productItemPlanId == ParentHostingPlan.PlanId)
				{
					var hostingPlanPriceId = CartHostingPlanPrice?.PriceId;
					if (hostingPlanPriceId == null)
					{
						hostingPlanPriceId = availableTerms[0].id;
						CartData.HostingPlanPriceId = hostingPlanPriceId;
						termsDdl.SelectedIndex = 0;
					}
					else
					{
						termsDdl.SelectedValue = hostingPlanPriceId.ToString();
					}
				}
				else
				{
					var addonPriceId = CartData.Addons[productItemPlanId].PriceId;
					if (addonPriceId == null)
					{
						addonPriceId = availableTerms[0].id;
						CartData.Addons[productItemPlanId].PriceId = addonPriceId;
						termsDdl.SelectedIndex = 0;
					}
					else
					{
						termsDdl.SelectedValue = addonPriceId.ToString();
					}
				}
			}
			termsDdl.DataBind();
		}

		private void BindSpacesForProductItem(RepeaterItemEventArgs args, int productItemPlanId)
		{
			var dll = (DropDownList)args.Item.FindControl("ddlSpace");
			// Index 0 is the "new space" entry with id -1, followed by the user's packages that
			// have no subscription for this plan.
			if (productItemPlanId == ParentHostingPlan.PlanId) // space
			{
				var availableSpaces = new[] { new { id = -1, name = GetLocalizedString("lblNewSpace.Text") } }
				.Union(
					ES.Services.Ecommerce.GetPackagesWithoutSubscriptions(PanelSecurity.SelectedUserId, productItemPlanId)
					.Select(o => new { id = o.PackageId, name = o.PackageName })
				).ToArray();

				dll.DataSource = availableSpaces;
				// The space is locked while the cart holds any domain add-on.
				dll.Enabled = CartData.Addons.All(o => !o.Value.IsDomain);
				dll.SelectedValue = PackageId.ToString();
			}
			else // add-on
			{
				var availableAddons = new[] { new { id = -1, name = GetLocalizedString("lblNewAddon.Text") } }
				.Union(
					ES.Services.Ecommerce.GetPackageAddonsWithoutSubscriptions(PackageId > 0 ? PackageId : ParentSubscription?.PackageId ?? -1, productItemPlanId)
					.Select(o => new { id = o.PackageAddonId, name = o.PlanName })
				).ToArray();
				dll.DataSource = availableAddons;

				int existingPackageId = CartData.Addons[productItemPlanId].ExistingPackageId;
				// A stored existing add-on is selected only if it is still listed; otherwise the
				// "new" entry stays selected.
				if (availableAddons.Any(i => i.id == existingPackageId))
				{
					dll.SelectedValue = existingPackageId.ToString();
				}
			}
			// After binding, the calendar is shown only for Azure-enabled plans with an existing
			// space or add-on chosen, meaning an index above the "new" entry.
			dll.DataBind();

			(((CalendarControl)args.Item.FindControl("minBillingDate")).Visible) = AzureEnabledPlansIds.Any(p => p == productItemPlanId) && dll.SelectedIndex > 0;
		}

		protected void ddlTerm_OnSelectedIndexChanged(object sender, EventArgs e)
		{
			var ddl = (DropDownList)sender;
			int addonId = int.Parse(((HiddenField)ddl.NamingContainer.FindControl("hdnPlanId")).Value);
			// An empty selection is stored as -1.
			int selectedId = string.IsNullOrEmpty(ddl.SelectedValue) ? -1 : int.Parse(ddl.SelectedValue);
			if (addonId == ParentHostingPlan.PlanId)
			{
				CartData.HostingPlanPriceId = selectedId;
			}
			else
			{
				CartData.Addons[addonId].PriceId = selectedId;
			}

			BindCartItems();
		}

		protected void ddlSpace_OnSelectedIndexChanged(object sender, EventArgs e)
		{
			var ddl = (DropDownList)sender;
			var parentItem = (RepeaterItem)ddl.NamingContainer;
			int planId = int.Parse(((HiddenField)parentItem.FindControl("hdnPlanId")).Value);
			int selectedId = string.IsNullOrEmpty(ddl.SelectedValue) ? -1 : int.Parse(ddl.SelectedValue);

			if (planId == ParentHostingPlan.PlanId)
			{
				// Add-ons belonged to the former space, so every attachment is reset to -1 before
				// rebinding.
				PackageId = selectedId;
				// потребуется переоформить Add-ons-ы
				foreach (var addon in CartData.Addons)
				{
					addon.Value.ExistingPackageId = -1;
				}
				BindCartItems();
			}
			else
			{
				// Choosing "new" unlocks the quantity; choosing an existing add-on copies its
				// quantity and locks it, both in the text box and in the cart.
				var txt = (TextBox)parentItem.FindControl("txtQuantity");
				txt.Enabled = true;
				CartData.Addons[planId].QtyReadonly = false;
				if (selectedId > 0)
				{
					var pa = ES.Services.Packages.GetPackageAddon(selectedId);
					txt.Text = pa.Quantity.ToString();
					txt.Enabled = false;
					CartData.Addons[planId].Qty = pa.Quantity;
					CartData.Addons[planId].QtyReadonly = true;
				}
				CartData.Addons[planId].ExistingPackageId = selectedId;
			}

			((CalendarControl)((Control)sender).Parent.FindControl("minBillingDate")).Visible = AzureEnabledPlansIds.Any(p => p == planId) && ddl.SelectedIndex > 0;

		}

		protected bool IsInCart(int planId)
		{
			// Both the add-on and hosting plan dictionaries are checked.
			return CartData.Addons.ContainsKey(planId) || CartData.HostingPlan.ContainsKey(planId);
		}

		protected void btnClearCart_Click(object sender, EventArgs e)
		{
			ClearCart();
		}

		void ClearCart()
		{
			CartData.ClearCart();
			// Clearing the cached plan makes the next bind resolve it again from the emptied cart.
			_parentHostingPlan = null;
			BindCartItems();
			ShoppingCartIcon.UpdateIconTitle();
			ShoppingCartIcon.Visible = false;
		}

		protected void btnContinueShopping_Click(object sender, EventArgs e)
		{
			// Continues shopping in the chosen space when one is set.
			Response.Redirect(EditUrl("UserID", PanelSecurity.SelectedUserId.ToString(), "subscriptions_buy",
				PackageId == -1 ? null : "PackageId=" + PackageId,
				null));
		}

		protected void btnPurchaseDomain_Click(object sender, EventArgs e)
		{
			// SpaceID is the cart's package for a new subscription, else the parent subscription's
			// package; a null package id turns into an empty string.
			Response.Redirect(PortalControlBase.EditUrlStat(
				"SpaceDomains",
				"Domains",
				"SpaceID", (CartData.ParentSubscriptionId == null ? CartData.PackageId : ParentSubscription.PackageId).ToString(),
				"register_domain", "DialogType=Register"
			));
		}

		#region Price and SetupFee overriding
		/// <summary>
		/// Overrides are off while changing quantity and otherwise follow CartData's permission
		/// checks.
		/// </summary>
		protected bool PriceOverrideAllowed => !IsChangingQuantity && Code.CartData.PriceOverrideAllowed();
		protected bool SetupFeeOverrideAlloved => !IsChangingQuantity && Code.CartData.SetupFeeOverrideAllowed();

		/// <summary>
		/// The override is written to whichever dictionary holds the plan, and to both if both do;
		/// the row then returns to read-only view and all rows are rebuilt.
		/// </summary>
		void SetOverridenPrice(object sender, decimal? value)
		{
			var parentItem = (RepeaterItem)((LinkButton)sender).NamingContainer;
			int planId = int.Parse(((HiddenField)parentItem.FindControl("hdnPlanId")).Value);
			if (CartData.HostingPlan.ContainsKey(planId))
			{
				CartData.HostingPlan[planId].OverridenPrice.Price = value;
			}
			if (CartData.Addons.ContainsKey(planId))
			{
				CartData.Addons[planId].OverridenPrice.Price = value;
			}

			parentItem.FindControl("divPriceReadonly").Visible = true;
			parentItem.FindControl("divPriceEditable").Visible = false;

			BindCartItems();
		}

		void SetOverridenSetupFee(object sender, decimal? value)
		{
			var parentItem = (RepeaterItem)((LinkButton)sender).NamingContainer;
			int planId = int.Parse(((HiddenField)parentItem.FindControl("hdnPlanId")).Value);
			if (CartData.HostingPlan.ContainsKey(planId))
			{
				CartData.HostingPlan[planId].OverridenPrice.SetupFee = value;
			}
			if (CartData.Addons.ContainsKey(planId))
			{
				CartData.Addons[planId].OverridenPrice.SetupFee = value;
			}

			parentItem.FindControl("divSetupFeeReadonly").Visible = true;
			parentItem.FindControl("divSetupFeeOverrideEditable").Visible = false;

			BindCartItems();
		}

		protected void linkOverridePrice_OnClick(object sender, EventArgs e)
		{
			var parentItem = (RepeaterItem)((LinkButton)sender).NamingContainer;
			parentItem.FindControl("divPriceReadonly").Visible = false;
			parentItem.FindControl("divPriceEditable").Visible = true;
		}

		protected void linkOverridePriceOk_OnClick(object sender, EventArgs e)
		{
			var txt = (TextBox)((RepeaterItem)((LinkButton)sender).NamingContainer).FindControl("txtOverriddenPrice");
			// Empty or unparsable text leaves null, which clears the override just as Reset does.
			decimal? priceOverride = null;

			decimal val;
			if (!String.IsNullOrEmpty(txt.Text.Trim()) && decimal.TryParse(txt.Text.Trim(), out val))
			{
				priceOverride = decimal.Parse(txt.Text.Trim());
			}

			SetOverridenPrice(sender, priceOverride);
		}

		protected void linkOverridePriceReset_OnClick(object sender, EventArgs e)
		{
			SetOverridenPrice(sender, null);
		}

		protected void linkOverridePriceCancel_OnClick(object sender, EventArgs e)
		{
			var parentItem = (RepeaterItem)((LinkButton)sender).NamingContainer;

			parentItem.FindControl("divPriceReadonly").Visible = true;
			parentItem.FindControl("divPriceEditable").Visible = false;

			// Rebinding restores the displayed values, discarding the unsaved edit.
			BindCartItems();
		}

		protected void linkOverrideSetupFee_OnClick(object sender, EventArgs e)
		{
			var parentItem = (RepeaterItem)((LinkButton)sender).NamingContainer;
			parentItem.FindControl("divSetupFeeReadonly").Visible = false;
			parentItem.FindControl("divSetupFeeOverrideEditable").Visible = true;
		}

		protected void linkOverridenSetupCancel_OnClick(object sender, EventArgs e)
		{
			var parentItem = (RepeaterItem)((LinkButton)sender).NamingContainer;
			parentItem.FindControl("divSetupFeeReadonly").Visible = true;
			parentItem.FindControl("divSetupFeeOverrideEditable").Visible = false;
			BindCartItems();
		}

		protected void linkOverridenSetupFeeOk_OnClick(object sender, EventArgs e)
		{
			var txt = (TextBox)((RepeaterItem)((LinkButton)sender).NamingContainer).FindControl("txtOverridenSetupFee");
			decimal? priceOverride = null;

			decimal val;
			if (!String.IsNullOrEmpty(txt.Text.Trim()) && decimal.TryParse(txt.Text.Trim(), out val))
			{
				priceOverride = decimal.Parse(txt.Text.Trim());
			}

			SetOverridenSetupFee(sender, priceOverride);
		}

		protected void linkOverridenSetupReset_OnClick(object sender, EventArgs e)
		{
			SetOverridenSetupFee(sender, null);
		}
		#endregion

		protected void dateValidator_OnServerValidate(object source, ServerValidateEventArgs args)
		{
			var validator = (CalendarControl)((Control)source).Parent.FindControl("minBillingDate");
			// A hidden calendar always passes; a visible one must hold today or an earlier date.
			args.IsValid = !validator.Visible || validator.SelectedDate <= DateTime.Today;
		}

		protected void Page_PreRender(object sender, EventArgs e)
		{
			// The column stays visible if any row shows its calendar; every row is checked.
			bool show = true;
			foreach (RepeaterItem row in repeaterCart.Items)
			{
				show &= !row.FindControl("minBillingDate").Visible;
			}
			if (show)
			{
				ShowMinBillingDatesColumn(false);
			}
		}

		private void ShowMinBillingDatesColumn(bool show)
		{
			foreach (RepeaterItem repeaterItem in repeaterCart.Items)
			{
				repeaterItem.FindControl("tdMinBillingDate").Visible = show && !IsChangingQuantity;
			}
			thMinBillingDate.Visible = show && !IsChangingQuantity;
		}

		private DateTime? GetSelectedMinAzureBillingDate()
		{
			// Only the first visible calendar's date is used, even when several rows show one.
			foreach (RepeaterItem row in repeaterCart.Items)
			{
				CalendarControl calendar;
				if ((calendar = (CalendarControl)row.FindControl("minBillingDate")).Visible)
				{
					return calendar.SelectedDate;
				}
			}
			return null;
		}
	}
}

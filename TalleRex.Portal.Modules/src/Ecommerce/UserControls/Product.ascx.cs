/*
 * Edits the storefront product attached to a hosting plan, or to an add-on when the ctl query
 * value is edit_addon or add_addon. BindProduct fills the dropdowns and, in edit mode, the fields
 * from the stored product. The price list and chosen parent plans travel between server and
 * browser as JSON in hidden fields, which the add-on add and delete handlers rewrite. SaveChanges
 * creates, updates or deletes the product from the form, and OnQuotaChanged reruns BindQuotas only
 * after BindProduct has marked the control bound.
 */
using TalleRex.EnterpriseServer;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using TalleRex.EnterpriseServer.Base.Ecommerce;
using TalleRex.Providers.Ecommerce;
using System.Web.Script.Serialization;
using EcProduct = TalleRex.EnterpriseServer.Base.Ecommerce.Product;

namespace TalleRex.Portal.Ecommerce.UserControls
{
    public partial class Product : TalleRexControlBase
    {
        public bool PopularMarkEnabled { get; set; }

        protected void Page_Load(object sender, EventArgs e)
        {
            var cs = Page.ClientScript;
            cs.RegisterClientScriptInclude("jquery", ResolveUrl("~/Scripts/libs/jquery-1.12.3.min.js"));
            cs.RegisterClientScriptInclude("jqueryvalidate", ResolveUrl("~/Scripts/plugin/jquery-validate/jquery.validate.min.js"));
            cs.RegisterClientScriptInclude("knockout", ResolveUrl("~/Scripts/knockout-3.4.0.js"));

            chbPopular.Visible = lblPopular.Visible = PopularMarkEnabled;

            // The add-on grid handlers are attached on every load, because handlers added in code
            // are not kept across postbacks.
            if (IsAddon)
            {
                addonPrices.PlanAdded += AddPlanToAddon_Click;
                addonPrices.PlanDeleted += DeletePlanFromAddon_Click;
            }
        }

        public bool Binded
        {
            // The flag is stored as the string form of a bool, so it reads true only after the
            // setter stored "True"; a missing entry means BindProduct has not run for this view
            // state.
            get { return ViewState["ProductBinded"] != null && ViewState["ProductBinded"].ToString() == bool.TrueString; }
            set { ViewState["ProductBinded"] = value.ToString(); }
        }

        private bool IsAddon => Request["ctl"] == "edit_addon" || Request["ctl"] == "add_addon";

        public void BindProduct(HostingPlanQuotaInfo[] quotas)
        {
            // A "-" entry with Id 0 leads the list; GetProduct maps the value "0" back to no
            // category.
            ddlCategory.DataSource = new[] { new ProductCategory { Name = "-", Id = 0 } }
            .Union(ES.Services.Ecommerce.GetEcProductCategories(PanelSecurity.SelectedUserId))
            .ToList();
            ddlCategory.DataBind();

            // Both tax dropdowns share one list, filled from the service only when tax lookup is
            // enabled; otherwise it holds just the "-" placeholder, whose empty code sorts first
            // under OrderBy.
            var taxJarCategories = ES.Services.Ecommerce.IsTaxJarEnabled()
                ? new[] { new TaxJarCategory {Name = "-", ProductTaxCode = ""} }
                    .Union(ES.Services.Ecommerce.GetTaxJarCategories(PanelSecurity.SelectedUserId))
                    .OrderBy(item=>item.ProductTaxCode)
                    .ToList()
                : new[] { new TaxJarCategory { Name = "-", ProductTaxCode = "" } }.ToList()
                ;
            ddlTaxJarCategory.DataSource = ddlTaxJarCategorySetup.DataSource = taxJarCategories;
            ddlTaxJarCategory.DataBind();
            ddlTaxJarCategorySetup.DataBind();

            hdnIsAddon.Value = IsAddon ? "1" : "0";

            // PlanId comes from the request; 0 means a new plan, so no stored product is loaded.
            var product = IsEditMode ? ES.Services.Ecommerce.GetEcProduct(PlanId) : null;

            // One chained assignment: the form panel, the enable checkbox and the validators are
            // all on only when a stored product exists.
            pnlProduct.Visible = chkEnabled.Checked = ValidationEnabled = product != null;
            if (product != null)
            {
                txtName.Text = product.Name;
                ckeDetails.Text = product.Description;
                txtCost.Text = $"{product.Cost:F}";
                txtSetupFee.Text = $"{product.SetupFee:F}";
                txtDomainTransferFee.Text = $"{product.DomainTransferFee:F}";
                imageUpload.FileId = product.ImageId;
                // A null category selects the "-" entry.
                ddlCategory.SelectedValue = (product.CategoryId ?? 0).ToString();
                ckeFeatures.Text = product.ProductInfo;
                ddlTaxJarCategory.SelectedValue = product.TaxCategory;
                ddlTaxJarCategorySetup.SelectedValue = product.TaxCategorySetup;
                if (product.Popular.HasValue)
                {
                    chbPopular.Checked = product.Popular.Value;
                }
                if (IsAddon)
                {
                    var prices = product.Prices.ToList();
                    var items = ES.Services.Ecommerce.GetCustomerProducts(PanelSecurity.SelectedUserId, false);
                    List <EcProduct> addons = new List<EcProduct>();
                    foreach(var p in prices) 
                    {
                        // A price without a direct parent plan is resolved through its parent
                        // price; with no parent price, GetValueOrDefault asks for price 0.
                        var planId = p.ParentPlanId ?? ES.Services.Ecommerce.GetProductPrice(p.ParentPriceId.GetValueOrDefault()).PlanId;
                        // SingleOrDefault gives null when the plan is not among the customer's
                        // products and throws if two share the PlanId.
                        var plan = items.Where(x => x.PlanId == planId).SingleOrDefault();
                        // Each parent plan is kept once even when several of its prices are
                        // linked.
                        if (plan != null && !addons.Any(x => x.PlanId == planId))
                            addons.Add(plan);
                        p.ParentPlanName = plan?.Name;
                    }
                    // Prices are written after the loop so the hidden field carries the filled-in
                    // ParentPlanName values.
                    Prices = prices.ToArray();
                    addonPrices.SetProducts(addons.ToArray());
                    SelectedPlans = addons.ToArray();
                }
                else
                {
                    Prices = product.Prices.ToArray();
                }
            }
            rowAddonPlans.Visible = IsAddon;
            BindQuotas(quotas);
            Binded = true;
        }

        public EcProduct[] SelectedPlans
        {
            get
            {
                // An empty field yields an empty array; otherwise the JSON stored in the field is
                // deserialized.
                var value = hdnSelectedPlans.Value;
                if (String.IsNullOrEmpty(value))
                {
                    return new EcProduct[] { };
                }
                var res = new JavaScriptSerializer().Deserialize<EcProduct[]>(value);
                return res == null || res.Length != 0 ? res : new EcProduct[] { };
            }
            set
            {
                var json = "";
                // Null or empty arrays are written as an empty string, which the getter turns back
                // into an empty array.
                if (value != null && value.Length > 0)
                {
                    json = new JavaScriptSerializer().Serialize(value);
                }
                hdnSelectedPlans.Value = json;
            }
        }

        public ProductPrice[] Prices
        {
            get
            {
                var value = hdnProductPrices.Value;
                if (String.IsNullOrEmpty(value))
                {
                    return new ProductPrice[] { };
                }
                var res = new JavaScriptSerializer().Deserialize<ProductPrice[]>(value);
                return res == null || res.Length != 0 ? res : new ProductPrice[] { };
            }
            set
            {
                var json = "";
                if (value != null && value.Length > 0)
                {
                    json = new JavaScriptSerializer().Serialize(value);
                }
                hdnProductPrices.Value = json;
            }
        }

        public string ValidationGroup
        {
            get { return valRequiredName.ValidationGroup; }
            // The group is applied to all four validators but read back from the name validator
            // alone.
            set { valRequiredName.ValidationGroup =valRegexSetupFee.ValidationGroup = valRegexCost.ValidationGroup = valRegexDomainTransferFee.ValidationGroup = value; }
        }

        private bool ValidationEnabled
        {
            get { return valRequiredName.Enabled; }
            set { valRequiredName.Enabled =valRegexSetupFee.Enabled = valRegexCost.Enabled = valRegexDomainTransferFee.Enabled = value; }
        }

        private int PlanId => PanelRequest.PlanID;

        private bool IsEditMode => PlanId != 0;

        public void SaveChanges(int planId, bool forceDelete)
        {
            // In edit mode the stored product is looked up by the planId argument. A checked,
            // non-forced save updates it, or creates it when absent; otherwise an existing product
            // is deleted. For a new plan a product is only ever created.
            if (IsEditMode)
            {
                var product = ES.Services.Ecommerce.GetEcProduct(planId);
                if (chkEnabled.Checked && !forceDelete)
                {
                    if (product != null)
                        ES.Services.Ecommerce.UpdateEcProduct(GetProduct(planId));
                    else
                        ES.Services.Ecommerce.CreateEcProduct(GetProduct(planId));
                }
                else if (product != null)
                    ES.Services.Ecommerce.DeleteEcProduct(PlanId);
            }
            else if (chkEnabled.Checked && !forceDelete)
            {
                ES.Services.Ecommerce.CreateEcProduct(GetProduct(planId));
            }
        }

        /// <summary>
        /// Blank fee boxes become null; other text goes through decimal.Parse, which throws on text
        /// it cannot read as a number. An empty or "0" category becomes null. Prices are whatever
        /// the hidden field holds at postback.
        /// </summary>
        private EcProduct GetProduct(int planId)
        {
            return new EcProduct
            {
                PlanId = planId,
                Name = txtName.Text.Trim(),
                Description = ckeDetails.Text.Trim(),
                Cost = !String.IsNullOrWhiteSpace(txtCost.Text) ? decimal.Parse(txtCost.Text.Trim()) as decimal? : null,
                SetupFee = !String.IsNullOrWhiteSpace(txtSetupFee.Text) ? decimal.Parse(txtSetupFee.Text.Trim()) as decimal? : null,
                DomainTransferFee = !String.IsNullOrWhiteSpace(txtDomainTransferFee.Text) ? decimal.Parse(txtDomainTransferFee.Text.Trim()) as decimal? : null,
                ImageId = imageUpload.FileId,
                Prices = Prices.ToList(),
                CategoryId = !String.IsNullOrEmpty(ddlCategory.SelectedValue) && ddlCategory.SelectedValue != "0" ? int.Parse(ddlCategory.SelectedValue) as int? : null,
                ProductInfo = ckeFeatures.Text,
                TaxCategory = ddlTaxJarCategory.SelectedValue,
                TaxCategorySetup = ddlTaxJarCategorySetup.SelectedValue,
                Popular = chbPopular.Checked
            };

        }

        protected void chkEnabled_CheckedChanged(object sender, EventArgs e)
        {
            // Turning the validators off along with the panel keeps the fields of a disabled
            // product from blocking the save.
            pnlProduct.Visible = chkEnabled.Checked;
            ValidationEnabled = chkEnabled.Checked;
        }

        protected void AddPlanToAddon_Click(object sender, EventArgs e)
        {
            List<ProductPrice> prices = Prices.ToList();
            foreach (EcProduct selectedPlan in addonPrices.AllGridItems)
            {
                // The query is deferred, so each Contains rereads the current list, and prices
                // added for an earlier plan in this same loop already count as existing.
                var existingParentIds = prices.Select(x => x.ParentPriceId).Distinct();
                selectedPlan.Prices = ES.Services.Ecommerce.GetProductPrices(selectedPlan.PlanId, false).ToList();
                foreach(var x in selectedPlan.Prices)
                {
                    // Prices already linked through ParentPriceId are skipped, so adding the same
                    // plan twice does not duplicate its prices.
                    if (!existingParentIds.Contains(x.PriceId))
                    {
                        x.ParentPlanId = selectedPlan.PlanId;
                        x.ParentPlanName = selectedPlan.Name;
                        // Each copied price becomes an add-on price. For example, plan 12's price
                        // with PriceId 40 becomes ParentPlanId 12, ParentPriceId 40, PlanId set to
                        // this control's plan, PriceId 0 and Price 0.
                        x.ParentPriceId = x.PriceId;
                        x.PlanId = PlanId;
                        x.PriceId = 0;
                        x.Price = default(decimal);
                        prices.Add(x);
                    }
                }

            }
            Prices = prices.ToArray();
            SelectedPlans = addonPrices.AllGridItems.ToArray();
        }

        protected void DeletePlanFromAddon_Click(object sender, EventArgs e)
        {
            if (Prices.Any())
            {
                var prices = Prices.ToList();
                var priceToRemoveList = new List<ProductPrice>();
                foreach (EcProduct deletedPlan in addonPrices.SelectedGridItems)
                {
                    // All prices of every plan ticked for removal are gathered from the service.
                    priceToRemoveList.AddRange(ES.Services.Ecommerce.GetProductPrices(deletedPlan.PlanId, false).ToList());
                }
                // The loop reads a fresh copy from the hidden field while removing from the
                // separate list, so RemoveAll does not disturb the enumeration.
                foreach (var priceItem in Prices)
                {
                    if (priceToRemoveList.Any(item => item.PriceId == priceItem.ParentPriceId))
                    {
                        prices.RemoveAll(x => x.ParentPriceId == priceItem.ParentPriceId);
                    }
                }
                Prices = prices.ToArray();
                // The unticked plans remain as the selection.
                SelectedPlans = addonPrices.UnselectedGridItems.ToArray();
            }
        }

        public void OnQuotaChanged(HostingPlanQuotaInfo[] quotas)
        {
            // Quota changes that arrive before BindProduct has run are ignored.
            if (!Binded)
                return;
            BindQuotas(quotas);
        }
        
        public void BindQuotas(HostingPlanQuotaInfo[] quotas)
        {
            // The quota id is fetched once and cached in view state as a string; the assignment
            // inside ?? stores it on the first call.
            int topLevelQuotaId = int.Parse((ViewState["TopLevelDomainQuotaId"] ??
                (ViewState["TopLevelDomainQuotaId"] = ES.Services.DomainRegistrar.GetQuotaIdByName("DomainRegistrar.TopLevelDomains").ToString())).ToString());
            // The transfer-fee row shows only for add-ons whose quotas include the
            // top-level-domain quota with a nonzero value; hdnIsDomain receives lowercase "true"
            // or "false".
            var isDomain = IsAddon && quotas.Any(o => o.QuotaId == topLevelQuotaId && o.QuotaValue != 0);
            rowDomainTransferFee.Visible = isDomain;
            hdnIsDomain.Value = isDomain.ToString().ToLower();
        }
    }
}

/*
 * Edits the policy list of top-level domains as JSON kept in a hidden field. BindSettings writes
 * each policy domain together with the products whose quota covers it. SaveSettings reads the
 * edited field back and stores the names and product ids through the domain registrar service.
 */
using TalleRex.EnterpriseServer;
using TalleRex.EnterpriseServer.Base.DomainRegistrar;
using TalleRex.WebPortal;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Web.UI.WebControls;

namespace TalleRex.Portal.DomainRegistrar
{
    public partial class SettingsBackupReportPolicy : TalleRexControlBase, IUserSettingsEditorControl
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            var cs = Page.ClientScript;

            // ClientScriptManager ignores a repeat registration under the same key, so each
            // library is included only once per page.
            cs.RegisterClientScriptInclude("jquery", ResolveUrl("~/Scripts/libs/jquery-1.12.3.min.js"));
            cs.RegisterClientScriptInclude("jqueryvalidate", ResolveUrl("~/Scripts/plugin/jquery-validate/jquery.validate.min.js"));
            cs.RegisterClientScriptInclude("knockout", ResolveUrl("~/Scripts/knockout-3.4.0.js"));

            this.ModuleTitleName(GetLocalizedString("locModuleTitle.Text"));
        }

        public void BindSettings(UserSettings settings)
        {
            var products = ES.Services.DomainRegistrar.GetAllEcProducts();
            hdnTopLevelDomains.Value = JsonConvert.SerializeObject(ES.Services.DomainRegistrar.GetPolicyTopLevelDomains()
                .Select(o => new
                {
                    name = o.Name,
                    productId = o.ProductId,
                    products = products
                    .Where(o1 => (o1.QuotaValue & o.Flag) == o.Flag)
                    .Select(o1 => new
                    {
                        name = o1.Name,
                        planId = o1.PlanId
                    }).ToArray()
                }));
        }

        public void SaveSettings(UserSettings settings)
        {
            var data = hdnTopLevelDomains.Value.Trim();
            // An empty field becomes an empty list. Only name and productId are read back; a
            // missing or empty productId becomes null, and any other value must parse as an int.
            var tlds = (JsonConvert.DeserializeObject<JToken>(string.IsNullOrEmpty(data) ? "[]" : data))
                .Select(o => new PolicyTopLevelDoman
                {
                    Name = o["name"].ToString(),
                    ProductId = o["productId"] != null && !string.IsNullOrEmpty(o["productId"].ToString()) ? int.Parse(o["productId"].ToString()) : (int?)null,
                })
                .ToArray();

            ES.Services.DomainRegistrar.SetPolicyTopLevelDomains(tlds);
        }

    }
}

using System;
using System.Linq;
using TalleRex.Portal.SkinControls;

namespace TalleRex.Portal
{
    /// <summary>
    /// The hosting add-ons list. A row of HostingAddonsDataTable carries the e-commerce cell for an e-commerce owner and
    /// the tenants cell for an administrator: their columns show under the same conditions.
    /// </summary>
    public class HostingAddons : TalleRexModuleBase
    {
        protected CynedexDataTable TableAddons;

        protected void Page_Load(object sender, EventArgs e)
        {
            var administrator = PanelSecurity.EffectiveUser.Role == UserRole.Administrator;
            TableAddons.Template.Columns.First(c => c.ID == "ColumnEcommerce").Visible = ES.Services.Ecommerce.IsEcommerceOwner(PanelSecurity.SelectedUserId);
            TableAddons.Template.Columns.First(c => c.ID == "ColumnAvailableForTenants").Visible = administrator;
        }
    }
}

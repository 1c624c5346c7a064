using System;
using System.Linq;
using TalleRex.Portal.SkinControls;

namespace TalleRex.Portal
{
    /// <summary>
    /// The hosting plans list. A row of HostingPlansDataTable carries the e-commerce cell for an e-commerce owner and
    /// the server and tenants cells for an administrator: their columns show under the same conditions.
    /// </summary>
    public class HostingPlans : TalleRexModuleBase
    {
        protected CynedexDataTable TablePlans;

        protected void Page_Load(object sender, EventArgs e)
        {
            var administrator = PanelSecurity.EffectiveUser.Role == UserRole.Administrator;
            TablePlans.Template.Columns.First(c => c.ID == "ColumnEcommerce").Visible = ES.Services.Ecommerce.IsEcommerceOwner(PanelSecurity.SelectedUserId);
            TablePlans.Template.Columns.First(c => c.ID == "ColumnServer").Visible = administrator;
            TablePlans.Template.Columns.First(c => c.ID == "ColumnAvailableForTenants").Visible = administrator;
        }
    }
}

namespace TalleRex.Portal.ExchangeOnline.DistributionGroups.UserControls {
    
    
    /// <summary>
    /// EoDistributionListTabs, Auto-generated class.
    /// </summary>
    public partial class EoDistributionListTabs {
        
        protected global::System.Web.UI.WebControls.Repeater dlTabs;
    }
}

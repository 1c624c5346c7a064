namespace TalleRex.Portal.ExchangeOnline.UserControls {
    
    
    /// <summary>
    /// EoDynamicDistributionGroupEditTabs, Auto-generated class.
    /// </summary>
    public partial class EoDynamicDistributionGroupEditTabs {
        
        protected global::System.Web.UI.WebControls.Repeater dlTabs;
    }
}

namespace TalleRex.Portal.ExchangeOnline.UserControls
{
    public partial class ExchangeOnlineAttributesTable
    {
        protected global::System.Web.UI.WebControls.GridView MainGrid;
    }
}

namespace TalleRex.Portal.Ecommerce.UserControls
{
    public partial class ShoppingCartIcon
    {
        protected global::System.Web.UI.WebControls.LinkButton btnCart;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spanCartNumber;
    }
}

// The controls of the product categories screen (ProductCategories.cs): one field a control the code-behind names, of the type its use needs;
// DesktopModules/Ecommerce/ProductCategories.ascx places them.
namespace TalleRex.Portal.Ecommerce
{
    public partial class ProductCategories
    {
        protected global::System.Web.UI.WebControls.GridView gvItems;
    }
}

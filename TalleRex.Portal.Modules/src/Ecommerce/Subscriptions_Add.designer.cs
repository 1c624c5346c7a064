// The control of the product-catalogue screen (Subscriptions_Add.cs): the one field the code-behind names;
// DesktopModules/Ecommerce/Subscriptions_Add.ascx places it.
namespace TalleRex.Portal.Ecommerce
{
    public partial class Subscriptions_Add
    {
        protected global::System.Web.UI.WebControls.Repeater repeater1;
    }
}

// The controls of the product category editor (ProductCategories_Edit.cs): one field a control the code-behind names, of the type its use needs;
// DesktopModules/Ecommerce/ProductCategories_Edit.ascx places them.
namespace TalleRex.Portal.Ecommerce
{
    public partial class ProductCategories_Edit
    {
        protected global::TalleRex.Portal.ItemButtonPanel buttonPanel;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divTitle;
        protected global::System.Web.UI.WebControls.Localize locTitle;
        protected global::System.Web.UI.WebControls.TextBox txtName;
        protected global::System.Web.UI.WebControls.TextBox txtDescription;
        protected global::TalleRex.Portal.UserControls.ImageUpload imageUpload;
        protected global::System.Web.UI.WebControls.DropDownList ddlParentId;
    }
}

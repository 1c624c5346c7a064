/*
 * Lists the selected user's product categories in a grid and gives each row a link to the edit
 * page. A delete row command removes the category through the service, after which the grid is
 * reloaded from the service.
 */
using System;
using System.Linq;
using System.Web.UI.WebControls;
using TalleRex.EnterpriseServer;

namespace TalleRex.Portal.Ecommerce
{
    public partial class ProductCategories : TalleRexModuleBase
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                BindGridView();
            }
        }

        public string GetDisplayUrl(string id)
        {
            return EditUrl("SpaceID", PanelSecurity.PackageId.ToString(), "product_categories_edit",
                "recordId=" + id, "ItemID=" + PanelRequest.ItemID);
        }

        void BindGridView()
        {
            var list = ES.Services.Ecommerce.GetEcProductCategories(PanelSecurity.SelectedUserId);

            // Each row's parent name is looked up in the same fetched list with &nbsp; removed. A
            // null ParentId, or a parent missing from the list, gives a null name.
            gvItems.DataSource = list.Select(o => new
            {
                o.Id,
                o.UserId,
                o.Name,
                o.ImageId,
                o.Description,
                o.ParentId,
                ParentName = list.FirstOrDefault(o1 => o1.Id == o.ParentId)?.Name?.Replace("&nbsp;", string.Empty)
            }).ToArray();
            gvItems.DataBind();
        }

        protected void btnAdd_Click(object sender, EventArgs e)
        {
            Response.Redirect(EditUrl("product_categories_edit"));
        }

        protected void gvItems_RowCommand(object sender, GridViewCommandEventArgs e)
        {
            if (e.CommandName == "DeleteItem")
            {
                // An unparsable command argument becomes 0 and is still passed to the delete call.
                int itemID = Utils.ParseInt(e.CommandArgument.ToString(), 0);

                try
                {
                    ES.Services.Ecommerce.DeleteEcProductCategory(itemID);
                    ShowSuccessMessage("REQUEST_COMPLETE");
                }
                catch (Exception ex)
                {
                    ShowErrorMessage("REQUEST_COMPLETE", ex);
                }

                // The grid is rebound whether the delete succeeded or failed.
                BindGridView();
            }
        }
    }
}

/*
 * Runs a portal module that lists VM templates and lets the user add or delete them. Page_Load
 * points the data table at a handler URL, and that handler calls the static GetDataSource to build
 * one filtered, paged page of rows. Each row links to the edit page and has a delete command. That
 * command comes back through tableVmTemplates_OnRowCommand, which calls the service and shows the
 * result in messageBox. The Add button sends the user either to an allocation page or to the
 * template editor, depending on the current space.
 */
using System;
using System.Collections.Generic;

using TalleRex.EnterpriseServer;
using TalleRex.WebPortal.Code;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal;
using TalleRex.Portal.Code.DataTableData.Helpers;
using TalleRex.Portal.VPS2016;
using System.Linq;
using System.Web;

namespace TalleRex.Portal.VPS2016
{
    public partial class VmTemplates : TalleRexModuleBase
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            HideModuleHeader();

            // The URL is set only on normal requests, not on callbacks, because a callback only
            // serves data and needs no table setup.
            if (!Page.IsCallback)
            {
                tableVmTemplates.ApiUrl = "DataTableHandler.ashx?callMethod=VmTemplates.GetDataSource";
            }
        }

        protected void btnAdd_Click(object sender, EventArgs e)
        {
            // With a SpaceID above 1 a quota check runs first, and on success the user goes to the
            // allocation page. Otherwise execution falls through to the plain template editor.
            if (PanelRequest.SpaceID > 1)
            {
                if (!PackagesHelper.IsQuotaEnabled(PanelRequest.SpaceID, "VPS2016.NumberOfVirtualNetworks"))
                {
                    messageBox.ShowErrorMessage(GetSharedLocalizedString("Error.ERROR_VPS_NUMBER_OF_VIRTUAL_NETWORKS_QUOTA_LIMIT"));
                    return;
                }

                Response.Redirect(EditUrl("SpaceID", PanelRequest.SpaceID.ToString(),
                    "vdc_virtual_network_allocation"), true);

                return;
            }

            Response.Redirect(EditUrl(null, null, "edit_template"), true);
        }

        public static PageDataTableModel GetDataSource(HttpContext arg)
        {
            // The sort, paging and query text come from the request, and RestorePageSize brings
            // back the stored page size.
            var filter = PageDataTableFilter.Bind<SortedPageDataTableFilter>(arg).RestorePageSize();

            return ES.Services.VPS2016
                .GetVmTemplates()
                .Apply(filter, 
                o => new PageDataTableRowModel
                {
                    Cells = new List<PageDataTableCellModel>
                    {
                        new DataTableHelper().AddLink(VirtualPathUtility.ToAbsolute(PortalControlBase.EditUrlStat("VmTemplates", "VmTemplates", "id", o.Id.ToString(), "edit_template")), config=>
                            {
                                config.WithText(o.Name);
                            }).Build(),

                        new DataTableHelper().AddRowCommand("DeleteItem", o.Id.ToString(), x =>
                        {
                            x.WithConfirmation("Are you sure you want to delete selected item?");
                            x.WithImage(OrganizationUsersHelper.GetThemedImage("Exchange/delete.gif"));
                        }).Build()
                    }.Where(o1=> o1 != null).ToList()
                }, 
                o => string.IsNullOrEmpty(filter.Query) ||
                     o.Name?.IndexOf(filter.Query, StringComparison.OrdinalIgnoreCase) >= 0);
        }

        protected void tableVmTemplates_OnRowCommand(object s, System.Web.UI.WebControls.CommandEventArgs e)
        {
            try
            {
                if (e.CommandName == "DeleteItem")
                {
                    // The argument is the template Id placed on the row by AddRowCommand. If
                    // parsing or deleting throws, the catch below shows the error instead of the
                    // success message.
                    var id = int.Parse(e.CommandArgument.ToString());
                    ES.Services.VPS2016.DeleteVmTemplate(id);

                    messageBox.ShowSuccessMessage("REQUEST_COMPLETE");
                }
            }
            catch (Exception ex)
            {
                messageBox.ShowErrorMessage("REQUEST_COMPLETE", ex);
            }
        }
    }
}

/*
 * Builds one page of the servers assigned to an organization as a portal data table.
 * GetOrganizationRdsServersPaged normalizes the page size, then gets the page and the total count
 * from RDSHelper using the filter's item ID, sort and query. Map turns each server into a row.
 * Each row has a name cell and a command cell, and the command depends on whether the server
 * belongs to a collection.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web;
using TalleRex.Providers.RemoteDesktopServices;
using TalleRex.WebPortal.Code;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters;
using TalleRex.Portal.Code.DataTableData.Helpers;


namespace TalleRex.Portal.Code.DataTableData
{
    public class AssignedRDSServersDataTable : PageControlDataTable
    {
        #region Constructors

        private readonly RDSHelper _helper;

        public AssignedRDSServersDataTable()
        {
            _helper = new RDSHelper();
        }

        #endregion

        #region Public Methods


        public PageDataTableModel GetOrganizationRdsServersPaged(AssignedRDSServersFilter filter)
        {
            #region Parameters
            // The value from UserPageSize is written back into the filter, so the later .Value
            // reads and the paging model both use the same size.
            filter.PageSize = UserPageSize(filter.PageSize);

            var pageSize = filter.PageSize.Value;
            var startRow = filter.StartRowIndex;
            var sortBy = filter.SortColumnWay;
            var query = filter.Query;
            var organizationId = filter.ItemID;
            #endregion

            var rdsServers = _helper.GetOrganizationRdsServersPaged(organizationId,
                pageSize,
                startRow,
                sortBy,
                query
                );

            // The count call takes only the organization ID and the query, with no paging or sort
            // arguments, and its result becomes TotalItems.
            var count = _helper.GetOrganizationRdsServersPagedCount(organizationId, query
                );

            var rows = rdsServers.Select(x => Map(x, filter)).ToList();

            var model = new PageDataTableModel(
                new PageDataTabelPagingModel
                {
                    TotalItems = count,
                    Page = filter.Page,
                    PageSize = filter.PageSize.Value,
                }, rows);


            return model;
        }

        private PageDataTableRowModel Map(RdsServer model,
            AssignedRDSServersFilter filter)
        {

            var row = new PageDataTableRowModel
            {
                Cells = new List<PageDataTableCellModel>()
            };
            var nameColumn = new DataTableHelper()
                .AddText(
                    model.Name)
                .Build();

            row.Cells.Add(nameColumn);


            var cmdColumn = new DataTableHelper();

            // A server in a collection gets exactly one toggle command, because the two checks
            // below are complementary. It gets EnableItem with bullet.gif when connections are
            // off, or DisableItem with bullet_hover.gif when they are on. Both commands pass the
            // server Id as their argument.
            if (model.RdsCollectionId.HasValue)
            {
                if (!model.ConnectionEnabled)
                {
                    cmdColumn.AddRowCommand("EnableItem", model.Id.ToString(),
                        x => x.WithImage(PortalUtils.GetThemedImage(
                            "Exchange/bullet.gif")));
                }

                if (model.ConnectionEnabled)
                {
                    cmdColumn.AddRowCommand("DisableItem", model.Id.ToString(),
                        x => x.WithImage(PortalUtils.GetThemedImage(
                            "Exchange/bullet_hover.gif")));
                }
            }
            else
            {
                // A server with no collection can only be removed. The command asks for
                // confirmation first, and its tooltip is looked up under cmdDelete.ToolTip for the
                // filter's Ctl value.
                cmdColumn.AddRowCommand("DeleteItem", model.Id.ToString(),
                    x => x.WithConfirmation(
                            "Are you sure you want to remove selected server?")
                        .WithImage(OrganizationUsersHelper.GetThemedImage(
                            "Exchange/delete.gif"))
                        .WithTooltip(OrganizationUsersHelper.GetLocalizedString(
                            "cmdDelete.ToolTip",
                            "exchangeserver",
                            filter.Ctl)));
            }

            row.Cells.Add(cmdColumn.Build());




            return row;
        }

        #endregion
    }
}

/*
 * Builds one page of the remote desktop server grid. The shared base normalizes and persists the
 * page size. RDSHelper then returns the page of servers and a total count for the same query, and
 * each server becomes a row of ten cells. The cells are an edit link carrying hidden ids, address,
 * item, description, status with its collection id, and commands for viewing info, restarting,
 * shutting down and repairing the certificate. The last cell is a delete command or a blank.
 */
using TalleRex.EnterpriseServer;
using TalleRex.Providers.RemoteDesktopServices;
using TalleRex.WebPortal;
using TalleRex.WebPortal.Code;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters;
using Newtonsoft.Json;
using System.Linq;
using System.Web;
using System.Collections.Generic;
using System.Data;
using TalleRex.Portal.Code.Helpers;

namespace TalleRex.Portal.Code.DataTableData
{
    public class RDSServersDataTable : PageControlDataTable
    {
        #region Ctor
        private readonly RDSHelper _helper;
        public RDSServersDataTable()
        {
            _helper = new RDSHelper();
        }
        #endregion

        public PageDataTableModel GetRDSServersPaged(RDSServersFilter filter)
        {
            // After this call PageSize always holds one of the allowed sizes, which the .Value
            // reads below rely on.
            filter.PageSize = UserPageSize(filter.PageSize);
            
            var table = _helper.GetRDSServersPaged(filter.PageSize.Value, filter.StartRowIndex, filter.SortColumnWay, filter.Query);
            // The count uses only the query, so TotalItems counts every matching server, not just
            // this page.
            int totalWishDomains = _helper.GetRDSServersPagedCount(filter.Query);
            var rows = table.Select(x => Map(x, filter)).ToList();
            return new PageDataTableModel(
                    new PageDataTabelPagingModel
                        {
                            TotalItems = totalWishDomains, 
                            Page = filter.Page,
                            PageSize = filter.PageSize.Value
                        }, 
                    rows);
        }

        /// <summary>
        /// HTML-encodes the text and wraps it in an anchor without href, which serves as the
        /// clickable label of a row command. For example, "A&amp;B" becomes
        /// "&lt;a&gt;A&amp;amp;B&lt;/a&gt;".
        /// </summary>
        private string AsLink(string value)
        {
            return "<a>" + HttpUtility.HtmlEncode(value) + "</a>";
        }

        /// <summary>
        /// Cells are added in a fixed order, and the final branch always adds one cell, so every
        /// row has ten cells.
        /// </summary>
        PageDataTableRowModel Map(RdsServer model, RDSServersFilter filter)
        {
            var row = new PageDataTableRowModel
            {
                Cells = new List<PageDataTableCellModel>()
            };

            // The first cell carries the server's FQDN, server id and Azure service id as hidden
            // inputs, next to an EditServer command keyed by model.Id and labelled with the
            // encoded name.
            var builder = new DataTableHelper().AddInput("hdnRdsServerFqdnName",model.FqdName, x=>x.WithInputType("hidden"))
                .AddInput("hdnRdsServerId", model.ServerId.ToString(), x => x.WithInputType("hidden"))
                .AddInput("hdnAzureServiceId", model.AzureServiceId.ToString(), x => x.WithInputType("hidden"))
                .AddRowCommand("EditServer", model.Id.ToString(), x => x.WithText(AsLink(model.Name))).Build();
            row.Cells.Add(builder);

            var addressColumn =
                new DataTableHelper().AddText(model.Address).Build();
            row.Cells.Add(addressColumn);

            var itemColumn =
                new DataTableHelper().AddText(model.ItemName).Build();
            row.Cells.Add(itemColumn);

            var descriptionColumn =
              new DataTableHelper().AddText(model.Description).Build();
            row.Cells.Add(descriptionColumn);

            // Pairs a hidden input holding RdsCollectionId with the status text, which gets the
            // hidden-rdscollectionid CSS class.
            var statusColumn =
                new DataTableHelper().AddInput("hdnRdsServerId", model.RdsCollectionId.ToString(), 
                                               x => x.WithInputType("hidden")).AddText(model.Status, x => x.WithCssClass("hidden-rdscollectionid")).Build();
                                               
            row.Cells.Add(statusColumn);

            var viewInfoColumn =
                new DataTableHelper().AddRowCommand("ViewInfo", model.Id.ToString(),
                                               x => x.WithText(AsLink("View Info"), y => y.WithCssClass("data-viewinfo"))).Build();
            row.Cells.Add(viewInfoColumn);

            // Restart, ShutDown and InstallCertificate each pass model.Id and attach a
            // confirmation message to their command.
            var restartColumn =
              new DataTableHelper().AddRowCommand("Restart", model.Id.ToString(),
                                             x => x.WithConfirmation("Are you sure you want to restart selected server?").WithText(AsLink("Restart"),y=>y.WithCssClass("data-restart"))).Build();
            row.Cells.Add(restartColumn);

            var shutdownColumn =
             new DataTableHelper().AddRowCommand("ShutDown", model.Id.ToString(),
                                            x => x.WithConfirmation("Are you sure you want to shut down selected server?").WithText(AsLink("Shut Down"), y => y.WithCssClass("data-shutdown"))).Build();
            row.Cells.Add(shutdownColumn);

            var certificateColumn =
             new DataTableHelper().AddRowCommand("InstallCertificate", model.Id.ToString(),
                                            x => x.WithConfirmation("Are you sure you want to install certificate?").WithText(AsLink("Certificate"), y => y.WithCssClass("data-installcertificate")).WithTooltip("Repair Certificate")).Build();
            row.Cells.Add(certificateColumn);


            // A delete command is offered only when ItemId is null; otherwise an empty text cell
            // keeps the row at the same cell count.
            if (model.ItemId == null)
            {
                var deleteColumn =
             new DataTableHelper().AddRowCommand("DeleteItem", model.Id.ToString(),
                                            x => x.WithConfirmation("Are you sure you want to delete selected rds server?").WithImage(Helpers.OrganizationUsersHelper.GetThemedImage("Exchange/delete.gif"))).Build();
                row.Cells.Add(deleteColumn);
            }
            else
                row.Cells.Add(new DataTableHelper().AddText(string.Empty).Build());

            return row;
        }
    }
}

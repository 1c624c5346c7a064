/*
 * Builds the data table model that lists the federation domains of the current panel item, with
 * one row per domain. Each row holds the domain name and a delete command. Every returned domain
 * becomes a row, and the paging total is the full count.
 */
using TalleRex.Portal.Code.DataTableData.Helpers;
using TalleRex.Providers.HostedSolution;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters.Lync;
using System.Collections.Generic;
using System.Linq;

namespace TalleRex.Portal.Code.DataTableData.Lync
{
    public class LyncFederationDomainsDataTable : PageControlDataTable
    {
        public PageDataTableModel GetFederationDomains(LyncFederationDomainsFilter filter)
        {
            var response = ES.Services.Lync.GetFederationDomains(PanelRequest.ItemID);
            // Every domain is mapped in the order returned, with no search, sort or page slicing,
            // so TotalItems equals the number of rows sent back.
            var model = response.Select(x => Map(x, filter)).ToList();

            return new PageDataTableModel(
                new PageDataTabelPagingModel
                {
                    TotalItems = response.Length
                },
                model);
        }

        private PageDataTableRowModel Map(LyncFederationDomain model, LyncFederationDomainsFilter filter)
        {
            var row = new PageDataTableRowModel() { Cells = new List<PageDataTableCellModel>() };

            // The link is given an empty URL and only carries the domain name as its text.
            var nameCell = new WebPortal.Code.DataTableHelper().AddLink(string.Empty, x => x.WithText(model.DomainName)).Build();
            row.Cells.Add(nameCell);

            // The DeleteItem command passes the domain name as its argument, so the handler
            // identifies the domain by name, and a confirmation prompt runs before it fires.
            var commandCell = new WebPortal.Code.DataTableHelper()
                .AddRowCommand("DeleteItem", model.DomainName, x => x.WithConfirmation("Are you sure you want to delete selected domain?")
                .WithImage(OrganizationUsersHelper.GetThemedImage("Exchange/delete.gif"))).Build();

            row.Cells.Add(commandCell);

            return row;
        }
    }
}

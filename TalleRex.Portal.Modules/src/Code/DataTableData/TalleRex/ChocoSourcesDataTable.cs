/*
 * Builds the grid of Chocolatey package sources. GetChocoSources fetches every source in one
 * service call, with no paging, and Map turns each one into a row of name, URL, status and delete
 * action. The name link and the delete icon both raise row commands named after
 * ChocoSources.ChocoFeedCommand values, with the source Id as argument, so the handler tells edit
 * from remove by the command name.
 */
using TalleRex.Portal.Code.DataTableData.Helpers;
using TalleRex.EnterpriseServer;
using TalleRex.Providers.RemoteDesktopServices.Chocolatey;
using TalleRex.WebPortal;
using TalleRex.WebPortal.Code;
using TalleRex.WebPortal.Models;
using System.Collections.Generic;
using TalleRex.WebPortal.Models.Filters.TalleRex;
using System.Linq;

namespace TalleRex.Portal.Code.DataTableData.TalleRex
{
    public class ChocoSourcesDataTable : PageControlDataTable
    {
        public PageDataTableModel GetChocoSources(ChocoSourcesFilter filter)
        {            
            var chocoSources = ES.Services.RDS.GetChocoSources();
            var list = chocoSources.Select(x => Map(x, filter)).ToList();

            // TotalItems is the full number of sources; no page or page size is set.
            return new PageDataTableModel(new PageDataTabelPagingModel { TotalItems = chocoSources.Length }, list);
        }

        private PageDataTableRowModel Map(ChocoSource data, ChocoSourcesFilter filter)
        {
            var model = new PageDataTableRowModel
            {
                Cells = new List<PageDataTableCellModel>()
            };

            var nameCell = new DataTableHelper()
                .AddRowCommand(ChocoSources.ChocoFeedCommand.Edit.ToString(), data.Id.ToString(), x => x.WithText(data.Name))
                .Build();
            model.Cells.Add(nameCell);

            var urlCell = new DataTableHelper().AddText(data.Url).Build();
            model.Cells.Add(urlCell);

            var statusCell = new DataTableHelper().AddText(data.Status.ToString()).Build();
            model.Cells.Add(statusCell);

            // WithConfirmation attaches a prompt that must be accepted before the remove command
            // for this source Id is raised.
            var actionCell = new DataTableHelper().AddRowCommand(ChocoSources.ChocoFeedCommand.Remove.ToString(), data.Id.ToString(), x => x
                .WithConfirmation($"Are you sure you want to delete selected choco source?")
                .WithImage(OrganizationUsersHelper.GetThemedImage("Exchange/delete.gif")).WithTooltip("Delete choco source")).Build();
            
            model.Cells.Add(actionCell);
            return model;
        }
    }
}

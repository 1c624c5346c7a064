/*
 * Builds the data table of Skype response group queues for the current organization item. Every
 * queue is fetched in one call and mapped to a row with an icon and edit link, a description, and
 * a delete command. No filtering or paging is applied.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using TalleRex.WebPortal;
using TalleRex.EnterpriseServer;
using TalleRex.Providers;
using TalleRex.Providers.Common;
using TalleRex.Providers.HostedSolution;
using TalleRex.Providers.OS;
using TalleRex.WebPortal.Code;
using TalleRex.WebPortal.Models.Filters.Lync;
using TalleRex.WebPortal.Models;

namespace TalleRex.Portal.Code.DataTableData.Lync
{
    public class SkypeQueuesDataTable : PageControlDataTable
    {
        public PageDataTableModel GetRgsQueues(SkypeQueuesFilter filter)
        {
            var data = ES.Services.Lync.GetRgsQueues(PanelRequest.ItemID);

            // Rows keep the order in which the service returned them.
            var records = data.Select(x => Map(x, filter)).ToList();
            return new PageDataTableModel(
                new PageDataTabelPagingModel()
                {
                    TotalItems = data.Length
                },
                records
            );
        }

        private PageDataTableRowModel Map(RgsQueue model, SkypeQueuesFilter filter)
        {
            var result = new PageDataTableRowModel()
            {
                Cells = new List<PageDataTableCellModel>()
            };

            // The non-breaking space separates the icon from the link, whose href is the edit URL
            // made application-absolute.
            var cell = new DataTableHelper()
                .AddImage(GetImage())
                .AddText("&nbsp;")
                .AddLink(VirtualPathUtility.ToAbsolute(GetEditUrl(model.Name, filter)), x => x.WithText(model.Name))
                .Build();
            result.Cells.Add(cell);

            var cell2 = new DataTableHelper()
                .AddText(model.Description, null, true)
                .Build();
            result.Cells.Add(cell2);

            // The delete command carries the queue name, so rows are identified by name, and it
            // asks for confirmation first.
            var comamnds = new DataTableHelper().AddRowCommand("DeleteItem", model.Name, x =>
             x.WithConfirmation("Remove this item?")
            .WithImage(Helpers.OrganizationUsersHelper.GetThemedImage("Exchange/delete.gif")))
              .Build();

            result.Cells.Add(comamnds);

            return result;
        }


        public string GetImage()
        {
            return PortalUtils.GetThemedImage("Exchange/admin_16.png");

        }
        /// <summary>
        /// The page and module ids come from the filter and the space id from the current package.
        /// The id argument is sent as the Name parameter, together with the current ItemID.
        /// </summary>
        public string GetEditUrl(string id, SkypeQueuesFilter filter)
        {
            return EditUrl("SpaceID", PanelSecurity.PackageId.ToString(),
                        "edit_skype_queue",
                          filter.Pid,
                          filter.Mid,
                          "Name=" + id,
                          "ItemID=" + PanelRequest.ItemID.ToString());
        }

    }
}

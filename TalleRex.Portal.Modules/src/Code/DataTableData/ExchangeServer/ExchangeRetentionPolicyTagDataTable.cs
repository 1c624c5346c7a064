/*
 * Builds the table of Exchange retention policy tags returned for the current item. Each tag
 * becomes a row with a type image, a name command and two action cells. Tags whose ItemID equals
 * PanelRequest.ItemID are editable and get edit and delete commands. Tags with any other ItemID
 * get a "NotEnabled" name command and two empty cells, so every row has four cells. GetTagType and
 * Map both decide ownership by that same ItemID comparison.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.WebPortal.Code;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters.DataTable;
using TalleRex.WebPortal.Models.Filters.ExchangeServer;
using TalleRex.Providers.HostedSolution;
using TalleRex.WebPortal.Models.Filters.Enterprise.Domains;
using TalleRex.WebPortal.Models.Filters.Organization.Domains;
using TalleRex.WebPortal.Models.Filters.Organization.OrganizationUsers;
using TalleRex.WebPortal.Models.Filters.Organization.Organizations;
using TalleRex.WebPortal.Models.Filters.Server;
using TalleRex.WebPortal.Models.Filters.StorageSpace;
using TalleRex.Portal.Code.DataTableData.Helpers;
using TalleRex.WebPortal.Models.Filters.Base;
using TalleRex.WebPortal.Models.Filters.Organization.Tenants;


namespace TalleRex.Portal.Code.DataTableData.ExchangeServer
{
    public class ExchangeRetentionPolicyTagDataTable : PageControlDataTable
    {
        public PageDataTableModel GetExchangeRetentionPolicyTags(ExchangeRetentionPolicyTagFilter filter)
        {
            // The normalized size is used only in the paging model here; the rows hold every tag
            // returned, with no Skip or Take.
            filter.PageSize = UserPageSize(filter.PageSize);

            var data = ES.Services.ExchangeServer.GetExchangeRetentionPolicyTags(PanelRequest.ItemID);

            // TotalItems is the full number of tags fetched.
            int totalItemsCount = data.Length;
            
            var rows = data.Select(x => Map(x, filter)).ToList();

            return new PageDataTableModel(pagin: new PageDataTabelPagingModel() { TotalItems = totalItemsCount, Page = filter.Page, PageSize = filter.PageSize.Value }, rows: rows);
        }

        private PageDataTableRowModel Map(ExchangeRetentionPolicyTag model, ExchangeRetentionPolicyTagFilter filter)
        {
            var tableRow = new PageDataTableRowModel();
            tableRow.Cells = new List<PageDataTableCellModel>();

            var imageCell = new DataTableHelper()
                .AddImage(GetTagType(model.ItemID), x => x.WithCssClass("small-image"))
                .Build();
            tableRow.Cells.Add(imageCell);

            PageDataTableCellModel nameCell = new DataTableHelper()
                .AddRowCommand(model.ItemID == PanelRequest.ItemID ? "EditItem" : "NotEnabled", model.TagID.ToString(),
                    x => x.WithText(String.IsNullOrEmpty(PortalAntiXSS.Encode(model.TagName)) ? "<a>Edit record</a>" : "<a>" + PortalAntiXSS.Encode(model.TagName) + "</a>"))
                .Build();
            tableRow.Cells.Add(nameCell);
            
            // Only owned tags get edit and delete commands, both keyed by TagID.
            if (model.ItemID == PanelRequest.ItemID)
            {
                PageDataTableCellModel editDnsRecordCell = new DataTableHelper()
                .AddRowCommand("EditItem", model.TagID.ToString(), x => x.WithImage("App_Themes/Default/Images/pencil_16.png"))
                .Build();
                tableRow.Cells.Add(editDnsRecordCell);

                PageDataTableCellModel deleteDnsRecordCell = new DataTableHelper()
                    .AddRowCommand("DeleteItem", model.TagID.ToString(),
                        x => x.WithConfirmation("Are you sure you want to delete selected policy tag?").WithImage(OrganizationUsersHelper.GetThemedImage("Exchange/delete.gif")))
                    .Build();
                tableRow.Cells.Add(deleteDnsRecordCell);
            }
            else
            {
                // Two empty text cells keep non-owned rows the same width as owned rows.
                tableRow.Cells.Add(new DataTableHelper().AddText(string.Empty).Build());
                tableRow.Cells.Add(new DataTableHelper().AddText(string.Empty).Build());
            }

            return tableRow;
        }


        /// <summary>
        /// Picks admin_16.png for tags owned by the current item and company24.png for the rest,
        /// then resolves it under the themed Exchange folder.
        /// </summary>
        public string GetTagType(int ItemID)
        {
            string img = string.Empty;

            if (ItemID == PanelRequest.ItemID)
            {
                img = "admin_16.png";
            }
            else
            {
                img = "company24.png";
            }

            return PortalUtils.GetThemedImage("Exchange/" + img);
        }
    }
}

/*
 * Fetches the Exchange disclaimers for the item id in the current request and turns each one into
 * a table row. Map builds the rows, and GetExchangeDisclaimers wraps them in a paging model that
 * holds every row on one page. A null array from the service gives a count of 0 and no rows.
 */
using System.Collections.Generic;
using TalleRex.Portal.Code.DataTableData.Helpers;
using TalleRex.Providers.HostedSolution;
using TalleRex.WebPortal;
using TalleRex.WebPortal.Code;
using TalleRex.WebPortal.Models;

namespace TalleRex.Portal.Code.DataTableData
{
    /// <summary>
    /// Builds the disclaimers table as one unpaged list, with a name link and a delete button per
    /// row.
    /// </summary>
    public class ExchangeDisclaimersDataTable
    {
        public PageDataTableModel GetExchangeDisclaimers()
        {
           ExchangeDisclaimer[] table =
                ES.Services.ExchangeServer.GetExchangeDisclaimers(PanelRequest.ItemID);

            // This is counted separately from Map because the table can be null; null gives
            // TotalItems 0 and PageSize 0.
            var count = table == null ? 0 : table.Length;

            var exchangeDisclaimers = Map(table);

            // Every disclaimer goes on a single page sized to the full count, so 7 disclaimers
            // give page 1 with PageSize 7.
            return new PageDataTableModel(
                new PageDataTabelPagingModel
                {
                    TotalItems = count,
                    Page = 1,
                    PageSize = count
                },
                exchangeDisclaimers
            );
        }

        private IEnumerable<PageDataTableRowModel> Map(ExchangeDisclaimer[] table)
        {
            var list = new List<PageDataTableRowModel>();

            // A null array gives an empty row list.
            if (table == null)
            {
                return list;
            }

            foreach (var tableRow in table)
            {
                var row = new PageDataTableRowModel();

                // The first column shows the disclaimer name as a link to the edit URL built from
                // that disclaimer's id.
                row.Cells.Add(
                    new DataTableHelper()
                        .AddLink(OrganizationUsersHelper.GetExchangeDisclaimerEditUrl(tableRow.ExchangeDisclaimerId), x =>
                        {
                            x.WithText(tableRow.DisclaimerName);
                        })
                        .Build()
                );

                // The second column sends the command DeleteItem with the id as a string, for
                // example "12", after the user confirms.
                row.Cells.Add(
                    new DataTableHelper()
                        .AddRowCommand("DeleteItem", tableRow.ExchangeDisclaimerId.ToString(), x =>
                        {
                            x
                                .WithConfirmation("Remove this item?")
                                .WithImage(OrganizationUsersHelper.GetThemedImage("Exchange/delete.gif"))
                                .WithTooltip(OrganizationUsersHelper.GetLocalizedString("cmdDelete.ToolTip", "exchangeserver", PanelRequest.Ctl));

                        })
                        .Build()
                );

                // Rows keep the order in which the service returned them, because nothing here
                // sorts them.
                list.Add(row);
            }

            return list;
        }
    }
}

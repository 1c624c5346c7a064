/*
 * Lists all mailbox rules of the current panel item as a single unpaged table.
 * GetExchangeOnlineMailboxRules fetches the rules for PanelRequest.ItemID, builds a paging model
 * that holds every row on page 1, and passes the array to Map. Map turns each rule into three
 * cells: a rule-type image with a display link, a read-only checkbox for automatic addition to new
 * mailboxes, and a command cell. Every command argument in a row is serialized from the rule id
 * together with its global flag, so the argument identifies both.
 */
using System.Collections.Generic;
using System.Linq;
using TalleRex.Portal.Code.DataTableData.Helpers;
using TalleRex.Providers.ExchangeOnlineServices;
using TalleRex.WebPortal.Code;
using TalleRex.WebPortal.Models;
using TalleRex.Portal.Code.Models;
using TalleRex.Portal.Code.Helpers;

namespace TalleRex.Portal.Code.DataTableData.ExchangeOnline
{
    public class ExchangeOnlineMailboxRulesDataTable
    {
        public PageDataTableModel GetExchangeOnlineMailboxRules()
        {
            var rules = ES.Services.ExchangeOnline.GetExchangeOnlineMailboxRules(PanelRequest.ItemID);
            // A null result counts as zero rows, and Map returns an empty list for null, so an
            // empty table is produced in that case. With 5 rules the model becomes TotalItems 5,
            // Page 1, PageSize 5. With no rules PageSize is 0.
            var totalRows = rules == null ? 0 : rules.Length;
            var rows = this.Map(rules);

            return new PageDataTableModel(
                new PageDataTabelPagingModel
                {
                    TotalItems = totalRows,
                    Page = 1,
                    PageSize = totalRows
                },
                rows);
        }

        private IEnumerable<PageDataTableRowModel> Map(ExchangeOnlineMailboxRule[] table)
        {
            List<PageDataTableRowModel> rowModel = new List<PageDataTableRowModel>();
            if (table == null)
            {
                return rowModel;
            }

            foreach (var tableRow in table)
            {
                var row = new PageDataTableRowModel();
                // The rule's global flag picks the image, and the link URL is built from both the
                // rule id and that flag, so the same id can resolve to different display pages.
                row.Cells.Add(new DataTableHelper()
                    .AddImage(OrganizationUsersHelper.GetRuleType(tableRow.IsExchangeGlobalRule), x => x.WithCssClass("small-image"))
                    .AddLink(OrganizationUsersHelper.GetExchangeOnlineMailboxRuleDisplayUrl(tableRow.MailboxRuleID, tableRow.IsExchangeGlobalRule),
                                            x => x.WithText(tableRow.MailboxRuleName))
                    .Build());

                // The checkbox carries the rule id as its value, and its checked state mirrors
                // AddToNewMailboxesAutomatically. It is read-only, so it only displays the
                // setting.
                row.Cells.Add(new DataTableHelper()
                                 .AddInput("colAddToNewMailboxesAutomatically", tableRow.MailboxRuleID.ToString(),
                                 x =>
                                 {
                                     x.IsChecked(tableRow.AddToNewMailboxesAutomatically)
                                     .Readonly(true)
                                     .WithInputType("checkbox");
                                 })
                                 .Build());

                // The commands in this row all share one serialized argument, so each handler
                // receives the same id and flag pair.
                var argument = ExchangeOnlineMailboxRuleUIHelper.SerializeMailboxRuleTableRowCommandArgument(new MailboxRuleTableRowCommandArgument()
                {
                    MailboxRuleId = tableRow.MailboxRuleID,
                    IsExchangeGlobalRule = tableRow.IsExchangeGlobalRule
                });

                // Every rule gets the ApplyToAll and RemoveFromAll buttons. Each one asks for
                // confirmation first and takes its text and tooltip from localized resources.
                var helper = new DataTableHelper()
                .AddRowButtonCommand("ApplyToAll", argument, x => x.WithConfirmation("Are you sure you want to apply to all mailboxes?")
                    .WithText(OrganizationUsersHelper.GetLocalizedString("cmdApplyToAll.Text", "exchangeserver", "exchangeonlinemailboxrules"))
                    .WithTooltip(OrganizationUsersHelper.GetLocalizedString("cmdApplyToAll.ToolTip", "exchangeserver", "exchangeonlinemailboxrules")))
                .AddRowButtonCommand("RemoveFromAll", argument, x => x.WithConfirmation("Are you sure you want to remove from all mailboxes?")
                    .WithText(OrganizationUsersHelper.GetLocalizedString("cmdRemoveFromAll.Text", "exchangeserver", "exchangeonlinemailboxrules"))
                    .WithTooltip(OrganizationUsersHelper.GetLocalizedString("cmdRemoveFromAll.ToolTip", "exchangeserver", "exchangeonlinemailboxrules")));


                // Only non-global rules get the delete command. Global rules show only the two
                // bulk buttons.
                if (!tableRow.IsExchangeGlobalRule)
                {
                    helper.AddRowCommand("DeleteItem", argument, x => x.WithConfirmation("Are you sure you want to delete selected?")
                    .WithImage(OrganizationUsersHelper.GetThemedImage("Exchange/delete.gif"))
                            .WithTooltip(OrganizationUsersHelper.GetLocalizedString("cmdDelete.ToolTip", "exchangeserver", "exchangeonlinemailboxrules")));
                }

                // All command buttons of a row are built into one cell, which is the row's third
                // cell.
                row.Cells.Add(helper.Build());

                rowModel.Add(row);
            }

            return rowModel;

        }
    }
}

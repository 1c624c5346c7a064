/*
 * Builds a single-page data table of Exchange mailbox rules, either the global set or the set for
 * the current item, depending on the page id. ItemId becomes null in global mode, and the service
 * call receives that value. Each mapped row holds three cells: a type icon with a link to the
 * rule, a read-only checkbox showing whether the rule is added to new mailboxes, and a command
 * cell. The command cell always has ApplyToAll and RemoveFromAll buttons. It also has a delete
 * command, except when a global rule is listed on a per-item page.
 */
using TalleRex.Portal.Code.DataTableData.Helpers;
using TalleRex.WebPortal;
using TalleRex.WebPortal.Code;
using TalleRex.WebPortal.Code.Helpers.Exchange;
using System;
using System.Collections.Generic;
using System.Web;

namespace TalleRex.Portal.Code.DataTableData
{
    public class ExchangeMailboxRulesDataTable
    {
        public WebPortal.Models.PageDataTableModel GetExchangeMailboxRules()
        {
            // A null ItemId asks the service for the global rule list; otherwise it gets the rules
            // for the current item.
            var data = ES.Services.ExchangeServer.GetExchangeMailboxRules(ItemId);

            // A null result counts as zero, and PageSize equals the count, so all rules appear on
            // page 1.
            var count = data == null ? 0 : data.Length;

            var rows = Map(data);

            return new WebPortal.Models.PageDataTableModel(new WebPortal.Models.PageDataTabelPagingModel
            {
                TotalItems = count,
                Page = 1,
                PageSize = count
            },
            rows);
        }

        /// <summary>
        /// This is an exact, case-sensitive match against the page id.
        /// </summary>
        public bool IsGlobal
        {
            get { return PanelRequest.GetPID() == "GlobalExchangeMailboxRules"; }
        }

        /// <summary>
        /// The explicit int? lets the conditional expression combine null with the integer item id.
        /// </summary>
        public int? ItemId => IsGlobal ? null : new int?(PanelRequest.ItemID);

        private IEnumerable<WebPortal.Models.PageDataTableRowModel> Map(global::TalleRex.Providers.Base.HostedSolution.ExchangeMailboxRule[] table)
        {
            var list = new List<WebPortal.Models.PageDataTableRowModel>();
            // A null array returns an empty list, which matches the zero count.
            if (table == null) return list;

            foreach (var tableRow in table)
            {
                var row = new WebPortal.Models.PageDataTableRowModel();

                // Type
                row.Cells.Add(new DataTableHelper()
                    .AddImage(OrganizationUsersHelper.GetRuleType(tableRow.IsGlobal), x => x.WithCssClass("small-image"))
                    .AddLink(OrganizationUsersHelper.GetMailboxRuleDisplayUrl(tableRow.MailboxRuleID), x => x.WithText(tableRow.MailboxRuleName))
                    .Build());

                // AddToNewMailboxes
                row.Cells.Add(new DataTableHelper()
                    .AddInput("colAddToNewMailboxesAutomatically", tableRow.MailboxRuleID.ToString(),
                        x => x.IsChecked(tableRow.AddToNewMailboxesAutomatically)
                        .Readonly(true)
                        .WithInputType("checkbox")).Build());

                // Commands
                var buttons = new DataTableHelper()
                    .AddRowButtonCommand("ApplyToAll", tableRow.MailboxRuleID.ToString(),
                        x => x.WithConfirmation("Are you sure you want to apply to all mailboxes?")
                        .WithText(OrganizationUsersHelper.GetLocalizedString("cmdApplyToAll.Text", "exchangeserver", "exchangemailboxrules"))
                        .WithTooltip(OrganizationUsersHelper.GetLocalizedString("cmdApplyToAll.ToolTip", "exchangeserver", "exchangemailboxrules")))
                    .AddRowButtonCommand("RemoveFromAll", tableRow.MailboxRuleID.ToString(),
                        x => x.WithConfirmation("Are you sure you want to apply to all mailboxes?")
                        .WithText(OrganizationUsersHelper.GetLocalizedString("cmdRemoveFromAll.Text", "exchangeserver", "exchangemailboxrules"))
                        .WithTooltip(OrganizationUsersHelper.GetLocalizedString("cmdRemoveFromAll.ToolTip", "exchangeserver", "exchangemailboxrules")));
                // On a per-item page, the item's own rules can be deleted but global rules cannot.
                // On the global page, every rule gets a delete command.
                if (!tableRow.IsGlobal || IsGlobal)
                {
                    buttons.AddRowCommand("DeleteItem", tableRow.MailboxRuleID.ToString(),
                        x => x.WithConfirmation("Are you sure you want to delete selected?")
                        .WithImage(OrganizationUsersHelper.GetThemedImage("Exchange/delete.gif"))
                        .WithTooltip(OrganizationUsersHelper.GetLocalizedString("cmdDelete.ToolTip", "exchangeserver", "exchangemailboxrules")));
                }

                // All commands, two or three depending on the check above, end up in a single
                // cell.
                row.Cells.Add(buttons.Build());

                list.Add(row);
            }

            return list;
        }
    }
}

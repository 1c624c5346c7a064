/*
 * Fills one page of a table of the organization's Exchange accounts. Each row shows a link to the
 * account's journaling rule settings, its primary email, and a delete command.
 * GetExchangeAccountsPage adjusts the page size, fetches the page and the total count with the
 * same filter values, and maps each account to a row. Deletion is offered only when the server
 * returns no journaling rule for the account, or a rule with no accounts. Otherwise a localized
 * error popover replaces the command.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using TalleRex.Portal.Code.DataTableData.Helpers;
using TalleRex.Providers.HostedSolution;
using TalleRex.WebPortal;
using TalleRex.WebPortal.Code;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters;

namespace TalleRex.Portal.Code.DataTableData
{
    public class ExchangeJournalRulesDataTable : PageControlDataTable
    {
        private readonly ExchangeHelper _helper;
        public ExchangeJournalRulesDataTable()
        {
            _helper = new ExchangeHelper();
        }

        public PageDataTableModel GetExchangeAccountsPage(ExchangeJournalRulesFilter filter)
        {
            var orgId = PanelSecurity.SelectedUserId;
            // The adjusted PageSize is used both for fetching and in the paging model, so the two
            // agree. It is read with .Value, so it must not be null here.
            filter.PageSize = UserPageSize(filter.PageSize);
            // The account list and the count below are both asked for with type "12".
            var mailboxes = _helper.GetExchangeAccountsPaged(filter.ItemID, "12", filter.FilterColumn, filter.Query,
               filter.PageSize.Value, filter.StartRowIndex, filter.SortColumnWay, false, filter.DdlLocation, false);

            // The count uses the same item, filter column and query as the page, so TotalItems
            // counts every match, not just this page.
            var rowsCount = _helper.GetExchangeAccountsPagedCount(filter.ItemID, "12", filter.FilterColumn, filter.Query);
            //map each mailbox into table row
            var accounts = mailboxes.Select(x => Map(x, filter)).ToList();

            return new PageDataTableModel(new PageDataTabelPagingModel
            {
                TotalItems = rowsCount,
                Page = filter.Page,
                PageSize = filter.PageSize.Value
            }, accounts);
        }

        /// <summary>
        /// Builds three cells in fixed order: the display name linking to the settings page, the
        /// primary email as text, and the operations cell.
        /// </summary>
        private PageDataTableRowModel Map(ExchangeAccount user, ExchangeJournalRulesFilter filter)
        {
            var row = new PageDataTableRowModel();
            var editLink = new DataTableHelper()
                .AddLink(
                    VirtualPathUtility.ToAbsolute(GetListEditUrl(user.AccountId.ToString(), filter.Pid, filter.Mid)
                ), x =>
                {
                    x.WithText(user.DisplayName);
                })
                .Build();

            var email = new DataTableHelper()
                .AddText(user.PrimaryEmailAddress)
                .Build();

            // Each row makes its own server call to decide whether to offer deletion.
            var canBeDeleted = CanBeDeleted(user.AccountId.ToString());

            var operations = new DataTableHelper();
            if (canBeDeleted)
            {
                operations.AddRowCommand("DeleteItem", user.AccountId.ToString(), x =>
                {
                    x
                    .WithConfirmation("Remove this item?")
                    .WithImage(OrganizationUsersHelper.GetThemedImage("Exchange/delete.gif"))
                    .WithTooltip(OrganizationUsersHelper.GetLocalizedString("cmdDelete.ToolTip", "exchangeserver", filter.Ctl));
                });
            }
            else
            {
                // The popover text comes from the "Error.EXCHANGE_DELETE_JOURNALING_RULE"
                // resource, or is empty if that resource is missing.
                operations.AddPopover(GetLocalizedMessage("Error.", "EXCHANGE_DELETE_JOURNALING_RULE"),
                    x =>
                    {
                        x.WithImage(PortalUtils.GetThemedImage("error_icon_small.gif"),
                            i => { i.WithAlt("notes"); })
                            .WithCssClass("pull-right");
                    });
            }
            var operationsCell = operations.Build();
            row.Cells = new List<PageDataTableCellModel>()
            {
                editLink,
                email,
                operationsCell
            };
            return row;
        }

        /// <summary>
        /// Joins prefix and key into one resource name and turns a null lookup into an empty
        /// string.
        /// </summary>
        private string GetLocalizedMessage(string prefix, string messageKey)
        {
            var message = PortalUtils.GetSharedLocalizedString("TalleRex", prefix + messageKey);
            if (message != null)
            { return message; }
            return "";
        }
        public string GetSharedLocalizedString(string moduleName, string resourceKey)
        {
            return PortalUtils.GetSharedLocalizedString(moduleName, resourceKey);
        }
        /// <summary>
        /// The id string comes from an int and is converted back here. An account is deletable when
        /// no rule is returned or its AccountsCount is 0, so a count of 3 blocks deletion. Any
        /// exception, from parsing or from the service, yields false, which shows the error
        /// popover.
        /// </summary>
        protected bool CanBeDeleted(string accountId)
        {
            try
            {
                int mailboxid = Convert.ToInt32(accountId);
                var activeCircle = ES.Services.ExchangeServer.GetExchangeAccountJournalingRule(PanelRequest.ItemID, mailboxid);
                return activeCircle == null || activeCircle.AccountsCount == 0;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// The link carries the package id as SpaceID, the "jrules_settings" key, and AccountID and
        /// ItemID as extra parameters. ItemID comes from PanelRequest, not from the filter.
        /// </summary>
        public string GetListEditUrl(string accountId, string pid, int mid)
        {
            return EditUrl("SpaceID", PanelSecurity.PackageId.ToString(), "jrules_settings", pid, mid, $"AccountID={accountId}", $"ItemID={PanelRequest.ItemID.ToString()}");
        }
    }
}

/*
 * Builds one page of mail contacts as table rows for the portal. GetContactsPaged adjusts the
 * filter's page size, asks the shared helper for one page of contacts using the filter's item,
 * filter column, query, paging and sort values, and maps each contact through Map. Each row gets
 * three cells: a link to the contact's edit page, the primary email address, and a delete command.
 * The helper is created once in the constructor and is used for both the page query and the total
 * count.
 */
namespace TalleRex.Portal.Code.DataTableData.ExchangeOnline
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Web;
    using global::TalleRex.Portal.Code.DataTableData.Helpers;
    using ExchangeOnlineContactsTableItem = global::TalleRex.Providers.Base.ExchangeOnlineServices.Contacts.ExchangeOnlineContactsTableItem;
    using global::TalleRex.WebPortal.Code;
    using global::TalleRex.WebPortal.Models;
    using global::TalleRex.WebPortal.Models.Filters.ExchangeOnline;

    public class EoContactsDataTable : PageControlDataTable
    {
        private readonly ExchangeOnlineHelper _helper;

        public EoContactsDataTable()
        {
            this._helper = new ExchangeOnlineHelper();
        }

        public PageDataTableModel GetContactsPaged(EoContactsFilter filter)
        {
            // The adjusted page size is written back onto the filter, so the helper call and the
            // paging model both read the same value through PageSize.Value.
            filter.PageSize = this.UserPageSize(filter.PageSize);

            var data = this._helper.GetMailContactsPaged(
                filter.ItemID,
                filter.FilterColumn,
                filter.Query,
                filter.PageSize.Value,
                filter.StartRowIndex,
                filter.SortColumnWay);

            var rowModel = data
                .Select(x=> this.Map(x, filter))
                .ToList();


            // TotalItems comes from a separate helper call that is given none of the filter
            // values, while Page and PageSize are copied from the filter.
            return new PageDataTableModel(
                new PageDataTabelPagingModel
                {
                    TotalItems = this._helper.GetContactsTotalCount(),
                    Page = filter.Page,
                    PageSize = filter.PageSize.Value
                },
                rowModel);
        }

        private PageDataTableRowModel Map(ExchangeOnlineContactsTableItem account, EoContactsFilter filter)
        {
            var rowModel = new PageDataTableRowModel();
            // The edit URL is EditUrlValue with the contact id appended, made absolute by
            // VirtualPathUtility. For example, "~/edit?id=" with id 42 becomes "/edit?id=42" for
            // an application at the site root. The display name is HTML-encoded before it becomes
            // the link text.
            PageDataTableCellModel accountName = new DataTableHelper()
                .AddLink(VirtualPathUtility.ToAbsolute(filter.EditUrlValue + account.Id),
                x => x.WithText(HttpUtility.HtmlEncode(account.DisplayName)))
                .Build();

            PageDataTableCellModel account2 = new DataTableHelper()
                .AddText(account.PrimaryEmailAddress, null, true)
                .Build();


            var deleteHelper = new DataTableHelper();
            // The row command posts "DeleteItem" with the contact id as its argument, but only
            // after the user accepts the confirmation prompt.
            deleteHelper.AddRowCommand(
                    "DeleteItem",
                    account.Id,
                    x => x.WithConfirmation("Remove this item?")
                        .WithImage(OrganizationUsersHelper.GetThemedImage("Exchange/delete.gif")));
            PageDataTableCellModel delete = deleteHelper.Build();


            // The order of this list sets each value's column position: name link, then email,
            // then delete.
            rowModel.Cells = new List<PageDataTableCellModel>()
            {
                accountName,
                account2,
                delete
            };

            return rowModel;
        }
    }
}

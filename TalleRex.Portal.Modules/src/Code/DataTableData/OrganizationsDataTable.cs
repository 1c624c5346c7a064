/*
 * Builds paged grid models for two portal lists: the organizations in a hosting space and the
 * security groups of one organization. Each public Get...Paged method first settles the page size
 * through the base class. It then asks OrganizationsHelper for one page of rows and, separately,
 * for the total count using the same filter values. Each row is mapped to cells with fluent
 * DataTableHelper builders, ended by Build. Links and columns depend on request context read from
 * PanelSecurity and PanelRequest, such as the current package and the selected user's role.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI.WebControls;
using TalleRex.EnterpriseServer;
using TalleRex.Portal.Code.DataTableData.Helpers;
using TalleRex.Portal.Code.Helpers;
using TalleRex.Portal.Code.Security;
using TalleRex.Providers.HostedSolution;
using TalleRex.WebPortal.Code;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters;

namespace TalleRex.Portal.Code.DataTableData
{
    /// <summary>
    /// Grid of organizations whose column set varies with the selected user's role and the filter's
    /// Recursive flag.
    /// </summary>
    public class OrganizationsDataTable : PageControlDataTable
    {
        private readonly OrganizationsHelper _helper;

        public OrganizationsDataTable()
        {
            _helper = new OrganizationsHelper();
        }


        public PageDataTableModel GetOrganizationsPaged(OrganizationsFilter filter)
        {
            // The resolved size is written back into the filter, so the page query and the
            // returned paging model use the same page size.
            filter.PageSize = UserPageSize(filter.PageSize);

            var items = _helper.GetOrganizationsPaged(filter.SpaceID, filter.Recursive, filter.FilterColumn, filter.Query, filter.PageSize.Value, filter.StartRowIndex, filter.SortColumnWay);
            // The count query gets the same space, recursion, column and search text but no paging
            // or sort arguments, so TotalItems covers every matching row, not just this page.
            var itemsCount = _helper.GetOrganizationsPagedCount(filter.SpaceID, filter.Recursive, filter.FilterColumn, filter.Query);
            var model = Map(items, filter);

            return new PageDataTableModel(new PageDataTabelPagingModel() { TotalItems = itemsCount, Page = filter.Page, PageSize = filter.PageSize.Value }, model);
        }

        /// <summary>
        /// Returns an empty list for a null table; otherwise yields one row per DataRow with cells
        /// in a fixed order: ID text, name link, optional package and owner links, default radio,
        /// then edit and delete commands.
        /// </summary>
        IEnumerable<PageDataTableRowModel> Map(DataTable table, OrganizationsFilter filter)
        {
            List<PageDataTableRowModel> modelRows = new List<PageDataTableRowModel>();
            if (table == null)
            {
                return modelRows;
            }

            foreach (var item in table.Rows)
            {
                var dataRow = (DataRow)item;
                var organizationId = dataRow.FieldString("OrganizationID");
                var itemId = dataRow.FieldString("ItemID");
                var itemName = dataRow.FieldString("ItemName");
                var packageId = dataRow.FieldString("PackageID");
                var packageName = dataRow.FieldString("PackageName");
                var userId = dataRow.FieldInt("UserID");
                var username = dataRow.FieldString("Username");
                var currentModelRow = new PageDataTableRowModel();
                
                var idCell = new DataTableHelper().AddText(organizationId).Build();
                currentModelRow.Cells.Add(idCell);

                // The edit link is keyed by ItemID rather than OrganizationID, because
                // GetOrganizationEditUrl passes it as the ItemID parameter.
                var linkCell = new DataTableHelper().AddLink(VirtualPathUtility.ToAbsolute(GetOrganizationEditUrl(itemId, filter.Pid, filter.Mid)), config => config.WithText(itemName)).Build();
                currentModelRow.Cells.Add(linkCell);

                // Package and owner columns are added only for non-User roles in recursive
                // listings, so rows have six cells in that case and four otherwise; the grid's
                // header columns must follow the same rule.
                if (PanelSecurity.SelectedUser.Role != UserRole.User && filter.Recursive)
                {
                    var packageCell = new DataTableHelper().AddLink(VirtualPathUtility.ToAbsolute(PortalUtils.NavigateURL("SpaceID", packageId)), config => config.WithText(packageName)).Build();
                    currentModelRow.Cells.Add(packageCell);

                    var usernameCell = new DataTableHelper().AddLink(VirtualPathUtility.ToAbsolute(PortalUtils.GetUserHomePageUrl(userId)), config => config.WithText(username)).Build();
                    currentModelRow.Cells.Add(usernameCell);
                }

                // The raw column value is passed on, so a DBNull or any string other than "true"
                // counts as not default.
                var isDefault = IsChecked(dataRow["IsDefault"]);
                // Every row uses the same input name with type radio, so the browser lets only one
                // organization be chosen; the posted value is that row's ItemID.
                var defaultOrganizationCell = new DataTableHelper().AddInput("DefaultOrganization", itemId, x => x.IsChecked(isDefault).WithInputType("radio")).Build();
                currentModelRow.Cells.Add(defaultOrganizationCell);
                
                // Both commands carry the row's ItemID as their argument, letting the command
                // handler tell which organization to edit or delete.
                var operationsCell = new DataTableHelper()
                    .AddRowCommand("EditItem", itemId, x => x
                        .WithImage(OrganizationUsersHelper.GetThemedImage("pencil_16.png"))
                        .WithTooltip(OrganizationUsersHelper.GetLocalizedString("cmdEdit.ToolTip")))
                    .AddRowCommand("DeleteItem", itemId, x => x
                        .WithImage(OrganizationUsersHelper.GetThemedImage("Exchange/delete.gif"))
                        .WithTooltip("Delete Organization"))
                    .Build();

                currentModelRow.Cells.Add(operationsCell);

                modelRows.Add(currentModelRow);
            }

            return modelRows;
        }

        /// <summary>
        /// The space in the URL is the current PanelSecurity.PackageId, not the row's PackageID;
        /// for itemId "42" the extra parameter is "ItemID=42" on the organization_home control.
        /// </summary>
        public string GetOrganizationEditUrl(string itemId, string pid, int mid)
        {
            return EditUrl("SpaceID", PanelSecurity.PackageId.ToString(), "organization_home", pid, mid, new string[]
            {
                $"ItemID={itemId}"
            });
        }

        /// <summary>
        /// Compares the value's string form case-insensitively with "true": a boolean true gives
        /// "True" and returns true, while "1" or null return false.
        /// </summary>
        public bool IsChecked(object val)
        {
            if (val == null)
            {
                return false;
            }
            if (val.ToString().ToLowerInvariant() == "true"){
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Grid of an organization's security groups, each row offering a selection checkbox, an edit
    /// link, notes and action icons.
    /// </summary>
    public class OrganizationSecurityGroupsDataTable : PageControlDataTable
    {
        private readonly OrganizationsHelper _helper;

        public OrganizationSecurityGroupsDataTable()
        {
            _helper = new OrganizationsHelper();
        }


        public PageDataTableModel GetOrganizationSecurityGroupsPaged(OrganizationSecurityGroupsFilter filter)
        {
            filter.PageSize = UserPageSize(filter.PageSize);

            // DdlLocation is passed to both the page query and the count query, so the total
            // matches the listed rows.
            var items = _helper.GetOrganizationSecurityGroupsPaged(filter.ItemID, filter.AccountType, 
                filter.FilterColumn, filter.Query, filter.PageSize.Value, filter.StartRowIndex, filter.SortColumnWay, filter.DdlLocation);
            var itemsCount = _helper.GetOrganizationSecurityGroupsPagedCount(filter.ItemID, filter.AccountType,
                filter.FilterColumn, filter.Query, filter.DdlLocation);
            var model = items.Select(x => Map(x, filter)).ToList();

            return new PageDataTableModel(new PageDataTabelPagingModel() { TotalItems = itemsCount, Page = filter.Page, PageSize = filter.PageSize.Value }, model);
        }

        /// <summary>
        /// Always produces exactly four cells, replacing the row's Cells list wholesale rather than
        /// appending to it.
        /// </summary>
        PageDataTableRowModel Map(ExchangeAccount group, OrganizationSecurityGroupsFilter filter)
        {
            var currentModelRow = new PageDataTableRowModel();

            // All checkboxes share one name with AccountId as value, so the selected group IDs are
            // posted together.
            var checkboxCell = new DataTableHelper().AddInput("chkSelectedGroupsIds", group.AccountId.ToString(), 
                x => x.WithInputType("checkbox")).Build();

            var linkCell = new DataTableHelper().AddLink(VirtualPathUtility.ToAbsolute(GetListEditUrl(group.AccountId.ToString(), filter.Pid, filter.Mid)), config => config.WithText(group.DisplayName)).Build();

            var notesCell = new DataTableHelper().AddText(group.Notes).Build();

            var iconsCell = new DataTableHelper();
            // The Office 365 icon is added only for O365 accounts, so GetO365Image's blank
            // fallback is not reached from here.
            if (group.IsO365Account)
            {
                iconsCell.AddImage(GetO365Image(group.IsO365Account, group.O365WrongAccount), x => x.WithTooltip(GetO365ImageTooltip(group.IsO365Account, group.O365WrongAccount)));
            }
            // Delete, with a confirmation prompt, is offered for every account type except
            // DefaultAccount; otherwise an empty text entry still gives the cell content.
            if (IsNotDefault(group.AccountType.ToString()))
            {
                iconsCell.AddRowCommand("DeleteItem", group.AccountId.ToString(), x => x
                    .WithConfirmation("Remove this item?")
                    .WithImage(OrganizationUsersHelper.GetThemedImage("Exchange/delete.gif"))
                    .WithTooltip(OrganizationUsersHelper.GetLocalizedString("cmdDelete.ToolTip", "exchangeserver", "secur_groups")));
            }
            else
            {
                iconsCell.AddText("");
            }
            var operationsCell = iconsCell.Build();

            currentModelRow.Cells = new List<PageDataTableCellModel>()
            {
                checkboxCell, linkCell, notesCell, operationsCell
            };
            return currentModelRow;
        }


        /// <summary>
        /// The ItemID comes from the current request rather than the filter, and returnTo names the
        /// page to go back to after editing.
        /// </summary>
        public string GetListEditUrl(string accountId, string pid, int mid)
        {
            return EditUrl("SpaceID", PanelSecurity.PackageId.ToString(), "secur_group_settings", pid, mid, new string[]
            {
                $"AccountID={accountId}", $"ItemID={PanelRequest.ItemID}", "returnTo=enterprisestorage_folder_settings_folder_permissions"
            });
        }

        /// <summary>
        /// For true and true the image is o365_red_16.png, for true and false o365_16.png; when
        /// isO365User is false the result is blank16.gif whatever the second flag is.
        /// </summary>
        public string GetO365Image(bool isO365User, bool o365WrongAccount)
        {
            var img = "blank16.gif";
            if (isO365User)
            {
                img = "o365_16.png";
            }
            if (isO365User & o365WrongAccount)
            {
                img = "o365_red_16.png";
            }
            return GetThemedImage("Exchange/" + img);
        }

        public string GetThemedImage(string imageUrl)
        {
            return PortalUtils.GetThemedImage(imageUrl);
        }

        /// <summary>
        /// The tooltip is the same for correct and wrong O365 accounts; o365WrongAccount only
        /// affects the image.
        /// </summary>
        public string GetO365ImageTooltip(bool isO365User, bool o365WrongAccount)
        {
            var tooltip = string.Empty;
            if (isO365User)
            {
                tooltip = OrganizationUsersHelper.GetLocalizedString("Office365", "exchangeserver", "secur_groups");
            }
            return tooltip;
        }

        /// <summary>
        /// Parses the enum's name back to ExchangeAccountType, so the caller's ToString round-trip
        /// yields true for every type except DefaultAccount.
        /// </summary>
        public bool IsNotDefault(string accountType)
        {
            return ((ExchangeAccountType)Enum.Parse(typeof(ExchangeAccountType), accountType)) != ExchangeAccountType.DefaultAccount;
        }
    }
}

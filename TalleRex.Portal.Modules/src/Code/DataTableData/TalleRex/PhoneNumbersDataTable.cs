/*
 * Builds one page of the phone-number pool grid. Filtering, sorting and paging are delegated to
 * IPAddressesHelper, which is called once for the page rows and once for the total count. ServerId
 * is set to 0 on the filter before either call. Each address is mapped to seven cells: a selection
 * checkbox, an edit link, server, user, a space link, item name and comments.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web;
using TalleRex.EnterpriseServer;
using TalleRex.WebPortal.Code;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters.TalleRex;

namespace TalleRex.Portal.Code.DataTableData.TalleRex
{
	/// <summary>
	/// Phone Numbers datatable
	/// </summary>
	public class PhoneNumbersDataTable : PageControlDataTable
	{
		private readonly IPAddressesHelper _helper;

		/// <summary>
		/// Default constructor
		/// </summary>
		public PhoneNumbersDataTable()
		{
			_helper = new IPAddressesHelper();
		}

		/// <summary>
		/// Get IPAddresses paged
		/// </summary>
		/// <param name="filter"></param>
		/// <returns></returns>
		public PageDataTableModel GetIPAddressesPaged(PhoneNumbersFilter filter)
		{
			if (!filter.PageSize.HasValue)
			{
				// Without an explicit page size, the user's items-per-page display setting is
				// used.
				filter.PageSize = UsersHelper.GetDisplayItemsPerPage();
			}

			// Reset server id - because we don't need filter by server
			filter.ServerId = 0;

			// The page query gets the search text wrapped in % wildcards for a contains-style
			// match. The count call receives the text unwrapped.
			var addresses = _helper.GetIPAddressesPaged(IPAddressPool.PhoneNumbers, filter.ServerId, filter.FilterColumn, "%" + filter.Query + "%", filter.SortColumnWay, filter.PageSize.Value,
				filter.StartRowIndex);
			int totalItems = _helper.GetIPAddressesPagedCount(IPAddressPool.PhoneNumbers, filter.ServerId, filter.FilterColumn, filter.Query);

			var rows = addresses.Select(x => Map(x, filter)).ToList();

			PageDataTabelPagingModel pagingInfo = new PageDataTabelPagingModel
			{
				TotalItems = totalItems,
				Page = filter.Page,
				PageSize = filter.PageSize.Value
			};
			return new PageDataTableModel(pagingInfo, rows);
		}

		private PageDataTableRowModel Map(IPAddressInfo model, PhoneNumbersFilter filter)
		{
			PageDataTableRowModel row = new PageDataTableRowModel();
			row.Cells = new List<PageDataTableCellModel>();

			// The checkbox value is the AddressId. It is read-only when the address is bound to an
			// item, that is when ItemId is nonzero.
			PageDataTableCellModel cell = new DataTableHelper()
				.AddInput("chkSelect", model.AddressId.ToString(), delegate (DataTableInputConfigurationBuilder x)
				{
					x
					.Readonly(model.ItemId != 0)
					.WithInputType("checkbox")
					.WithCssClass("select-id");
				})
				.Build();
			row.Cells.Add(cell);

			PageDataTableCellModel cell2 = new DataTableHelper()
				.AddLink(VirtualPathUtility.ToAbsolute(EditUrlStat(filter.Pid, "PhoneNumbers", "AddressID", model.AddressId.ToString(), "edit_phone")),
					delegate (DataTableLinkConfigurationBuilder x)
					{
						x.WithText(model.ExternalIP ?? string.Empty);
					})
				.Build();
			row.Cells.Add(cell2);

			PageDataTableCellModel cell3 = new DataTableHelper().AddText(model.ServerName ?? string.Empty).Build();
			row.Cells.Add(cell3);

			PageDataTableCellModel cell5 = new DataTableHelper().AddText(model.Username ?? string.Empty).Build();
			row.Cells.Add(cell5);

			// Links the space name to that space's home page, resolved from PackageId.
			PageDataTableCellModel cell6 = new DataTableHelper().AddLink(
					VirtualPathUtility.ToAbsolute(PortalUtils.GetSpaceHomePageUrl(model.PackageId)),
					delegate(DataTableLinkConfigurationBuilder x)
					{
						x.WithText(model.PackageName ?? string.Empty);
					}).Build();
			row.Cells.Add(cell6);

			PageDataTableCellModel cell7 = new DataTableHelper()
				.AddText(model.ItemName ?? string.Empty).Build();
			row.Cells.Add(cell7);

			PageDataTableCellModel cell9 = new DataTableHelper().AddText(model.Comments ?? string.Empty).Build();
			row.Cells.Add(cell9);

			return row;
		}

	}
}

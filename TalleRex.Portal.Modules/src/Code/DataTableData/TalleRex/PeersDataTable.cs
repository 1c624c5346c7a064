/*
 * Builds one page of the peers grid. It loads the peer DataSet from UsersHelper and keeps the rows
 * whose Username, FirstName or LastName contains the lowercased query. It then sorts the rows by
 * the requested column, skips to the requested page and maps each row into six cells. The total
 * count is taken from the filtered rows before paging, so the paging info reflects all matches.
 * Sorting is descending unless SortWay is exactly "asc".
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using TalleRex.EnterpriseServer;
using TalleRex.Portal.Code.Helpers;
using TalleRex.WebPortal;
using TalleRex.WebPortal.Code;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters.TalleRex;

namespace TalleRex.Portal.Code.DataTableData.TalleRex
{
	/// <summary>
	/// PeersDataTable
	/// </summary>
	public class PeersDataTable : PageControlDataTable
	{
		private readonly UsersHelper _helper;

		/// <summary>
		/// Default constructor
		/// </summary>
		public PeersDataTable()
		{
			_helper = new UsersHelper();
		}

		/// <summary>
		/// Get User Peers
		/// </summary>
		/// <param name="filter"></param>
		/// <returns></returns>
		public PageDataTableModel GetUserPeers(PeersFilter filter)
		{
			// Defaults the page size to 10 and writes it back to the filter, so the returned
			// paging info uses the same size.
			filter.PageSize = (filter.PageSize ?? 10);

			// Zero-based offset from a 1-based page number: page 3 with size 10 skips 20 rows.
			int start = ((filter.Page - 1)*filter.PageSize.Value);

			DataSet userPeersDs = _helper.GetUserPeers();
			List<PageDataTableRowModel> items = new List<PageDataTableRowModel>();
			int totalItems = 0;

			if (userPeersDs != null)
			{
				// Only the first table of the DataSet is read.
				DataTable table = userPeersDs.Tables[0];

				filter.Query = filter.Query ?? "";
				// An empty query matches every row, because Contains("") is true. The query is
				// lowercased here to pair with the lowercased column values in IsContains.
				totalItems = GetFilteredData(table, filter.Query.ToLower()).Count();
				IEnumerable<DataRow> items2;
				// Columns other than these two sort by the text form of their value, so numbers
				// order as text: "10" comes before "9".
				if ((filter.SortColumn != "LastLoginDate") && (filter.SortColumn != "TwoFactorProvider"))
				{
					// The descending query is built first and replaced when the direction is
					// "asc". The queries are lazy, so only the one kept is ever run.
					items2 =
						GetFilteredData(table, filter.Query.ToLower()).OrderByDescending(
							row => row.Field<object>(filter.SortColumn)?.ToString()).Skip(start).Take(filter.PageSize.Value);
					if (filter.SortWay == "asc")
					{
						items2 =
							GetFilteredData(table, filter.Query.ToLower()).OrderBy(
								row => row.Field<object>(filter.SortColumn)?.ToString()).Skip(start).Take(filter.PageSize.Value);
					}
				}
				else
				{
					if (filter.SortColumn == "TwoFactorProvider")
					{
						items2 =
							GetFilteredData(table, filter.Query.ToLower()).OrderByDescending(
								row => row.Field<string>(filter.SortColumn)).Skip(start).Take(filter.PageSize.Value);
						if (filter.SortWay == "asc")
						{
							items2 =
								GetFilteredData(table, filter.Query.ToLower()).OrderBy(
									row => row.Field<string>(filter.SortColumn)).Skip(start).Take(filter.PageSize.Value);
						}
					}
					else
					{
						// Dates sort by their text form, and missing dates sort as an empty
						// string. Those rows come first in ascending order and last in descending
						// order.
						items2 =
							GetFilteredData(table, filter.Query.ToLower()).OrderByDescending(
								row => row.Field<DateTime?>(filter.SortColumn).HasValue ? row.Field<DateTime?>(filter.SortColumn).ToString() : "").Skip(start).Take(filter.PageSize.Value);
						if (filter.SortWay == "asc")
						{
							items2 =
								GetFilteredData(table, filter.Query.ToLower()).OrderBy(
									row =>
									row.Field<DateTime?>(filter.SortColumn).HasValue
										? row.Field<DateTime?>(filter.SortColumn).ToString()
										: "").Skip(start).Take(filter.PageSize.Value);
						}
					}
				}

				// Enumerating runs the filter, sort and page together; at most PageSize rows are
				// mapped.
				foreach (DataRow row2 in items2)
				{
					items.Add(Map(row2, filter));
				}
			}
			PageDataTabelPagingModel pagingInfo = new PageDataTabelPagingModel
			{
				TotalItems = totalItems,
				Page = filter.Page,
				PageSize = filter.PageSize.Value
			};
			return new PageDataTableModel(pagingInfo, items);
		}

		/// <summary>
		/// Cells are added in a fixed column order. The first cell combines the status icon, the
		/// thumbnail, a non-breaking-space spacer and a username link to the edit_peer control. The
		/// link carries the selected user and space ids.
		/// </summary>
		private PageDataTableRowModel Map(DataRow model, PeersFilter filter)
		{
			PageDataTableRowModel row = new PageDataTableRowModel();
			row.Cells = new List<PageDataTableCellModel>();

			object stateImage = DataRowExtension.FieldObject(model, "LoginStatusId", null);
			object thumbnailFileId = DataRowExtension.FieldObject(model, "ThumbnailFileId", null);
			string Id = DataRowExtension.FieldString(model, "UserID", "");
			string Username = DataRowExtension.FieldString(model, "Username", "");
			string FullName = DataRowExtension.FieldString(model, "FullName", "");
			int RoleId = DataRowExtension.FieldInt(model, "RoleID", 0);
			int PeerRoleId = DataRowExtension.FieldInt(model, "PeerRoleID", 0);
			string Email = DataRowExtension.FieldString(model, "Email", "");
			DateTime? LastLoginDate = DataRowExtension.FieldDateTime(model, "LastLoginDate", null);
			string TwoFactorProvider = DataRowExtension.FieldString(model, "TwoFactorProvider", "");

			PageDataTableCellModel cell = new DataTableHelper().AddImage(GetStateImage(stateImage), null).AddImage(GetThumbnailImage(thumbnailFileId), null).AddText("&#160; &#160;", null, false).AddLink(
				VirtualPathUtility.ToAbsolute(EditUrlStat(filter.Pid, "UserPeers", "PeerID", Id, "edit_peer",
					new[] { "UserID=" + PanelSecurity.SelectedUserId, "SpaceID=" + PanelSecurity.PackageId })), delegate(DataTableLinkConfigurationBuilder x)
					{
						x.WithText(Username, null);
					}).Build();
			row.Cells.Add(cell);

			PageDataTableCellModel cell2 = new DataTableHelper().AddText(FullName, null).Build();
			row.Cells.Add(cell2);

			PageDataTableCellModel cell3 = new DataTableHelper().AddText(GetRoleName(RoleId, PeerRoleId), null).Build();
			row.Cells.Add(cell3);

			PageDataTableCellModel cell4 = new DataTableHelper().AddText(Email, null).Build();
			row.Cells.Add(cell4);

			// Stays empty when the peer has no last login date.
			string lastLoginText = "";
			try
			{
				if (LastLoginDate.HasValue)
				{
					lastLoginText = LastLoginDate.ToString();
				}
			}
			catch (Exception) { }

			PageDataTableCellModel cell5 = new DataTableHelper().AddText(lastLoginText, null).Build();
			row.Cells.Add(cell5);

			// Looks up the shared resource "TwoFactor." plus the provider name. A missing resource
			// becomes an empty cell.
			PageDataTableCellModel cell6 = new DataTableHelper().AddText(PortalUtils.GetSharedLocalizedString("TalleRex", "TwoFactor." + TwoFactorProvider) ?? string.Empty, null).Build();
			row.Cells.Add(cell6);

			return row;
		}

		/// <summary>
		/// Maps 1 to disabled and 2 to locked. Null and any other int give enabled. A boxed value
		/// that isn't an int fails the cast, and the exception is swallowed, leaving enabled.
		/// </summary>
		private string GetStateImage(object status)
		{
			string text = "enabled.png";
			if (status != null)
			{
				try
				{
					switch ((int)status)
					{
						case 1:
							text = "disabled.png";
							break;
						case 2:
							text = "locked.png";
							break;
						default:
							text = "enabled.png";
							break;
					}
				}
				catch (Exception) { }
			}
			return PortalUtils.GetThemedImage("Exchange/" + text);
		}

		private string GetThumbnailImage(object fileId)
		{
			try
			{
				// `as int?` gives null for anything that isn't a boxed int, such as DBNull.
				// GetValueOrDefault then returns 0, and the default icon is used.
				int? fileIdTmp = fileId as int?;
				if (fileIdTmp.GetValueOrDefault() != 0)
				{
					return $"/Handlers/DownloadHandler.ashx?fileId={fileIdTmp}";
				}
			}
			catch (Exception) { }
			return PortalUtils.GetThemedIcon("Icons/male.png");
		}
		/// <summary>
		/// A positive PeerRoleID is resolved through the service first, and its name wins if a role
		/// comes back. Otherwise RoleID maps to a fixed label: 4 and 5 both give CSR, 6 and 7 both
		/// give Helpdesk, and anything else gives Unknown.
		/// </summary>
		protected string GetRoleName(int roleId, int peerRoleId)
		{
			if (peerRoleId > 0)
			{
				PeerRole peerRole = ES.Services.Users.GetUserPeerRole(peerRoleId, PanelSecurity.SelectedUserId);
				if (peerRole != null)
				{
					return peerRole.Name;
				}
			}
			switch (roleId)
			{
				case 1:
					return "Administrator";
				case 2:
					return "Reseller";
				case 3:
					return "Customer Admin";
				case 4:
					return "CSR";
				case 5:
					return "CSR";
				case 6:
					return "Helpdesk";
				case 7:
					return "Helpdesk";
				default:
					return "Unknown";
			}
		}

		private static EnumerableRowCollection<DataRow> GetFilteredData(DataTable table, string value)
		{
			return table.AsEnumerable().Where(IsContains(value));
		}

		private static Func<DataRow, bool> IsContains(string value)
		{
			// Matches on any of the three name columns after lowercasing them, so the caller must
			// pass an already lowercased value.
			return row => row.Field<string>("Username").ToLower().Contains(value)
				|| row.Field<string>("FirstName").ToLower().Contains(value)
				|| row.Field<string>("LastName").ToLower().Contains(value);
		}
	}
}

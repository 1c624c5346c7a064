/*
 * Builds the row data for portal tables that list Exchange Online distribution groups, journaling
 * rules, retention policies and retention policy tags, plus a single-select account picker. Each
 * table class fetches records through an ExchangeOnlineHelper, or through ES.Services for tags,
 * and maps each record to a row. Every cell is built by its own DataTableHelper. The rows and the
 * paging values are wrapped in a PageDataTableModel. Rows carry edit links and row commands named
 * DeleteItem, EditItem or SelectAccount, whose argument is the record's key for the page to act
 * on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using TalleRex.Portal.Code.DataTableData.Helpers;
using TalleRex.Portal.ExchangeOnline.UserControls.Tools.Filters;
using TalleRex.Providers.ExchangeOnlineServices;
using TalleRex.Providers.ExchangeOnlineServices.Contacts;
using TalleRex.Providers.ExchangeOnlineServices.Journaling;
using TalleRex.Providers.ExchangeOnlineServices.Retentions;
using TalleRex.WebPortal.Code;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters.ExchangeOnline;

namespace TalleRex.Portal.Code.DataTableData.ExchangeOnline
{
	/// <summary>
	/// Table of distribution groups, where each row's link and delete command use the group's email
	/// address as its key.
	/// </summary>
	public class EoDistributionGroupsDataTable: PageControlDataTable
	{
		/// <summary>
		/// Created once per instance and used for both the page fetch and the total count.
		/// </summary>
		private readonly ExchangeOnlineHelper _helper;

		public EoDistributionGroupsDataTable()
		{
			_helper = new ExchangeOnlineHelper();
		}

		public PageDataTableModel GetDistributionGroupsPaged(EoDistributionGroupsFilter filter)
		{
			// Normalizes the requested page size before it is used; later code reads
			// PageSize.Value, so it must be set by this point.
			filter.PageSize = UserPageSize(filter.PageSize);

			// The sort direction is upper-cased before it is passed on, and each item is mapped
			// with the same filter so Map can build the edit link from it.
			var items = _helper.GetDistributionGroupsPaged(
				filter.ItemID,
				filter.FilterColumn,
				filter.Query,
				filter.PageSize.Value,
				filter.StartRowIndex,
				filter.SortColumnWay.ToUpper()).Select(x => Map(x, filter)).ToList();

			// TotalItems comes from a separate count call rather than from the number of rows
			// fetched here.
			return new PageDataTableModel(
				new PageDataTabelPagingModel
				{
					TotalItems = _helper.GetDistributionGroupsTotalCount(),
					Page = filter.Page,
					PageSize = filter.PageSize.Value,
				},
				items);
		}

		/// <summary>
		/// Returns three cells in column order: the name link, the email text and the delete
		/// command.
		/// </summary>
		private PageDataTableRowModel Map(ExchangeOnlineDistributionGroupTableItem model, EoDistributionGroupsFilter filter)
		{
			var row = new PageDataTableRowModel();
			PageDataTableCellModel cell1, cell2, cell3;

			// The link target is EditUrlValue with the email address appended, made absolute by
			// VirtualPathUtility; a null display name is shown as empty text.
			cell1 =
				new DataTableHelper().AddLink(
					VirtualPathUtility.ToAbsolute(filter.EditUrlValue + model.EmailAddress),
					x => x.WithText(PortalAntiXSS.Encode(model.DisplayName ?? string.Empty)))
									 .Build();

			cell2 = new DataTableHelper()
				.AddText(model.EmailAddress, null, true)
				.Build();

			// The DeleteItem command sends the email address as its argument, asks for
			// confirmation first and uses the themed delete icon.
			cell3 =
				new DataTableHelper()
					.AddRowCommand(
						"DeleteItem",
						model.EmailAddress,
						x => x.WithConfirmation("Remove this item?")
							.WithImage(OrganizationUsersHelper.GetThemedImage("Exchange/delete.gif")))
					.Build();

			row.Cells = new List<PageDataTableCellModel> { cell1, cell2, cell3 };

			return row;
		}
	}

	/// <summary>
	/// Table of journaling rules, where each row is keyed by the rule's Name.
	/// </summary>
	public class EoJournalingRulesDataTable: PageControlDataTable
	{
		private readonly ExchangeOnlineHelper _helper;

		public EoJournalingRulesDataTable()
		{
			_helper = new ExchangeOnlineHelper();
		}

		public PageDataTableModel GetJournalingRulesPaged(EoJournalingRulesFilter filter)
		{
			filter.PageSize = UserPageSize(filter.PageSize);

            // Unlike the distribution group table, the sort direction is passed through without
            // being upper-cased.
            ExchangeOnlineJournalingRule[] rules = _helper.GetJournalingRulesPaged(
				filter.ItemID,
				filter.FilterColumn,
				filter.Query,
				filter.PageSize.Value,
				filter.StartRowIndex,
				filter.SortColumnWay);

            var items = rules.Select(x => Map(x, filter)).ToList();

			// TotalItems here is the length of the array this call returned.
			return new PageDataTableModel(
				new PageDataTabelPagingModel
				{
					TotalItems = rules.Length,
					Page = filter.Page,
					PageSize = filter.PageSize.Value,
				},
				items);
		}

        private PageDataTableRowModel Map(ExchangeOnlineJournalingRule item, EoJournalingRulesFilter filter)
		{
			var row = new PageDataTableRowModel();
			PageDataTableCellModel cell1, cell2, cell3;

			// The link target comes from GetRoleEditUrl using the rule name, then
			// VirtualPathUtility makes it absolute.
			cell1 =
				new DataTableHelper().AddLink(
					VirtualPathUtility.ToAbsolute(GetRoleEditUrl(item.Name, filter)),
					x => x.WithText(PortalAntiXSS.Encode(item.Name ?? string.Empty)))
									 .Build();

			cell2 = new DataTableHelper()
				.AddText(item.JournalEmailAddress, null, true)
				.Build();

			// The delete command carries the rule name, so the handler finds the rule by name
			// rather than by an id.
			cell3 =
				new DataTableHelper()
					.AddRowCommand(
						"DeleteItem",
						item.Name,
						x =>
							x.WithConfirmation("Are you sure you want to delete selected?")
								.WithImage(OrganizationUsersHelper.GetThemedImage("Exchange/delete.gif")))
					.Build();

			row.Cells = new List<PageDataTableCellModel> { cell1, cell2, cell3 };

			return row;
		}

		/// <summary>
		/// Map passes the rule's Name as identity; the item id and space id come from the current
		/// request and security context, not from the filter.
		/// </summary>
		protected string GetRoleEditUrl(string identity, EoJournalingRulesFilter filter)
		{
			// The edit link carries the item id, the space id and the rule name as query values,
			// along with the filter's Pid and Mid.
			return EditUrl("ItemID", PanelRequest.ItemID.ToString(),
				"eo_journaling_rule_edit", filter.Pid, filter.Mid,
				"SpaceID=" + PanelSecurity.PackageId.ToString(),
				"Name=" + identity);
		}
	}

	/// <summary>
	/// Table of retention policies, keyed by policy Id, where built-in policies get no delete
	/// command.
	/// </summary>
	public class EoRetentionPoliciesDataTable: PageControlDataTable
	{
		private readonly ExchangeOnlineHelper _helper;

		public EoRetentionPoliciesDataTable()
		{
			_helper = new ExchangeOnlineHelper();
		}

		public PageDataTableModel GetRetentionPoliciesPaged(EoRetentionPoliciesFilter filter)
		{
			filter.PageSize = UserPageSize(filter.PageSize);

            // The results are retention policies even though the local variable is named rules.
            ExchangeOnlineRetentionPolicy[] rules = _helper.GetRetentionPoliciesPaged(
				filter.ItemID,
				filter.FilterColumn,
				filter.Query,
				filter.PageSize.Value,
				filter.StartRowIndex,
				filter.SortColumnWay);

            var items = rules.Select(x => Map(x, filter)).ToList();

			return new PageDataTableModel(
				new PageDataTabelPagingModel
				{
					TotalItems = rules.Length,
					Page = filter.Page,
					PageSize = filter.PageSize.Value,
				},
				items);
		}

        private PageDataTableRowModel Map(ExchangeOnlineRetentionPolicy account, EoRetentionPoliciesFilter filter)
		{
			var row = new PageDataTableRowModel();
			PageDataTableCellModel cell1, cell2;

			// The edit link appends the policy Id to EditUrlValue.
			cell1 =
				new DataTableHelper().AddLink(
					VirtualPathUtility.ToAbsolute(filter.EditUrlValue + account.Id.ToString()),
					x => x.WithText(PortalAntiXSS.Encode(account.Name ?? string.Empty)))
									 .Build();
         
			// A single builder fills the second cell, and what it holds depends on whether the
			// policy is built-in.
			var builder = new DataTableHelper();
			// For example, Id "Default MRM Policy" takes the else branch and gets an empty text
			// cell, while any other Id gets DeleteItem with that Id as its argument.
			if (!IsDefaultPolicy(account.Id))
			{
				builder.AddRowCommand(
					"DeleteItem",
					account.Id.ToString(),
					x =>
					x.WithConfirmation("Remove this item?")
						.WithImage(OrganizationUsersHelper.GetThemedImage("Exchange/delete.gif")));
			}
			else
			{
				// Keeps the second cell present so every row has the same column count as
				// deletable rows.
				builder.AddText(string.Empty, null, true);
			}
			cell2 = builder.Build();

			row.Cells = new List<PageDataTableCellModel> { cell1, cell2 };

			return row;
		}

		/// <summary>
		/// This is exact, case-sensitive string equality, so an Id of "default mrm policy" would
		/// not match and would stay deletable.
		/// </summary>
		protected bool IsDefaultPolicy(string id)
		{
            // These two ids are treated as built-in policies and get no delete command, only an
            // empty cell so the row keeps two cells.
            return id == "ArbitrationMailbox" || id == "Default MRM Policy";
		}
	}

	/// <summary>
	/// Table of retention policy tags with two cells per row: the encoded name, and the edit and
	/// delete commands.
	/// </summary>
	public class EoRetentionPolicyTagsDataTable: PageControlDataTable
	{
		private readonly ExchangeOnlineHelper _helper;

		public EoRetentionPolicyTagsDataTable()
		{
			_helper = new ExchangeOnlineHelper();
		}

		/// <summary>
		/// Does not use _helper, and takes the item id from PanelRequest rather than from the
		/// filter; the three string arguments are passed empty.
		/// </summary>
		public PageDataTableModel GetRetentionPolicyTags(EoRetentionPolicyTagsFilter filter)
		{
			filter.PageSize = UserPageSize(filter.PageSize);

			// All tags are fetched at once (start 0, up to Int32.MaxValue rows), so the total
			// equals the row count; the filter's page and page size are reported but do not limit
			// the rows.
			var items = ES.Services.ExchangeOnline.GetRetentionPolicyTags(PanelRequest.ItemID, string.Empty,
                string.Empty, string.Empty, 0, Int32.MaxValue).Items.Select(x => Map(x, filter)).ToList();

			return new PageDataTableModel(
				new PageDataTabelPagingModel
				{
					TotalItems = items.Count,
					Page = filter.Page,
					PageSize = filter.PageSize.Value,
				},
				items);
		}

        private PageDataTableRowModel Map(ExchangeOnlineRetentionPolicyTag tag, EoRetentionPolicyTagsFilter filter)
		{
			var row = new PageDataTableRowModel();
			PageDataTableCellModel cell0, cell1;

			// The tag name is encoded before being added as text.
			cell0 = new DataTableHelper()
				.AddText(PortalAntiXSS.Encode(tag.Name))
				.Build();

			// Both commands carry the tag name, with a non-breaking space between them as a
			// spacer; only the delete command asks for confirmation.
			cell1 =
				new DataTableHelper()
					.AddRowCommand(
						"EditItem",
						tag.Name,
						x => x.WithImage(OrganizationUsersHelper.GetThemedImage("pencil_16.png")))
					.AddText("&nbsp;")
					.AddRowCommand(
						"DeleteItem",
						tag.Name,
						x =>
						x.WithConfirmation("Are you sure you want to delete selected policy tag?'")
							.WithImage(OrganizationUsersHelper.GetThemedImage("Exchange/delete.gif")))
					.Build();

			row.Cells = new List<PageDataTableCellModel> { cell0, cell1 };

			return row;
		}
	}

	/// <summary>
	/// Single-select account picker that merges mailboxes, distribution groups and contacts, then
	/// leaves out addresses already used by journaling rules.
	/// </summary>
	public class ExchangeOnlineAccountListPopupSinglDataTable: PageControlDataTable
	{
		private readonly ExchangeOnlineHelper _helper;
		/// <summary>
		/// Created in the constructor and applied to each combined list in InitAccounts.
		/// </summary>
		private ExcludeUsedEmailsAtJournalingRulesViewFilter _viewFilter;

		public ExchangeOnlineAccountListPopupSinglDataTable()
		{
			_helper = new ExchangeOnlineHelper();
			_viewFilter = new ExcludeUsedEmailsAtJournalingRulesViewFilter();
		}

		/// <summary>
		/// Builds the picker list from each source whose flag is set, in the order mailboxes,
		/// groups, contacts; with no flags set the list stays empty.
		/// </summary>
		private List<ExchangeOnlineAccount> InitAccounts(ExchangeOnlineAccountListPopupSinglFilter filter)
		{
			var accounts = new List<ExchangeOnlineAccount>();

            if (filter.MailboxesEnabledValue)
            {
                var mailboxes = _helper.GetAllMailboxes(PanelRequest.ItemID);
                // Mailboxes are mapped with Id taken from Name, so SelectAccount later sends the
                // mailbox name.
                accounts.AddRange(mailboxes.Select(x => new ExchangeOnlineAccount
                {
                    Id = x.Name,
                    PrimaryEmailAddress = x.PrimaryEmailAddress,
                    DisplayName = x.DisplayName,
                }));
            }

            if (filter.DistributionListsEnabledValue)
            {
                ExchangeOnlineDistributionGroupTableItem[] distributionGroup
                    = _helper.GetExchangeAllOnlineDistributionGroups(PanelRequest.ItemID);
                // Groups are mapped the same way, with the group's EmailAddress becoming
                // PrimaryEmailAddress.
                accounts.AddRange(distributionGroup.Select(x => new ExchangeOnlineAccount
                {
                    Id = x.Name,
                    PrimaryEmailAddress = x.EmailAddress,
                    DisplayName = x.DisplayName,
                }));
            }

			if (filter.ContactsEnabledValue)
            {
                var contacts = _helper.GetExchangeAllOnlineContacts(PanelRequest.ItemID);
				// Contacts are added as they are, with no mapping, unlike mailboxes and groups.
				accounts.AddRange(contacts);
			}

			// The view filter sees the accounts from every enabled source at once, after they have
			// been merged.
			var newAccounts = _viewFilter.Apply(accounts);
			if (newAccounts != null)
			{
				// Replaces the combined list with the filtered result, dropping accounts whose
				// addresses are already used by journaling rules; if the filter returns null, the
				// unfiltered list is kept.
				accounts = newAccounts.Select(x => x).ToList();
			}

			return accounts;
		}

		/// <summary>
		/// Does not call UserPageSize: every account is returned on one page. For example, 3
		/// mailboxes and 2 groups with none excluded give 5 rows, with TotalItems 5 and PageSize 5.
		/// </summary>
		public PageDataTableModel GetData(ExchangeOnlineAccountListPopupSinglFilter filter)
		{
			var items = new List<PageDataTableRowModel>();
			var accounts = InitAccounts(filter);
			if (accounts != null)
			{
				foreach (ExchangeOnlineAccount account in accounts)
				{
					items.Add(Map(account, filter));
				}
			}

			return new PageDataTableModel(
				new PageDataTabelPagingModel
				{
					TotalItems = accounts.Count,
					Page = filter.Page,
					PageSize = accounts.Count
				},
				items);
		}

		private PageDataTableRowModel Map(ExchangeOnlineAccount account, ExchangeOnlineAccountListPopupSinglFilter filter)
		{
			var row = new PageDataTableRowModel();
			PageDataTableCellModel cell1, cell2;

			// Appending string.Empty turns a null Id into an empty argument; the encoded display
			// name is wrapped in an anchor tag and styled with the Account CSS class.
			cell1 = new DataTableHelper()
					.AddRowCommand("SelectAccount", account.Id + string.Empty, x => x.WithText("<a>" + PortalAntiXSS.Encode(account.DisplayName ?? string.Empty) + "</a>").WithCssClass("Account"))
					.Build();

			// The second column shows the primary email address as text.
			cell2 = new DataTableHelper()
				.AddText(account.PrimaryEmailAddress, null, true)
				.Build();

			row.Cells = new List<PageDataTableCellModel> { cell1, cell2 };

			return row;
		}
	}
}

/*
 * Builds Excel exports that list every member of each Exchange Online distribution group in an
 * organization. GetDistributionListsReportData first loads the groups, the support service levels
 * and the organization's mailboxes. It then reads each group's members and adds user details to
 * members that have a mailbox. GetReportExcelData splits that result into chunks and turns each
 * chunk into one workbook through GenerateReport and GenerateExcelReportSheet, which flatten the
 * groups into parallel columns. The group's name and email travel between the two stages packed
 * into one "name|email" key, and timings and per-group errors are written to the task manager.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Code.ExchangeServer;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Reports;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.Tasks;
using TalleRex.Providers.Base.ExchangeOnlineServices;
using TalleRex.Providers.Base.ExchangeOnlineServices.DistributionGroups;
using TalleRex.Providers.Base.HostedSolution;

namespace TalleRex.EnterpriseServer.Code.ExchangeOnline.Managers
{
	public class DistributionListsExcelReportManager : IDistributionListsExcelReportManager
	{
		/// <summary>
		/// Each controller is held in a Defer wrapper and reached through Value at the point of
		/// each call. The task manager receives timing parameters and errors and provides
		/// interruption points.
		/// </summary>
		private readonly Defer<IExchangeOnlineController> _exchangeOnlineController;
		private readonly Defer<IOrganizationController> _organizationController;
		private readonly ITaskManager _taskManager;
		private readonly Defer<IExchangeServerController> _exchangeServerController;

		public DistributionListsExcelReportManager(Defer<IExchangeOnlineController> exchangeOnlineController, Defer<IOrganizationController> organizationController, ITaskManager taskManager, Defer<IExchangeServerController> exchangeServerController)
		{
			_exchangeOnlineController = exchangeOnlineController;
			_exchangeServerController = exchangeServerController;
			_organizationController = organizationController;
			_taskManager = taskManager;
		}

		/// <summary>
		/// Returns one entry per group, in the order the controller lists them. If a group fails
		/// part way, its entry keeps only the members added before the failure, which may be none.
		/// </summary>
		public List<KeyValuePair<string, List<DistributionListItem>>> GetDistributionListsReportData(int organizationItemId)
		{
			List<KeyValuePair<string, List<DistributionListItem>>> finalList = new List<KeyValuePair<string, List<DistributionListItem>>>();
			Stopwatch sw = Stopwatch.StartNew();
			// Starting at 0 with int.MaxValue as the count makes one call return the whole list
			// rather than a page.
			List<ExchangeOnlineDistributionGroupTableItem> distributionLists = _exchangeOnlineController.Value.GetExchangeOnlineDistributionGroups(organizationItemId, null, null, null, 0, int.MaxValue).Items;
			_taskManager.WriteParameter("GetExchangeOnlineDistributionGroups", $"{sw.ElapsedMilliseconds:N0}");
			sw.Restart();
			// Service levels and mailboxes are fetched once here and searched in memory for every
			// member, instead of being queried per member.
			ServiceLevel[] serviceLevels = _organizationController.Value.GetSupportServiceLevels();
			_taskManager.WriteParameter("GetSupportServiceLevels", $"{sw.ElapsedMilliseconds:N0}");
			sw.Restart();
			List<ExchangeOnlineMailboxTableItem> mailboxItems = _exchangeOnlineController.Value.GetExchangeOnlineMailboxes(organizationItemId, null, null, null, null, 0, int.MaxValue).Items;
			_taskManager.WriteParameter("GetExchangeOnlineMailboxes", $"{sw.ElapsedMilliseconds:N0}ms");
			sw.Restart();
			foreach (ExchangeOnlineDistributionGroupTableItem item in distributionLists)
			{
				_taskManager.InterruptionPoint();
				KeyValuePair<string, List<DistributionListItem>> distributionListItem = new KeyValuePair<string, List<DistributionListItem>>(item.DisplayName.Trim() + "|" + item.EmailAddress, new List<DistributionListItem>());
				try
				{
					ExchangeOnlineDistributionGroupGeneralSettings distributionList = _exchangeOnlineController.Value.GetDistributionGroupGeneralSettings(organizationItemId, item.Name);
					_taskManager.WriteParameter("GetDistributionGroupGeneralSettings", $"{item.Name} {sw.ElapsedMilliseconds:N0}ms");
					sw.Restart();
					foreach (ExchangeOnlineAccount exchangeOnlineAccount in distributionList.Members)
					{
						_taskManager.InterruptionPoint();
						DistributionListItem detailDistributionListItem = new DistributionListItem
						{
							RecipientType = exchangeOnlineAccount.Type.ToString(),
							DisplayName = exchangeOnlineAccount.DisplayName,
							AccountName = exchangeOnlineAccount.Id,
							PrimaryEmailAddress = exchangeOnlineAccount.PrimaryEmailAddress
						};
						// A member gets user details only when its primary email matches a
						// mailbox's primary email, ignoring case, and the first match wins. Other
						// members keep only the four fields set above.
						ExchangeOnlineMailboxTableItem mailboxItem = mailboxItems.Find(m => m.PrimaryEmailAddress.Equals(exchangeOnlineAccount.PrimaryEmailAddress, StringComparison.OrdinalIgnoreCase));
						if (mailboxItem != null)
						{
							OrganizationUser user = _organizationController.Value.GetUserGeneralSettings(organizationItemId, mailboxItem.AccountId);
							_taskManager.WriteParameter("GetUserGeneralSettings", $"{mailboxItem.PrimaryEmailAddress} {sw.ElapsedMilliseconds:N0}ms");
							// The stopwatch restarts only after a logged call, so time spent on
							// members without a mailbox is folded into the next logged entry.
							sw.Restart();
							if (user != null)
							{
								detailDistributionListItem.FirstName = user.FirstName;
								detailDistributionListItem.LastName = user.LastName;
								detailDistributionListItem.IsVip = user.IsVIP;
								// Array.Find returns null when no level has the user's LevelId, so
								// ServiceLevel is left null instead of failing.
								detailDistributionListItem.ServiceLevel = Array.Find(serviceLevels, l => l.LevelId == user.LevelId)?.LevelName;
							}
						}
					distributionListItem.Value.Add(detailDistributionListItem);
					}
				}
				catch (OperationCanceledException)
				{
					// Cancellation is rethrown so it ends the whole report. Any other error is
					// logged with the group name, and the loop moves on to the next group.
					throw;
				}
				catch (Exception ex)
				{
					_taskManager.WriteError(ex, "distributionList.Name='" + item.Name + "'");
				}
				// Runs after a caught error as well, so every listed group has an entry, even if
				// it is empty.
				finalList.Add(distributionListItem);
			}
			return finalList;
		}
		/// <summary>
		/// sheetsPerFile counts groups per workbook, not worksheets, because each workbook holds a
		/// single sheet. With 250 groups and the default of 100, i takes the values 0, 1 and 2,
		/// giving files of 100, 100 and 50 groups.
		/// </summary>
		public List<byte[]> GetReportExcelData(int itemId, int sheetsPerFile = 100)
		{
			List<byte[]> reportDataFiles = new List<byte[]>();

			List<KeyValuePair<string, List<DistributionListItem>>> _reportData = GetDistributionListsReportData(itemId);
			// With no groups, no workbook is built and an empty list is returned.
			if (_reportData.Count == 0)
			{
				return reportDataFiles;
			}

			for (int i = 0; (i * sheetsPerFile) < _reportData.Count; i++)
			{
				List<KeyValuePair<string, List<DistributionListItem>>> fileData = _reportData.Skip(i * sheetsPerFile).Take(sheetsPerFile).ToList();
				var excelReportGenerator = new ExcelReportGenerator(GenerateReport(fileData));
				byte[] excelBytes = excelReportGenerator.Generate().ToArray();
				reportDataFiles.Add(excelBytes);
			}
			return reportDataFiles;
		}

		/// <summary>
		/// Puts all the columns on a single sheet named Report.
		/// </summary>
		public IEnumerable<ExcelSheetReportData> GenerateReport(List<KeyValuePair<string, List<DistributionListItem>>> reportData)
		{
			List<ExcelSheetReportData> excelReportData = new List<ExcelSheetReportData>();
			List<ExcelSheetColumn> columns = GenerateExcelReportSheet(reportData);
			excelReportData.Add(new ExcelSheetReportData { Name = "Report", Columns = columns });
			return excelReportData;

		}

		/// <summary>
		/// Flattens the groups into ten parallel columns, where row n of every column describes the
		/// same member. Each member adds exactly one value to every column, which keeps all columns
		/// the same length.
		/// </summary>
		private List<ExcelSheetColumn> GenerateExcelReportSheet(List<KeyValuePair<string, List<DistributionListItem>>> reportData)
		{
			if (reportData == null || reportData.Count == 0)
			{
				return new List<ExcelSheetColumn>
				{
					new ExcelSheetColumn
					{
						Name = string.Empty,
						Values = new List<string>()
					}
				};
			}
			var DistributionListNameColumns = new ExcelSheetColumn
			{
				Name = $"Distribution List Name",
				Width = 30,
				Values = new List<string>()
			};

			var DistributionListEmailColumns = new ExcelSheetColumn
			{
				Name = $"Distribution List Email",
				Width = 30,
				Values = new List<string>()
			};

			var AccountTypeColumns = new ExcelSheetColumn
			{
				Name = $"Account Type",
				Width = 30,
				Values = new List<string>()
			};

			var DisplayNameColumns = new ExcelSheetColumn
			{
				Name = $"Display Name",
				Width = 30,
				Values = new List<string>()
			};

			var AccountNameColumns = new ExcelSheetColumn
			{
				Name = $"Account Name",
				Width = 30,
				Values = new List<string>()
			};

			var FirstNameColumns = new ExcelSheetColumn
			{
				Name = $"First Name",
				Width = 30,
				Values = new List<string>()
			};

			var LastNameColumns = new ExcelSheetColumn
			{
				Name = $"Last Name",
				Width = 30,
				Values = new List<string>()
			};

			var PrimaryEmailAddressColumns = new ExcelSheetColumn
			{
				Name = $"Primary Email Address",
				Width = 60,
				Values = new List<string>()
			};

			var ServiceLevelColumns = new ExcelSheetColumn
			{
				Name = $"Service Level",
				Width = 30,
				Values = new List<string>()
			};

			var IsVipColumns = new ExcelSheetColumn
			{
				Name = $"Is VIP",
				Width = 30,
				Values = new List<string>()
			};

			foreach (KeyValuePair<string, List<DistributionListItem>> record in reportData)
			{
				// Index 0 is the group's display name and index 1 is its email, as packed by
				// GetDistributionListsReportData.
				var distributionListNameAndMail = record.Key.Split('|');
				var distributionListName = distributionListNameAndMail[0];
				var distributionListMail = distributionListNameAndMail[1];
				List<DistributionListItem> accounts = record.Value;
				// A group with no members adds no rows, so it does not appear in the sheet even
				// though it is in the report data.
				if (accounts != null && accounts.Count > 0)
				{
					foreach (var account in accounts)
					{
						DistributionListNameColumns.Values.Add(distributionListName);
						DistributionListEmailColumns.Values.Add(distributionListMail);
						AccountTypeColumns.Values.Add(account.RecipientType);
						DisplayNameColumns.Values.Add(account.DisplayName);
						AccountNameColumns.Values.Add(account.AccountName);
						FirstNameColumns.Values.Add(account.FirstName);
						LastNameColumns.Values.Add(account.LastName);
						PrimaryEmailAddressColumns.Values.Add(account.PrimaryEmailAddress);
						ServiceLevelColumns.Values.Add(account.ServiceLevel);
						// The boolean is written as the text Yes or No rather than as a cell
						// value.
						IsVipColumns.Values.Add(account.IsVip ? "Yes" : "No");
					}
				}
			}

			// The order of this list sets the left-to-right order of the columns in the sheet.
			List<ExcelSheetColumn> columns =
			[
				DistributionListNameColumns, DistributionListEmailColumns, AccountTypeColumns,
				DisplayNameColumns, AccountNameColumns, FirstNameColumns, LastNameColumns,
				PrimaryEmailAddressColumns, ServiceLevelColumns, IsVipColumns
			];
			return columns;
		}
	}
}

/*
 * Builds Excel exports that list every member of each mail-enabled security group in an Exchange
 * Online organization. GetMesgReportData loads the groups, the support service levels, the
 * mailboxes and all organization accounts up front. It then reads each group's members and adds
 * user details, either through a matching mailbox or, for mail users, through an organization
 * account with the same display name. GetReportExcelData cuts the result into chunks of groups,
 * and GenerateReport and GenerateExcelReportSheet turn each chunk into a one-sheet workbook. The
 * group's name and email are carried from the first stage to the sheet inside a "name|email" key.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using TalleRex.Base.Defer;
using TalleRex.Base.Extensions;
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
	public class MesgExcelReportManager : IMesgExcelReportManager
	{
		/// <summary>
		/// Controllers are reached through Value at each use. The task manager takes timing
		/// parameters and error reports and supplies the interruption points checked in the loops.
		/// </summary>
		private readonly Defer<IExchangeOnlineController> _exchangeOnlineController;
		private readonly Defer<IOrganizationController> _organizationController;
		private readonly ITaskManager _taskManager;

		public MesgExcelReportManager(Defer<IExchangeOnlineController> exchangeOnlineController, Defer<IOrganizationController> organizationController, ITaskManager taskManager)
		{
			_exchangeOnlineController = exchangeOnlineController;
			_organizationController = organizationController;
			_taskManager = taskManager;
		}

		/// <summary>
		/// Produces one keyed entry per security group, in the controller's order. Groups that fail
		/// part way keep the members gathered before the failure.
		/// </summary>
		public List<KeyValuePair<string, List<DistributionListItem>>> GetMesgReportData(int organizationItemId)
		{
			List<KeyValuePair<string, List<DistributionListItem>>> finalList = new List<KeyValuePair<string, List<DistributionListItem>>>();
			Stopwatch sw = Stopwatch.StartNew();
			// An offset of 0 and a count of int.MaxValue fetch every group in a single call.
			List<ExchangeOnlineDistributionGroupTableItem> securityGroups = _exchangeOnlineController.Value.GetExchangeOnlineMailEnabledSecurityGroups(organizationItemId, null, null, null, 0, int.MaxValue).Items;
			_taskManager.WriteParameter("GetExchangeOnlineMailEnabledSecurityGroups", $"{sw.ElapsedMilliseconds:N0}");
			sw.Restart();
			ServiceLevel[] serviceLevels = _organizationController.Value.GetSupportServiceLevels();
			_taskManager.WriteParameter("GetSupportServiceLevels", $"{sw.ElapsedMilliseconds:N0}");
			sw.Restart();
			List<ExchangeOnlineMailboxTableItem> mailboxItems = _exchangeOnlineController.Value.GetExchangeOnlineMailboxes(organizationItemId, null, null, null, null, 0, int.MaxValue).Items;
			// Loaded once for the display-name fallback used for mail users. Its time is included
			// in the GetExchangeOnlineMailboxes entry logged next, because the stopwatch is not
			// restarted in between.
			ExchangeAccount[] exchangeAccounts = _organizationController.Value.GetAllOrganizationAccounts(organizationItemId);
			_taskManager.WriteParameter("GetExchangeOnlineMailboxes", $"{sw.ElapsedMilliseconds:N0}ms");
			sw.Restart();
			foreach (ExchangeOnlineDistributionGroupTableItem item in securityGroups)
			{
				_taskManager.InterruptionPoint();
				// The key joins the trimmed display name and the email with a pipe. The sheet
				// builder splits it back into two columns.
				KeyValuePair<string, List<DistributionListItem>> securityGroup = new KeyValuePair<string, List<DistributionListItem>>(item.DisplayName.Trim() + "|" + item.EmailAddress, new List<DistributionListItem>());
				try
				{
					ExchangeOnlineDistributionGroupGeneralSettings securityGroupItem = _exchangeOnlineController.Value.GetDistributionGroupGeneralSettings(organizationItemId, item.Name);
					_taskManager.WriteParameter("GetDistributionGroupGeneralSettings", $"{item.Name} {sw.ElapsedMilliseconds:N0}ms");
					sw.Restart();
					foreach (ExchangeOnlineAccount exchangeOnlineAccount in securityGroupItem.Members)
					{
						_taskManager.InterruptionPoint();
						DistributionListItem detailSecurityGroupItem = new DistributionListItem
						{
							RecipientType = exchangeOnlineAccount.Type.ToString(),
							DisplayName = exchangeOnlineAccount.DisplayName,
							AccountName = exchangeOnlineAccount.Id,
							PrimaryEmailAddress = exchangeOnlineAccount.PrimaryEmailAddress
						};
						// The first mailbox whose primary email equals the member's, ignoring
						// case, supplies the AccountId used to load user details.
						ExchangeOnlineMailboxTableItem mailboxItem = mailboxItems.Find(m => m.PrimaryEmailAddress.Equals(exchangeOnlineAccount.PrimaryEmailAddress, StringComparison.OrdinalIgnoreCase));
						if (mailboxItem != null)
						{
							OrganizationUser user = _organizationController.Value.GetUserGeneralSettings(organizationItemId, mailboxItem.AccountId);
							_taskManager.WriteParameter("GetUserGeneralSettings", $"{mailboxItem.PrimaryEmailAddress} {sw.ElapsedMilliseconds:N0}" + "ms");
							sw.Restart();
							if (user != null)
							{
								detailSecurityGroupItem.FirstName = user.FirstName;
								detailSecurityGroupItem.LastName = user.LastName;
								detailSecurityGroupItem.IsVip = user.IsVIP;
								detailSecurityGroupItem.ServiceLevel = Array.Find(serviceLevels, l => l.LevelId == user.LevelId)?.LevelName;
							}
						}
						else if (exchangeOnlineAccount.Type == ExchangeOnlineRecipientType.MailUser)
						{
							// Mail users are matched on display name with EqualsCI, and the first
							// matching account is used. When two accounts share a display name,
							// the earlier one in the array wins.
							ExchangeAccount mailUserEA = exchangeAccounts.FirstOrDefault(a => a.DisplayName.EqualsCI(exchangeOnlineAccount.DisplayName));
							if (mailUserEA != null)
							{
								OrganizationUser user = _organizationController.Value.GetUserGeneralSettings(organizationItemId, mailUserEA.AccountId);
								_taskManager.WriteParameter("GetUserGeneralSettings", $"{exchangeOnlineAccount.DisplayName} {sw.ElapsedMilliseconds:N0}ms");
								sw.Restart();
								if (user != null)
								{
									detailSecurityGroupItem.FirstName = user.FirstName;
									detailSecurityGroupItem.LastName = user.LastName;
									detailSecurityGroupItem.IsVip = user.IsVIP;
									// A LevelId with no matching service level leaves ServiceLevel
									// null, because Array.Find returns null and the
									// null-conditional stops there.
									detailSecurityGroupItem.ServiceLevel = Array.Find(serviceLevels, l => l.LevelId == user.LevelId)?.LevelName;
								}
							}
						}
						securityGroup.Value.Add(detailSecurityGroupItem);
					}
				}
				catch (OperationCanceledException)
				{
					// Cancellation stops the whole report. Other errors are logged with the group
					// name, and processing continues with the next group.
					throw;
				}
				catch (Exception ex)
				{
					_taskManager.WriteError(ex, "securityGroup.Name='" + item.Name + "'");
				}
				// Added whether or not an error was caught, so the result has an entry for every
				// listed group.
				finalList.Add(securityGroup);
			}
			return finalList;
		}

		/// <summary>
		/// sheetsPerFile is the number of groups per workbook, and each workbook has one sheet. For
		/// example, 130 groups with a value of 50 give i = 0, 1 and 2, and workbooks of 50, 50 and
		/// 30 groups.
		/// </summary>
		public List<byte[]> GetReportExcelData(int itemId, int sheetsPerFile = 100)
		{
			List<byte[]> reportDataFiles = new List<byte[]>();
			List<KeyValuePair<string, List<DistributionListItem>>> _reportData = GetMesgReportData(itemId);
			// Returns an empty list, with no workbook, when the organization has no security
			// groups.
			if (_reportData.Count == 0)
			{
				return reportDataFiles;
			}
			for (int i = 0; i * sheetsPerFile < _reportData.Count; i++)
			{
				List<KeyValuePair<string, List<DistributionListItem>>> fileData = _reportData.Skip(i * sheetsPerFile).Take(sheetsPerFile).ToList();
				ExcelReportGenerator excelReportGenerator = new ExcelReportGenerator(GenerateReport(fileData));
				byte[] excelBytes = excelReportGenerator.Generate().ToArray();
				reportDataFiles.Add(excelBytes);
			}
			return reportDataFiles;
		}

		/// <summary>
		/// Builds a single sheet named Report from all the columns.
		/// </summary>
		public IEnumerable<ExcelSheetReportData> GenerateReport(List<KeyValuePair<string, List<DistributionListItem>>> reportData)
		{
			return new List<ExcelSheetReportData>
			{
				new ExcelSheetReportData
				{
					Name = "Report",
					Columns = GenerateExcelReportSheet(reportData)
				}
			};
		}

		/// <summary>
		/// Turns the groups into ten columns of equal length, one row per member, with the group's
		/// name and email repeated on each of its rows. A null or empty input yields a single
		/// unnamed, empty column instead.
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
			var securityGroupNameColumns = new ExcelSheetColumn
			{
				Name = $"Security Group Name",
				Width = 30,
				Values = new List<string>()
			};

			var securityGroupEmailColumns = new ExcelSheetColumn
			{
				Name = $"Security Group Email",
				Width = 30,
				Values = new List<string>()
			};

			var accountTypeColumns = new ExcelSheetColumn
			{
				Name = $"Account Type",
				Width = 30,
				Values = new List<string>()
			};

			var displayNameColumns = new ExcelSheetColumn
			{
				Name = $"Display Name",
				Width = 30,
				Values = new List<string>()
			};

			var accountNameColumns = new ExcelSheetColumn
			{
				Name = $"Account Name",
				Width = 30,
				Values = new List<string>()
			};

			var firstNameColumns = new ExcelSheetColumn
			{
				Name = $"First Name",
				Width = 30,
				Values = new List<string>()
			};

			var lastNameColumns = new ExcelSheetColumn
			{
				Name = $"Last Name",
				Width = 30,
				Values = new List<string>()
			};

			var primaryEmailAddressColumns = new ExcelSheetColumn
			{
				Name = $"Primary Email Address",
				Width = 60,
				Values = new List<string>()
			};

			var serviceLevelColumns = new ExcelSheetColumn
			{
				Name = $"Service Level",
				Width = 30,
				Values = new List<string>()
			};

			var isVipColumns = new ExcelSheetColumn
			{
				Name = $"Is VIP",
				Width = 30,
				Values = new List<string>()
			};

			foreach (KeyValuePair<string, List<DistributionListItem>> record in reportData)
			{
				// Element 0 is the group's display name and element 1 is its email, from the key
				// built in GetMesgReportData.
				var securityGroupNameAndMail = record.Key.Split('|');
				var securityGroupName = securityGroupNameAndMail[0];
				var securityGroupMail = securityGroupNameAndMail[1];
				List<DistributionListItem> accounts = record.Value;
				// Groups with no members add no rows, so they are missing from the sheet.
				if (accounts != null && accounts.Count > 0)
				{
					foreach (var account in accounts)
					{
						securityGroupNameColumns.Values.Add(securityGroupName);
						securityGroupEmailColumns.Values.Add(securityGroupMail);
						accountTypeColumns.Values.Add(account.RecipientType);
						displayNameColumns.Values.Add(account.DisplayName);
						accountNameColumns.Values.Add(account.AccountName);
						firstNameColumns.Values.Add(account.FirstName);
						lastNameColumns.Values.Add(account.LastName);
						primaryEmailAddressColumns.Values.Add(account.PrimaryEmailAddress);
						serviceLevelColumns.Values.Add(account.ServiceLevel);
						// VIP status is written as Yes or No text.
						isVipColumns.Values.Add(account.IsVip ? "Yes" : "No");
					}
				}
			}
			// List order is the left-to-right column order in the sheet.
			List<ExcelSheetColumn> columns =
			[
				securityGroupNameColumns, securityGroupEmailColumns, accountTypeColumns, displayNameColumns, accountNameColumns,
				firstNameColumns, lastNameColumns, primaryEmailAddressColumns, serviceLevelColumns, isVipColumns
			];
			return columns;
		}
	}
}

/*
 * Builds an Excel workbook of the members of every Exchange Online distribution list in an
 * organization, with one sheet per list. GetReportExcelData first collects the data through
 * GetDistributionListsReportData. That method reads each list's members and enriches mailbox
 * members with names, VIP flag and service level from the organization's user settings.
 * GenerateReport then turns each list into a sheet named after it, and GenerateExcelReportSheet
 * builds eight parallel columns. A failure while reading one list is logged, and that list is kept
 * with the members gathered so far.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.CoreBase;
using TalleRex.CoreBase.Prototypes;
using TalleRex.Core.Common;
using TalleRex.Core.Common.HostedSolution;
using TalleRex.Core.Common.Providers.Base.ExchangeOnlineServices;
using TalleRex.CoreEnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Code.Reports;

namespace TalleRex.EnterpriseServer.Code.ExchangeOnline.Managers
{
	public class DistributionListsExcelReportManager : IDistributionListsExcelReportManager
	{
        private readonly Lazy<IExchangeOnlineController> _exchangeOnlineController;
        private readonly Lazy<IOrganizationController> _organizationController;
        private readonly Lazy<ITaskManager> _taskManager;

        public DistributionListsExcelReportManager(Lazy<IExchangeOnlineController> exchangeOnlineController, Lazy<IOrganizationController> organizationController, Lazy<ITaskManager> taskManager)
        {
            _exchangeOnlineController = exchangeOnlineController;
            _organizationController = organizationController;
            _taskManager = taskManager;
        }

        /// <summary>
        /// Returns pairs of list name and member rows, in the order the controller returns the
        /// lists.
        /// </summary>
        public List<KeyValuePair<string, List<DistributionListItem>>> GetDistributionListsReportData(int organizationItemId)
        {
            var reportData = new List<KeyValuePair<string, List<DistributionListItem>>>();

            // Paging from 0 with int.MaxValue as the size fetches all lists in one call.
            var distributionLists = _exchangeOnlineController.Value.GetExchangeOnlineDistributionGroups(organizationItemId, null, null, null, 0, int.MaxValue).Items;

            // Service levels are read once and reused for every member lookup.
            var serviceLevels = _organizationController.Value.GetSupportServiceLevels();

            foreach (var distributionList in distributionLists)
            {
                // The pair is created before the try, so a list whose member lookup fails still
                // appears, possibly with no members, and still gets its own sheet.
                var keyValuePair = new KeyValuePair<string, List<DistributionListItem>>(distributionList.Name, new List<DistributionListItem>());
                try
                {
                    var distributionListMembers = _exchangeOnlineController.Value.GetDistributionGroupGeneralSettings(organizationItemId, distributionList.Name);

                    // The full mailbox list of the organization is read again for each
                    // distribution list and is used only to match members by address.
                    var organizationMailboxes = _exchangeOnlineController.Value.GetExchangeOnlineMailboxes(organizationItemId, null, null, null, null, 0, int.MaxValue, true, false, false).Items;

                    foreach (var exchangeOnlineAccount in distributionListMembers.Members)
                    {
                        var distributionListItem = new DistributionListItem
                        {
                            RecipientType = exchangeOnlineAccount.Type.ToString(),
                            DisplayName = exchangeOnlineAccount.DisplayName,
                            AccountName = exchangeOnlineAccount.Id,
                            PrimaryEmailAddress = exchangeOnlineAccount.PrimaryEmailAddress
                        };

                        // Members are matched to mailboxes by primary email address, ignoring
                        // letter case; a member with no matching mailbox keeps first name, last
                        // name and service level null and IsVip false.
                        var mailbox = organizationMailboxes.FirstOrDefault(m => m.PrimaryEmailAddress.Equals(exchangeOnlineAccount.PrimaryEmailAddress, StringComparison.OrdinalIgnoreCase));

                        if (mailbox != null)
                        {
                            var user = _organizationController.Value.GetUserGeneralSettings(organizationItemId, mailbox.AccountId);
                            if (user != null)
                            {
                                distributionListItem.FirstName = user.FirstName;
                                distributionListItem.LastName = user.LastName;
                                distributionListItem.IsVip = user.IsVIP;
                                // ServiceLevel stays null when the user's level id matches no
                                // known service level.
                                distributionListItem.ServiceLevel = serviceLevels.FirstOrDefault(l => l.LevelId == user.LevelId)?.LevelName;
                            }
                        }

                        keyValuePair.Value.Add(distributionListItem);
                    }
                }
                catch (Exception ex)
                {
                    _taskManager.Value.WriteError(ex, $"distributionList.Name='{distributionList.Name}'");
                }
                
                reportData.Add(keyValuePair);
            }

            return reportData;
        }

        public byte[] GetReportExcelData(int itemId)
		{
			var data = GetDistributionListsReportData(itemId);
			// An empty array is returned only when the organization has no distribution lists;
			// lists without members still produce sheets.
			if (data.Count == 0)
            {
                return new byte[] { };
            }

			var report = new ExcelReportGenerator(GenerateReport(data));

			// The generated stream's contents are copied into the returned byte array.
			return report.Generate().ToArray();
		}

		public IEnumerable<ExcelSheetReportData> GenerateReport(List<KeyValuePair<string, List<DistributionListItem>>> reportData)
        {
			var report = new List<ExcelSheetReportData>();

			// Each pair becomes one sheet named after its distribution list, in input order.
			foreach (var keyValuePair in reportData)
			{
				var columns = GenerateExcelReportSheet(keyValuePair.Value);
				if (columns != null)
				{
					report.Add(new ExcelSheetReportData { Name = keyValuePair.Key, Columns = columns });
				}
			}

			return report;
		}

		/// <summary>
		/// Eight columns are filled in parallel: each member appends exactly one value to every
		/// column, so the n-th value of each column describes the same member.
		/// </summary>
		private IEnumerable<ExcelSheetColumn> GenerateExcelReportSheet(List<DistributionListItem> listMembers)
		{
			var accountType = new ExcelSheetColumn
			{
				Name = "Account Type",
				Width = 30,
				Values = new List<string>()
			};
			var displayName = new ExcelSheetColumn
			{
				Name = "Display Name",
				Width = 30,
				Values = new List<string>()
			};
			var accountName = new ExcelSheetColumn
			{
				Name = "Account Name",
				Width = 30,
				Values = new List<string>()
			};
			var firstName = new ExcelSheetColumn
			{
				Name = "First Name",
				Width = 30,
				Values = new List<string>()
			};
			var lastName = new ExcelSheetColumn
			{
				Name = "Last Name",
				Width = 30,
				Values = new List<string>()
			};
			var primaryEmailAddress = new ExcelSheetColumn
			{
				Name = "Primary Email Address",
				Width = 60,
				Values = new List<string>()
			};
			var level = new ExcelSheetColumn
			{
				Name = "Service Level",
				Width = 30,
				Values = new List<string>()
			};
			var isVip = new ExcelSheetColumn
			{
				Name = "Is VIP",
				Width = 30,
				Values = new List<string>()
			};
            
			foreach (var distributionListItem in listMembers)
			{
				accountType.Values.Add(distributionListItem.RecipientType);
				displayName.Values.Add(distributionListItem.DisplayName);
				accountName.Values.Add(distributionListItem.AccountName);
				firstName.Values.Add(distributionListItem.FirstName);
				lastName.Values.Add(distributionListItem.LastName);
				primaryEmailAddress.Values.Add(distributionListItem.PrimaryEmailAddress);
				level.Values.Add(distributionListItem.ServiceLevel);
				// The VIP flag is written as the text Yes or No.
				isVip.Values.Add(distributionListItem.IsVip ? "Yes" : "No");
			}

			return new List<ExcelSheetColumn>
			{
				accountType,
				displayName,
				accountName,
				firstName,
				lastName,
				primaryEmailAddress,
				level,
				isVip
			};
		}
    }
}

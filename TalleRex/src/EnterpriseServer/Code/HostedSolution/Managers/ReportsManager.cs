/*
 * Produces two kinds of output for hosted organizations. One is a password reset state report,
 * read from the data provider and written as a single Excel sheet named Report. The other is a
 * traversal that runs a caller-supplied action on every user of every Exchange organization
 * reachable from a given user's packages. The report takes two calls:
 * GetPasswordsResetStateReportData fetches the rows, and GetPasswordsResetStateReportExcelData
 * sorts and formats them into ten columns. Dependencies are held as Lazy values, so each is
 * created only when a method first uses it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TalleRex.CoreBase;
using TalleRex.Core.Common.HostedSolution;
using TalleRex.CoreEnterpriseServer;
using TalleRex.CoreEnterpriseServer.Base;
using TalleRex.CoreEnterpriseServer.Base.HostedSolution;
using TalleRex.CoreEnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Reports;

namespace TalleRex.EnterpriseServer.Code.HostedSolution.Managers
{
    public class ReportsManager: IReportsManager
    {
        private readonly Lazy<SecurityContext> _securityContext;
        private readonly Lazy<IUserController> _userController;
        private readonly Lazy<IPackageController> _packageController;
        private readonly Lazy<IExchangeServerController> _exchangeServerController;
        private readonly Lazy<IOrganizationController> _organizationController;
        private readonly Lazy<ITaskManager> _taskManager;
        private readonly Lazy<IDataProvider> _dataProvider;
        public ReportsManager(Lazy<SecurityContext> securityContext,
            Lazy<IUserController> userController,
            Lazy<IPackageController> packageController,
            Lazy<IDataProvider> dataProvider,
            Lazy<IExchangeServerController> exchangeServerController,
            Lazy<IOrganizationController> organizationController,
            Lazy<ITaskManager> taskManager)
        {
            _securityContext = securityContext;
            _userController = userController;
            _packageController = packageController;
            _exchangeServerController = exchangeServerController;
            _organizationController = organizationController;
            _taskManager = taskManager;
            _dataProvider = dataProvider;
        }

        public List<PasswordResetStateExtended> GetPasswordsResetStateReportData()
        {
            // Passes the provider's rows through unchanged; the Excel step does its own sorting.
            return _dataProvider.Value.GetAccountsPasswordResetStates();
        }

        public MemoryStream GetPasswordsResetStateReportExcelData(List<PasswordResetStateExtended> reportData)
        {
            var columns = GeneratePasswordsResetStateReportExcelSheet(reportData);
            // The ten columns are wrapped in a single sheet named Report.
            var report = new ExcelReportGenerator(new List<ExcelSheetReportData>{new ExcelSheetReportData { Name = "Report", Columns = columns }});
            return report.Generate();
        }

        private IEnumerable<ExcelSheetColumn> GeneratePasswordsResetStateReportExcelSheet(List<PasswordResetStateExtended> reportData)
        {
            var organizationNameColumn = new ExcelSheetColumn
            {
                Name = "Organization",
                Width = 25,
                Values = new List<string>()
            };
            var accountNameColumn = new ExcelSheetColumn
            {
                Name = "Account Name",
                Width = 20,
                Values = new List<string>()
            };
            var displayNameColumn = new ExcelSheetColumn
            {
                Name = "Display Name",
                Width = 30,
                Values = new List<string>()
            };
            var userPrincipalNameColumn = new ExcelSheetColumn
            {
                Name = "User Principal Name",
                Width = 40,
                Values = new List<string>()
            };
            var addressColumn = new ExcelSheetColumn
            {
                Name = "Address",
                Width = 40,
                Values = new List<string>()
            };
            var lastReminderTimeColumn = new ExcelSheetColumn
            {
                Name = "Last reminder time",
                Width = 25,
                Values = new List<string>()
            };
            var notifyAfterColumn = new ExcelSheetColumn
            {
                Name = "First notify after",
                Width = 20,
                Values = new List<string>()
            };
            var numberOfRemindersColumn = new ExcelSheetColumn
            {
                Name = "Number of reminders",
                Width = 20,
                Values = new List<string>()
            };
            var resetReasonColumn = new ExcelSheetColumn
            {
                Name = "Password reset reason",
                Width = 50,
                Values = new List<string>()
            };
            var restoreTypeColumn = new ExcelSheetColumn
            {
                Name = "Restore Type",
                Width = 15,
                Values = new List<string>()
            };
            // List order sets the left-to-right column order of the sheet; the loop below fills
            // each column through its own variable, so reordering this list moves columns without
            // mixing their values.
            var columns = new List<ExcelSheetColumn>
            {
                organizationNameColumn,
                accountNameColumn,
                displayNameColumn,
                userPrincipalNameColumn,
                addressColumn,
                lastReminderTimeColumn,
                notifyAfterColumn,
                numberOfRemindersColumn,
                resetReasonColumn,
                restoreTypeColumn
            };
            // Rows are sorted by organization name, then display name, and each row appends one
            // value to all ten columns, so the n-th value of every column belongs to the same
            // sorted row.
            foreach (var passwordResetStateExtended in reportData.OrderBy(r => r.OrganizationName).ThenBy(r=>r.DisplayName))
            {
                organizationNameColumn.Values.Add(passwordResetStateExtended.OrganizationName);
                accountNameColumn.Values.Add(passwordResetStateExtended.AccountName);
                displayNameColumn.Values.Add(passwordResetStateExtended.DisplayName);
                userPrincipalNameColumn.Values.Add(passwordResetStateExtended.UserPrincipalName);
                addressColumn.Values.Add(passwordResetStateExtended.Address);
                // A missing last reminder time becomes an empty cell; otherwise the current
                // culture's general date and long time pattern is used.
                lastReminderTimeColumn.Values.Add(passwordResetStateExtended.LastReminderTime?.ToString("G") ?? "");
                // First notify after shows only the short date, in the current culture.
                notifyAfterColumn.Values.Add(passwordResetStateExtended.NotifyAfter.ToString("d"));
                // The reminder count is written as plain text with no formatting.
                numberOfRemindersColumn.Values.Add(passwordResetStateExtended.NumberOfReminders.ToString());
                resetReasonColumn.Values.Add(passwordResetStateExtended.ResetReason);
                restoreTypeColumn.Values.Add(passwordResetStateExtended.RestoreType.ToString());
            }

            return columns;
        }

		/// <summary>
		/// Runs userAction for every user in every Exchange organization of every package that
		/// GetMyPackages returns for cynedexUserId. Failures are logged and skipped, so one bad user
		/// or organization does not stop the rest.
		/// </summary>
		public void ProcessUsersOfAllOrganizations(int cynedexUserId, Action<OrganizationUser> userAction)
        {
            // The target user is looked up first, and an unknown id is rejected with
            // AccessViolationException before any package is read.
            var user = _userController.Value.GetUser(cynedexUserId);

            if (user == null)
            {
				throw new AccessViolationException("There are no permissions for access");
            }

    		// An administrator target is accepted only when the current security context's
    		// effective user id is 1; any other caller gets the same exception.
    		if (user.Role == UserRole.Administrator && _securityContext.Value.User.EffectiveUserId != 1)
                throw new AccessViolationException("There are no permissions for access");
    		
            //get all service provider's customers packages
            var packages = _packageController.Value.GetMyPackages(user.Id);
            foreach (var package in packages)
            {
                // Errors from reading packages or organizations are not caught at this level and
                // reach the caller; only per-organization user listing and per-user failures are
                // logged and skipped.
                var organizationServices = _exchangeServerController.Value.GetExchangeOrganizations(package.PackageId, true);
                foreach (var organization in organizationServices)
                {
                    try
                    {
                        // Start 0 and int.MaxValue request all users of the organization as one
                        // page; if this call fails, the error is logged and the next organization
                        // is processed.
                        var usersPaged = _organizationController.Value.GetOrganizationUsersPaged(organization.Id,
                            null, null, null,
                            0, int.MaxValue,
                            -1, false, false, 0, null, "");

                        foreach (var orgUser in usersPaged.PageUsers)
                        {
                            try
                            {
                                // A null userAction makes the traversal do nothing for each user.
                                userAction?.Invoke(orgUser);
                            }
                            catch (Exception ex)
                            {
                                // The log entry carries the user principal name, so a failed user
                                // can be found, and the loop then goes on to the next user.
                                _taskManager.Value.WriteError(ex, $"orgUser '{orgUser.UserPrincipalName}' ");
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        _taskManager.Value.WriteError(ex);
                    }
                }
            }
        }
    }
}

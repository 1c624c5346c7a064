/*
 * Builds a report of accounts with pending password resets and exports it as a one-sheet Excel
 * stream. Pending states are loaded from the data provider and grouped by organization. Each entry
 * is then filled in place with password-expiration and last-login data from the organization
 * controller and, for Office 365 accounts, Exchange Online mailbox statistics. A separate entry
 * point walks every user of the Exchange organizations in a given user's packages, running a
 * callback on each under that user's identity. Failures for one organization or user are written
 * to the task manager and processing continues, so callers can get partial results rather than an
 * exception.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.HostedSolution.ExchangeUsersReport;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.ExchangeOnline;
using TalleRex.EnterpriseServer.Code.ExchangeServer;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Reports;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.Providers.Base.ExchangeOnlineServices;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.EnterpriseServer.Code.Common;

namespace TalleRex.EnterpriseServer.Code.HostedSolution.Managers
{
    /// <summary>
    /// Report data and export helpers; all state is the injected collaborators, so an instance
    /// holds no per-report data between calls.
    /// </summary>
    public class ReportsManager : IReportsManager
    {
        private readonly IDataProvider _dataProvider;
        /// <summary>
        /// Controllers wrapped in Defer are reached through Value at each call site, while the data
        /// provider, security context and task manager are used directly.
        /// </summary>
        private readonly Defer<IExchangeOnlineController> _exchangeOnlineController;
        private readonly Defer<IExchangeServerController> _exchangeServerController;
        private readonly Defer<IOrganizationController> _organizationController;
        private readonly Defer<IPackageController> _packageController;
        /// <summary>
        /// Used both to read the caller's effective user id and to run code on behalf of another
        /// user in ProcessUsersOfAllOrganizations.
        /// </summary>
        private readonly SecurityContext _securityContext;
        /// <summary>
        /// Receives progress lines and errors, and provides the interruption point checked once per
        /// organization.
        /// </summary>
        private readonly ITaskManager _taskManager;
        private readonly Defer<IUserController> _userController;

        public ReportsManager(
            SecurityContext securityContext,
            Defer<IUserController> userController,
            Defer<IPackageController> packageController,
            IDataProvider dataProvider,
            Defer<IExchangeServerController> exchangeServerController,
            Defer<IOrganizationController> organizationController,
            ITaskManager taskManager,
            Defer<IExchangeOnlineController> exchangeOnlineController)
        {
            _securityContext = securityContext;
            _userController = userController;
            _packageController = packageController;
            _exchangeServerController = exchangeServerController;
            _organizationController = organizationController;
            _taskManager = taskManager;
            _dataProvider = dataProvider;
            _exchangeOnlineController = exchangeOnlineController;
        }

        /// <summary>
        /// Returns one entry per organization that could be found and processed, each holding that
        /// organization's pending password reset rows after extra data has been filled in.
        /// </summary>
        public List<PasswordResetStateReportData> GetPasswordsResetStateReportData()
        {
            var result = new List<PasswordResetStateReportData>();

            var allPasswordsResetState = _dataProvider.GetAccountsPasswordResetStates();

            _taskManager.Write($"{allPasswordsResetState.Count} users password changes pending.");

            // Each distinct organization id is handled once, so rows from the same organization
            // end up in a single report entry.
            foreach (var orgItemId in allPasswordsResetState.Select(x => x.OrganizationItemId).Distinct())
            {
                // Called before each organization's lookups, so the running task has a point
                // between organizations to act on interruption.
                _taskManager.InterruptionPoint();

                try
                {
                    var org = _organizationController.Value.GetOrganization(orgItemId);

                    // Rows whose organization cannot be loaded are logged and left out of the
                    // result entirely.
                    if (org == null)
                    {
                        _taskManager.WriteError($"Cannot find org with id:'{orgItemId}'.");
                        continue;
                    }

                    // The filtered list holds the same row objects as allPasswordsResetState, so
                    // the population step below changes those shared objects.
                    var orgRes = allPasswordsResetState.Where(d => d.OrganizationItemId == orgItemId).ToList();
                    _taskManager.Write(
                        $"Org {org.Name} (Id: {org.Id}) has {orgRes.Count} users password changes pending.");

                    // This call logs and swallows its own errors, so the organization is still
                    // added even when enrichment fails, with its rows left partly filled.
                    PopulateExtraReportData(org, orgRes);

                    result.Add(new PasswordResetStateReportData
                    {
                        Organization = org,
                        Items = orgRes
                    });
                }
                catch (Exception ex)
                {
                    // An exception for one organization drops only that organization; the loop
                    // goes on with the next id.
                    _taskManager.WriteError(ex, $"Error on preparing report data for organization id:'{orgItemId}'.");
                }
            }

            return result;
        }

        /// <summary>
        /// Fills PasswordNeverExpires, PasswordExpirationDateTime and LastLoginTime on each row of
        /// reportData in place and returns nothing; rows that match no looked-up user keep their
        /// previous values.
        /// </summary>
        public void PopulateExtraReportData(Organization org, List<PasswordResetStateExtended> reportData)
        {
            try
            {
                // Each report row is turned into the InitialUserData shape that the organization
                // controller's bulk lookups take, carrying the organization's ids and the row's
                // account fields.
                var orgUsers = reportData.Select(x => new InitialUserData
                                                 {
                                                     Organization = org,
                                                     OrganizationItemId = org.Id,
                                                     OrganizationServiceId = org.ServiceId,
                                                     User = new OrganizationUser
                                                            {
                                                                AccountId = x.AccountId,
                                                                ItemId = x.OrganizationItemId,
                                                                AccountName = x.AccountName,
                                                                DisplayName = x.DisplayName,
                                                                PrimaryEmailAddress = x.PrimaryEmailAddress,
                                                                UserPrincipalName = x.UserPrincipalName,
                                                                IsO365Account = x.IsO365Account
                                                            },
                                                     OrganizationId = org.OrganizationId,
                                                     PackageId = org.PackageId
                                                 }).
                    ToList();

                var usersGeneralSettingsWithExtraData =
                    _organizationController.Value.GetUsersGeneralSettingsWithExtraData(org.ServiceId, orgUsers);

                // Last-login data is looked up from the general settings result, not from the raw
                // rows, and a copied list is passed.
                var usersWithLastLoginDate =
                    _organizationController.Value.PopulateOrganizationUsersByLastLoginDate(org,
                        usersGeneralSettingsWithExtraData.ToList());

                foreach (var pwdState in reportData)
                {
                    try
                    {
                        // Rows are matched to settings by AccountId; a missing match leaves the
                        // password fields untouched.
                        var orgUser = usersGeneralSettingsWithExtraData.
                            FirstOrDefault(x => x.AccountId == pwdState.AccountId);

                        if (orgUser != null)
                        {
                            pwdState.PasswordNeverExpires = orgUser.PasswordNeverExpires;
                            pwdState.PasswordExpirationDateTime = orgUser.RealPasswordExpirationDateTime;
                        }

                        // Last-login results are matched by user principal name ignoring case,
                        // unlike the AccountId match above.
                        var orgUserWithLoginDate = usersWithLastLoginDate
                            .FirstOrDefault(u => u.UserPrincipalName.Equals(pwdState.UserPrincipalName,
                                StringComparison.InvariantCultureIgnoreCase));

                        if (orgUserWithLoginDate != null)
                        {
                            pwdState.LastLoginTime = orgUserWithLoginDate.LastLoginTime;
                        }

                        // For Office 365 accounts the later of the two login times wins; for
                        // example a stored 2023-03-01 is replaced by a mailbox value of 2023-03-05
                        // but kept against 2023-02-20.
                        if (pwdState.IsO365Account)
                        {
                            var lastLoginDate = GetLastOffice365LoginTime(org.Id,
                                pwdState.UserPrincipalName);

                            // GetLastOffice365LoginTime returns DateTime.MinValue when no
                            // statistics are available, which can never be later than any stored
                            // time, so nothing is overwritten then.
                            if (lastLoginDate > pwdState.LastLoginTime)
                            {
                                pwdState.LastLoginTime = lastLoginDate;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure on one row is logged and the loop moves to the next row, so
                        // the other rows are still filled.
                        _taskManager.WriteError(ex,
                            $"Error on populate extra report data for user id: '{pwdState.AccountId}'");
                    }
                }
            }
            catch (Exception ex)
            {
                // Catches failures of the bulk lookups, which abort filling for the whole
                // organization.
                _taskManager.WriteError(ex, $"Error on populate extra report data for org id: '{org.Id}'");
            }
        }


        /// <summary>
        /// Wraps the generated columns in one sheet named "Report" and returns the stream produced
        /// by ExcelReportGenerator.Generate.
        /// </summary>
        public MemoryStream GetPasswordsResetStateReportExcelData(List<PasswordResetStateExtended> reportData)
        {
            var worksheetDatas = GeneratePasswordsResetStateReportExcelSheet(reportData);

            var excelReportDatas = new ExcelReportGenerator(
                new List<ExcelSheetReportData>
                {
                    new ExcelSheetReportData
                    {
                        Name = "Report",
                        Columns = worksheetDatas
                    }
                });

            return excelReportDatas.Generate();
        }

        /// <summary>
        /// Runs userAction for every user of every Exchange organization in the packages returned
        /// for cynedexUserId, with the organization and user lookups done on behalf of that user.
        /// </summary>
        public void ProcessUsersOfAllOrganizations(int cynedexUserId, Action<OrganizationUser> userAction)
        {
            var user = _userController.Value.GetUser(cynedexUserId);

            // An unknown user id stops the call with AccessViolationException before any data is
            // read.
            if (user == null)
            {
                throw new AccessViolationException("There are no permissions for access");
            }

            // An Administrator target is refused unless the caller's effective user id is 1; any
            // other role passes this check.
            if (user.Role == UserRole.Administrator && _securityContext.User.EffectiveUserId != 1)
            {
                throw new AccessViolationException("There are no permissions for access");
            }

            // Packages are fetched under the caller's own context. The organization and user
            // lookups below run on behalf of cynedexUserId.
            var packages = _packageController.Value.GetMyPackages(user.Id);

            // Everything inside the lambda runs under cynedexUserId's context; the package list
            // was fetched before it.
            _securityContext.ExecuteBehalf(cynedexUserId, () =>
            {
                foreach (var pack in packages)
                {
                    List<Organization> orgs = _exchangeServerController.Value
                        .GetExchangeOrganizations(pack.PackageId, true);

                    foreach (var org in orgs)
                    {
                        try
                        {
                            // The paged query is given 0 and int.MaxValue as its last two
                            // arguments to get one page with all users, and is blocked on
                            // synchronously because this lambda is not async;
                            // GetAwaiter().GetResult() rethrows the task's own exception into the
                            // catch below.
                            var orgUsers = _organizationController.Value.GetOrganizationUsersPaged(org.Id, null, null,
                                null, 0, int.MaxValue).GetAwaiter().GetResult();

                            foreach (var orgUser in orgUsers.PageUsers)
                            {
                                try
                                {
                                    // A null userAction is skipped, though the users are still
                                    // enumerated.
                                    userAction?.Invoke(orgUser);
                                }
                                catch (Exception e)
                                {
                                    // A failing callback is logged with the user's principal name
                                    // and the loop carries on with the next user.
                                    _taskManager.WriteError(e, "orgUser '" + orgUser.UserPrincipalName + "' ");
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            // A failure loading one organization's users skips that organization
                            // only.
                            _taskManager.WriteError(e);
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Returns the mailbox's LastLogonTime, or DateTime.MinValue when the statistics are null
        /// or the call throws; errors are logged, not rethrown.
        /// </summary>
        private DateTime GetLastOffice365LoginTime(int itemId, string userPrincipalName)
        {
            var result = DateTime.MinValue;

            try
            {
                ExchangeOnlineMailboxStatistics exchangeOnlineMailboxStatistics
                    = _exchangeOnlineController.Value.GetMailboxStatistics(itemId, userPrincipalName);

                if (exchangeOnlineMailboxStatistics != null)
                {
                    result = exchangeOnlineMailboxStatistics.LastLogonTime;
                }
            }
            catch (Exception e)
            {
                _taskManager.WriteError(e, "Error on getting last login Exchange Online date for account:'" +
                    userPrincipalName + "'");
            }

            return result;
        }

        /// <summary>
        /// Builds fourteen columns whose Values lists are filled in step, so index i in every
        /// column belongs to the same report row.
        /// </summary>
        private IEnumerable<ExcelSheetColumn> GeneratePasswordsResetStateReportExcelSheet(
            IEnumerable<PasswordResetStateExtended> reportData)
        {
            var orgColumn = new ExcelSheetColumn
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
            var upnColumn = new ExcelSheetColumn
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
            var lastReminderColumn = new ExcelSheetColumn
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
            var pwdExpirationDateTimeColumn = new ExcelSheetColumn
            {
                Name = "Password Expiration Date",
                Width = 25,
                Values = new List<string>()
            };
            var pwdNeverExpiresColumn = new ExcelSheetColumn
            {
                Name = "Password Never Expire",
                Width = 20,
                Values = new List<string>()
            };
            var lastLoginDateTime = new ExcelSheetColumn
            {
                Name = "Last Login Date",
                Width = 25,
                Values = new List<string>()
            };
            var daysUntilPwdExpires = new ExcelSheetColumn
            {
                Name = "Days Until Password Expires",
                Width = 25,
                Values = new List<string>()
            };

            // The order of this list is the column order handed to the sheet; a new column must be
            // added both here and in the row loop below.
            var columns = new List<ExcelSheetColumn>
            {
                orgColumn,
                accountNameColumn,
                displayNameColumn,
                upnColumn,
                addressColumn,
                lastReminderColumn,
                notifyAfterColumn,
                numberOfRemindersColumn,
                resetReasonColumn,
                restoreTypeColumn,
                pwdExpirationDateTimeColumn,
                pwdNeverExpiresColumn,
                lastLoginDateTime,
                daysUntilPwdExpires
            };

            // Last login times at or before 1900-01-01, including DateTime.MinValue, are written
            // as empty cells.
            var noPwdExpirationDate = new DateTime(1900, 1, 1, 0, 0, 0);

            // Rows are sorted by organization name, then display name; every column gets exactly
            // one value per row, so none of the Add calls can be skipped.
            foreach (var item in reportData.OrderBy(r => r.OrganizationName).ThenBy(r => r.DisplayName))
            {
                orgColumn.Values.Add(item.OrganizationName);
                accountNameColumn.Values.Add(item.AccountName);
                displayNameColumn.Values.Add(item.DisplayName);
                upnColumn.Values.Add(item.UserPrincipalName);
                addressColumn.Values.Add(item.Address);
                // A missing reminder time gives an empty cell instead of a formatted date.
                lastReminderColumn.Values.Add(item.LastReminderTime?.ToString("G", CultureInfo.InvariantCulture) ?? "");
                notifyAfterColumn.Values.Add(item.NotifyAfter.ToString("d", CultureInfo.InvariantCulture));
                numberOfRemindersColumn.Values.Add(item.NumberOfReminders.ToString(CultureInfo.InvariantCulture));
                resetReasonColumn.Values.Add(item.ResetReason);
                restoreTypeColumn.Values.Add(item.RestoreType.ToString());
                // A DateTime.MinValue expiration means no value was set and is left blank; set
                // dates use the current culture, while the reminder and notify-after cells use the
                // invariant culture.
                pwdExpirationDateTimeColumn.Values.Add(
                    item.PasswordExpirationDateTime == DateTime.MinValue
                        ? ""
                        : item.PasswordExpirationDateTime.ToString("G", CultureInfo.CurrentCulture));
                pwdNeverExpiresColumn.Values.Add(item.PasswordNeverExpires ? "Yes" : "No");
                lastLoginDateTime.Values.Add(
                    item.LastLoginTime > noPwdExpirationDate ? item.LastLoginTime.ToString("G", CultureInfo.CurrentCulture) : string.Empty);

                // TimeSpan.Days drops the fractional day, so an expiry 3 days 20 hours ahead gives
                // 3, and one 10 hours ahead gives 0, which is shown as Expired.
                var days = item.PasswordExpirationDateTime.Subtract(DateTime.Now.ToUniversalTime()).Days;

                var daysUntilPwdExpiresString = days > 0
                    ? days.ToString(CultureInfo.InvariantCulture)
                    : ExcelReportGenerator.RightAlign + "Expired";

                // Later assignments take priority: PasswordNeverExpires or an expiration of
                // DateTime.MaxValue overrides the day count with Never, whatever the count was.
                daysUntilPwdExpiresString = item.PasswordNeverExpires
                    ? ExcelReportGenerator.RightAlign + "Never"
                    : daysUntilPwdExpiresString;

                daysUntilPwdExpiresString = item.PasswordExpirationDateTime == DateTime.MaxValue
                    ? ExcelReportGenerator.RightAlign + "Never"
                    : daysUntilPwdExpiresString;

                // A DateTime.MinValue expiration overrides all of the above with an empty cell,
                // matching the blank expiration date column.
                daysUntilPwdExpires.Values.Add(item.PasswordExpirationDateTime == DateTime.MinValue
                    ? ""
                    : daysUntilPwdExpiresString);
            }
            // The returned columns carry only values and widths; the workbook itself is built in
            // GetPasswordsResetStateReportExcelData.
            return columns;
        }
    }
}

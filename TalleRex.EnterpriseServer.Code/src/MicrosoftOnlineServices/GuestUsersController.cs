/*
 * Manages the guest users of an organization's Microsoft online tenant: it lists, filters, sorts
 * and pages them, invites and removes them, renames them, and builds an Excel report of them.
 * Expiration times are not held in the tenant but in the local AzureGuestUsersExpiration table,
 * keyed by the guest's ObjectId and tagged with the organization ItemId. Inviting, updating and
 * removing keep that table in step with the tenant, and reads merge its times back into the
 * GuestUser objects. A scheduled-style sweep, RemoveExpiredAzureGuestUsers, removes every guest
 * whose stored time has passed and returns report items, which
 * SendRemoveExpiredAzureGuestUsersReport can then mail out. Most operations run inside named
 * background tasks from the task manager, so progress and errors are written there.
 */
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Base.MailTemplate;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.Base;
using TalleRex.Base.Defer;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Reports;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using System;
using System.Globalization;
using System.IO;
using System.Net.Mail;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;

public class GuestUsersController : IGuestUsersController
{
    #region Constructors

    private readonly IAzureSubscriptionsController _azureSubscriptionsController;

    private readonly IMicrosoftOnlineServiceUtils _microsoftOnlineServiceUtils;
    private readonly IOrganizationController _organizationController;
    /// <summary>
    /// The user controller and the online services controller are wrapped in Defer and read through
    /// Value only inside the methods that use them; the constructor only stores them.
    /// </summary>
    private readonly Defer<IUserController> _userController;
    private readonly IPackageController _packageController;
    private readonly ITaskManager _taskManager;
    private readonly IMailHelper _mailHelper;
    private readonly IDbContextFactory _dbContextFactory;
    private readonly Defer<IMicrosoftOnlineServicesController> _microsoftOnlineServicesController;

    public GuestUsersController(
        IAzureSubscriptionsController azureSubscriptionsController,
        IMicrosoftOnlineServiceUtils microsoftOnlineServiceUtils,
        IOrganizationController organizationController,
        Defer<IUserController> userController,
        IPackageController packageController,
        ITaskManager taskManager,
        IMailHelper mailHelper,
        IDbContextFactory dbContextFactory,
        Defer<IMicrosoftOnlineServicesController> microsoftOnlineServicesController
        )
    {
        _azureSubscriptionsController = azureSubscriptionsController;
        _microsoftOnlineServiceUtils = microsoftOnlineServiceUtils;
        _organizationController = organizationController;
        _userController = userController;
        _packageController = packageController;
        _taskManager = taskManager;
        _mailHelper = mailHelper;
        _dbContextFactory = dbContextFactory;
        _microsoftOnlineServicesController = microsoftOnlineServicesController;
    }

    #endregion

    /// <summary>
    /// Fetches the whole guest list for the item, applies the no-login filter and then the column
    /// filter, sorts, cuts one page, and only then fills ExpirationTime for the rows on that page.
    /// </summary>
    public GuestUsersPaged GetGuestUsersPaged(int itemId, NoLoginFilter noLoginFilter, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
    {
        var result = new GuestUsersPaged();
        try
        {
            List<GuestUser> guestUsers = GetGuestUsers(itemId).ToList();

            if (noLoginFilter != NoLoginFilter.None)
            {
                // The one-year starting cutoff stays in force for any filter value that none of
                // the switch cases below matches.
                DateTime endDate = DateTimeOffset.UtcNow.Date.AddYears(-1);

                switch (noLoginFilter)
                {
                    case NoLoginFilter.Month:
                        // Each cutoff is UTC midnight a fixed span before today; with Quarter, a
                        // guest who last signed in 89 days ago is dropped and one who signed in 91
                        // days ago is kept.
                        endDate = DateTimeOffset.UtcNow.Date.AddDays(-45);
                        break;
                    case NoLoginFilter.Quarter:
                        endDate = DateTimeOffset.UtcNow.Date.AddDays(-90);
                        break;
                    case NoLoginFilter.HalfYear:
                        endDate = DateTimeOffset.UtcNow.Date.AddDays(-180);
                        break;
                    case NoLoginFilter.Yearly:
                        endDate = DateTimeOffset.UtcNow.Date.AddYears(-1);
                        break;
                }

                // Guests who have never signed in always pass, and the cutoff is inclusive, so a
                // sign-in exactly at the cutoff instant still counts as inactive.
                guestUsers = guestUsers.Where(r => r.LastSignInDateTime == null || r.LastSignInDateTime <= endDate).ToList();
            }

            guestUsers = FilterGuestUsers(guestUsers, filterColumn, filterValue).ToList();
            // Paging is applied after sorting; for example startRow 20 and maximumRows 10 return
            // sorted rows 21 to 30, and a startRow past the end yields an empty page.
            GuestUser[] page = SortGuestUsers(guestUsers
                    .AsQueryable(), sortColumn)
                .Skip(startRow)
                .Take(maximumRows)
                .ToArray();

            result.GuestUsersPage = page.ToArray();
            // RecordsCount is taken from the list after both the no-login filter and the column
            // filter are applied, so it matches the rows that paging draws from.
            result.RecordsCount = guestUsers.Count;

            using EnterpriseServerContext dbContext = _dbContextFactory.Create();
            // All expiration rows for this item are loaded in one query and then matched in
            // memory, instead of one database lookup per page row.
            List<AzureGuestUsersExpirationEntity> expirationTimes = dbContext.AzureGuestUsersExpiration
                .Where(u => u.ItemId == itemId)
                .ToList();

            // Update records
            foreach (GuestUser guestUser in result.GuestUsersPage)
            {
                // Guests with no stored row get a null expiration, which is how guests invited
                // without a time limit appear.
                guestUser.ExpirationTime = expirationTimes
                    .Find( (AzureGuestUsersExpirationEntity x) => x.ObjectId == guestUser.ObjectId)?.ExpirationTime;
            }
        }
        catch (Exception ex)
        {
            using RunningBackgroundTask _ = _taskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "GET_AZURE_GetGuestUsersPaged");
            // A task is opened only on this failure path, the error is written into it, and the
            // original exception is then rethrown unchanged.
            _azureSubscriptionsController.WriteErrorAndCompleteTask(ex);
            throw;
        }

        return result;
    }

    public void RemoveGuestUser(int itemId, string userPrincipalName, string objectId)
    {
        _taskManager.RunActionInsideTask("MICROSOFT_ONLINE_SERVICES", "RemoveGuestUser", () =>
        {
            // The guest is removed in the tenant first; if that call throws, the local delete
            // below is never reached and the expiration row stays.
            _microsoftOnlineServiceUtils.GetMicrosoftOnlineService(out OrganizationO365Settings settings, itemId).RemoveGuestUser(settings, objectId);

            // Delete Expiration time
            using var dbContext = _dbContextFactory.Create();
            AzureGuestUsersExpirationEntity expirationTime = dbContext.AzureGuestUsersExpiration
                .FirstOrDefault(u => u.ObjectId == new Guid(objectId));

            // A missing row is expected, because guests invited with no time limit never get one.
            if (expirationTime != null)
            {
                dbContext.AzureGuestUsersExpiration.Remove(expirationTime);
                dbContext.SaveChanges();
            }
        });
    }

    /// <summary>
    /// Reads one guest from the tenant without a task wrapper; the local lookup is by ObjectId
    /// alone, so the stored time is found whatever item it was saved under.
    /// </summary>
    public GuestUser GetGuestUser(int itemId, string objectId)
    {
        MicrosoftOnlineServicesProxy proxy = _microsoftOnlineServiceUtils.GetMicrosoftOnlineService(out OrganizationO365Settings settings, itemId);
        GuestUser guestUser = proxy.GetGuestUser(settings, objectId);

        // Get expiration time
        using var dbContext = _dbContextFactory.Create();
        AzureGuestUsersExpirationEntity expirationTime = dbContext.AzureGuestUsersExpiration
            .FirstOrDefault(u => u.ObjectId == new Guid(objectId));

        guestUser.ExpirationTime = expirationTime?.ExpirationTime;
        
        return guestUser;
    }

    public void InviteGuestUser(int itemId, string emailAddress, string inviteMessage, int expirationTimeInDays, string redirectUrl, string displayName)
    {
        _taskManager.RunActionInsideTask("MICROSOFT_ONLINE_SERVICES", "InviteGuestUser", () =>
        {
            MicrosoftOnlineServicesProxy proxy = _microsoftOnlineServiceUtils.GetMicrosoftOnlineService(out OrganizationO365Settings settings, itemId);

            // Only a positive day count adds the expiry note to the invitation and later stores a
            // row; zero or a negative value invites the guest with no time limit.
            if (expirationTimeInDays > 0)
            {
                inviteMessage = $"{inviteMessage} \n(Your account will be expire in {expirationTimeInDays} days)";
            }

            // The ObjectId returned by the service for the new guest is the key the expiration row
            // is stored under.
            string objectId = proxy.InviteGuestUser(settings, emailAddress, inviteMessage, redirectUrl, displayName);

            // Save Expiration time
            if (expirationTimeInDays > 0)
            {
                using var dbContext = _dbContextFactory.Create();
                // The expiry is in local server time, the same clock the expired-user sweep
                // compares against; inviting with 30 days stores a time 30 days from this moment.
                AzureGuestUsersExpirationEntity expirationTime = new()
                {
                    ExpirationTime = DateTime.Now.AddDays(expirationTimeInDays),
                    ObjectId = new Guid(objectId),
                    ItemId = itemId
                };
                dbContext.AzureGuestUsersExpiration.Add(expirationTime);
                dbContext.SaveChanges();
            }
        });
    }

    /// <summary>
    /// The task is disposed when the method ends, after the await, so the remote rename is timed
    /// and logged within it.
    /// </summary>
    public async Task SetGuestUserDisplayName(int itemId, string objectId, string displayName)
    {
        using RunningBackgroundTask _ = _taskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "InviteGuestUser");

        try
        {
            MicrosoftOnlineServicesProxy proxy = _microsoftOnlineServiceUtils.GetMicrosoftOnlineService(out OrganizationO365Settings settings, itemId);
            await proxy.SetGuestUserDisplayNameAsync(settings, objectId, displayName);
        }
        catch (Exception exp)
        {
            // The exception object returned by WriteError is what the caller receives.
            throw _taskManager.WriteError(exp);
        }
    }

    /// <summary>
    /// Zero days clears any stored limit, a positive count with no stored row creates one, and
    /// otherwise the existing row is overwritten; the single SaveChanges at the end commits
    /// whichever branch ran.
    /// </summary>
    public void UpdateGuestUserExpirationTime(int itemId, string objectId, int expirationTimeInDays)
    {
        _taskManager.RunActionInsideTask("MICROSOFT_ONLINE_SERVICES", "InviteGuestUser", () =>
        {
            // Save Expiration time
            using var dbContext = _dbContextFactory.Create();
            AzureGuestUsersExpirationEntity expirationTime = dbContext.AzureGuestUsersExpiration
                .FirstOrDefault(u => u.ObjectId == new Guid(objectId));

            if (expirationTimeInDays == 0)
            {
                if (expirationTime != null)
                {
                    dbContext.AzureGuestUsersExpiration.Remove(expirationTime);
                }
            }
            else if(expirationTime == null)
            {
                expirationTime = new()
                {
                    ExpirationTime = DateTime.Now.AddDays(expirationTimeInDays),
                    ObjectId = new Guid(objectId),
                    ItemId = itemId
                };
                dbContext.AzureGuestUsersExpiration.Add(expirationTime);
            }else
            {
                // The new time counts from now rather than from the old expiry, so setting 10 days
                // always gives 10 days from this call.
                expirationTime.ExpirationTime = DateTime.Now.AddDays(expirationTimeInDays);
            }

            dbContext.SaveChanges();
        });
    }

    /// <summary>
    /// Scans expiration rows of every item, not just one, and tries to remove each guest whose time
    /// has passed, collecting one report item per row whether it succeeds or fails.
    /// </summary>
    public List<RemoveExpiredGuestUsersReportItem> RemoveExpiredAzureGuestUsers()
    {
        List<RemoveExpiredGuestUsersReportItem> logs = new List<RemoveExpiredGuestUsersReportItem>();

        _taskManager.RunActionInsideTask("MICROSOFT_ONLINE_SERVICES", nameof(RemoveExpiredAzureGuestUsers), () =>
        {
            using var dbContext = _dbContextFactory.Create();

            // Only rows strictly earlier than the current local time are selected; a row expiring
            // right now waits for the next run.
            var expirationTimes = dbContext.AzureGuestUsersExpiration
                .Where(e => e.ExpirationTime < DateTime.Now)
                .ToList();

            if (expirationTimes.Count > 0)
            {
                foreach (AzureGuestUsersExpirationEntity expirationTime in expirationTimes)
                {
                    // A cancellation check runs once per row, so a stop request is honoured
                    // between guests rather than in the middle of one.
                    _taskManager.InterruptionPoint();

                    try
                    {
                        // Proxy and settings are fetched per row because each row may belong to a
                        // different organization.
                        var proxy = _microsoftOnlineServiceUtils.GetMicrosoftOnlineService(out OrganizationO365Settings settings, expirationTime.ItemId);

                        // Get Azure Guest user
                        GuestUser guestUser = proxy.GetGuestUser(settings, expirationTime.ObjectId.ToString("D"));
                        guestUser.ExpirationTime = expirationTime.ExpirationTime;

                        // Get organization
                        var org = _organizationController.GetOrganization(expirationTime.ItemId);
                        
                        try
                        {
                            // The ObjectId is formatted as a hyphenated GUID string;
                            // RemoveGuestUser also deletes the expiration row, so a removed guest
                            // is not selected again on the next run.
                            RemoveGuestUser(expirationTime.ItemId, guestUser.UserPrincipalName, expirationTime.ObjectId.ToString("D", CultureInfo.InvariantCulture));

                            _taskManager.Write($"Azure Guest user is removed '{guestUser.EmailAddress}' success.");
                            logs.Add(new RemoveExpiredGuestUsersReportItem(guestUser, null, org));
                        }
                        catch (Exception removeUserEx)
                        {
                            // A failed removal is still reported, with the error text, and the
                            // loop moves on to the next guest.
                            logs.Add(new RemoveExpiredGuestUsersReportItem(guestUser, removeUserEx.Message, org));
                            _taskManager.WriteError(removeUserEx, $"Azure Guest user '{guestUser.EmailAddress}' removing is failed.");
                        }
                    }
                    catch (OperationCanceledException)
                    {
                        // Cancellation is rethrown so it stops the whole sweep instead of being
                        // logged as a single guest's failure.
                        throw;
                    }
                    catch (Exception guestUserError)
                    {
                        // When the guest cannot be read, a placeholder holding only the ObjectId
                        // and expiry is reported, paired with an empty Organization, and the row
                        // is left for a later run.
                        var guestUser = new GuestUser()
                        {
                            ObjectId = expirationTime.ObjectId,
                            ExpirationTime = expirationTime.ExpirationTime
                        };

                        logs.Add(new RemoveExpiredGuestUsersReportItem(guestUser, "Can not request Guest User Data. " + guestUserError.Message, new Organization()));

                        _taskManager.WriteError(guestUserError);
                    }
                }
            }
        });

        // The list is filled inside the task callback and returned after it finishes, so rows
        // processed before a cancellation or failure are still in it.
        return logs;
    }

    public void SendRemoveExpiredAzureGuestUsersReport(UserInfo user, IEnumerable<RemoveExpiredGuestUsersReportItem> reportItems, string email)
    {
        // The letter template is looked up for the receiving user, and the HTML or text body is
        // chosen from that user's HtmlMail setting.
        MailTemplateItem mail = _userController.Value.GetMailTemplate(user.UserId, "AzureRemoveExpiredGuestUsersLetter");

        string from = mail.From;
        string cc = mail.CC;
        MailPriority priority = mail.Priority;
        string subject = mail.Subject;
        string body = user.HtmlMail ? mail.HtmlBody : mail.TextBody;

        var statementModel = new RemoveExpiredGuestUsersLetter()
        {
            LogItems = reportItems.ToArray()
        };

        // evaluate body
        var bodyHashtable = statementModel.GetTemplateHashtable(_userController.Value, _organizationController);
        // Body and subject are each evaluated against a hashtable built from the same report
        // items, so both can use the same template fields.
        body = _packageController.EvaluateTemplate(body, bodyHashtable);

        // evaluate subject
        var subjectHashtable = statementModel.GetTemplateHashtable(_userController.Value, _organizationController);
        subject = _packageController.EvaluateTemplate(subject, subjectHashtable);

        // An explicit address overrides the user's own; a null or empty one falls back to
        // user.Email.
        string to = string.IsNullOrEmpty(email) ? user.Email : email;

        _taskManager.WriteParameter("to", to);
        _taskManager.WriteParameter("subject", subject);

        // The HTML flag passed to the mailer matches the body chosen above, and the user's global
        // mail CSS settings are applied.
        _mailHelper.SendMessage(
            from, to, cc, subject, body,
            _userController.Value.GetUserGlobalMailCSSSettings(user.UserId),
            priority,
            user.HtmlMail, null, null, null, null
            );
    }

    #region Excel Report

    /// <summary>
    /// Builds the workbook from every guest of the item and returns its bytes; with no guests it
    /// returns an empty array rather than an empty workbook.
    /// </summary>
    public byte[] GenerateGuestUsersReport(int itemId)
    {
        using RunningBackgroundTask _ = _taskManager.StartTask("ORGANIZATION", "GET_GUEST_USERS_REPORT", itemId);

        Stopwatch everythingWatch = Stopwatch.StartNew();
        Stopwatch getGuestUsersWatch = Stopwatch.StartNew();

        // Empty filters and sort text with start 0 and int.MaxValue rows return all guests ordered
        // by display name, with expiration times already merged.
        GuestUser[] guestUsers = GetGuestUsersPaged(itemId, NoLoginFilter.None, "", "", "", 0, int.MaxValue).GuestUsersPage;

        getGuestUsersWatch.Stop();
        _taskManager.Write($"{nameof(GenerateGuestUsersReport)}: GetGuestUsersPaged call time elapsed: {getGuestUsersWatch.Elapsed}");

        if (guestUsers.Length == 0)
        {
            return [];
        }

        var excelGenerator = new ExcelReportGenerator(GenerateReport(guestUsers.ToList()));
        MemoryStream excelFile = excelGenerator.Generate();
        byte[] result = excelFile.ToArray();

        // This figure covers the whole call, fetching included, because its stopwatch started
        // before the fetch and was never stopped.
        _taskManager.Write($"{nameof(GenerateGuestUsersReport)}: Report generating time elapsed: {everythingWatch.Elapsed}");

        return result;
    }

    /// <summary>
    /// Wraps the column list in a single sheet named Report.
    /// </summary>
    private IEnumerable<ExcelSheetReportData> GenerateReport(List<GuestUser> reportData)
    {
        var output = new List<ExcelSheetReportData>();

        List<ExcelSheetColumn> excelReportSheet = GenerateExcelReportSheet(reportData);
        output.Add(new ExcelSheetReportData
        {
            Name = "Report",
            Columns = excelReportSheet
        });
        return output;
    }

    /// <summary>
    /// Columns are filled in parallel so that position i in every column belongs to the same guest;
    /// an empty input yields one unnamed empty column.
    /// </summary>
    private List<ExcelSheetColumn> GenerateExcelReportSheet(List<GuestUser> reportData)
    {
        if (reportData == null || reportData.Count == 0)
            return [
                new ExcelSheetColumn
                {
                    Name = string.Empty,
                    Values = []
                }
            ];

        var displayName = new ExcelSheetColumn { Name = "Display Name", Width = 30, Values = [] };
        var userPrincipalName = new ExcelSheetColumn { Name = "User Principal Name", Width = 60, Values = [] };
        var emailAddress = new ExcelSheetColumn { Name = "Email Address", Width = 60, Values = [] };
        var expirationTime = new ExcelSheetColumn { Name = "Expiration Time", Width = 20, Values = [] };
        var lastLogin = new ExcelSheetColumn { Name = "Last Login", Width = 20, Values = [] };

        foreach (GuestUser row in reportData)
        {
            displayName.Values.Add(row.DisplayName);
            userPrincipalName.Values.Add(row.UserPrincipalName);
            emailAddress.Values.Add(row.EmailAddress);
            // Dates use the general G format of the current culture, and a missing date leaves a
            // null cell value.
            expirationTime.Values.Add(row.ExpirationTime?.ToString("G"));
            lastLogin.Values.Add(row.LastSignInDateTime?.ToString("G"));
        }

        return [
            displayName,
            userPrincipalName,
            emailAddress,
            expirationTime,
            lastLogin
        ];
    }
    #endregion

    #region Helpers

    /// <summary>
    /// Both filter arguments empty leaves the list unchanged; with no column, a value matches
    /// display name, sign-in name or email address; an unknown column name leaves the list
    /// unfiltered.
    /// </summary>
    private static IEnumerable<GuestUser> FilterGuestUsers(IEnumerable<GuestUser> users, string filterColumn, string filterValue)
    {
        if (string.IsNullOrEmpty(filterColumn) && string.IsNullOrEmpty(filterValue))
            return users;

        // Matching is a case-insensitive substring test, so the value "ext" matches a sign-in name
        // containing "EXT" anywhere.
        if (string.IsNullOrEmpty(filterColumn))
            return users.Where(t =>
                t.DisplayName.Contains(filterValue, StringComparison.InvariantCultureIgnoreCase)
                || t.SignInName.Contains(filterValue, StringComparison.InvariantCultureIgnoreCase)
                || t.EmailAddress.Contains(filterValue, StringComparison.InvariantCultureIgnoreCase));

        // Column names are compared in lower case, so "DisplayName" and "displayname" select the
        // same field.
        return filterColumn.ToLowerInvariant() switch
        {
            "displayname" => users.Where(t => t.DisplayName.Contains(filterValue, StringComparison.InvariantCultureIgnoreCase)),
            "signinname" => users.Where(t => t.SignInName.Contains(filterValue, StringComparison.InvariantCultureIgnoreCase)),
            "emailaddress" => users.Where(t => t.EmailAddress.Contains(filterValue, StringComparison.InvariantCultureIgnoreCase)),
            _ => users
        };
    }

    /// <summary>
    /// Takes a column name optionally followed by " DESC", for example "SignInName DESC", which
    /// sorts by sign-in name in descending order.
    /// </summary>
    private static IEnumerable<GuestUser> SortGuestUsers(IEnumerable<GuestUser> users, string sortColumnWithWay)
    {
        if (string.IsNullOrEmpty(sortColumnWithWay))
        {
            // Display name ascending is the default both here and for any column name the switch
            // does not recognise.
            return users.OrderBy(t => t.DisplayName);
        }

        string way = sortColumnWithWay;
        bool isDesc = way.EndsWith("DESC", StringComparison.InvariantCultureIgnoreCase);
        if (isDesc)
        {
            way = Regex.Replace(way, " DESC$", "");
        }

        var sorted = way.ToLowerInvariant() switch
        {
            "displayname" => isDesc
                ? users.OrderByDescending(t => t.DisplayName)
                : users.OrderBy(t => t.DisplayName),
            "signinname" => isDesc
                ? users.OrderByDescending(t => t.SignInName)
                : users.OrderBy(t => t.SignInName),
            "lastsignindatetime" => isDesc
                ? users.OrderByDescending(t => t.LastSignInDateTime)
                : users.OrderBy(t => t.LastSignInDateTime),
            _ => users.OrderBy(t => t.DisplayName)
        };

        return sorted;
    }

    #endregion

    /// <summary>
    /// Returns an empty array when no service proxy is available for the item, so callers such as
    /// the paged listing get an empty list.
    /// </summary>
    public GuestUser[] GetGuestUsers(int itemId)
    {
        MicrosoftOnlineServicesProxy proxy = _microsoftOnlineServiceUtils.GetMicrosoftOnlineService(out OrganizationO365Settings organizationO365Settings, itemId);
        if (proxy == null)
            return [];

        // The extended query is used only when the organization has an Azure Premium P2 license;
        // otherwise the basic guest query runs.
        if (!_microsoftOnlineServicesController.Value.CheckAzurePremiumP2License(itemId))
        {
            return proxy.GetGuestUsers(organizationO365Settings);
        }

        return proxy.GetGuestUsersExt(organizationO365Settings);
    }
}

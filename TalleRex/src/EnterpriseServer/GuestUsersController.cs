/*
 * Manages Azure AD guest users of an organization item: it lists them with filtering, sorting and
 * paging, fetches, invites and removes single guests, and keeps optional expiration records in the
 * local database keyed by each guest's object id. Every operation first resolves the Microsoft
 * Online service and its settings from the item id, then calls that service. Expiration rows are
 * written or deleted only after the service call returns, so a throwing invite or removal leaves
 * the database untouched. A cleanup pass reads the rows whose time has passed, removes each guest
 * through the same removal path, and collects a per-user report that can then be mailed with a
 * template.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using TalleRex.Core.Common.HostedSolution;
using TalleRex.Core.Common.Providers.Base.Authorization.Permission;
using TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.AzureAD;
using TalleRex.CoreEnterpriseServer;
using TalleRex.CoreEnterpriseServer.Base.Azure;
using TalleRex.CoreEnterpriseServer.MailTemplate.Models;
using TalleRex.EnterpriseServer.Code.Data.Common;
using TalleRex.EnterpriseServer.Code.Helpers;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;

namespace TalleRex.EnterpriseServer
{
    public class GuestUsersController : Code.Common.Singleton<GuestUsersController>, IGuestUsersController
    {
        /// <summary>
        /// Each dependency is wrapped in Lazy, so it is only created when its Value is first read;
        /// a method that never touches, say, the mail helper never builds it.
        /// </summary>
        private readonly Lazy<IAzureSubscriptionsController> _azureSubscriptionsController;
        private readonly Lazy<IMicrosoftOnlineServiceUtils> _microsoftOnlineServiceUtils;
        private readonly Lazy<IOrganizationController> _organizationController;
        private readonly Lazy<IUserController> _userController;
        private readonly Lazy<IPackageController> _packageController;
        private readonly Lazy<ITaskManager> _taskManager;
        private readonly Lazy<IMailHelper> _mailHelper;

        public GuestUsersController(
            Lazy<IAzureSubscriptionsController> azureSubscriptionsController,
            Lazy<IMicrosoftOnlineServiceUtils> microsoftOnlineServiceUtils,
            Lazy<IOrganizationController> organizationController,
            Lazy<IUserController> userController,
            Lazy<IPackageController> packageController,
            Lazy<ITaskManager> taskManager,
            Lazy<IMailHelper> mailHelper)
        {
            _azureSubscriptionsController = azureSubscriptionsController;
            _microsoftOnlineServiceUtils = microsoftOnlineServiceUtils;
            _organizationController = organizationController;
            _userController = userController;
            _packageController = packageController;
            _taskManager = taskManager;
            _mailHelper = mailHelper;
        }

        /// <summary>
        /// RecordsCount is the count after filtering and before paging, so it equals the number of
        /// matching guests. Example: 40 guests, 5 match, page of 10 gives 5 rows and
        /// RecordsCount 5.
        /// </summary>
        public GuestUsersPaged GetGuestUsersPaged(int itemId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
        {
            var result = new GuestUsersPaged();
            try
            {
                // The whole guest list is fetched from the service and materialized first, so
                // filtering, sorting and paging all happen in memory rather than on the remote
                // side.
                var guestUsersList = GetGuestUsers(itemId).ToList();
                var filteredUsers = FilterGuestUsers(guestUsersList, filterColumn, filterValue).ToList();
                // Sorting runs before Skip/Take, so each page is a slice of the ordered list; e.g.
                // startRow 10 with maximumRows 10 returns the 11th to 20th matching guests.
                var users = SortGuestUsers(filteredUsers.AsQueryable(), sortColumn).Skip(startRow).Take(maximumRows).ToArray();

                result.GuestUsersPage = users.ToArray();
                result.RecordsCount = filteredUsers.Count;
            }
            catch (Exception ex)
            {
                // A task is started here so that the error can be written and the task completed
                // before the exception is rethrown to the caller.
                _taskManager.Value.StartTask("MICROSOFT_ONLINE_SERVICES", "GET_AZURE_AlertTemplates");
                _azureSubscriptionsController.Value.WriteErrorAndCompleteTask(ex);
                throw;
            }

            return result;
        }

        private IEnumerable<GuestUser> FilterGuestUsers(IEnumerable<GuestUser> users, string filterColumn, string filterValue)
        {
            // A missing column or a missing value means no filtering; an unrecognised column name
            // also returns the list unchanged.
            if (string.IsNullOrEmpty(filterColumn) || string.IsNullOrEmpty(filterValue))
            {
                return users;
            }

            // Column names match case-insensitively, but string.Contains compares values
            // case-sensitively, so "smith" does not match "Smith".
            switch (filterColumn.ToLower())
            {
                case "displayname":
                    return users.Where(t => t.DisplayName.Contains(filterValue));
                case "signinname":
                    return users.Where(t => t.SignInName.Contains(filterValue));
                default:
                    return users;
            }
        }

        private IEnumerable<GuestUser> SortGuestUsers(IEnumerable<GuestUser> users, string sortColumnWithWay)
        {
            // With no sort given, the default order is ascending by display name.
            if (string.IsNullOrEmpty(sortColumnWithWay))
            {
                return users.OrderBy(t => t.DisplayName);
            }

            var sortOrder = sortColumnWithWay;
            // The sort argument is a column name optionally followed by " DESC", e.g. "SignInName
            // DESC"; the suffix is stripped before the column name is matched.
            var descending = sortOrder.EndsWith("DESC");

            if (descending)
            {
                sortOrder = Regex.Replace(sortOrder, " DESC$", "");
            }

            switch (sortOrder.ToLower())
            {
                case "displayname":
                    return descending ? users.OrderByDescending(t => t.DisplayName) : users.OrderBy(t => t.DisplayName);
                case "signinname":
                    return descending ? users.OrderByDescending(t => t.SignInName) : users.OrderBy(t => t.SignInName);
                // An unrecognised column falls back to ascending display name, and any DESC suffix
                // is ignored.
                default:
                    return users.OrderBy(t => t.DisplayName);
            }
        }

        private IEnumerable<GuestUser> GetGuestUsers(int itemId)
        {
            OrganizationO365Settings orgSettings;
            // The settings come back through the out parameter and are passed to each call made on
            // the returned service.
            var o365 = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out orgSettings, itemId);
            return o365.GetGuestUsers(orgSettings);
        }

        public void RemoveGuestUser(int itemId, string userPrincipalName, string objectId)
        {
            _taskManager.Value.RunActionInsideTask("MICROSOFT_ONLINE_SERVICES", "RemoveGuestUser", () =>
            {
                OrganizationO365Settings orgSettings;
                var o365 = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out orgSettings, itemId);
                // The guest is deleted in Azure first, and only after that call returns is the
                // local expiration row removed; a guest with no row is not treated as an error.
                o365.RemoveGuestUser(orgSettings, objectId);

                using (var ctx = CreateDbContext())
                {
                    // new Guid throws a FormatException when objectId is not a valid GUID string.
                    var guestUserExpiration = ctx.GuestUsersExpiration.FirstOrDefault(u => u.ObjectId == new Guid(objectId));
                    if (guestUserExpiration != null)
                    {
                        ctx.GuestUsersExpiration.Remove(guestUserExpiration);
                        ctx.SaveChanges();
                    }
                }
            });
        }

        public GuestUser GetGuestUser(int itemId, string objectId)
        {
            OrganizationO365Settings orgSettings;
            var o365 = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out orgSettings, itemId);
            var result = o365.GetGuestUser(orgSettings, objectId);

            using (var ctx = CreateDbContext())
            {
                // A guest without an expiration row gets a null ExpirationTime, which means it
                // does not expire.
                var userExpiration = ctx.GuestUsersExpiration.FirstOrDefault(u => u.ObjectId == new Guid(objectId));
                result.ExpirationTime = userExpiration?.ExpirationTime;
            }

            return result;
        }

        public void InviteGuestUser(int itemId, string emailAddress, string inviteMessage, int expirationTimeInDays, string redirectUrl)
        {
            _taskManager.Value.RunActionInsideTask("MICROSOFT_ONLINE_SERVICES", "InviteGuestUser", () =>
            {
                OrganizationO365Settings orgSettings;
                var o365 = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out orgSettings, itemId);

                // A positive day count both adds a note to the invitation text and records an
                // expiration; zero or a negative count invites a guest with no expiration.
                if(expirationTimeInDays > 0)
                {
                    inviteMessage = string.Format("{0} \n(Your account will be expire in {1} days)", inviteMessage, expirationTimeInDays);
                }

                // The service returns the new guest's object id as a string, and that id becomes
                // the key of the expiration row.
                var objectId = o365.InviteGuestUser(orgSettings, emailAddress, inviteMessage, redirectUrl);

                if (expirationTimeInDays > 0)
                {
                    using (var ctx = CreateDbContext())
                    {
                        // Expiration is counted in local time from now; e.g. a 30-day invite sent
                        // at noon expires 30 days later at noon, and the cleanup also compares
                        // against DateTime.Now.
                        ctx.GuestUsersExpiration.Add(new GuestUserExpiration
                        {
                            ExpirationTime = DateTime.Now.AddDays(expirationTimeInDays),
                            ObjectId = new Guid(objectId),
                            ItemId = itemId
                        });

                        ctx.SaveChanges();
                    }
                }
            });

        }

         public void UpdateGuestUserExpirationTime(int itemId, string objectId, int expirationTimeInDays)
        {
            _taskManager.Value.RunActionInsideTask("MICROSOFT_ONLINE_SERVICES", "InviteGuestUser", () =>
            {
                using (var ctx = CreateDbContext())
                {
                    var userExpiration = ctx.GuestUsersExpiration.FirstOrDefault(u => u.ObjectId == new Guid(objectId));
                    // Zero clears the expiration by deleting the row. A nonzero value either
                    // creates the row if it is absent or resets it to that many days from now, not
                    // from the previous expiration.
                    if (expirationTimeInDays == 0)
                    {
                        if(userExpiration != null)
                        {
                            ctx.GuestUsersExpiration.Remove(userExpiration);
                        }
                    }
                    else if (userExpiration == null)
                    {
                        ctx.GuestUsersExpiration.Add(new GuestUserExpiration
                        {
                            ExpirationTime = DateTime.Now.AddDays(expirationTimeInDays),
                            ObjectId = new Guid(objectId),
                            ItemId = itemId
                        });
                    }
                    else
                    {
                        userExpiration.ExpirationTime = DateTime.Now.AddDays(expirationTimeInDays);
                    }

                    // A single SaveChanges commits whichever branch ran; with zero and no existing
                    // row there is nothing to save.
                    ctx.SaveChanges();
                }
            });    
            
        }

        public List<RemoveExpiredGuestUsersReportItem> RemoveExpiredAzureGuestUsers()
        {
            // The list is filled by the action handed to the task runner and returned once
            // RunActionInsideTask has returned.
            var reportData = new List<RemoveExpiredGuestUsersReportItem>();
            _taskManager.Value.RunActionInsideTask("MICROSOFT_ONLINE_SERVICES", "RemoveExpiredAzureGuestUsers", () =>
            {
                using (var ctx = CreateDbContext())
                {
                    // Rows whose expiration time is before the current local time are selected;
                    // each one is processed on its own, so one failure does not stop the rest.
                    var expiredNestUsers = ctx.GuestUsersExpiration.Where(e => e.ExpirationTime < DateTime.Now).ToList();
                    if (expiredNestUsers.Any())
                    {
                        foreach (var expiredNestUser in expiredNestUsers)
                        {
                            try
                            {
                                OrganizationO365Settings orgSettings;
                                var o365 = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out orgSettings, expiredNestUser.ItemId);
                                // The stored Guid is formatted with "D" (hyphenated, no braces) to
                                // give the object id string the service is called with.
                                var guestUser = o365.GetGuestUser(orgSettings, expiredNestUser.ObjectId.ToString("D"));
                                guestUser.ExpirationTime = expiredNestUser.ExpirationTime;

                                var organization = _organizationController.Value.GetOrganization(expiredNestUser.ItemId, false);
                                // The inner try separates a failed removal, which is reported with
                                // the guest's data, from a failure to fetch the guest or
                                // organization, which the outer catch handles.
                                try
                                {
                                    // This reuses RemoveGuestUser, so the Azure deletion and the
                                    // removal of the expiration row follow the same order as a
                                    // manual removal.
                                    RemoveGuestUser(expiredNestUser.ItemId, guestUser.UserPrincipalName, expiredNestUser.ObjectId.ToString("D"));
                                    _taskManager.Value.Write(string.Format("Azure Guest user is removed '{0}' success.", guestUser.EmailAddress));
                                    reportData.Add(new RemoveExpiredGuestUsersReportItem(guestUser, null, organization));
                                }
                                catch (Exception exception)
                                {
                                    reportData.Add(new RemoveExpiredGuestUsersReportItem(guestUser, exception.Message, organization));
                                    _taskManager.Value.WriteError(exception, string.Format("Azure Guest user '{0}' removing is failed.", guestUser.EmailAddress));
                                }
                            }
                            catch (Exception exception)
                            {
                                // When the guest data cannot be fetched, the report row carries
                                // only the object id and expiration time, together with an empty
                                // organization.
                                var emptyUser = new GuestUser { ObjectId = expiredNestUser.ObjectId, ExpirationTime = expiredNestUser.ExpirationTime };
                                reportData.Add(new RemoveExpiredGuestUsersReportItem(emptyUser, "Can not request Guest User Data. " + exception.Message, new Organization()));
                                _taskManager.Value.WriteError(exception);
                            }
                        }
                    }
                }
            });
            return reportData;
        }

        public void SendRemoveExpiredAzureGuestUsersReport(UserInfo user, IEnumerable<RemoveExpiredGuestUsersReportItem> reportItems, string email)
        {
            // The template is looked up for the given user, and that user's HtmlMail flag picks
            // both the HTML or text body and the send format.
            var template = _userController.Value.GetMailTemplate(user.UserId, "AzureRemoveExpiredGuestUsersLetter");
            var from = template.From;
            var cc = template.CC;
            var priority = template.Priority;
            var subject = template.Subject;
            var body = user.HtmlMail ? template.HtmlBody : template.TextBody;

            var model = new RemoveExpiredGuestUsersLetter
            {
                LogItems = reportItems.ToArray()
            };

            // The body and the subject are each evaluated against a hashtable built from the same
            // report model.
            body = _packageController.Value.EvaluateTemplate(body, model.GetTemplateHashtable(_userController.Value, _organizationController.Value));
            subject = _packageController.Value.EvaluateTemplate(subject, model.GetTemplateHashtable(_userController.Value, _organizationController.Value));

            // An explicit address overrides the user's own email; when it is null or empty, the
            // user's email is used.
            var to = string.IsNullOrEmpty(email) ? user.Email : email;

            _taskManager.Value.WriteParameter("to", to);
            _taskManager.Value.WriteParameter("subject", subject);

            _mailHelper.Value.SendMessage(from, to, cc, subject, body, _userController.Value.GetUserGlobalMailCSSSettings(user.UserId), priority, user.HtmlMail,
                                null, null);
        }
    }
}

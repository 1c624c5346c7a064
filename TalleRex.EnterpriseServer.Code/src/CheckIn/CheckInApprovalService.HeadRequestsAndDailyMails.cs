using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Base.CheckIn;
using TalleRex.EnterpriseServer.Base.Common.Extensions;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Mapper;
using TalleRex.EnterpriseServer.Code.MailTemplate;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Users;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base.Users;

namespace TalleRex.EnterpriseServer.Code.CheckIn
{
    ///<inheritdoc cref="ICheckInApprovalService"/>
    public partial class CheckInApprovalService : ICheckInApprovalService
    {
        /// <summary>
        /// Fetches customer data from the Users table and decrypts the CompanyName field.
        /// Returns customers that are referenced by the approval history and returns empty if none are found.
        /// </summary>
        private static CheckInCustomer[] GetCustomersData(EnterpriseServerContext db, CheckInApprovalHistoryItemData[] data)
        {
            var customerIds = data
                .Select(x => x.CustomerId)
                .Where(x => x.HasValue)
                .Select(x => x.Value)
                .Distinct()
                .ToList();

            if (!customerIds.Any())
            {
                return Array.Empty<CheckInCustomer>();
            }

            var customersQuery = db.Users
                .Where(x => customerIds.Contains(x.UserID))
                .Select(x => new CheckInCustomer
                {
                    Id = x.UserID,
                    CompanyName = EnterpriseServerContext.CYNEDEXDecryptString(x.CompanyName)
                });

            // customersQuery is deferred, so it runs inside OpenCryptoKey, where CYNEDEXDecryptString
            // can use the key during the query.
            return db.OpenCryptoKey(() => customersQuery.ToArray());
        }

        /// <summary>
        /// Executes the head request query in one pass and decrypts the approver names in-memory.
        /// Names of approvers that no longer resolve through the navigation are fetched separately and mapped to ApprovedBy.
        /// </summary>
        private static List<CheckInApprovalRequestsEntity> GetHeadRequests(EnterpriseServerContext db, IQueryable<CheckInApprovalRequestsEntity> query)
        {
            // The projection calls CYNEDEXDecryptString, so ToList must run inside the key bracket.
            // Materialising after the bracket would run the decryption without the key.
            var requests = db.OpenCryptoKey(() =>
            {
                // Project to anonymous type with decrypted approver names
                return query.Select(r => new
                {
                    Request = r,
                    ApprovedByFirstName = r.ApprovedBy != null ? EnterpriseServerContext.CYNEDEXDecryptString(r.ApprovedBy.FirstName) : null,
                    ApprovedByLastName = r.ApprovedBy != null ? EnterpriseServerContext.CYNEDEXDecryptString(r.ApprovedBy.LastName) : null,
                    ApproverExists = r.ApprovedById.HasValue && r.ApprovedBy != null
                }).ToList();
            });

            // Fetch deleted approver names that we need to look up
            var deletedApproverIds = requests
                .Where(r => r.Request.ApprovedById.HasValue && !r.ApproverExists)
                .Select(r => r.Request.ApprovedById!.Value)
                .Distinct()
                .ToArray();

            // Skips the Users round trip when every approver resolved and uses an empty dictionary
            // instead. Keys are UserID, and a null decrypted first name becomes an empty string.
            var approverNameDict = deletedApproverIds.Length > 0
                ? db.OpenCryptoKey(() =>
                {
                    return db.Users
                        .Where(u => deletedApproverIds.Contains(u.UserID))
                        .Select(u => new { u.UserID, u.FirstName })
                        .ToDictionary(
                            x => x.UserID,
                            x => EnterpriseServerContext.CYNEDEXDecryptString(x.FirstName) ?? string.Empty
                        );
                })
                : new Dictionary<int, string>();

            // Map the decrypted data back and populate ApprovedBy navigation property
            var decryptedRequests = new List<CheckInApprovalRequestsEntity>();
            foreach (var item in requests)
            {
                var req = item.Request;
                
                // The approver id is set but the navigation did not load, so the name comes from
                // the separate Users lookup. Only FirstName is filled in this case. An id missing
                // from approverNameDict gets an empty first name.
                if (req.ApprovedById.HasValue && !item.ApproverExists)
                {
                    // Approver was soft-deleted but we have historical data
                    req.ApprovedBy = new UsersEntity
                    {
                        FirstName = approverNameDict.TryGetValue(req.ApprovedById.Value, out var approverName) ? approverName : string.Empty
                    };
                }
                else if (!string.IsNullOrEmpty(item.ApprovedByFirstName) || !string.IsNullOrEmpty(item.ApprovedByLastName))
                {
                    // Populate ApprovedBy with decrypted names
                    req.ApprovedBy = new UsersEntity
                    {
                        FirstName = item.ApprovedByFirstName,
                        LastName = item.ApprovedByLastName
                    };
                }
                
                decryptedRequests.Add(req);
            }

            return decryptedRequests;
        }

        /// <summary>
        /// Optimized: Loads child request with hardcoded navigation chain. Returns null if not found.
        /// Decrypted display name and e-mail are written back to the account in-memory.
        /// </summary>
        private static CheckInApprovalRequestsEntity? GetChildRequest(EnterpriseServerContext db, int headRequestId)
        {
            // The child is loaded with AsNoTracking, so the decrypted names written into Account
            // below are not saved by a later SaveChanges on this context.
            var result = db.OpenCryptoKey(() =>
            {
                // The filter needs the whole chain through the account's organization item. A child lacking
                // any link is not matched, and the method returns null for that head.
                var childReq = db.CheckInApprovalRequests
                    .AsNoTracking()
                    .Include(x => x.TimeEntryPoint!)
                    .ThenInclude(tep => tep.TimeEntry!)
                    .ThenInclude(te => te.Account!)
                    .Include(x => x.TimeEntryPoint!).ThenInclude(tep => tep.TimeEntry!).ThenInclude(te => te.Account!).ThenInclude(acc => acc.Item!)
                    .Include(x => x.TimeEntryPoint!)
                    .ThenInclude(tep => tep.TimeEntryLinks!)
                    .Where(x => (x.DailyGroupId == headRequestId || x.WeeklyGroupId == headRequestId) && x.TimeEntryPoint != null && x.TimeEntryPoint.TimeEntry != null && x.TimeEntryPoint.TimeEntry.Account != null && x.TimeEntryPoint.TimeEntry.Account.Item != null)
                    .Select(x => new
                    {
                        Request = x,
                        Username = EnterpriseServerContext.CYNEDEXDecryptString(x.TimeEntryPoint!.TimeEntry!.Account!.DisplayName),
                        Email = EnterpriseServerContext.CYNEDEXDecryptString(x.TimeEntryPoint!.TimeEntry!.Account!.PrimaryEmailAddress)
                    })
                    .FirstOrDefault();


                return childReq;
            });

            if (result == null)
            {
                return null;
            }

            // Manually update the navigation object with decrypted values
            var req = result.Request;
            if (req.TimeEntryPoint?.TimeEntry?.Account != null)
            {
                // The decrypted primary e-mail goes into UserPrincipalName, not
                // PrimaryEmailAddress. The history item reads Email from UserPrincipalName.
                req.TimeEntryPoint.TimeEntry.Account.DisplayName = result.Username;
                req.TimeEntryPoint.TimeEntry.Account.UserPrincipalName = result.Email;
            }

            return req;
        }

        /// <summary>
        /// Maps head requests to check-in approval history items with decrypted child data.
        /// For daily requests: extracts data from the single child TimeEntryPoint.
        /// For weekly requests: extracts data from child date (as approved days count).
        /// </summary>
        private CheckInApprovalHistoryItemData[] GetApprovalHistoryDataFromHeadRequests(EnterpriseServerContext db, List<CheckInApprovalRequestsEntity> headRequests)
        {
            var approvalHistoryItems = new List<CheckInApprovalHistoryItemData>();

            foreach (var headRequest in headRequests)
            {
                var childRequest = GetChildRequest(db, headRequest.Id);
                // Heads with no matching child, or a child without a TimeEntryPoint, are left out
                // of the history entirely.
                if (childRequest?.TimeEntryPoint == null)
                {
                    continue;
                }

                // For weekly requests, calculate total overtime instead of just approved hours
                double? hoursFrom;
                double? hoursTo;
                // RequestType 1 is weekly: HoursFrom is the approved overtime and HoursTo the
                // total overtime. Every other value takes the daily hours-range path.
                if (headRequest.RequestType == 1) // Weekly
                {
                    var overtimeHours = CalculateOvertimeHours(db, headRequest);
                    var approvedOvertime = CalculateApprovedOvertimeHours(db, headRequest);
                    hoursFrom = approvedOvertime;
                    hoursTo = overtimeHours.overtimeHours;
                }
                else
                {
                    var hoursRange = checkInHoursCalculationService.CalculateHoursRange(db, headRequest);
                    hoursFrom = hoursRange.hoursFrom;
                    hoursTo = hoursRange.hoursTo;
                }

                var approvedById = string.Empty;
                if (headRequest.ApprovedBy != null)
                {
                    var approvedByFirstName = headRequest.ApprovedBy.FirstName ?? string.Empty;
                    var approvedByLastName = headRequest.ApprovedBy.LastName ?? string.Empty;
                    // Trim drops the joining space when one part is empty, so "Ann" and "" give
                    // "Ann". Both empty gives an empty string.
                    approvedById = (approvedByFirstName + " " + approvedByLastName).Trim();
                }

                // Link type 1 supplies the customer id from the first such link, and type 0 links
                // become tickets. WeekRangeEnd is capped at six days after the start date. For
                // example, start 3rd and end 12th shows the 9th. A gap of six days or less, or a
                // missing bound, keeps the stored end.
                var historyItem = new CheckInApprovalHistoryItemData
                {
                    Id = headRequest.Id,
                    Username = childRequest.TimeEntryPoint.TimeEntry!.Account!.DisplayName,
                    Email = childRequest.TimeEntryPoint.TimeEntry.Account.UserPrincipalName ?? string.Empty,
                    DateTimeEntry = childRequest.TimeEntryPoint.Date,
                    HoursFrom = hoursFrom,
                    HoursTo = hoursTo,
                    CreatedDate = headRequest.CreatedAt,
                    UpdatedAt = headRequest.UpdatedAt,
                    Site = ((TimeEntrySite)childRequest.TimeEntryPoint.Site).ToString(),
                    CheckInReason = string.Empty,
                    Status = headRequest.Status,
                    CustomerId = childRequest.TimeEntryPoint.TimeEntryLinks.FirstOrDefault(x => x.Type == 1)?.Value,
                    Tickets = childRequest.TimeEntryPoint.TimeEntryLinks.Where(x => x.Type == 0)
                        .Select(x => x.Value.ToString())
                        .ToList(),
                    ApprovalDate = headRequest.ApprovalDate,
                    ApprovedBy = approvedById,
                    RequestType = (CheckInApprovalRequestType)headRequest.RequestType,
                    WeekRangeStart = headRequest.WeekRangeStart,
                    WeekRangeEnd = headRequest.WeekRangeStart.HasValue &&
                                  headRequest.WeekRangeEnd.HasValue &&
                                  (headRequest.WeekRangeEnd.Value.Date - headRequest.WeekRangeStart.Value.Date).Days > 6
                        ? headRequest.WeekRangeStart.Value.Date.AddDays(6)
                        : headRequest.WeekRangeEnd
                };

                approvalHistoryItems.Add(historyItem);
            }

            return approvalHistoryItems.ToArray();
        }

        private CheckInApprovalHistoryItem[] MapToApprovalHistoryItems(CheckInApprovalHistoryItemData[] data, CheckInCustomer[] customers)
        {
            var result = data.ToArray(EsMapper.ToCheckInApprovalHistoryItem);

            foreach (var item in result)
            {
                // Each mapped item finds its source row by Id to get CustomerId. Customer is null
                // when there is no customer id or no matching customer. First throws if no data
                // row has that Id.
                item.Customer = customers.FirstOrDefault(u => u.Id == data.First(d => d.Id == item.Id).CustomerId)?.CompanyName;
            }

            return result;
        }

        private bool IsCurrentUserAuthorizer()
        {
            var currentUserId = securityContext.User.UserId;
            // A UserId of 0 means no signed-in user, so the settings are not read.
            if (currentUserId == 0)
            {
                return false;
            }

            // The check-in policy is read from the settings of user 1. The current user is an
            // authorizer only if their id appears in that list.
            var policies = userController.GetUserSettings(1, UserSettings.CHECK_IN_POLICY);
            var authorizers = policies[UserSettings.CHECK_IN_POLICY_AUTHORIZERS].ToIntArray();
            return authorizers.Contains(currentUserId);
        }

        /// <summary>
        /// Gets or creates the head approval request for a daily check-in (nullable TimeEntryPointId).
        /// Head carries status, AccountId, tenant, and day-aligned CreatedAt for grouping; child rows use TimeEntryPointId.
        /// </summary>
        private static async Task<CheckInApprovalRequestsEntity> GetOrCreateDailyHeadRequestAsync(EnterpriseServerContext db, TimeEntryPointsEntity timeEntryPoint)
        {
            // Heads are keyed by calendar day. CreatedAt is stored as the date part only, so the
            // CreatedAt.Date comparison below matches every later check-in on the same day.
            var dayDate = timeEntryPoint.Date.Date;
            var timeEntry = await db.TimeEntries.FirstOrDefaultAsync(x => x.Id == timeEntryPoint.TimeEntryId);
            if (timeEntry == null)
            {
                throw new InvalidOperationException($"TimeEntry not found for TimeEntryPoint {timeEntryPoint.Id}");
            }
            var accountId = timeEntry.AccountId;

            // A daily head is the row with no TimeEntryPointId, type 0, no week range, the same
            // account and the same day. Child rows are told apart by having a TimeEntryPointId.
            var head = await db.CheckInApprovalRequests
                .FirstOrDefaultAsync(x =>
                    x.TimeEntryPointId == null &&
                    x.RequestType == 0 && // REQUEST_TYPE_DAILY
                    x.CreatedAt.Date == dayDate &&
                    x.WeekRangeStart == null &&
                    x.WeekRangeEnd == null &&
                    x.AccountId == accountId);

            if (head == null)
            {
                head = new CheckInApprovalRequestsEntity
                {
                    CreatedAt = dayDate,
                    UpdatedAt = DateTime.Now,
                    TimeEntryPointId = null,
                    Status = "Pending",
                    RequestType = 0, // Daily
                    DailyGroupId = null,
                    WeeklyGroupId = null,
                    ApprovedById = null,
                    ApprovalDate = null,
                    AccountId = accountId
                };
                var headResult = db.CheckInApprovalRequests.Add(head);
                // The head is saved at once so its generated Id exists before child requests
                // reference it as ParentId.
                await db.SaveChangesAsync();
                head = headResult.Entity;
            }

            return head;
        }

        /// <summary>
        /// Gets or creates the head approval request for a weekly approval request (TimeEntryPointId = null).
        /// Head represents the aggregate approval without daily details.
        /// </summary>
        private static async Task<CheckInApprovalRequestsEntity> GetOrCreateWeeklyHeadRequestAsync(
            EnterpriseServerContext db, 
            DateTime weekStart, 
            DateTime weekEnd, 
            int accountId)
        {
            // A weekly head matches only when both week bounds match exactly and the account is
            // the same. A different time-of-day on either bound creates a separate head.
            var head = await db.CheckInApprovalRequests
                .FirstOrDefaultAsync(x =>
                    x.TimeEntryPointId == null &&
                    x.RequestType == 1 && // REQUEST_TYPE_WEEKLY
                    x.WeekRangeStart == weekStart &&
                    x.WeekRangeEnd == weekEnd &&
                    x.AccountId == accountId);

            if (head == null)
            {
                head = new CheckInApprovalRequestsEntity
                {
                    CreatedAt = DateTime.Now,
                    UpdatedAt = DateTime.Now,
                    TimeEntryPointId = null,
                    Status = "Pending",
                    RequestType = 1, // Weekly
                    WeekRangeStart = weekStart,
                    WeekRangeEnd = weekEnd,
                    DailyGroupId = null,
                    WeeklyGroupId = null,
                    ApprovedById = null,
                    ApprovalDate = null,
                    AccountId = accountId
                };
                var headResult = db.CheckInApprovalRequests.Add(head);
                await db.SaveChangesAsync();
                head = headResult.Entity;
            }

            return head;
        }

        /// <summary>
        /// Optimized: Single query with all navigation properties (including TimeEntryLinks with CUSTOMER/TICKET values)
        /// included and no additional filters. Single CYNEDEXKey bracket decrypts DisplayName and PrimaryEmailAddress.
        /// </summary>
        internal static List<CheckInApprovalRequestsEntity> GetDecryptedChildRequests(EnterpriseServerContext db, IQueryable<CheckInApprovalRequestsEntity> query)
        {
            // The includes load the chain, and the projection also returns each level separately
            // with decrypted names. The decryption must run inside the key bracket.
            var result = db.OpenCryptoKey(() =>
            {
                return query
                    .Include(x => x.TimeEntryPoint!)
                    .ThenInclude(tep => tep.TimeEntry!)
                    .ThenInclude(te => te.Account)
                    .Include(x => x.TimeEntryPoint!)
                    .ThenInclude(tep => tep.TimeEntry!)
                    .ThenInclude(te => te.Account!.Item)
                    .Include(x => x.TimeEntryPoint!)
                    .ThenInclude(tep => tep.TimeEntryLinks)
                    .Select(x => new
                    {
                        Request = x,
                        TimeEntryPoint = x.TimeEntryPoint,
                        TimeEntry = x.TimeEntryPoint!.TimeEntry,
                        Account = x.TimeEntryPoint!.TimeEntry!.Account,
                        TimeEntryLinks = x.TimeEntryPoint!.TimeEntryLinks,
                        DecryptedDisplayName = x.TimeEntryPoint!.TimeEntry!.Account != null 
                            ? EnterpriseServerContext.CYNEDEXDecryptString(x.TimeEntryPoint!.TimeEntry!.Account!.DisplayName) 
                            : null,
                        DecryptedEmail = x.TimeEntryPoint!.TimeEntry!.Account != null 
                            ? EnterpriseServerContext.CYNEDEXDecryptString(x.TimeEntryPoint!.TimeEntry!.Account!.PrimaryEmailAddress) 
                            : null
                    })
                    .ToList();
            });

            // Manually populate navigation chain, decrypt, and build results
            var decryptedRequests = new List<CheckInApprovalRequestsEntity>();
            foreach (var item in result)
            {
                var req = item.Request;
                
                // Each level is attached only when it loaded, so a request without a
                // TimeEntryPoint or Account is still returned, just without those parts.
                if (item.TimeEntryPoint != null)
                {
                    req.TimeEntryPoint = item.TimeEntryPoint;
                    
                    if (item.TimeEntry != null)
                    {
                        req.TimeEntryPoint.TimeEntry = item.TimeEntry;
                        
                        if (item.Account != null)
                        {
                            req.TimeEntryPoint.TimeEntry.Account = item.Account;
                            
                            // Manually assign decrypted values
                            if (item.DecryptedDisplayName != null)
                            {
                                // Decrypted values overwrite the stored fields only when
                                // decryption produced a value. A null result leaves the stored
                                // field unchanged.
                                req.TimeEntryPoint.TimeEntry.Account.DisplayName = item.DecryptedDisplayName;
                            }
                            if (item.DecryptedEmail != null)
                            {
                                req.TimeEntryPoint.TimeEntry.Account.PrimaryEmailAddress = item.DecryptedEmail;
                            }
                        }
                    }
                    
                    // Attach TimeEntryLinks (already included in query, no need for separate query)
                    if (item.TimeEntryLinks != null)
                    {
                        req.TimeEntryPoint.TimeEntryLinks = item.TimeEntryLinks;
                    }
                }
                
                decryptedRequests.Add(req);
            }

            return decryptedRequests;
        }

        /// <summary>
        /// Evaluates the subject and body templates with the current user's global footer and sends the message
        /// using the current user's global mail CSS.
        /// </summary>
        private void SendMessage(TemplateHashtable hashTable, string subject, string body, string from, string to, MailPriority priority)
        {
            var (globalFooter, globalFooterText) = userController.GetUserGlobalMailFooterSettings(securityContext.User.UserId);
            // The footer is added to the hashtable before evaluation so subject and body templates
            // can reference GlobalFooter.
            hashTable["GlobalFooter"] = globalFooter;
            var evaluatedSubject = packageController.EvaluateTemplate(subject, hashTable);
            var evaluatedBody = packageController.EvaluateTemplate(body, hashTable);
            var css = userController.GetUserGlobalMailCSSSettings(securityContext.User.UserId);
            mailHelper.SendMessage(from, to, null, evaluatedSubject, evaluatedBody, css, priority, true, null, null, globalFooter, globalFooterText);
        }

        /// <summary>
        /// Sends a grouped daily approval request to all authorizers and domain access users.
        /// Email includes a clickable link to the approve screen filtered to the given head request IDs.
        /// </summary>
        private async Task SendGroupedDailyApprovalRequestForAuthorizersAsync(int[] headRequestIds)
        {
            // An empty id list sends nothing.
            if (headRequestIds.Length == 0) return;

            // Get the current week (Mon-Sun) that contains the first request's TimeEntryPoint
            using var db = dbContextFactory.Create();
            var (weekStart, weekEnd) = db.OpenCryptoKey(() =>
            {
                var parentIds = headRequestIds.Cast<int?>().ToArray();
                var firstRequest = db.CheckInApprovalRequests
                    .AsNoTracking()
                    .Include(x => x.TimeEntryPoint!)
                    .ThenInclude(tep => tep.TimeEntry!)
                    .ThenInclude(te => te.Account)
                    .FirstOrDefault(x => (headRequestIds.Contains(x.Id) || parentIds.Contains(x.DailyGroupId) || parentIds.Contains(x.WeeklyGroupId)) && x.TimeEntryPoint != null && x.TimeEntryPoint.TimeEntry != null);

                if (firstRequest?.TimeEntryPoint?.TimeEntry?.StartDate == null)
                {
                    // Fallback to current week
                    var now = DateTime.Now;
                    // DayOfWeek counts Sunday as 0, so Sunday steps back 6 days to Monday. Other
                    // days step back by day minus one. Wednesday (3), for example, adds -2.
                    var dayOfWeek = (int)now.DayOfWeek;
                    var monday = dayOfWeek == 0 ? now.AddDays(-6) : now.AddDays(1 - dayOfWeek);
                    return (monday.Date, monday.Date.AddDays(6));
                }

                // The date is shifted into the organization's time zone when one is set. Otherwise
                // TimeEntryPoint.Date is used as is. The Monday of that local date starts the
                // Mon–Sun range.
                var timeEntryDate = db.OpenCryptoKey(() =>
                    OrganizationTimeZone(firstRequest.TimeEntryPoint!.TimeEntry!.Account!) == null
                    ? firstRequest.TimeEntryPoint.Date
                    : ToAccountTimeZone(firstRequest.TimeEntryPoint.TimeEntry.StartDate, OrganizationTimeZone(firstRequest.TimeEntryPoint!.TimeEntry!.Account!)!));
                var dow = (int)timeEntryDate.DayOfWeek;
                var mon = dow == 0 ? timeEntryDate.AddDays(-6) : timeEntryDate.AddDays(1 - dow);
                        return (mon.Date, mon.Date.AddDays(6));
            });

            // User, organization, week and ids are copied into locals so the work inside Task.Run
            // reads no securityContext state.
            var capturedUserId = securityContext.User.UserId;
            var capturedOrgId = 0; // one context serves every organization here (the principal holds no OrganizationId)
            var capturedWeekStart = weekStart;
            var capturedWeekEnd = weekEnd;
            var capturedCount = headRequestIds.Length;
            var capturedHeadRequestIds = headRequestIds;
            var logger = new TaskManagerLogger(taskManager);

            // The Task.Run is awaited, so the caller waits until every recipient has been
            // processed. Exceptions are logged, not rethrown.
            await Task.Run(() =>
            {
                try
                {
                    using var db2 = dbContextFactory.Create();

                    // Get authorizers: seat-assigned users from CheckInPolicies + domain access users (OTP enabled)
                    var userIdsWithAccess = userController.GetDomainAccessUsers();
                    var policies = userController.GetUserSettings(1, UserSettings.CHECK_IN_POLICY);
                    var authorizerIds = policies[UserSettings.CHECK_IN_POLICY_AUTHORIZERS].ToIntArray();
                    // Policy authorizers and domain access users are merged. Id 0 is dropped and
                    // duplicates are removed, so each recipient gets one mail.
                    var allRecipientIds = authorizerIds
                        .Concat(userIdsWithAccess)
                        .Where(id => id != 0)
                        .Distinct()
                        .ToArray();

                    // Send for authorizers, excluding the requester
                    foreach (var recipientId in allRecipientIds)
                    {
                        // The requester never receives their own approval request.
                        if (recipientId == capturedUserId) continue;
                        // Each recipient has its own try/catch, so one failed send is logged and
                        // the rest still go out.
                        try
                        {
                            SendGroupedApprovalEmailToRecipient(
                                recipientId, capturedUserId, capturedHeadRequestIds,
                                capturedWeekStart, capturedWeekEnd, capturedCount,
                                capturedOrgId, db2);
                        }
                        catch (Exception ex)
                        {
                            logger?.LogError(ex,
                                "[CheckInApprovalService] SendGroupedDailyApprovalRequestForAuthorizers -> failed for RecipientId = {RecipientId}",
                                recipientId);
                        }
                    }
                }
                catch (Exception ex)
                {
                    logger?.LogError(ex,
                        "[CheckInApprovalService] SendGroupedDailyApprovalRequestForAuthorizers -> failed UserId = {UserId}",
                        capturedUserId);
                }
            });
        }

        /// <summary>
        /// Sends an approval status email (approved or rejected) to the requester for daily check-in requests.
        /// Notification is batched by request type and status, showing the week(s) involved.
        /// </summary>
        private async Task SendDailyApprovalResultForUserAsync(int[] headRequestIds)
        {
            if (headRequestIds.Length == 0) return;

            // Get the current week (Mon-Sun) that contains the first request's TimeEntryPoint
            using var db = dbContextFactory.Create();
            var (weekStart, weekEnd, targetUserId) = db.OpenCryptoKey(() =>
            {
                var parentIds = headRequestIds.Cast<int?>().ToArray();
                var firstRequest = db.CheckInApprovalRequests
                    .AsNoTracking()
                    .Include(x => x.TimeEntryPoint!)
                    .ThenInclude(tep => tep.TimeEntry!)
                    .ThenInclude(te => te.Account)
                    .FirstOrDefault(x => (headRequestIds.Contains(x.Id) || parentIds.Contains(x.DailyGroupId) || parentIds.Contains(x.WeeklyGroupId)) && x.TimeEntryPoint != null && x.TimeEntryPoint.TimeEntry != null);

                // In the fallback the target user is 0, and the current week is used.
                if (firstRequest?.TimeEntryPoint?.TimeEntry?.AccountId == null)
                {
                    // Fallback to current week
                    var now = DateTime.Now;
                    var dayOfWeek = (int)now.DayOfWeek;
                    var monday = dayOfWeek == 0 ? now.AddDays(-6) : now.AddDays(1 - dayOfWeek);
                    return (monday.Date, monday.Date.AddDays(6), 0);
                }

                var timeEntryDate = db.OpenCryptoKey(() =>
                    OrganizationTimeZone(firstRequest.TimeEntryPoint!.TimeEntry!.Account!) == null
                    ? firstRequest.TimeEntryPoint.Date
                    : ToAccountTimeZone(firstRequest.TimeEntryPoint.TimeEntry.StartDate, OrganizationTimeZone(firstRequest.TimeEntryPoint!.TimeEntry!.Account!)!));
                var dow = (int)timeEntryDate.DayOfWeek;
                var mon = dow == 0 ? timeEntryDate.AddDays(-6) : timeEntryDate.AddDays(1 - dow);
                var timeEntryPoint = firstRequest.TimeEntryPoint!;
                var timeEntry = timeEntryPoint.TimeEntry!;
                return (mon.Date, mon.Date.AddDays(6), timeEntry.AccountId);
            });

            var capturedUserId = targetUserId;
            // Only one status is read, from the first matching head. All ids in the batch are
            // reported under that status.
            var capturedStatus = db.CheckInApprovalRequests
                .Where(x => headRequestIds.Contains(x.Id))
                .Select(x => x.Status)
                .FirstOrDefault();
            var capturedOrgId = 0; // one context serves every organization here (the principal holds no OrganizationId)
            var capturedWeekStart = weekStart;
            var capturedWeekEnd = weekEnd;
            var capturedCount = headRequestIds.Length;
            var capturedUpdatedBy = userController.GetUser(securityContext.User.UserId).GetFullName();
            var logger = new TaskManagerLogger(taskManager);

            // No mail is sent when no head has a status.
            if (string.IsNullOrEmpty(capturedStatus))
                return;

            try
            {
                SendApprovalResultEmailToUser(
                    capturedUserId, capturedStatus,
                    capturedWeekStart, capturedWeekEnd, capturedCount,
                    capturedUpdatedBy,
                    capturedOrgId, db);
            }
            catch (Exception ex)
            {
                logger?.LogError(ex,
                    "[CheckInApprovalService] SendDailyApprovalResultForUser -> failed for UserId = {UserId}, Status = {Status}",
                    capturedUserId, capturedStatus);
            }
            
            // The body has no other await. This keeps the method awaitable; the send itself runs
            // synchronously.
            await Task.CompletedTask;
        }

    }
}

using Microsoft.EntityFrameworkCore;
using System.Net.Mail;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.CheckIn;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.ConnectWise;
using TalleRex.EnterpriseServer.Base.ConnectWise.Api;
using TalleRex.EnterpriseServer.Base.MailTemplate;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Background;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Mapper;
using TalleRex.EnterpriseServer.Code.MailTemplate;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.Providers.Base;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.ResultObjects;

namespace TalleRex.EnterpriseServer.Code.CheckIn
{
    public partial class PtoService : IPtoService
    {
        private readonly ITaskManager _taskManager;
        private readonly SecurityContext securityContext;
        private readonly IDbContextFactory _contextFactory;
        private readonly IUserController _userController;
        private readonly IBackgroundController _backgroundController;
        private readonly IMailHelper _mailHelper;
        private readonly IOrganizationController _organizationController;
        private readonly IPackageController _packageController;
        private readonly ICheckInApprovalService _checkInApprovalService;
        private readonly IConnectWiseController _connectWiseController;


        public PtoService(
            ITaskManager taskManager, SecurityContext securityContext,
            IDbContextFactory dbContextFactory, IUserController userController, IBackgroundController backgroundController,
            IMailHelper mailHelper, IOrganizationController organizationController,
            IPackageController packageController, ICheckInApprovalService checkInApprovalService,
            IConnectWiseController connectWiseController)
        {

            this._taskManager = taskManager;
            this.securityContext = securityContext;
            this._contextFactory = dbContextFactory;
            _userController = userController;
            _backgroundController = backgroundController;
            _mailHelper = mailHelper;
            _organizationController = organizationController;
            _packageController = packageController;
            _checkInApprovalService = checkInApprovalService;
            _connectWiseController = connectWiseController;
        }

        public async Task<PagedData<PtoRequest>> GetPtoRequestsAsync(DataQueryOptions queryOptions, int? userId = null)
        {
            try
            {
                using (_taskManager.StartTask("PTO_REQUESTS", "GetPtoRequestsAsync"))
                {
                    var context = _contextFactory.Create();

                    try
                    {
                        var data = context.OpenCryptoKey(() =>
                         {
                             var query = context.PtoRequests
                                 .Include(x => x.User)                              // LEFT JOIN User (request author)
                                 .Include(x => x.ApprovedByNavigation)             // LEFT JOIN ApprovedBy User
                                 .Select(x => new PtoRequestView
                                 {
                                     Request = x,

                                     // Request author's decrypted names
                                     FirstNameForRequestUser = x.User == null ? null : EnterpriseServerContext.CYNEDEXDecryptString(x.User.FirstName),
                                     LastNameForRequestUser = x.User == null ? null : EnterpriseServerContext.CYNEDEXDecryptString(x.User.LastName),

                                     // Approver's decrypted names
                                     FirstNameForApprovalUser = x.ApprovedByNavigation == null ? null : EnterpriseServerContext.CYNEDEXDecryptString(x.ApprovedByNavigation.FirstName),
                                     LastNameForApprovalUser = x.ApprovedByNavigation == null ? null : EnterpriseServerContext.CYNEDEXDecryptString(x.ApprovedByNavigation.LastName)
                                 }).AsQueryable();

                             // Apply filters
                             if (userId.HasValue)
                             {
                                 query = query.Where(x => x.Request.UserId == userId.Value);
                             }

                             if (!string.IsNullOrEmpty(queryOptions.FilterValue) && !string.IsNullOrEmpty(queryOptions.FilterColumn))
                             {
                                 switch (queryOptions.FilterColumn.ToLower())
                                 {
                                     case "username":
                                         query = query.Where(x => (x.FirstNameForRequestUser + " " + x.LastNameForRequestUser).Contains(queryOptions.FilterValue));
                                         break;
                                     case "reason":
                                         query = query.Where(x => x.Request.Reason.Contains(queryOptions.FilterValue));
                                         break;
                                     case "status":
                                         if (Enum.TryParse<Base.CheckIn.PtoRequestStatus>(queryOptions.FilterValue, true, out var statusEnum))
                                         {
                                             query = query.Where(x => x.Request.Status == (int)statusEnum);
                                         }
                                         break;
                                     case "userid":
                                         if (int.TryParse(queryOptions.FilterValue, out var filterUserId))
                                         {
                                             query = query.Where(x => x.Request.UserId == filterUserId);
                                         }
                                         break;
                                 }
                             }

                             // Apply sorting
                             var orderActions = new Dictionary<string, Func<IQueryable<PtoRequestView>, IQueryable<PtoRequestView>>>
                             {
                                 ["username"] = q => q.OrderBy(x => x.FirstNameForRequestUser).ThenBy(x => x.LastNameForRequestUser),
                                 ["datefrom"] = q => q.OrderBy(x => x.Request.DateFrom),
                                 ["dateto"] = q => q.OrderBy(x => x.Request.DateTo),
                                 ["createddate"] = q => q.OrderBy(x => x.Request.CreatedDate),
                                 ["status"] = q => q.OrderBy(x => x.Request.Status)
                             };

                             var orderActionsDesc = new Dictionary<string, Func<IQueryable<PtoRequestView>, IQueryable<PtoRequestView>>>
                             {
                                 ["username"] = q => q.OrderByDescending(x => x.FirstNameForRequestUser).ThenByDescending(x => x.LastNameForRequestUser),
                                 ["datefrom"] = q => q.OrderByDescending(x => x.Request.DateFrom),
                                 ["dateto"] = q => q.OrderByDescending(x => x.Request.DateTo),
                                 ["createddate"] = q => q.OrderByDescending(x => x.Request.CreatedDate),
                                 ["status"] = q => q.OrderByDescending(x => x.Request.Status)
                             };

                             if (!string.IsNullOrEmpty(queryOptions.OrderBy))
                             {
                                 var orderByParts = queryOptions.OrderBy.Split(' ');
                                 var orderColumn = orderByParts[0].ToLower();
                                 var isDescending = orderByParts.Length > 1 && orderByParts[1].ToUpper() == "DESC";

                                 if (isDescending && orderActionsDesc.TryGetValue(orderColumn, out var orderActionDesc))
                                 {
                                     query = orderActionDesc(query);
                                 }
                                 else if (!isDescending && orderActions.TryGetValue(orderColumn, out var orderAction))
                                 {
                                     query = orderAction(query);
                                 }
                                 else
                                 {
                                     query = query.OrderByDescending(x => x.Request.CreatedDate);
                                 }
                             }
                             else
                             {
                                 query = query.OrderByDescending(x => x.Request.CreatedDate);
                             }

                             // Get total count before pagination
                             var totalRecords = query.Count();

                             // Apply pagination
                             if (queryOptions.PageSize != int.MaxValue)
                             {
                                 query = query.Skip(queryOptions.StartRow).Take(queryOptions.PageSize);
                             }

                             return (Data: query.ToList(), Total: totalRecords);
                         });

                        // Put the decrypted names onto the loaded users
                        foreach (var item in data.Data)
                        {
                            if (item.Request.User != null)
                            {
                                item.Request.User.FirstName = item.FirstNameForRequestUser;
                                item.Request.User.LastName = item.LastNameForRequestUser;
                            }

                            if (item.Request.ApprovedByNavigation != null)
                            {
                                item.Request.ApprovedByNavigation.FirstName = item.FirstNameForApprovalUser;
                                item.Request.ApprovedByNavigation.LastName = item.LastNameForApprovalUser;
                            }
                        }

                        var ptoRequests = data.Data
                            .Select(x => x.Request)
                            .ToArray<PtoRequestsEntity, PtoRequest>(EsMapper.ToPtoRequest);

                        FillDeletedApprovers(context, ptoRequests);

                        return new PagedData<PtoRequest>
                        {
                            Data = ptoRequests,
                            Total = data.Total
                        };
                    }
                    finally
                    {
                        await context.DisposeAsync();
                    }
                }
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
                throw;
            }
        }

        public async Task<ResultObject> ApprovePtoRequestsAsync(int[] ids)
        {
            var runningBackgroundTask = _taskManager.StartTask("PTO_REQUESTS", "ApprovePtoRequestsAsync");

            try
            {
                var context = _contextFactory.Create();

                List<PtoRequestsEntity> requests;

                try
                {
                    requests = await context.PtoRequests
                        .Include(x => x.User)
                        .Where(x => ids.Contains(x.Id))
                        .ToListAsync();

                    if (requests.Count == 0)
                    {
                        return new ResultObject
                        {
                            IsSuccess = false,
                            ErrorCodes = { ResultObjectErrorCodes.ObjectNotExists }
                        };
                    }

                    // Create CW Schedule Entries for approved requests
                    foreach (var request in requests)
                    {
                        try
                        {
                            // Get user's email
                            var exchangeId = _userController.GetLinkedOrgUserByPeerId(request.UserId)?.UserPrincipalName;
                            var account = new ExchangeAccount { UserPrincipalName = exchangeId };


                            var systemMember = _connectWiseController.GetSystemMemberByEmail(account.UserPrincipalName);
                            if (systemMember == null || string.IsNullOrEmpty(systemMember.Identifier))
                            {
                                _taskManager.WriteWarning($"Could not find CW member for email: {account.UserPrincipalName}");
                                continue;
                            }

                            _taskManager.Write($"PTO request ID: {request.Id}");
                            _taskManager.Write($"user email: {account.UserPrincipalName}");
                            _taskManager.Write($"CW Member ID: {systemMember.Identifier}");
                            _taskManager.Write($"Request date range: {request.DateFrom:d} - {request.DateTo:d}");
                            _taskManager.Write($"Request reason: '{request.Reason}'");

                            DateTime currentDate = request.DateFrom.Date;
                            var isFirstDay = true;

                            List<int> scheduleEntryIds = [];

                            while (currentDate <= request.DateTo.Date)
                            {
                                try
                                {
                                    // Calculate work hours for this day
                                    (TimeSpan startTime, TimeSpan endTime) = await GetCwMemberWorkingHoursAsync(
                                        account.UserPrincipalName,
                                        systemMember.Identifier,
                                        currentDate,
                                        isFirstDay
                                    );
                                    var timeZone = TimeZoneInfo.Local;

                                    var start = new DateTimeOffset(currentDate, TimeZoneInfo.Local.GetUtcOffset(currentDate)).Add(startTime);
                                    var end = start.Add(endTime);

                                    _taskManager.WriteParameter("CreateCwScheduleEntry start", start.ToString("yyyy-MM-dd HH:mm:ss zzz"));
                                    _taskManager.WriteParameter("CreateCwScheduleEntry end", end.ToString("yyyy-MM-dd HH:mm:ss zzz"));
                                    _taskManager.WriteParameter("CreateCwScheduleEntry user", $"{systemMember.Identifier} {systemMember.FirstName}");

                                    var entry = await _connectWiseController.CreateCwScheduleEntry(
                                        systemMember.Identifier,
                                        registerOn: start,
                                        seconds: (int)(end - start).TotalSeconds,
                                        note: request.Reason
                                    );

                                    if (entry == null || entry.Id == 0)
                                    {
                                        throw new Exception(
                                            $"Failed to create CW Schedule Entry for {currentDate:d}"
                                        );
                                    }

                                    scheduleEntryIds.Add(entry.Id);
                                }
                                catch (Exception ex)
                                {
                                    _taskManager.WriteWarning($"Failed to create CW Schedule Entry for {currentDate:d}: {ex.Message}");
                                }

                                currentDate = currentDate.AddDays(1);
                                isFirstDay = false;
                            }

                            if (scheduleEntryIds.Count > 0)
                            {
                                var scheduleEntryIdsString = string.Join(",", scheduleEntryIds);
                                var request_ = requests.Single(x => x.Id == request.Id);
                                request_.ConnectWiseTimeEntryIds = scheduleEntryIdsString;
                                await context.SaveChangesAsync();
                            }
                        }
                        catch (Exception ex)
                        {
                            _taskManager.WriteError($"Exception: {ex}");
                        }
                    }
                }
                finally
                {
                    await context.DisposeAsync();
                }

                // Update all requests to approved status
                context = _contextFactory.Create();

                try
                {
                    var updatedRequest = await context.PtoRequests
                        .Where(x => ids.Contains(x.Id))
                        .ToListAsync();

                    foreach (var request in updatedRequest)
                    {
                        request.Status = (int)PtoRequestStatus.Approved;
                        request.ApprovedBy = securityContext.User.UserId;
                        request.UpdatedDate = DateTime.UtcNow;
                    }
                    await context.SaveChangesAsync();

                    runningBackgroundTask.WriteToLogFile(Base.TaskManager.Constants.Categories.TECH_INFO, "Approve PTO Requests", "Updated " + updatedRequest.Count);

                    // Send notifications to requesters
                    try
                    {
                        var authorizerId = securityContext.User.UserId;
                        _backgroundController.StartAsync<IPtoService>(service => service.SendPtoRequestApprovedDeclinedNotificationAsync(ids, true, authorizerId));
                    }
                    catch (Exception ex)
                    {
                        runningBackgroundTask.WriteToLogFile(Base.TaskManager.Constants.Categories.TECH_INFO, "Approve PTO Requests", "Failed to send notifications: " + ex.Message);
                    }

                    return new ResultObject { IsSuccess = true };
                }
                catch (Exception ex)
                {
                    runningBackgroundTask.WriteToLogFile(Base.TaskManager.Constants.Categories.TECH_INFO, "Approve PTO Requests", "Failed to update PTO Requests table, got exception: " + ex.Message);
                    return new ResultObject
                    {
                        IsSuccess = false,
                        ErrorCodes = { ResultObjectErrorCodes.ExternalSystemException },
                        ExceptionMessage = ex.Message
                    };
                }
                finally
                {
                    await context.DisposeAsync();
                }
            }
            finally
            {
                runningBackgroundTask.Dispose();
            }
        }

        public async Task<bool> DeclinePtoRequestsAsync(int[] ids)
        {
            var runningBackgroundTask = _taskManager.StartTask("PTO_REQUESTS", "DeclinePtoRequestsAsync");

            try
            {
                var context = _contextFactory.Create();

                try
                {
                    var requests = await context.PtoRequests
                        .Where(x => ids.Contains(x.Id))
                        .ToListAsync();

                    if (requests.Count == 0)
                        return false;

                    foreach (var request in requests)
                    {
                        request.Status = (int)PtoRequestStatus.Rejected;
                        request.ApprovedBy = securityContext.User.UserId; // Store who declined (updated regardless of original status)
                        request.UpdatedDate = DateTime.UtcNow;
                    }
                    await context.SaveChangesAsync();


                    // Send email notifications to requesters
                    try
                    {
                        var authorizerId = securityContext.User.UserId;
                        _backgroundController.StartAsync<IPtoService>(service => service.SendPtoRequestApprovedDeclinedNotificationAsync(ids, false, authorizerId));
                    }
                    catch (Exception ex)
                    {
                        runningBackgroundTask.WriteToLogFile(Base.TaskManager.Constants.Categories.TECH_INFO, "Decline PTO Requests", "Failed to send decline notifications: " + ex.Message);
                    }

                    return true;
                }
                finally
                {
                    await context.DisposeAsync();
                }
            }
            finally
            {
                runningBackgroundTask.Dispose();
            }
        }

        public async Task<bool> CancelPtoRequestsAsync(int[] ids, int? userId, string reason)
        {
            try
            {
                using (_taskManager.StartTask("PTO_REQUESTS", "CancelPtoRequestsAsync"))
                {
                    // Get requests data before deleting (decrypted)
                    var context = _contextFactory.Create();

                    try
                    {
                        var requestsWithNames = context.OpenCryptoKey(() =>
                        {
                            return context.PtoRequests
                                .Include(x => x.User)
                                .Where(x => ids.Contains(x.Id) && (!userId.HasValue || x.UserId == userId.Value))
                                .Select(x => new
                                {
                                    Request = x,
                                    UserFirstName = x.User == null ? null : EnterpriseServerContext.CYNEDEXDecryptString(x.User.FirstName),
                                    UserLastName = x.User == null ? null : EnterpriseServerContext.CYNEDEXDecryptString(x.User.LastName)
                                })
                                .ToList();
                        });

                        var approvedPtoDataList = new List<ApprovedPtoDeletedNotificationData>();

                        // Log and store approved requests data before deleting
                        foreach (var item in requestsWithNames)
                        {
                            var req = item.Request;
                            var statusText = ((PtoRequestStatus)req.Status).ToString();

                            _taskManager.WriteParameter("PTO Request ID", req.Id.ToString());
                            _taskManager.WriteParameter("User ID", req.UserId.ToString());
                            _taskManager.WriteParameter("Date From", req.DateFrom.ToString("yyyy-MM-dd"));
                            _taskManager.WriteParameter("Date To", req.DateTo.ToString("yyyy-MM-dd"));
                            _taskManager.WriteParameter("Original Status", statusText);
                            _taskManager.WriteParameter("Cancellation Reason", reason);
                            _taskManager.WriteParameter("Deleted By", securityContext.User.UserId.ToString());
                            _taskManager.WriteParameter("Deleted At", DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss UTC"));

                            // Store approved requests for notification and cleanup
                            if (req.Status == (int)PtoRequestStatus.Approved)
                            {
                                approvedPtoDataList.Add(new ApprovedPtoDeletedNotificationData
                                {
                                    UserId = req.UserId,
                                    DisplayName = (item.UserFirstName + " " + item.UserLastName).Trim(),
                                    DateFrom = req.DateFrom,
                                    DateTo = req.DateTo,
                                    CancellationReason = reason,
                                    DeletedByUserId = securityContext.User.UserId,
                                    DeletedDateTime = DateTime.UtcNow
                                });

                                // Delete CW Schedule Entries
                                await DeleteConnectWiseScheduleEntriesAsync(req);

                                // Delete CW Personal Time Entries
                                await DeleteConnectWisePersonalTimeEntriesAsync(req);
                            }

                            context.PtoRequests.Remove(req);
                        }

                        await context.SaveChangesAsync();

                        // Send approved PTO deleted notifications in background
                        if (approvedPtoDataList.Count > 0)
                        {
                            _backgroundController.Start<IPtoService>(service => service.SendApprovedPtoDeletedNotification(approvedPtoDataList.ToArray()));
                        }

                        return true;
                    }
                    finally
                    {
                        await context.DisposeAsync();
                    }
                }
            }
            catch (Exception e)
            {
                _taskManager.WriteError(e);
                return false;
            }
        }

        public async Task<bool> HasPtoDateConflictAsync(int userId, DateTime dateFrom, DateTime dateTo,
            int? excludeRequestId = null)
        {
            try
            {
                using (_taskManager.StartTask("PTO_REQUESTS", "HasPtoDateConflictAsync"))
                {
                    var context = _contextFactory.Create();

                    try
                    {
                        return await HasPtoDateConflictInternalAsync(context, userId, dateFrom, dateTo, excludeRequestId);
                    }
                    finally
                    {
                        await context.DisposeAsync();
                    }
                }
            }
            catch (Exception e)
            {
                _taskManager.WriteError(e);
                return false;
            }
        }

        public async Task CreatePtoRequestAsync(PtoRequest request)
        {
            try
            {
                using (_taskManager.StartTask("PTO_REQUESTS", "CreatePtoRequestAsync"))
                {
                    var context = _contextFactory.Create();

                    try
                    {
                        // Check for overlapping PTO requests before creating
                        var hasConflict = await HasPtoDateConflictInternalAsync(context, request.UserId, request.DateFrom, request.DateTo);

                        if (hasConflict)
                        {
                            throw new InvalidOperationException("You already have a PTO request for this time period. Please select different dates.");
                        }

                        // Check if user has authorizers assigned
                        var policySettings = _userController.GetUserSettings(1, UserSettings.CHECK_IN_POLICY);
                        var authorizerIds = policySettings?[UserSettings.CHECK_IN_POLICY_PTO_AUTHORIZERS]?
                            .Split(",", StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries) ?? [];

                        request.CreatedDate = DateTime.UtcNow;
                        request.UpdatedDate = DateTime.UtcNow;
                        request.Status = PtoRequestStatus.Pending;

                        var entity = request.ToPtoRequestsEntity();
                        context.PtoRequests.Add(entity);
                        await context.SaveChangesAsync();

                        // Notify the authorizers about the pending request
                        if (request.Status == PtoRequestStatus.Pending)
                        {
                            _backgroundController.StartAsync<IPtoService>(service => service.SendPtoApprovalNotificationAsync(new int[] { entity.Id }));
                        }
                    }
                    finally
                    {
                        await context.DisposeAsync();
                    }
                }
            }
            catch (Exception e)
            {
                _taskManager.WriteError(e);
                throw;
            }
        }

        public async Task SendPtoApprovalNotificationAsync(int[] ids)
        {
            try
            {
                using (_taskManager.StartTask("PTO_REQUESTS", "SendPtoApprovalNotificationAsync"))
                {
                    var context = _contextFactory.Create();

                    try
                    {
                        // Get settings
                        var settings = _userController.GetUserSettings(1, UserSettings.CHECK_IN_POLICY);
                        var senderUsersStr = settings?[UserSettings.CHECK_IN_POLICY_PTO_AUTHORIZERS];

                        if (string.IsNullOrEmpty(senderUsersStr))
                            return;

                        var senderUsersArray = senderUsersStr
                            .Split(",", StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);

                        if (senderUsersArray.Length == 0)
                            return;

                        var template = _userController.GetMailTemplate(1, "PtoRequestApprovalNotification");
                        if (template == null)
                            return;

                        // Get PTO request with user data
                        var requests = context.OpenCryptoKey(() =>
                        {
                            var query = from request in context.PtoRequests.Include(x => x.User)
                                        join user in context.Users on request.UserId equals user.UserID
                                        where ids.Contains(request.Id)
                                        select new
                                        {
                                            Request = request,
                                            UserEmail = EnterpriseServerContext.CYNEDEXDecryptString(user.Email)
                                        };

                            return query.ToList();
                        });

                        if (requests.Count == 0)
                            return;

                        var portalUrl = _checkInApprovalService.GetPortalUrl();

                        foreach (var item in requests)
                        {
                            // Send to each authorizer
                            foreach (var recipientIdStr in senderUsersArray)
                            {
                                if (int.TryParse(recipientIdStr, out int recipientId))
                                {
                                    var recipientUser = _userController.GetUser(recipientId);
                                    if (recipientUser != null)
                                    {
                                        var notificationData = new PtoRequestUserInfo
                                        {
                                            FirstName = recipientUser.FirstName,
                                            Username = item.Request.User.Username,
                                            Email = item.UserEmail,
                                            RequestDateTime = item.Request.CreatedDate.ConvertToLocal().ToString("M/d/yyyy h:mm:ss tt"),
                                            StartDate = item.Request.DateFrom.ToString("M/d/yyyy"),
                                            EndDate = item.Request.DateTo.ToString("M/d/yyyy"),
                                            Reason = item.Request.Reason,
                                            LinkToApprove = $"{portalUrl}/checkin/current?id={item.Request.Id}&type=pto"
                                        };

                                        var templateValues = notificationData.GetTemplateHashtable(_userController, _organizationController);

                                        var globalMailCssSettings = _userController.GetUserGlobalMailCSSSettings(securityContext.User.UserId);
                                        var (globalFooterHtml, globalFooterText) = _userController.GetUserGlobalMailFooterSettings(securityContext.User.UserId);

                                        // Add global footer to template values
                                        templateValues["GlobalFooter"] = globalFooterHtml;

                                        var subject = _packageController.EvaluateTemplate(template.Subject, templateValues);
                                        var body = _packageController.EvaluateTemplate(template.HtmlBody, templateValues);

                                        _mailHelper.SendMessage(template.From, recipientUser.Email, template.CC, subject, body,
                                            globalMailCssSettings, template.Priority, true, null, null,
                                            globalFooterHtml, globalFooterText);
                                    }
                                }
                            }
                        }
                    }
                    finally
                    {
                        await context.DisposeAsync();
                    }
                }
            }
            catch (Exception e)
            {
                _taskManager.WriteError(e);
                throw;
            }
        }

        public async Task SendPtoRequestApprovedDeclinedNotificationAsync(int[] ids, bool isApproved, int authorizerId)
        {
            try
            {
                using (_taskManager.StartTask("PTO_REQUESTS", "SendPtoRequestApprovedDeclinedNotificationAsync"))
                {
                    var context = _contextFactory.Create();

                    try
                    {
                        // Get settings
                        var settings = _userController.GetUserSettings(1, UserSettings.CHECK_IN_POLICY);
                        var senderUsersStr = settings?[UserSettings.CHECK_IN_POLICY_PTO_AUTHORIZERS];
                        var senderUsersArray = senderUsersStr?
                            .Split(",", StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries) ?? [];

                        // Get templates
                        var requestUserTemplate = _userController.GetMailTemplate(1, "PtoRequestApprovalNotificationForUser");
                        var authorizerTemplate = _userController.GetMailTemplate(1, "PtoRequestApprovalNotificationForAuthorizers");

                        if (requestUserTemplate == null && authorizerTemplate == null)
                            return;

                        // Get PTO request with the request user's data
                        var requests = context.OpenCryptoKey(() =>
                        {
                            var query = from request in context.PtoRequests.Include(x => x.User)
                                        join user in context.Users on request.UserId equals user.UserID
                                        where ids.Contains(request.Id)
                                        select new
                                        {
                                            Request = request,
                                            UserEmail = EnterpriseServerContext.CYNEDEXDecryptString(user.Email),
                                            UserFirstName = EnterpriseServerContext.CYNEDEXDecryptString(user.FirstName)
                                        };

                            return query.ToList();
                        });

                        if (requests.Count == 0)
                            return;

                        var authorizer = _userController.GetUser(authorizerId);
                        var authorizerFullName = authorizer != null ? $"{authorizer.FirstName} {authorizer.LastName}" : "Administrator";

                        foreach (var item in requests)
                        {
                            // Send notification to requester (user who submitted the PTO request)
                            if (requestUserTemplate != null && !string.IsNullOrEmpty(item.UserEmail))
                            {
                                var notificationData = new PtoRequestUserInfo
                                {
                                    FirstName = item.UserFirstName,
                                    Username = item.Request.User.Username,
                                    Email = item.UserEmail,
                                    RequestDateTime = item.Request.CreatedDate.ConvertToLocal().ToString("M/d/yyyy h:mm:ss tt"),
                                    StartDate = item.Request.DateFrom.ToString("M/d/yyyy"),
                                    EndDate = item.Request.DateTo.ToString("M/d/yyyy"),
                                    Reason = item.Request.Reason,
                                    IsApproved = isApproved,
                                    AuthorizerFullName = authorizerFullName
                                };

                                var templateValues = notificationData.GetTemplateHashtable(_userController, _organizationController);
                                templateValues["AuthorizerName"] = authorizerFullName;
                                templateValues["Status"] = isApproved ? "Approved" : "Declined";

                                var globalMailCssSettings = _userController.GetUserGlobalMailCSSSettings(securityContext.User.UserId);
                                var (globalFooterHtml, globalFooterText) = _userController.GetUserGlobalMailFooterSettings(securityContext.User.UserId);

                                // Add global footer to template values
                                templateValues["GlobalFooter"] = globalFooterHtml;

                                var subject = _packageController.EvaluateTemplate(requestUserTemplate.Subject, templateValues);
                                var body = _packageController.EvaluateTemplate(requestUserTemplate.HtmlBody, templateValues);

                                _mailHelper.SendMessage(requestUserTemplate.From, item.UserEmail, requestUserTemplate.CC, subject, body,
                                    globalMailCssSettings, requestUserTemplate.Priority, true, null, null,
                                    globalFooterHtml, globalFooterText);
                            }

                            // Send notification to the other authorizers
                            if (authorizerTemplate != null && senderUsersArray.Length > 0)
                            {
                                foreach (var recipientIdStr in senderUsersArray)
                                {
                                    if (int.TryParse(recipientIdStr, out int recipientId) && recipientId != authorizerId)
                                    {
                                        var recipientUser = _userController.GetUser(recipientId);
                                        if (recipientUser != null)
                                        {
                                            var notificationData = new PtoRequestUserInfo
                                            {
                                                FirstName = recipientUser.FirstName,
                                                Username = item.Request.User.Username,
                                                Email = item.UserEmail,
                                                RequestDateTime = item.Request.CreatedDate.ConvertToLocal().ToString("M/d/yyyy h:mm:ss tt"),
                                                StartDate = item.Request.DateFrom.ToString("M/d/yyyy"),
                                                EndDate = item.Request.DateTo.ToString("M/d/yyyy"),
                                                Reason = item.Request.Reason,
                                                IsApproved = isApproved,
                                                AuthorizerFullName = authorizerFullName
                                            };

                                            var templateValues = notificationData.GetTemplateHashtable(_userController, _organizationController);
                                            templateValues["AuthorizerName"] = authorizerFullName;
                                            templateValues["Status"] = isApproved ? "Approved" : "Declined";
                                            templateValues["RequestUser"] = $"{item.UserFirstName} ({item.Request.User.Username})";

                                            var globalMailCssSettings = _userController.GetUserGlobalMailCSSSettings(securityContext.User.UserId);
                                            var (globalFooterHtml, globalFooterText) = _userController.GetUserGlobalMailFooterSettings(securityContext.User.UserId);

                                            // Add global footer to template values
                                            templateValues["GlobalFooter"] = globalFooterHtml;

                                            var subject = _packageController.EvaluateTemplate(authorizerTemplate.Subject, templateValues);
                                            var body = _packageController.EvaluateTemplate(authorizerTemplate.HtmlBody, templateValues);

                                            _mailHelper.SendMessage(authorizerTemplate.From, recipientUser.Email, authorizerTemplate.CC, subject, body,
                                                globalMailCssSettings, authorizerTemplate.Priority, true, null, null,
                                                globalFooterHtml, globalFooterText);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    finally
                    {
                        await context.DisposeAsync();
                    }
                }
            }
            catch (Exception e)
            {
                _taskManager.WriteError(e);
                throw;
            }
        }

        private static async Task<bool> HasPtoDateConflictInternalAsync(
            EnterpriseServerContext context,
            int userId,
            DateTime dateFrom,
            DateTime dateTo,
            int? excludeRequestId = null)
        {
            // Get existing requests for the user
            var query = context.PtoRequests
                .Where(x => x.UserId == userId && (x.Status == (int)PtoRequestStatus.Pending || x.Status == (int)PtoRequestStatus.Approved));

            if (excludeRequestId.HasValue)
            {
                query = query.Where(x => x.Id != excludeRequestId.Value);
            }

            // Check for overlaps: new range overlaps if (newStart <= existingEnd) && (newEnd >= existingStart)
            var hasOverlap = await query.AnyAsync(x =>
                dateFrom <= x.DateTo && dateTo >= x.DateFrom
            );

            return hasOverlap;
        }

        public void SendApprovedPtoDeletedNotification(ApprovedPtoDeletedNotificationData[] deletedPtoData)
        {
            try
            {
                using (_taskManager.StartTask("PTO_REQUESTS", "SendApprovedPtoDeletedNotification"))
                {
                    var settings = _userController.GetUserSettings(1, UserSettings.CHECK_IN_POLICY);
                    var authorizerIds = settings?[UserSettings.CHECK_IN_POLICY_PTO_AUTHORIZERS]?
                        .Split(",", StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries) ?? [];

                    if (authorizerIds.Length == 0)
                    {
                        _taskManager.Write("No PTO authorizers configured. Skipping notification.");
                        return;
                    }

                    var template = _userController.GetMailTemplate(1, "ApprovedPtoDeletedNotification");
                    if (template == null)
                    {
                        _taskManager.Write("Mail template not found. Skipping notification.");
                        return;
                    }

                    foreach (var ptoData in deletedPtoData)
                    {
                        // Get deleting admin's display name
                        var deletingAdminUser = _userController.GetUser(ptoData.DeletedByUserId);
                        var deletingAdminDisplayName = deletingAdminUser != null
                            ? $"{deletingAdminUser.FirstName} {deletingAdminUser.LastName}".Trim()
                            : "Unknown";

                        foreach (var authorizerIdStr in authorizerIds)
                        {
                            if (int.TryParse(authorizerIdStr, out int authorizerId))
                            {
                                var authorizer = _userController.GetUser(authorizerId);
                                if (authorizer != null && !string.IsNullOrEmpty(authorizer.Email))
                                {
                                    var notificationInfo = new ApprovedPtoDeletedNotificationInfo
                                    {
                                        FirstName = authorizer.FirstName,
                                        DisplayName = ptoData.DisplayName,
                                        DateFrom = ptoData.DateFrom.ToString("M/d/yyyy"),
                                        DateTo = ptoData.DateTo.ToString("M/d/yyyy"),
                                        CancellationReason = ptoData.CancellationReason,
                                        DeletedByDisplayName = deletingAdminDisplayName,
                                        DeletedDateTime = ptoData.DeletedDateTime.ConvertToLocal().ToString("M/d/yyyy h:mm:ss tt")
                                    };

                                    var templateValues = notificationInfo.GetTemplateHashtable(_userController, _organizationController);

                                    var globalMailCssSettings = _userController.GetUserGlobalMailCSSSettings(securityContext.User.UserId);
                                    var (globalFooterHtml, globalFooterText) = _userController.GetUserGlobalMailFooterSettings(securityContext.User.UserId);

                                    // Add global footer to template values
                                    templateValues["GlobalFooter"] = globalFooterHtml;

                                    var subject = _packageController.EvaluateTemplate(template.Subject, templateValues);
                                    var body = _packageController.EvaluateTemplate(template.HtmlBody, templateValues);

                                    _mailHelper.SendMessage(template.From, authorizer.Email, template.CC, subject, body,
                                        globalMailCssSettings, template.Priority, true, null, null,
                                        globalFooterHtml, globalFooterText);

                                    _taskManager.Write($"Sent approved PTO deleted notification to {authorizer.Email} for PTO {ptoData.DisplayName} ({ptoData.DateFrom:M/d/yyyy} - {ptoData.DateTo:M/d/yyyy})");
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                _taskManager.WriteError(e);
                throw;
            }
        }

        private async Task DeleteConnectWiseScheduleEntriesAsync(PtoRequestsEntity request)
        {
            List<int> scheduleEntryIds = [];

            // Parse ConnectWiseTimeEntryIds (multiple schedule entries)
            if (!string.IsNullOrWhiteSpace(request.ConnectWiseTimeEntryIds))
            {
                foreach (var idStr in request.ConnectWiseTimeEntryIds.Split(',', StringSplitOptions.RemoveEmptyEntries))
                {
                    if (int.TryParse(idStr.Trim(), out int id))
                        scheduleEntryIds.Add(id);
                }
            }
            else if (request.ConnectWiseScheduleEntryId.HasValue)
            {
                scheduleEntryIds.Add(request.ConnectWiseScheduleEntryId.Value);
            }

            if (scheduleEntryIds.Count == 0)
            {
                _taskManager.Write("No CW Schedule Entries to delete for this PTO request");
                return;
            }

            _taskManager.Write($"Deleting {scheduleEntryIds.Count} CW Schedule Entries: {string.Join(", ", scheduleEntryIds)}");

            foreach (var scheduleId in scheduleEntryIds)
            {
                try
                {
                    await _connectWiseController.DeleteSchedule(scheduleId);
                    _taskManager.Write($"CW Schedule Entry {scheduleId} deleted successfully");
                }
                catch (Exception ex)
                {
                    _taskManager.WriteWarning($"Failed to delete CW Schedule Entry {scheduleId}: {ex.Message}");
                }
            }
        }

        private async Task DeleteConnectWisePersonalTimeEntriesAsync(PtoRequestsEntity request)
        {
            if (string.IsNullOrWhiteSpace(request.ConnectWisePersonalTimeEntryIds))
                return;

            List<int> timeEntryIds = [];

            foreach (var idStr in request.ConnectWisePersonalTimeEntryIds.Split(',', StringSplitOptions.RemoveEmptyEntries))
            {
                if (int.TryParse(idStr.Trim(), out int id))
                    timeEntryIds.Add(id);
            }

            if (timeEntryIds.Count == 0)
                return;

            _taskManager.Write($"Deleting {timeEntryIds.Count} CW Personal Time entries: {string.Join(", ", timeEntryIds)}");

            foreach (var timeEntryId in timeEntryIds)
            {
                try
                {
                    await _connectWiseController.DeleteTimeEntry(timeEntryId);
                    _taskManager.Write($"CW Personal Time entry {timeEntryId} deleted successfully");
                }
                catch (Exception ex)
                {
                    _taskManager.WriteWarning($"Failed to delete CW Personal Time entry {timeEntryId}: {ex.Message}");
                }
            }
        }
    }
}

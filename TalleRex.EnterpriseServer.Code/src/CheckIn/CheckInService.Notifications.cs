/*
 * Builds and sends email notifications for check-in, check-out and lunch events, pushes ticket
 * statuses to "In Progress" through the ConnectWise client, and renders a short status line for a
 * user's latest time entry. Each notification resolves the account, loads the mail template and
 * the previous action, turns the request's IP address into a geolocation, fills a letter model and
 * hands the letter's template hashtable to the shared sender along with the location for the map
 * attachment. Check-in failures are logged and rethrown. Check-out, lunch and ticket-update
 * failures are logged and swallowed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.CheckIn;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.EnterpriseServer.Code.System;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Servers;

namespace TalleRex.EnterpriseServer.Code.CheckIn
{
    public partial class CheckInService : ICheckInService
    {
        public async Task SendCheckInNotificationMessageAsync(int? accountId, AddCheckIn checkIn)
        {
            // The task scope is disposed when the method returns, so every Write and WriteError
            // below is recorded under this task.
            using var _ = _taskManager.StartTask("CHECK_IN", "SendCheckInNotificationMessage", _securityContext.User.Identity?.Name);
            // Resolved before the try block, so a failure here propagates without the "Error
            // sending notification" log entry.
            var accountIdSecurely = await _checkInSecurity.GetAccountIdSecurely(accountId);
            _taskManager.Write($"User id: {accountIdSecurely}");
            try
            {
                // Only the first customer is used for the letter; with an empty list this yields
                // the element type's default value, which then fails the lookup below.
                var customerId = checkIn.Customers.FirstOrDefault();
                _taskManager.Write($"Customer id: {customerId}");
                
                var customer = _userController.GetUserInternally(customerId) 
                               ?? throw new InvalidOperationException("Customer not found.");

                // The template is looked up with the fixed first argument 1 and the key
                // "UserCheckedIn"; a missing template aborts the send through the catch below.
                var mailTemplate = _userController.GetMailTemplate(1, "UserCheckedIn") 
                                   ?? throw new InvalidOperationException("Mail template for user check-in not found.");
                                   
                var (lastActionDate, lastActionComment) = await GetLastActionDetailsAsync(accountIdSecurely, checkIn.StartDate);
                // With no earlier action the gap is zero, so SinceTime renders "00:00:00" and
                // LastTime falls back to the check-in time itself.
                var timeSinceLast = lastActionDate.HasValue ? checkIn.StartDate.Subtract(lastActionDate.Value) : TimeSpan.Zero;

                // The same geolocation object supplies the location text, the map image on the
                // letter and the attachment passed to the sender.
                var geoLocation = _serverController.GetIPGelocationDataForMailTemplate(checkIn.IpAddress);

                // SinceTime casts TotalHours to int so gaps over a day keep counting hours, for
                // example 26 h 5 min 3 s renders as "26:05:03". Reason carries the customer's
                // company name rather than a free-text reason.
                var letter = new UserCheckedInLetter
                {
                    User = GetAccountInfo(accountIdSecurely),
                    CheckIn = new CheckedInModel
                    {
                        Time = checkIn.StartDate,
                        Type = checkIn.Site.ToString(),
                        Reason = customer.CompanyName,
                        Comment = checkIn.Comment,
                        SinceTime = $"{(int)timeSinceLast.TotalHours:D2}:{timeSinceLast.Minutes:D2}:{timeSinceLast.Seconds:D2}",
                        LastTime = lastActionDate ?? checkIn.StartDate,
                        LastReason = lastActionComment,
                        Location = FormatLocationString(geoLocation)
                    },
                    MapImage = geoLocation?.MapImage
                };
                   
                // ByUser is filled only when someone else recorded the check-in; otherwise the
                // template receives no editor name.
                if (checkIn.EditorId.HasValue)
                {
                    var editor = _userController.GetUser(checkIn.EditorId.Value);
                    letter.CheckIn.ByUser = editor.GetFullName();
                }

                var hashTable = letter.GetTemplateHashtable(_userController, _organizationController);
                
                SendMessageWithCCAndMapAttachment(hashTable, mailTemplate.Subject, mailTemplate.HtmlBody, mailTemplate.From,
                    mailTemplate.CC, mailTemplate.Priority, geoLocation);
            }
            catch (Exception ex)
            {
                // Logs the user id and the check-in, then rethrows so the caller still sees the
                // failure.
                _taskManager.WriteError(ex, "Error sending notification", $"UserId: {accountIdSecurely}, CheckIn: {checkIn}");
                throw;
            }
        }
        
        /// <summary>
        /// Adapts a stored time entry point to the request shape and reuses the main overload, so
        /// both paths produce identical letters.
        /// </summary>
        public async Task SendCheckInNotificationMessageAsync(int? accountId, TimeEntryPoint timeEntryPoint)
        {
            var addCheckInRequest = new AddCheckIn
            {
                StartDate = timeEntryPoint.Date,
                Site = timeEntryPoint.Site,
                Comment = timeEntryPoint.Comment,
                Customers = timeEntryPoint.Customers.Select(c => c.Id).ToList(),
                Tickets = timeEntryPoint.Tickets.Select(t => Convert.ToInt32(t.Id)).ToList(),
                IpAddress = timeEntryPoint.IpAddress,
                EditorId = timeEntryPoint.EditorId
            };

            await SendCheckInNotificationMessageAsync(accountId, addCheckInRequest);
        }

        public async Task SendCheckOutNotificationMessageAsync(int? accountId, int timeEntryPointId)
        {
            // The task is labelled with the explicit account id when one is given, otherwise with
            // the caller's identity name.
            using (_taskManager.StartTask("CHECK_IN", "SendCheckOutNotificationMessage", accountId?.ToString() ?? _securityContext.User.Identity?.Name))
            {
                try
                {
                    var mailTemplate = _userController.GetMailTemplate(1, "UserCheckedOut")
                                       ?? throw new InvalidOperationException("Mail template for user check-out not found.");
                    
                    // Unlike the check-in path, account resolution sits inside the try, so its
                    // failure is logged and swallowed.
                    var accountIdSecurely = await _checkInSecurity.GetAccountIdSecurely(accountId);
                    
                    await using var db = _dbContextFactory.Create();
                    
                    // Eager-loads the parent entry with all its points and their links, so the
                    // sibling points searched for an IP address below are available from this one
                    // query.
                    var checkoutPoint = await db.TimeEntryPoints
                        .Include(p => p.TimeEntry)
                            .ThenInclude(t => t.TimeEntryPoints)
                            .ThenInclude(tp => tp.TimeEntryLinks) 
                        .Include(p => p.Editor) 
                        .FirstOrDefaultAsync(p => p.Id == timeEntryPointId);
                    
                    // An unknown id is logged and the method returns without sending anything or
                    // throwing.
                    if (checkoutPoint == null)
                    {
                        _taskManager.WriteError($"Could not find TimeEntryPoint with ID {timeEntryPointId}.");
                        return; 
                    }
                    
                    var timeEntry = checkoutPoint.TimeEntry;
                    var (lastActionDate, lastActionComment) = await GetLastActionDetailsAsync(accountIdSecurely, checkoutPoint.Date);
                    var timeSinceLast = lastActionDate.HasValue ? checkoutPoint.Date.Subtract(lastActionDate.Value) : TimeSpan.Zero;
                    // Takes the first point of the entry, in collection order, that has an IP
                    // address, so the location shown is usually the check-in's location rather
                    // than the check-out's.
                    var checkInIpAddress = timeEntry.TimeEntryPoints.FirstOrDefault(x => !string.IsNullOrEmpty(x.IpAddress))?.IpAddress;

                    var geoLocation = _serverController.GetIPGelocationDataForMailTemplate(checkInIpAddress);
                        
                    var letter = new UserCheckedOutLetter
                    {
                        User = GetAccountInfo(accountIdSecurely),
                        CheckOut = new CheckedOutModel(), 
                        CheckIn = new CheckedInModel
                        {
                            LastTime = lastActionDate ?? checkoutPoint.Date,
                            LastReason = lastActionComment,
                            Location = FormatLocationString(geoLocation)
                        },
                        MapImage = geoLocation?.MapImage
                    };
               
                    letter.CheckOut.SinceTime = $"{(int)timeSinceLast.TotalHours:D2}:{timeSinceLast.Minutes:D2}:{timeSinceLast.Seconds:D2}";
                    letter.CheckOut.Time = checkoutPoint.Date;
                    
                    // An editor name appears only when both the entry and the check-out point have
                    // an editor; the name shown is the entry's editor.
                    if (timeEntry.EditorId != null)
                    {
                        if (checkoutPoint.EditorId != null)
                        {
                            var editor = _userController.GetUser(timeEntry.EditorId.Value);
                            letter.CheckOut.ByUser = editor.GetFullName();
                        }
                    }
                    
                    var hashTable = letter.GetTemplateHashtable(_userController, _organizationController);

                    SendMessageWithCCAndMapAttachment(hashTable, mailTemplate.Subject, mailTemplate.HtmlBody, mailTemplate.From,
                        mailTemplate.CC, mailTemplate.Priority, geoLocation);
                }
                catch (Exception ex)
                {
                    // Exceptions are logged without rethrowing, so a failed check-out email never
                    // fails the caller.
                    _taskManager.WriteError(ex, "Error sending notification");
                }
            }
        }

        public async Task SendLunchNotificationMessageAsync(int timeEntryPointId)
        {
            using (_taskManager.StartTask("CHECK_IN", "SendLunchNotificationMessage", _securityContext.User.Identity?.Name))
            {
                try
                {
                    // Passing null resolves the account from the current security context rather
                    // than from an explicit id.
                    var accountIdSecurely = await _checkInSecurity.GetAccountIdSecurely(null);
                    
                    await using var db = _dbContextFactory.Create();
                    var lunchPoint = await db.TimeEntryPoints
                        .Include(p => p.TimeEntry)
                        .Include(p => p.Editor)
                        .Include(x => x.TimeEntryLinks)
                        .FirstOrDefaultAsync(p => p.Id == timeEntryPointId);

                    // A missing point is logged and the method returns silently, matching the
                    // check-out path.
                    if (lunchPoint == null)
                    {
                        _taskManager.WriteError($"Could not find TimeEntryPoint with ID {timeEntryPointId} for lunch notification.");
                        return;
                    }
                    
                    var geoLocation = _serverController.GetIPGelocationDataForMailTemplate(lunchPoint.IpAddress);

                    // Lunch reuses the check-in template; Reason is fixed to "Lunch" below so the
                    // same layout reads as a lunch break.
                    var mailTemplate = _userController.GetMailTemplate(1, "UserCheckedIn") 
                                       ?? throw new InvalidOperationException("Mail template for user check-in (used for lunch) not found.");
                    var timeEntry = lunchPoint.TimeEntry;
                    
                    var (lastActionDate, lastActionComment) = await GetLastActionDetailsAsync(accountIdSecurely, lunchPoint.Date);
                    var timeSinceLast = lastActionDate.HasValue ? lunchPoint.Date.Subtract(lastActionDate.Value) : TimeSpan.Zero;

                    // No MapImage is set on this letter, although the geolocation is still passed
                    // to the sender for the attachment.
                    var letter = new UserCheckedInLetter
                {
                        User = GetAccountInfo(accountIdSecurely),
                        CheckIn = new CheckedInModel
                    {
                            Time = lunchPoint.Date,
                            Type = ((TimeEntrySite)lunchPoint.Site).ToString(),
                            Reason = "Lunch",
                            Comment = lunchPoint.Comment,
                            SinceTime = $"{(int)timeSinceLast.TotalHours:D2}:{timeSinceLast.Minutes:D2}:{timeSinceLast.Seconds:D2}",
                            LastTime = lastActionDate ?? lunchPoint.Date,
                            LastReason = lastActionComment,
                            Location = FormatLocationString(geoLocation)
                        }
                    };
                    // The editor name comes from the parent time entry, not from the lunch point.
                    if(timeEntry.EditorId != null)
                {
                        var editor = _userController.GetUser(timeEntry.EditorId.Value);
                        letter.CheckIn.ByUser = editor.GetFullName();
                    }

                    var hashTable = letter.GetTemplateHashtable(_userController, _organizationController);

                    SendMessageWithCCAndMapAttachment(hashTable, mailTemplate.Subject, mailTemplate.HtmlBody,
                        mailTemplate.From,
                        mailTemplate.CC, mailTemplate.Priority, geoLocation);
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex, "Error sending notification");
                }
            }
        }

        /// <summary>
        /// Runs synchronously and returns a completed task, so awaiting it adds no asynchrony.
        /// </summary>
        public Task UpdateTicketStatusToInProgress(AddCheckIn checkIn)
        {
            using (_taskManager.StartTask("CHECK_IN", "UpdateTicketStatusToInProgress", _securityContext.User.Identity?.Name))
            {
                // With no tickets the method logs the count of zero and returns before a
                // ConnectWise client is created.
                if (!checkIn.Tickets.Any())
                {
                    _taskManager.Write($"Check in tickets count - {checkIn.Tickets.Count}");
                    return Task.CompletedTask;
                }
                
                var connectWiseApiClient = _connectWiseController.GetConnectWiseApiClient();

                try
                {
                    // Tickets are updated one by one; an exception stops the loop, so tickets
                    // after the failing one keep their old status while earlier ones stay updated.
                    foreach (var ticketId in checkIn.Tickets)
                    {
                        connectWiseApiClient.UpdateTicketStatusToNamedStatus(ticketId, "In Progress");
                    }

                    _taskManager.Write("Ticket status update to IN_PROGRESS has been processed.");
                }
                catch (Exception ex)
                {
                    // Errors are logged and swallowed, so a ConnectWise failure never fails the
                    // check-in.
                    _taskManager.WriteError(ex, "Error updating the ticket () status.");
                }

                return Task.CompletedTask;
            }
        }

        /// <summary>
        /// Reports only the latest entry by StartDate. A null or empty list and any type other than
        /// check-in or check-out produce "No Check-in Today".
        /// </summary>
        public string GetStatus(IList<TimeEntry> timeEntries)
        {
            if (timeEntries == null || !timeEntries.Any())
            {
                return "No Check-in Today";
            }

            // Get the most recent time entry
            var timeEntry = timeEntries
                .OrderByDescending(x => x.StartDate)
                .First();

            switch (timeEntry.Type)
            {
                case TimeEntryType.CheckIn:
                {
                    // Uses the newest check-in point of that entry for both the customer list and
                    // the displayed time.
                    var latestCheckInPoint = timeEntry.TimeEntryPoints
                        .Where(p => p.Type == TimeEntryPointType.CheckIn)
                        .OrderByDescending(p => p.Date)
                        .FirstOrDefault();

                    var customerNames = new List<string>();
                    if (latestCheckInPoint?.Customers != null)
                    {
                        foreach (var customerId in latestCheckInPoint.Customers)
                        {
                            var customer = _userController.GetUser(customerId.Id);
                            if (customer != null)
                            {
                                // Company names are stored encrypted; an empty decrypted name
                                // falls back to the customer's username, and customers that cannot
                                // be found are skipped.
                                var companyName = CryptoUtils.Decrypt(customer.CompanyName, _systemController);
                                customerNames.Add(string.IsNullOrEmpty(companyName)
                                    ? customer.Username
                                    : companyName);
                            }
                        }
                    }

                    var companyList = string.Join(", ", customerNames);

                    // Falls back to the entry's start time when the entry has no check-in point.
                    var timeToUse = latestCheckInPoint?.Date ?? timeEntry.StartDate;

                    // With customers the text reads like "Acme, Contoso — 9:05 AM"; without them
                    // it is just "9:05 AM". The invariant culture keeps AM/PM regardless of server
                    // locale.
                    var statusText = !string.IsNullOrEmpty(companyList)
                        ? $"{companyList} — {timeToUse.ToString("h:mm tt", global::System.Globalization.CultureInfo.InvariantCulture)}"
                        : timeToUse.ToString("h:mm tt", global::System.Globalization.CultureInfo.InvariantCulture) ?? "";

                    // The location comes from the newest point of any type that has an IP address,
                    // which may be later than the check-in point used for the time.
                    var latestPointWithIp = timeEntry.TimeEntryPoints
                        .Where(p => !string.IsNullOrEmpty(p.IpAddress))
                        .OrderByDescending(p => p.Date)
                        .FirstOrDefault();

                    if (latestPointWithIp != null)
                    {
                        var geoLocation = _serverController.GetIPGelocationDataForMailTemplate(latestPointWithIp.IpAddress);
                        var locationString = FormatLocationString(geoLocation);

                        // The location is appended in parentheses only when it is non-empty and is
                        // not the "Location is not available" placeholder.
                        if (!string.IsNullOrEmpty(locationString) && locationString != "Location is not available")
                        {
                            statusText += $" ({locationString})";
                        }
                    }

                    return statusText;
                }

                case TimeEntryType.CheckOut:
                    // A check-out entry without an EndDate shows "Checked Out — Time Unknown".
                    return $"Checked Out — {timeEntry.EndDate?.ToString("h:mm tt", global::System.Globalization.CultureInfo.InvariantCulture) ?? "Time Unknown"}";

                default:
                    return "No Check-in Today";
            }
        }
    }
}

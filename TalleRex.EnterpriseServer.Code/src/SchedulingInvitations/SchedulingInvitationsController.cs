using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.ConnectWise.Api;
using TalleRex.EnterpriseServer.Base.PublicLinks;
using TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces;
using TalleRex.EnterpriseServer.Code.PublicLinks;
using TalleRex.EnterpriseServer.Code.SchedulingGroups;
using TalleRex.EnterpriseServer.Code.System;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.TeamsMeetings;
using TalleRex.EnterpriseServer.Code.Background;
using TalleRex.EnterpriseServer.Base.SchedulingInvitations;
using TalleRex.EnterpriseServer.Base.SchedulingGroups;
using System.Net;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using TalleRex.EnterpriseServer.Base.ConnectWise;

namespace TalleRex.EnterpriseServer.Code.SchedulingInvitations
{
    public class SchedulingInvitationsController : ISchedulingInvitationsController
    {

        // Fallbacks applied when a link doesn't carry its own rules (every link created before
        // reschedule policies were stored)
        internal const int LegacyBufferMinutes = 120;
        internal const int LegacyMaxDays = 14;
        private const int SlotSearchCount = 100;

        // A booking link lives at least this many days from now
        internal const int MinimumLinkLifetimeDays = 7;

        // Customer-facing copy
        internal const string LinkNoLongerActiveMessage = "This appointment link is no longer active.";
        // ConnectWise's floor for a service appointment's length
        internal const int MinimumBudgetDurationMinutes = 15;

        private readonly IConnectWiseController _connectWiseController;
        private readonly IPublicLinksController _publicLinksController;
        private readonly ITaskManager _taskManager;
        private readonly ISchedulingGroupsController _schedulingGroupsController;
        private readonly Defer<ISystemController> _systemController;
        private readonly ITeamsMeetingsService _teamsMeetings;
        private readonly IBackgroundController _background;

        // ConnectWise's type identifier for a service appointment
        internal const string ServiceScheduleType = "S";
        internal const string TelrivanScheduleName = "Telrivan Scheduled Ticket";
        internal const string CustomerScheduleName = "Customer Meeting";
        internal const int DefaultTeamsMeetingMinutes = 30;
        internal const int NoCalendarSyncDirection = 1;
        internal const int BiDirectionalCalendarSync = 2;

        public SchedulingInvitationsController(
			IConnectWiseController connectWiseController,
			IPublicLinksController publicLinksController,
            ITaskManager taskManager,
			ISchedulingGroupsController schedulingGroupsController,
			Defer<ISystemController>? systemController = null,
			ITeamsMeetingsService? teamsMeetings = null,
			IBackgroundController? background = null)
        {
            _connectWiseController = connectWiseController;
            _publicLinksController = publicLinksController;
            _taskManager = taskManager;
            _schedulingGroupsController = schedulingGroupsController;
			_systemController = systemController;
			_teamsMeetings = teamsMeetings;
			_background = background;
        }

        // ---- Invitation (public link) management ----

        internal string BuildInvitationUrl(string invitationToken) =>
            InvitationLinkBase() + invitationToken;

        private string InvitationLinkBase()
        {
            string? publicAccessBase = null;
            try
            {
                publicAccessBase = _systemController?.Value.GetSystemSettingsInternal("WebdavPortalSettings", false)?["WebdavPortalUrl"];
            }
            catch (Exception ex)
            {
                _taskManager.WriteWarning(ex, "Scheduling invitations: could not read the Access Portal URL; using the default booking link base.");
            }

            // A blank or unreadable setting falls back to the fixed base, and a warning is logged
            // on each call.
            if (string.IsNullOrWhiteSpace(publicAccessBase))
            {
                _taskManager.WriteWarning("Scheduling invitations: the Access Portal URL is not set in the WebDAV Portal settings; booking links use https://access.sytera.net/appointments/.");
                return "https://access.sytera.net/appointments/";
            }

            return publicAccessBase.TrimEnd('/') + "/appointments/";
        }

        #region CRUD

        public List<SchedulingInvitation> GetSchedulingInvitations(int userId)
        {
            var publicLinks = _publicLinksController
                .GetPublicLinksDataByType<BookMeetingData>(userId, PublicLinkType.BookMeeting, true);

            string linkBase = InvitationLinkBase();
            return publicLinks
                .Select(pl => MapToSchedulingInvitation(pl, linkBase))
                .ToList();
        }

        public SchedulingInvitation GetSchedulingInvitation(int userId, int invitationId)
        {
            var invitation = _publicLinksController.GetPublicLinkDataById<BookMeetingData>(invitationId);
            if (invitation == null || invitation.UserId != userId)
                throw new KeyNotFoundException("Scheduling Invitation not found.");
            return MapToSchedulingInvitation(invitation, InvitationLinkBase());
        }

        public async Task<SchedulingInvitation> AddOrUpdateSchedulingInvitation(SchedulingInvitation invitation)
        {
            if (invitation.SchedulingInvitationId == 0)
                return await CreateSchedulingInvitation(invitation);
            return await UpdateSchedulingInvitation(invitation);
        }

        private async Task<SchedulingInvitation> CreateSchedulingInvitation(SchedulingInvitation invitation)
        {
            // "Appointment Invite" from a ticket's appointment row: use the appointment that is
            // already there. And if a link for that same appointment already exists, this is a
            // second click, not a new appointment — point at the link instead of orphaning it.
            if (invitation.ScheduleId is { } appointmentId)
            {
                // Matching is by schedule id among open links on this ticket, so a second invite
                // for the same appointment returns the existing link, with its token unchanged.
                var linked = ActiveLinksForTicket(invitation.TicketId)
                    .FirstOrDefault(l => l.Data.ScheduleId == invitation.ScheduleId);
                if (linked is not null)
                {
                    // The existing link is brought up to date with the appointment before it is
                    // returned, and its Teams attach is queued again.
                    await FollowDispatchMove(linked);
                    return MapToSchedulingInvitation(linked, InvitationLinkBase());
                }

                await TakeDispatchAppointment(invitation);
            }

            // A dispatch-supplied appointment is reused. Otherwise a new one is booked, which
            // needs ScheduledTime and ScheduleDurationInMinutes on the request and throws if
            // either is missing.
            int scheduleId = invitation.ScheduleId is { } existing
                ? existing
                : await _connectWiseController.AddScheduleToTicketByMemberIdentifier(
                    invitation.TicketId,
                    invitation.AssignedTechnicianMemberId,
                    ScheduleName(invitation.TicketId, TelrivanScheduleName),
                    invitation.ScheduledTime.Value,
                    invitation.ScheduledTime.Value.AddMinutes((double)invitation.ScheduleDurationInMinutes!));

            string token = GenerateSecureInvitationToken();

            var data = new BookMeetingData
            {
                TicketId = invitation.TicketId,
                AssignedTechnicianMemberId = invitation.AssignedTechnicianMemberId,
                ScheduledTime = invitation.ScheduledTime,
                AlternatePhoneNumber = invitation.AlternatePhoneNumber,
                ScheduleDurationInMinutes = invitation.ScheduleDurationInMinutes,
                ScheduleId = scheduleId,
                Status = BookMeetingStatus.Pending,
                LastInteractionTimestamp = DateTime.UtcNow,
                MembersAndScoresJson = invitation.MembersAndScoresJson,
                SchedulingGroupId = invitation.SchedulingGroupId,
                ReschedulePolicy = invitation.ReschedulePolicy,
            };

            var publicLink = new PublicLink<BookMeetingData>
            {
                UserId = invitation.UserId,
                Link = token,
                LinkType = PublicLinkType.BookMeeting,
                CreatedDate = DateTime.UtcNow,
                ExpirationDate = LinkExpiry(DateTimeOffset.UtcNow, invitation.ScheduledTime),
                Data = data
            };

            // The link is marked Pending before it is first saved, so the stored link already
            // shows the meeting as coming. The attach is queued only after CreatePublicLink,
            // because the background task looks the link up by the id it returns.
            bool attachStarted = MarkTeamsMeetingPending(data);
            var publicLinkId = _publicLinksController.CreatePublicLink(publicLink);
            if (attachStarted)
                QueueTeamsMeetingAttach(publicLinkId, 0);
			invitation.SchedulingInvitationId = publicLinkId;
            invitation.InvitationToken = token;
            invitation.InvitationUrl = BuildInvitationUrl(token);
            invitation.TeamsJoinUrl = data.TeamsJoinUrl;
            invitation.TeamsMeetingStatus = data.TeamsMeetingStatus;
            invitation.CreatedDate = publicLink.CreatedDate.DateTime;
            invitation.ExpiredAt = publicLink.ExpirationDate.DateTime;
            invitation.Status = SchedulingInvitationStatus.Pending;

            return invitation;
        }

        // "Appointment Invite" from a ticket's appointment row: the link books that appointment, so
        // it must be an upcoming service appointment with a technician on this ticket.
        private async Task TakeDispatchAppointment(SchedulingInvitation invitation)
        {
            var all = await _connectWiseController.GetTicketScheduleEntries(invitation.TicketId);
            var entry = all.FirstOrDefault(e => e.Id == invitation.ScheduleId)
                ?? throw new InvalidOperationException(
                    $"Ticket {invitation.TicketId}: appointment {invitation.ScheduleId} is not on this ticket.");

            // Every condition must hold: a service appointment, a technician, not done, both dates
            // set, a start in the future and an end after the start.
            bool bookable = string.Equals(entry.TypeIdentifier, ServiceScheduleType, StringComparison.OrdinalIgnoreCase)
                && !string.IsNullOrWhiteSpace(entry.MemberIdentifier)
                && entry.DoneFlag != true
                && entry.DateStart is { } start
                && entry.DateEnd is { } end
                && start > DateTimeOffset.UtcNow
                && end > start;
            if (!bookable)
                throw new InvalidOperationException(
                    $"Ticket {invitation.TicketId}: appointment {entry.Id} is not an upcoming service appointment with a technician.");

            invitation.AssignedTechnicianMemberId = entry.MemberIdentifier;
            invitation.ScheduledTime = entry.DateStart!.Value.UtcDateTime;
            // For example, 09:00 to 10:30 gives 90. Fractional minutes are truncated, so 89.9
            // gives 89.
            invitation.ScheduleDurationInMinutes = (int)(entry.DateEnd!.Value - entry.DateStart!.Value).TotalMinutes;
        }

        // An existing link whose appointment moved in ConnectWise follows it, and takes the
        // appointment's technician when it names one.
        private async Task FollowDispatchMove(PublicLink<BookMeetingData> linked)
        {
            var all = await _connectWiseController.GetTicketScheduleEntries(linked.Data.TicketId);
            var entry = all.FirstOrDefault(e => e.Id == linked.Data.ScheduleId);
            // A missing row, or one with missing or inverted dates, leaves the link's time alone.
            // The attach is still queued below.
            if (entry is { DateStart: { } start, DateEnd: { } end } && end > start)
            {
                linked.Data.ScheduledTime = start.UtcDateTime;
                linked.Data.ScheduleDurationInMinutes = (int)(end - start).TotalMinutes;
                if (!string.IsNullOrWhiteSpace(entry.MemberIdentifier))
                    linked.Data.AssignedTechnicianMemberId = entry.MemberIdentifier;
                // The current expiry is passed in, so following a move can only extend the link's
                // life, never shorten it.
                linked.ExpirationDate = LinkExpiry(DateTimeOffset.UtcNow, start.UtcDateTime, linked.ExpirationDate);
                _publicLinksController.UpdatePublicLink(linked);
            }

            // This is queued even when nothing changed. The attach task itself decides whether a
            // meeting already exists.
            if (TeamsMeetingsConfigured())
                QueueTeamsMeetingAttach(linked.Id, 0);
        }

        private async Task<SchedulingInvitation> UpdateSchedulingInvitation(SchedulingInvitation invitation)
        {
            var publicLink = _publicLinksController.GetPublicLinkDataById<BookMeetingData>(invitation.SchedulingInvitationId);
            if (publicLink == null || publicLink.UserId != invitation.UserId)
                throw new KeyNotFoundException("Scheduling Invitation not found.");

            int scheduleId = await MoveOrReplaceSchedule(
                invitation.TicketId,
                publicLink.Data.ScheduleId,
                publicLink.Data.AssignedTechnicianMemberId,
                invitation.AssignedTechnicianMemberId,
                ScheduleName(invitation.TicketId, TelrivanScheduleName),
                invitation.ScheduledTime.Value,
                invitation.ScheduledTime.Value.AddMinutes(invitation.ScheduleDurationInMinutes.Value));

            publicLink.Data.ScheduledTime = invitation.ScheduledTime;
            publicLink.Data.AssignedTechnicianMemberId = invitation.AssignedTechnicianMemberId;
            publicLink.Data.ScheduleId = scheduleId;
            publicLink.Data.AlternatePhoneNumber = invitation.AlternatePhoneNumber;
            publicLink.Data.LastInteractionTimestamp = DateTime.UtcNow;
            publicLink.Data.MembersAndScoresJson = invitation.MembersAndScoresJson;
            // The group, the policy and a positive duration are overwritten only when the request
            // carries them. Time, technician, phone and candidates are always taken from the
            // request.
            if (invitation.SchedulingGroupId.HasValue)
                publicLink.Data.SchedulingGroupId = invitation.SchedulingGroupId;
            if (invitation.ReschedulePolicy != null)
                publicLink.Data.ReschedulePolicy = invitation.ReschedulePolicy;
            if (invitation.ScheduleDurationInMinutes is > 0)
                publicLink.Data.ScheduleDurationInMinutes = invitation.ScheduleDurationInMinutes;
            publicLink.ExpirationDate = LinkExpiry(DateTimeOffset.UtcNow, invitation.ScheduledTime, publicLink.ExpirationDate);

            // The Teams fields are settled before the link is saved, and the attach is queued only
            // after the save. The background task re-reads the link by id, so it must find the new
            // schedule id and the "Pending" status already stored.
            bool attachStarted = await FollowScheduleWithTeamsMeeting(publicLink.Data, publicLink.Link);

            _publicLinksController.UpdatePublicLink(publicLink);

            if (attachStarted)
                QueueTeamsMeetingAttach(publicLink.Id, 0);

            return MapToSchedulingInvitation(publicLink, InvitationLinkBase());
        }

        public async Task CancelSchedulingInvitation(int userId, int invitationId)
        {
            var publicLink = _publicLinksController.GetPublicLinkDataById<BookMeetingData>(invitationId);
            if (publicLink == null || publicLink.UserId != userId)
                throw new KeyNotFoundException("Scheduling Invitation not found.");

            // Cancelling deletes the appointment but keeps the link, now Closed. Deleting removes
            // the link as well.
            if (publicLink.Data.ScheduleId.HasValue)
                await _connectWiseController.GetConnectWiseApiClient().DeleteSchedule(publicLink.Data.ScheduleId.Value);

            await RemoveTeamsMeeting(publicLink.Data);

            publicLink.Data.Status = BookMeetingStatus.Cancelled;
            publicLink.Data.LastInteractionTimestamp = DateTime.UtcNow;
            _publicLinksController.UpdatePublicLink(publicLink);
        }

        public async Task DeleteSchedulingInvitation(int userId, int invitationId)
        {
            var publicLink = _publicLinksController.GetPublicLinkDataById<BookMeetingData>(invitationId);
            if (publicLink == null || publicLink.UserId != userId)
                throw new KeyNotFoundException("Scheduling Invitation not found.");

            if (publicLink.Data.ScheduleId.HasValue)
                await _connectWiseController.GetConnectWiseApiClient().DeleteSchedule(publicLink.Data.ScheduleId.Value);

            await RemoveTeamsMeeting(publicLink.Data);

            // The link is deleted last, so a failed appointment delete or meeting cancel leaves
            // the link in place to try again.
            await _publicLinksController.DeletePublicLink(publicLink.Link);
        }

        public async Task<CalendarData> GetInvitationCalendarData(string invitationToken, string technicianId, string ipAddress, string? timeZone = null)
        {
            var publicLink = _publicLinksController.GetPublicLinkDataByLink<BookMeetingData>(invitationToken, ipAddress);
            if (await ResolveLinkState(publicLink) != SchedulingInvitationLinkState.Active)
                throw new InvalidOperationException(LinkNoLongerActiveMessage);

            // The slot length matches what a booking will actually use, since
            // AddOrUpdateAppointment calls the same method.
            int durationInMinutes = await CurrentDurationMinutes(publicLink!);
            var policy = publicLink!.Data.ReschedulePolicy;

            // The customer may pick among the qualified technicians only while the link allows it
            var candidates = MergedAvailability.ParseCandidates(publicLink.Data.MembersAndScoresJson);
            // Candidates are offered only while the technician may still change. Otherwise only
            // the assigned technician's calendar is shown, even if candidates are stored.
            if (candidates.Count > 0 && await IsTechnicianChangeAllowed(publicLink))
                return ToCalendarData(await BuildMergedAvailability(candidates, durationInMinutes, policy), timeZone);

            return await GetCalendarData(publicLink.Data.AssignedTechnicianMemberId, durationInMinutes, policy, timeZone);
        }

        public SchedulingInvitation GetInvitationByToken(string invitationToken, string ipAddress)
        {
            var publicLink = _publicLinksController.GetPublicLinkDataByLink<BookMeetingData>(invitationToken, ipAddress);
            if (publicLink == null)
                throw new KeyNotFoundException("Invitation not found.");
            if (publicLink.ExpirationDate < DateTimeOffset.UtcNow)
                throw new InvalidOperationException("Invitation has expired.");

            RecordCustomerVisit(publicLink);
            return MapToSchedulingInvitation(publicLink);
        }

        // Moves the appointment in place while its technician stays; a new technician, or a move
        // ConnectWise refuses, books a new appointment and removes the old one.
        private async Task<int> MoveOrReplaceSchedule(
            int ticketId,
            int? scheduleId,
            string? previousTechnicianId,
            string? technicianId,
            string scheduleName,
            DateTimeOffset start,
            DateTimeOffset end)
        {
            // A blank requested technician never counts as a change of owner. The booking then
            // keeps the previous technician.
            bool ownerMoves = !string.IsNullOrWhiteSpace(technicianId)
                && !string.Equals(previousTechnicianId, technicianId, StringComparison.OrdinalIgnoreCase);
            // An in-place move is tried only when there is a row to move and its technician stays
            // the same. Any exception here falls through to replacing the row.
            if (scheduleId is not null && !ownerMoves)
            {
                try
                {
                    await _connectWiseController.MoveScheduleEntry(scheduleId.Value, start, end, scheduleName);
                    return scheduleId.Value;
                }
                catch (Exception ex)
                {
                    _taskManager.WriteWarning(ex,
                        $"Ticket {ticketId}: could not move appointment (schedule {scheduleId.Value}) in place; booking a new one instead.");
                }
            }

            return await ReplaceSchedule(ticketId, scheduleId, () =>
                _connectWiseController.AddScheduleToTicketByMemberIdentifier(
                    ticketId,
                    string.IsNullOrWhiteSpace(technicianId) ? previousTechnicianId : technicianId,
                    scheduleName,
                    start,
                    end));
        }

        // Replacing books anew and then removes the old row. Booking first means a failure leaves
        // the old appointment intact.
        // The title every appointment booked here carries
        internal static string ScheduleName(int ticketId, string what) =>
            $"Ticket# {ticketId} - {what}";

        private async Task<int> ReplaceSchedule(int ticketId, int? oldScheduleId, Func<Task<int>> createNew)
        {
            int newScheduleId = await createNew();
            // The old row is deleted only when there was one and the booking returned a different
            // id, so a new booking is never deleted as if it were the old one.
            if (oldScheduleId is { } oldId && oldId != newScheduleId)
            {
                try
                {
                    await _connectWiseController.GetConnectWiseApiClient().DeleteSchedule(oldId);
                }
                catch (Exception ex)
                {
                    // A failed delete is logged rather than thrown. The new id is already in use,
                    // so the link must record it whatever happens to the old row.
                    _taskManager.WriteWarning(ex, $"Ticket {ticketId}: booked the new appointment (schedule {newScheduleId}) but could not remove the old one (schedule {oldId}). Both are on the ticket; remove {oldId} by hand.");
                }
            }

            return newScheduleId;
        }

        // A move to another engineer: re-pointing the appointment does not change who the ticket is
        // *for*. ConnectWise keeps a dispatched member as a resource with a blank-dated schedule
        // line, so the ticket stays in their queue until that line goes. Only a resource's own,
        // empty line is touched — never an appointment, and never while they have time logged
        // against the ticket, so an engineer who worked on the ticket keeps it.
        private async Task RemovePreviousOwnerResource(int ticketId, string previousOwnerId)
        {
            if (string.IsNullOrWhiteSpace(previousOwnerId))
                return;

            try
            {
                var schedules = await _connectWiseController.GetTicketScheduleEntries(ticketId);

                // Time entries cost a request; skip them when an appointment already answers the question
                var timeEntries = schedules.Any(s => IsLineOf(s, previousOwnerId) && s.DateStart is not null)
                    ? Enumerable.Empty<ConnectWiseApiTicketTimeEntry>()
                    : await _connectWiseController.GetConnectWiseApiClient().GetTimeEntries(ticketId, null);

                // A skip reason means nothing is deleted. Both a dated appointment and logged time
                // keep the member on the ticket.
                var (lineIds, skipReason) = ResourceLinesToRemove(schedules, timeEntries, previousOwnerId);
                if (skipReason is not null)
                {
                    _taskManager.Write($"Ticket {ticketId}: kept {previousOwnerId} as a resource — {skipReason}.");
                    return;
                }

                // Deletion stops at the first failure. The catch below logs it, and any lines
                // already removed stay removed.
                foreach (int scheduleId in lineIds)
                {
                    await _connectWiseController.GetConnectWiseApiClient().DeleteSchedule(scheduleId);
                    _taskManager.Write($"Ticket {ticketId}: removed {previousOwnerId}'s undated resource line (schedule {scheduleId}) after the owner changed.");
                }
            }
            catch (Exception ex)
            {
                _taskManager.WriteWarning(ex,
                    $"Ticket {ticketId}: the owner changed from {previousOwnerId}, but their resource line could not be checked or removed. The ticket may still show in their queue.");
            }
        }

        private static bool IsLineOf(ConnectWiseScheduleEntry line, string memberId) =>
            string.Equals(line.MemberIdentifier, memberId, StringComparison.OrdinalIgnoreCase);

        // Pure rule over a ticket's schedule lines, kept apart from the API for a test: only a
        // member's own undated line counts as a resource, so appointments, time entries and
        // appointments assigned to someone else are never touched
        internal static (IReadOnlyList<int> LineIds, string? SkipReason) ResourceLinesToRemove(
            IEnumerable<ConnectWiseScheduleEntry> schedules,
            IEnumerable<ConnectWiseApiTicketTimeEntry> timeEntries,
            string previousOwnerId)
        {
            var lines = schedules.Where(s => IsLineOf(s, previousOwnerId)).ToList();
            // A single dated line on the ticket is enough to keep every line this member has.
            if (lines.Any(s => s.DateStart is not null))
                return (Array.Empty<int>(), "they still have a dated appointment on the ticket");
            if (timeEntries.Any(t => string.Equals(t.Identifier, previousOwnerId, StringComparison.OrdinalIgnoreCase)))
                return (Array.Empty<int>(), "they have time logged on the ticket");
            // Only lines with no start date are returned. A member with no lines at all gets an
            // empty list and no skip reason.
            return (lines.Where(s => s.DateStart is null).Select(s => s.Id).ToList(), null);
        }

        private async Task WriteRescheduleNotes(PublicLink<BookMeetingData> publicLink, string? customerTimeZone, string? previousTechnicianId, DateTime? previousScheduledTime, DateTime newScheduledUtc, bool ownerChanged, bool? allowTechnicianChange, string? alternatePhone)
        {
            var reschedulePolicy = publicLink.Data.ReschedulePolicy;
            int ticketId = publicLink.Data.TicketId;
            if (reschedulePolicy is null)
            {
                // A booking that completed must still say so: this link predates the rules being stored
                _taskManager.Write($"Ticket {ticketId}: invitation {publicLink.Id} predates the recorded reschedule policy, so no reschedule notes were written.");
                return;
            }

            if (!reschedulePolicy.AddCustomerNote && !reschedulePolicy.AddInternalNote)
                return;

            var customerZone = RescheduleNotes.ResolveTimeZone(customerTimeZone);
            string? newTechnicianId = publicLink.Data.AssignedTechnicianMemberId;
            var newMember = DescribeMember(newTechnicianId);
            var previousMember = ownerChanged ? DescribeMember(previousTechnicianId) : newMember;

            if (reschedulePolicy.AddCustomerNote)
            {
                try
                {
                    string note = RescheduleNotes.BuildCustomerNote(
                        ticketId,
                        RescheduleNotes.FormatLong(newScheduledUtc, customerZone),
                        RescheduleNotes.DescribeEngineer(newMember, newTechnicianId),
                        ownerChanged,
                        reschedulePolicy.ReschedulingMessage,
                        reschedulePolicy.IncludeReschedulingLink ? publicLink.Link : null,
                        InvitationLinkBase(),
                        TeamsMeetingStatus.IsComing(publicLink.Data.TeamsMeetingStatus));
                    _connectWiseController.AddDiscussionNote(ticketId, note); // a discussion note is the customer-visible one
                }
                catch (Exception ex)
                {
                    _taskManager.WriteWarning(ex, $"Ticket {ticketId}: the reschedule went through but the customer note could not be added.");
                }
            }

            if (reschedulePolicy.AddInternalNote)
            {
                try
                {
                    var ownerOutcome = ownerChanged
                        ? RescheduleNotes.OwnerOutcome.OwnerSet
                        : allowTechnicianChange == false
                            ? RescheduleNotes.OwnerOutcome.InvalidRequestRejected
                            : RescheduleNotes.OwnerOutcome.OwnerUnchanged;

                    string note = RescheduleNotes.BuildInternalNote(
                        publicLink.Id,
                        previousScheduledTime.HasValue ? RescheduleNotes.FormatShort(previousScheduledTime.Value, customerZone) : null,
                        RescheduleNotes.DescribeEngineer(previousMember, previousTechnicianId),
                        RescheduleNotes.FormatShort(newScheduledUtc, customerZone),
                        RescheduleNotes.DescribeEngineer(newMember, newTechnicianId),
                        ownerOutcome,
                        RescheduleNotes.NameOnly(previousMember, previousTechnicianId),
                        RescheduleNotes.NameOnly(newMember, newTechnicianId),
                        alternatePhone,
                        publicLink.Data.TeamsJoinUrl);
                    _connectWiseController.AddInternalNote(ticketId, note);
                }
                catch (Exception ex)
                {
                    _taskManager.WriteWarning(ex, $"Ticket {ticketId}: the reschedule went through but the internal note could not be added.");
                }
            }
        }

        // Names are a nicety: a failed lookup must never cost the note
        private ConnectWiseSystemMember? DescribeMember(string? memberIdentifier)
        {
            if (string.IsNullOrWhiteSpace(memberIdentifier))
                return null;

            try
            {
                return _connectWiseController.GetSystemMemberByIdentifier(memberIdentifier);
            }
            catch (Exception ex)
            {
                _taskManager.WriteWarning(ex, $"Could not read ConnectWise member {memberIdentifier}; the note will show the login only.");
                return null;
            }
        }

		// What the moved appointment will actually run for. The link remembers the length it was
		// booked with; a link tied to a scheduling group is re-sized from the ticket's current budget.
		private async Task<int> CurrentDurationMinutes(PublicLink<BookMeetingData> publicLink)
		{
			// Every link that reaches a booking is expected to carry a recorded length. A null
			// here throws.
			int recordedMinutes = publicLink.Data.ScheduleDurationInMinutes!.Value;
			if (publicLink.Data.SchedulingGroupId is not { } groupId)
				return recordedMinutes;

			try
			{
				var ticket = await _connectWiseController.TryGetTicketAsync(publicLink.Data.TicketId);
				// A ticket with no positive budget keeps the recorded length without reading the
				// group.
				if (ticket?.BudgetHours is not > 0)
					return recordedMinutes;

				var group = await _schedulingGroupsController.GetSchedulingGroup(publicLink.UserId, groupId);

				return ResolveDurationMinutes(recordedMinutes, ticket.BudgetHours, group);
			}
			catch (Exception ex)
			{
				// Any failure falls back to the recorded length, so the calendar and the booking
				// still work.
				_taskManager.WriteError(ex, $"Ticket {publicLink.Data.TicketId}: could not work out the current appointment length for invitation {publicLink.Id}; keeping the recorded {recordedMinutes} minutes.");
				return recordedMinutes;
			}
		}

		// ConnectWise refuses a service appointment shorter than fifteen minutes, so a budget that
		// rounds to less is floored rather than submitted. A group whose tasks carry their own
		// lengths keeps the length the staff member booked with; the group's slot size caps the rest.
		internal static int ResolveDurationMinutes(int recordedMinutes, double? budgetHours, SchedulingGroupExt? group)
		{
			// With no group, or no positive budget, the length the link was booked with stands
			// unchanged.
			if (group is null || budgetHours is not > 0)
				return recordedMinutes;

			int? groupLimit = group.AppointmentSlotSizeInMinutes;

			// Any group task whose own slot size differs from the group's means lengths vary per
			// task. The recorded length is then kept, and neither the budget nor the group cap
			// applies.
			bool tierParamPresent = group.GroupTasks?.Any(t => t is not null && t.AppointmentSlotSizeInMinutes.HasValue && t.AppointmentSlotSizeInMinutes != groupLimit) == true;
			if (tierParamPresent)
				return recordedMinutes;

			// The budget is converted to whole minutes, rounding half away from zero, and never
			// below 15. For example, 0.1 h is 6 min and becomes 15; 1.5 h is 90 min; 0.2583 h is
			// 15.498 min and rounds to 15.
			int budgetMinutes = Math.Max((int)Math.Round(budgetHours.Value * 60, MidpointRounding.AwayFromZero), MinimumBudgetDurationMinutes);

			// A group with no slot size, or a zero one, does not cap the budget. With a 60-minute
			// slot, a 90-minute budget returns 60 and a 45-minute budget returns 45.
			if (groupLimit is not > 0 || budgetMinutes <= groupLimit.Value)
				return budgetMinutes;

			return groupLimit.Value;
		}

		// Which rules a link's booking runs with: its own policy, or, for a link created before
		// policies, the fixed rules the booking page always ran with
		internal static (int BufferMinutes, int MaxDays, int DailyCapPercent) ResolveAvailability(ReschedulePolicy? policy)
		{
			if (policy is not null)
				return (policy.BufferMinutes, policy.MaxDays, policy.DailyCapPercent);

			// Links without a policy get 120 minutes' buffer, 14 days ahead and no daily cap.
			return (LegacyBufferMinutes, LegacyMaxDays, 0);
		}

		// The API client reports a calendar with no free slot as an exception whose message starts
		// this way; that is an empty answer, not an error.
		internal static bool IsNoFreeSlots(InvalidOperationException ex) =>
			ex.Message.StartsWith("No free time slots", StringComparison.Ordinal);

		#endregion

		#region MergedAvailability

        // One calendar of every qualified technician's free slots; merge order per
        // MergedAvailability. A qualified technician whose read fails contributes no slots, while
        // the ones that answered still show.
        private async Task<IReadOnlyList<MergedSlot>> BuildMergedAvailability(
            IReadOnlyList<QualifiedCandidate> candidates,
            int durationInMinutes,
            ReschedulePolicy? policy)
        {
            var slotsByMember = new Dictionary<string, IEnumerable<CwScheduleEntry>>();
            var rules = ResolveAvailability(policy);
            foreach (var candidate in candidates)
            {
                // A technician listed twice is read once. The first entry's slots serve both.
                if (slotsByMember.ContainsKey(candidate.MemberId))
                    continue;

                try
                {
                    slotsByMember[candidate.MemberId] = await _connectWiseController
                        .GetConnectWiseApiClient()
                        .GetNextFreeScheduleIntervalsTimeZoneAware(
                            candidate.MemberId, rules.BufferMinutes, durationInMinutes, rules.MaxDays, SlotSearchCount,
                            rules.DailyCapPercent);
                }
                catch (Exception)
                {
                    // Every failure, including "no free slots", leaves that technician with an
                    // empty list and no log.
                    slotsByMember[candidate.MemberId] = Array.Empty<CwScheduleEntry>();
                }
            }

            return MergedAvailability.Merge(candidates, slotsByMember);
        }

        // Same shape as the per-technician result (GetCalendarData), so the client only gains
        // the conditional technician-selection step.
        private static CalendarData ToCalendarData(IReadOnlyList<MergedSlot> merged, string? timeZone) =>
            new CalendarData
            {
                TimeZone = timeZone ?? "UTC",
                TechnicianId = null,
                AvailableSlots = merged.Select(slot => new CalendarSlot
                {
                    StartTime = slot.Start,
                    EndTime = slot.End,
                    IsAvailable = true,
                    IsBooked = false,
                    TechnicianId = null,
                    BookingType = BookingType.Available
                }).ToArray()
            };

		private async Task<string?> ResolveBookedTechnician(SchedulingInvitation validatedInvitation, string invitationToken, DateTime selectedTime, string? ipAddress)
		{
			// Without a choice, the assigned technician always books, whatever time was picked.
			if (!validatedInvitation.AllowTechnicianChange)
				return validatedInvitation.AssignedTechnicianMemberId;

			var publicLink = _publicLinksController.GetPublicLinkDataByLink<BookMeetingData>(invitationToken, ipAddress);

			// The link is read again by token, so a link without a recorded length falls back to
			// the assigned technician.
			if (publicLink?.Data?.ScheduleDurationInMinutes is null)
				return validatedInvitation.AssignedTechnicianMemberId;

			var qualified = MergedAvailability.ParseCandidates(publicLink.Data.MembersAndScoresJson);
			if (qualified.Count == 0)
				return validatedInvitation.AssignedTechnicianMemberId;

			int durationInMinutes = await CurrentDurationMinutes(publicLink);
			// Availability is rebuilt here rather than trusted from the request. The chosen time
			// must still map to a technician in a fresh read.
			var mergedSlots = await BuildMergedAvailability(qualified, durationInMinutes, publicLink.Data.ReschedulePolicy);

			// A time that no candidate offers falls back to the assigned technician.
			return MergedAvailability.ResolveTechnician(mergedSlots, selectedTime)
				?? validatedInvitation.AssignedTechnicianMemberId;
		}

		private async Task<CalendarData> GetCalendarData(string? technicianId, int durationInMinutes, ReschedulePolicy? policy, string? timeZone = null)
        {
            try
            {
				var rules = ResolveAvailability(policy);
				IEnumerable<CwScheduleEntry> slots;
				try
				{
					// The caller passes a technician id. A null one is forwarded as it is.
					slots = await _connectWiseController.GetConnectWiseApiClient().GetNextFreeScheduleIntervalsTimeZoneAware(
						technicianId!, rules.BufferMinutes, durationInMinutes, rules.MaxDays, SlotSearchCount, rules.DailyCapPercent);
				}
				catch (InvalidOperationException ex) when (IsNoFreeSlots(ex))
				{
					// A technician with no opening is not a failure: the booking page shows an
					// empty calendar instead of an error.
					slots = Array.Empty<CwScheduleEntry>();
				}

				return new CalendarData
                {
                    TimeZone = timeZone ?? "UTC",
                    TechnicianId = null,
                    AvailableSlots = slots.Select(slot => new CalendarSlot
                    {
                        StartTime = slot.DateStart.DateTime,
                        EndTime = slot.DateEnd.DateTime,
                        IsAvailable = true,
                        IsBooked = false,
                        TechnicianId = null,
                        BookingType = BookingType.Available
                    }).ToArray()
                };
            }
            catch (Exception ex)
            {
                // Every failure except an empty calendar reaches the caller wrapped, with the
                // original message kept.
                throw new InvalidOperationException("Error retrieving calendar data: " + ex.Message, ex);
            }
        }

		#endregion

		#region Invitation Management

		public string GenerateSecureInvitationToken()
        {
            // 192 bytes encode to exactly 256 Base64 characters with no padding. "+" and "/"
            // become "-", so the token fits in a URL path.
            var tokenBytes = RandomNumberGenerator.GetBytes(192);
            var base64Token = Convert.ToBase64String(tokenBytes);
            return base64Token.Replace("+", "-").Replace("/", "-").Replace("=", "-");
        }

        #endregion

        // ---- Public guest-booking helpers (called by the Access Portal page) ----

        public async Task<SchedulingInvitation> ValidateAndGetInvitation(string invitationToken, string? ipAddress)
        {
            // A blank token resolves to NotFound without a lookup.
            var publicLink = string.IsNullOrWhiteSpace(invitationToken) ? null : _publicLinksController.GetPublicLinkDataByLink<BookMeetingData>(invitationToken, ipAddress);

            var state = await ResolveLinkState(publicLink);
            if (state != SchedulingInvitationLinkState.Active)
            {
                // A refused link returns an invitation carrying only its state, with no ticket
                // data.
                _taskManager.Write($"Booking link refused ({state}) for invitation {publicLink?.Id.ToString() ?? "(unknown token)"}.");
                return new SchedulingInvitation { LinkState = state };
            }

            RecordCustomerVisit(publicLink!);
            var invitation = MapToSchedulingInvitation(publicLink!);
            invitation.AllowTechnicianChange = await IsTechnicianChangeAllowed(publicLink!);
            invitation.LinkState = SchedulingInvitationLinkState.Active;
            invitation.TicketSummary = await TryGetTicketSummary(publicLink!.Data.TicketId);

            return invitation;
        }

        public async Task<SchedulingInvitation> AddOrUpdateAppointment(BookingRequest bookingRequest, string? ipAddress)
        {
            try
            {
                SchedulingInvitation? validatedInvitation = null;
                bool? allowTechnicianChange = null;
                {
                    // Every booking goes through its link: the invitation, ticket and technician
                    // come from the link, never from the request itself.
                    string invitationToken = bookingRequest.InvitationToken ?? string.Empty;
                    // Validation also records the visit and re-reads the ticket's closed state, so
                    // a link that closed in the meantime cannot book.
                    validatedInvitation = await ValidateAndGetInvitation(invitationToken, ipAddress);
                    if (validatedInvitation.LinkState != SchedulingInvitationLinkState.Active)
                        throw new InvalidOperationException(LinkNoLongerActiveMessage);
                    allowTechnicianChange = validatedInvitation.AllowTechnicianChange;

                    // Request fields are overwritten with the link's values before any use, so a
                    // client cannot aim the booking at another ticket.
                    bookingRequest.InvitationId = validatedInvitation.SchedulingInvitationId;
                    bookingRequest.TicketId = validatedInvitation.TicketId;
                    // The technician comes from what the calendar read offered, never from the
                    // request itself; when the customer was offered no choice, the assigned one stays.
                    bookingRequest.TechnicianId = await ResolveBookedTechnician(
                        validatedInvitation, invitationToken, bookingRequest.SelectedTime, ipAddress);
                }

                // The link is read again by id for the write, because the validated invitation is
                // a mapped copy.
                var publicLink = _publicLinksController.GetPublicLinkDataById<BookMeetingData>(bookingRequest.InvitationId);
                if (publicLink == null)
                    throw new KeyNotFoundException("Invitation not found.");

                string? previousTechnicianId = publicLink.Data.AssignedTechnicianMemberId;
                DateTime? previousScheduledTime = publicLink.Data.ScheduledTime;
                // The selected time is treated as UTC from here on. The appointment, the link and
                // the notes all use this one value.
                DateTime newScheduledUtc = RescheduleNotes.AsUtc(bookingRequest.SelectedTime);
                int durationInMinutes = await CurrentDurationMinutes(publicLink);

                int scheduleId = await MoveOrReplaceSchedule(
                    bookingRequest.TicketId,
                    publicLink.Data.ScheduleId,
                    previousTechnicianId,
                    bookingRequest.TechnicianId,
                    ScheduleName(bookingRequest.TicketId, CustomerScheduleName),
                    new DateTimeOffset(newScheduledUtc),
                    new DateTimeOffset(newScheduledUtc.AddMinutes(durationInMinutes)));

                publicLink.Data.ScheduleId = scheduleId;
                publicLink.Data.ScheduledTime = newScheduledUtc;
                publicLink.Data.ScheduleDurationInMinutes = durationInMinutes;
                publicLink.Data.Status = BookMeetingStatus.Scheduled;
                publicLink.Data.LastInteractionTimestamp = DateTime.UtcNow;
                publicLink.Data.AssignedTechnicianMemberId = bookingRequest.TechnicianId;
                // The link stays usable after a booking, for a later reschedule
                publicLink.ExpirationDate = LinkExpiry(DateTimeOffset.UtcNow, newScheduledUtc, publicLink.ExpirationDate);

                if (!string.IsNullOrWhiteSpace(bookingRequest.CustomerPhone))
                    publicLink.Data.AlternatePhoneNumber = bookingRequest.CustomerPhone.Trim();

                // The ticket's owner follows the appointment's technician; the resource line the
                // old owner leaves behind is removed only once checked free.
                bool ownerChanged = !string.IsNullOrWhiteSpace(bookingRequest.TechnicianId)
                    && !string.Equals(previousTechnicianId, bookingRequest.TechnicianId, StringComparison.OrdinalIgnoreCase);
                if (ownerChanged)
                {
                    // The owner is set before the old resource line is removed. If removal fails,
                    // the ticket still has its new owner, and only the queue entry is left behind.
                    await _connectWiseController.UpdateTicketOwner(bookingRequest.TicketId, bookingRequest.TechnicianId!);
                    // The null-forgiving operator is needed because ownerChanged also holds when
                    // there was no previous technician. RemovePreviousOwnerResource returns early
                    // on a blank id.
                    await RemovePreviousOwnerResource(bookingRequest.TicketId, previousTechnicianId!);
                }

                // This follows the same order as UpdateSchedulingInvitation. Teams fields are set
                // first, then the link is saved, then the attach is queued, so the task reads the
                // saved appointment.
                bool attachStarted = await FollowScheduleWithTeamsMeeting(publicLink.Data, publicLink.Link);

                _publicLinksController.UpdatePublicLink(publicLink);

                if (attachStarted)
                    QueueTeamsMeetingAttach(publicLink.Id, 0);

                var bookedInvitation = MapToSchedulingInvitation(publicLink);

                // The notes catch their own failures, so a failed note never undoes the booking
                await WriteRescheduleNotes(publicLink, bookingRequest.TimeZone, previousTechnicianId, previousScheduledTime, newScheduledUtc, ownerChanged, allowTechnicianChange, bookingRequest.CustomerPhone);

                return bookedInvitation;
            }
            catch (Exception ex)
            {
                // Every failure is rethrown as InvalidOperationException with the cause attached,
                // so the portal sees one exception type.
                throw new InvalidOperationException("Error booking appointment: " + ex.Message, ex);
            }
        }

        // Once the assigned technician has logged time on the ticket, the customer no longer picks another
        private async Task<bool> IsTechnicianChangeAllowed(PublicLink<BookMeetingData> publicLink)
        {
            var timeEntries = await _connectWiseController.GetConnectWiseApiClient().GetTimeEntries(publicLink.Data.TicketId, true);
            // Any time entry by the assigned technician, on this ticket, ends the choice. The
            // member ids are compared exactly, with case mattering.
            return !timeEntries.Any(x => x.Identifier == publicLink.Data.AssignedTechnicianMemberId);
        }

        internal async Task<string> TryGetTicketSummary(int ticketId)
        {
            try
            {
                // A ticket that cannot be read gives an empty summary, not an error, on the
                // booking page.
                return (await _connectWiseController.TryGetTicketAsync(ticketId))?.Summary ?? string.Empty;
            }
            catch (Exception ex)
            {
                _taskManager.WriteWarning(ex, $"Ticket {ticketId}: could not read the ticket summary for the booking page.");
                return string.Empty;
            }
        }

        public async Task EscalateByInvitationToken(string invitationToken, string reason, string urgency, string? ipAddress)
        {
            // The reason is checked before the token, so a blank reason is refused without a
            // lookup.
            if (string.IsNullOrWhiteSpace(reason))
                throw new ArgumentException("reason is required.");

            var publicLink = string.IsNullOrWhiteSpace(invitationToken) ? null : _publicLinksController.GetPublicLinkDataByLink<BookMeetingData>(invitationToken, ipAddress);
            if (await ResolveLinkState(publicLink) != SchedulingInvitationLinkState.Active)
                throw new InvalidOperationException(LinkNoLongerActiveMessage);

            await _connectWiseController.EscalateTicketAsync(publicLink!.Data.TicketId, null, reason, urgency);
        }

        // The ticket is read as this customer before any of its links is handed out
        public async Task<string?> GetCustomerRescheduleLink(int ticketId, int companyId, int contactId, string companyIdentifier, string contactEmail)
        {
            await _connectWiseController.GetCustomerTicketAsync(ticketId, companyId, contactId, companyIdentifier, contactEmail);

            var latest = ActiveLinksForTicket(ticketId)
                .OrderByDescending(l => l.CreatedDate)
                .FirstOrDefault();
            return latest == null ? null : BuildInvitationUrl(latest.Link);
        }

        public async Task CloseCustomerInvitations(int ticketId, int companyId, int contactId, string companyIdentifier, string contactEmail)
        {
            await _connectWiseController.GetCustomerTicketAsync(ticketId, companyId, contactId, companyIdentifier, contactEmail);

            // Only links that are not already Closed are touched. The ConnectWise appointment
            // itself is left in place.
            foreach (var link in ActiveLinksForTicket(ticketId))
            {
                await RemoveTeamsMeeting(link.Data);
                link.Data.Status = BookMeetingStatus.Cancelled;
                link.Data.LastInteractionTimestamp = DateTime.UtcNow;
                _publicLinksController.UpdatePublicLink(link);
                _taskManager.Write($"Ticket {ticketId}: booking link (invitation {link.Id}) closed because the customer cancelled the appointment in the Access Portal.");
            }
        }

        private List<PublicLink<BookMeetingData>> ActiveLinksForTicket(int ticketId) =>
            _publicLinksController.GetActivePublicLinksDataByType<BookMeetingData>(
                PublicLinkType.BookMeeting,
                data => data.TicketId == ticketId && data.Status != BookMeetingStatus.Cancelled);

		#region Teams Meetings On Appointments

		// How long each attempt to attach the Teams meeting waits before it runs: the synced copy
		// of ConnectWise's appointment takes a while to appear in Outlook. After the last attempt
		// the attach gives up.
		internal static readonly TimeSpan[] TeamsAttachDelays =
		{
			TimeSpan.FromSeconds(20),
			TimeSpan.FromSeconds(40),
			TimeSpan.FromSeconds(60),
			TimeSpan.FromSeconds(90),
			TimeSpan.FromSeconds(2 * 60),
			TimeSpan.FromSeconds(3 * 60),
		};

		private static readonly TimeSpan TimeTolerance = TimeSpan.FromMinutes(1);

        /// <summary>
        /// Any earlier meeting fields are dropped, so a new link never carries Teams data it did
        /// not create.
        /// </summary>
        private bool MarkTeamsMeetingPending(BookMeetingData? data)
        {
            if (!TeamsMeetingsConfigured() || data?.ScheduledTime is null)
                return false;

            ClearTeamsMeeting(data);
            data.TeamsMeetingStatus = "Pending";
            return true;
        }

        // Moving the appointment in place is the ordinary case — the Teams meeting is the one thing
        // that has to move with it. Whether the attach task has to run is returned: when it does,
        // the caller hands the appointment to the attach task like any new one.
        internal async Task<bool> FollowScheduleWithTeamsMeeting(BookMeetingData data, string invitationToken)
        {
            if (!TeamsMeetingsConfigured() || data?.ScheduledTime is null)
                return false;

            try
            {
                bool sameAppointment = !string.IsNullOrEmpty(data.TeamsMeetingId) &&
                    data.TeamsMeetingScheduleId is not null &&
                    data.TeamsMeetingScheduleId == data.ScheduleId;

                // An own invite on the same appointment is moved in place. Nothing is queued, so
                // the return is false.
                if (sameAppointment && data.TeamsMeetingSource == "Own")
                {
                    var (start, end) = AppointmentWindow(data);
                    var moved = await MoveOrResend(Meeting(data), data, invitationToken, start, end);
                    Record(data, moved, "Own");
                    return false;
                }

                // A meeting on the synced event: the attach task finds the moved event again
                if (sameAppointment)
                {
                    // The meeting id is kept so the attach task can look the event up again. Only
                    // the join link is dropped until the moved event is confirmed.
                    data.TeamsJoinUrl = null;
                    data.TeamsMeetingStatus = "Pending";
                    return true;
                }

                // A meeting from an older appointment is cancelled before its fields are cleared.
                // The cancel reads those fields, and a failed cancel does not stop the
                // replacement.
                if (!string.IsNullOrEmpty(data.TeamsMeetingId))
                    await CancelTeamsInviteQuietly(Meeting(data), data.TicketId, TeamsMeetingReplacedMessage);

                ClearTeamsMeeting(data);
                data.TeamsMeetingStatus = "Pending";
                return true;
            }
            catch (Exception ex)
            {
                // A failure here still lets the caller save the link, with "Failed" as the status.
                // No attach is queued.
                _taskManager.WriteError(ex, $"Ticket {data.TicketId}: the appointment moved, but its Teams meeting could not be moved with it.");
                data.TeamsMeetingStatus = "Failed";
                return false;
            }
        }

		// Sent with the cancellation of a meeting that no longer matches the moved appointment
		internal const string TeamsMeetingReplacedMessage =
			"Your appointment has been updated, so this meeting has been replaced. You'll receive a new invite shortly.";

		private void QueueTeamsMeetingAttach(int invitationId, int attempt)
		{
			// No background controller means no attach ever runs, and the link keeps whatever
			// Teams status it was given. An attempt index past the table is ignored, which bounds
			// the retries.
			if (_background == null || attempt >= TeamsAttachDelays.Length)
				return;

			_background.StartAsync<ISchedulingInvitationsController>(
				c => c.AttachTeamsMeetingAsync(invitationId, attempt),
				TeamsAttachDelays[attempt]);
		}

		// Attaches the Teams meeting to the ConnectWise appointment. When the work isn't finished
		// (the appointment wasn't findable yet), the next attempt is queued. Never throws: the
		// booking itself already succeeded, and a customer never sees this work.
		public async Task AttachTeamsMeetingAsync(int invitationId, int attempt)
		{
			var publicLink = _publicLinksController.GetPublicLinkDataById<BookMeetingData>(invitationId);
			// A closed link, or one with no appointment, ends the chain quietly, with no status
			// change and no retry.
			if (publicLink?.Data is null || publicLink.Data.Status == BookMeetingStatus.Cancelled || publicLink.Data.ScheduleId is null)
				return; // Link or appointment is gone; nothing to attach to

			var data = publicLink.Data;
			// The schedule id is captured before the slow Graph work starts. SaveTeamsMeeting
			// compares it with the link as stored afterwards, so a meeting attached to an
			// appointment that has since been moved or replaced is never written back onto the
			// link.
			int? scheduleId = data.ScheduleId;
			// Attempts are numbered from 0, one per entry in TeamsAttachDelays. With six delays,
			// attempt 5 is the last one, and after it no further attempt is queued.
			bool lastAttempt = attempt >= TeamsAttachDelays.Length - 1;

			bool finished;
			try
			{
				finished = await TryAttachTeamsMeeting(data, publicLink.Link, lastAttempt);
			}
			catch (Exception ex)
			{
				_taskManager.WriteError(ex, $"Ticket {data.TicketId}: attaching the Teams meeting to the appointment failed (attempt {attempt + 1}).");
				// A throw on an earlier attempt is retried like an event that has not synced yet.
				// Only the last attempt turns it into "Failed".
				finished = lastAttempt;
				if (finished)
					data.TeamsMeetingStatus = "Failed";
			}

			// This runs after every attempt, finished or not, so a "Pending" status or partial
			// meeting fields reach the stored link. It writes nothing once the link's appointment
			// has changed or the link is closed.
			SaveTeamsMeeting(invitationId, scheduleId, data);

			// Each retry waits for the next, longer delay: 20 s, 40 s, 60 s, 90 s, 2 min, then 3
			// min. That is about nine and a half minutes in all before giving up.
			if (!finished)
				QueueTeamsMeetingAttach(invitationId, attempt + 1);
		}

		// Returns whether the work is finished — attached, or given up on. False means the
		// appointment wasn't findable yet and the task should come back.
		internal async Task<bool> TryAttachTeamsMeeting(BookMeetingData data, string invitationToken, bool lastAttempt)
		{
			if (!TeamsMeetingsConfigured() || data?.ScheduledTime is null)
				return true;

			var member = DescribeMember(data.AssignedTechnicianMemberId);
			// A member lookup failure is retried until the last attempt, and only then recorded as
			// "Failed" with a log entry.
			if (member is null)
				return GiveUpOrRetry(data, lastAttempt, "Failed", $"ConnectWise could not describe technician {data.AssignedTechnicianMemberId}");

			var (start, end) = AppointmentWindow(data);

			// Decided per technician from their ConnectWise calendar sync: two meetings for the
			// same appointment must never happen
			switch (CalendarSyncGate(member))
			{
				case CalendarSync.DirectionNotAllowed:
					data.TeamsMeetingStatus = "SyncDirectionNotAllowed";
					AddTeamsNote(data.TicketId,
						$"No Teams meeting was added to this appointment: {DescribeEngineer(member)}'s ConnectWise calendar sync is " +
						$"\"{member.CalendarSyncDirectionName ?? "not Bi-Directional"}\", which would overwrite it. Set it to Bi-Directional to have the Teams meeting added automatically.");
					return true;
				case CalendarSync.Off:
					return await SendOwnInvite(data, member, invitationToken, start, end);
			}

			// Bi-directional sync: ConnectWise's appointment is copied into Outlook, and Teams is
			// added to that event
			string? mailbox = SyncedMailbox(member);
			// Only a meeting attached by this path to the same appointment is looked up again. An
			// own invite, or one left over from an older appointment, falls through to a fresh
			// search.
			if (!string.IsNullOrEmpty(data.TeamsMeetingId) && data.TeamsMeetingScheduleId == data.ScheduleId
				&& data.TeamsMeetingSource == "ConnectWise")
			{
				// The organizer recorded with the meeting is preferred, so a later change to the
				// member's mailbox fields does not send the lookup to a different calendar.
				string organizer = data.TeamsMeetingOrganizer ?? mailbox!;
				var attached = await _teamsMeetings.GetEventAsync(organizer, data.TeamsMeetingId!);
				// A missing event and a cancelled one are treated alike: the fields are cleared
				// and the search below starts over.
				if (attached is { IsCancelled: false })
				{
					// The event has no join link (any more): add Teams to it again
					if (string.IsNullOrEmpty(attached.JoinUrl))
						await AddTeamsMeeting(data, member, organizer, attached.Id);
					else
					{
						data.TeamsJoinUrl = attached.JoinUrl;
						data.TeamsMeetingStatus = "Attached";
					}

					return true;
				}

				// Cancelled or deleted in Outlook: start over below
				ClearTeamsMeeting(data);
			}

			// The search window is widened by the one-minute tolerance on each side, so an event
			// whose times the sync shifted slightly is still returned, then filtered by Close
			// below.
			var found = await _teamsMeetings.FindEventsAsync(mailbox!, start - TimeTolerance, end + TimeTolerance);
			var (existing, ambiguous) = MatchSyncedEvent(found, data.TicketId, start, end);
			// On ambiguity the work is finished, not retried. Waiting would not reduce the number
			// of matching events.
			if (ambiguous)
			{
				data.TeamsMeetingStatus = "Ambiguous";
				AddTeamsNote(data.TicketId, $"No Teams meeting was added: more than one event in {DescribeEngineer(member)}'s calendar at this time names ticket {data.TicketId}, so none was changed.");
				return true;
			}

			// No event: the sync hasn't carried the appointment across yet, or it went somewhere else
			if (existing is null)
			{
				// An event that has not been found is the one case that retries. The sync may
				// simply not have copied the appointment yet.
				if (!lastAttempt)
				{
					data.TeamsMeetingStatus = "Pending";
					return false;
				}

				data.TeamsMeetingStatus = "NotFound";
				AddTeamsNote(data.TicketId, $"No Teams meeting was added: ConnectWise's appointment never appeared in {DescribeEngineer(member)}'s Outlook calendar. Check their ConnectWise calendar sync.");
				return true;
			}

			await AddTeamsMeeting(data, member, mailbox!, existing.Id);
			return true;
		}

		private async Task AddTeamsMeeting(BookMeetingData data, ConnectWiseSystemMember member, string mailbox, string eventId)
		{
			// ConnectWise writes the appointment's text as plain text; format it first so the join
			// block sits in readable markup
			await FormatSyncedBody(mailbox, eventId, data.TicketId);

			// Teams is added to the synced event itself, so it keeps the appointment's summary and time
			var meeting = await _teamsMeetings.AddTeamsToEventAsync(mailbox, eventId);
			await OpenLobby(meeting, data.TicketId);
			Record(data, meeting, "ConnectWise");
			data.TeamsMeetingStatus = "Attached";
			AddTeamsNote(data.TicketId, $"Teams meeting added to {DescribeEngineer(member)}'s appointment." +
				(string.IsNullOrEmpty(meeting.JoinUrl) ? "" : $"\r\nTeams meeting: {meeting.JoinUrl}"));
		}

		internal enum CalendarSync
		{
			BiDirectional,
			Off,
			DirectionNotAllowed
		}

		// The member API exposes the same settings ConnectWise shows on a member's "Calendar Sync"
		// tab. A member with no mailbox on file is treated as not syncing: there is then nowhere to
		// look for the event.
		internal static CalendarSync CalendarSyncGate(ConnectWiseSystemMember? member)
		{
			// A missing member, sync switched off, an unknown or "none" direction, or no usable
			// mailbox all count as no sync. In that case an own invite is sent instead of waiting
			// for a synced event.
			if (member is null || !member.CalendarSyncEnabled
				|| member.CalendarSyncDirectionId is null || member.CalendarSyncDirectionId == NoCalendarSyncDirection
				|| string.IsNullOrWhiteSpace(SyncedMailbox(member)))
			{
				return CalendarSync.Off;
			}

			// Any other direction id is neither "none" nor bi-directional. It gets no meeting at
			// all, because the sync would overwrite an event that had one added.
			return member.CalendarSyncDirectionId == BiDirectionalCalendarSync ? CalendarSync.BiDirectional : CalendarSync.DirectionNotAllowed;
		}

		// Where the member's appointments are looked for, first address on file wins
		internal static string? SyncedMailbox(ConnectWiseSystemMember? member) =>
			new[] { member?.Office365UserId, member?.Office365Mailbox, member?.Email }
				.FirstOrDefault(m => !string.IsNullOrWhiteSpace(m))?.Trim();

		// An event is the appointment only if it says so: it must be organised by the mailbox,
		// not cancelled, at the appointment's time, and name the ticket number
		internal static (CalendarEventInfo? Event, bool Ambiguous) MatchSyncedEvent(
			IEnumerable<CalendarEventInfo> events, int ticketId, DateTime startUtc, DateTime endUtc)
		{
			// The lookarounds demand a whole number. Ticket 123 matches "Ticket# 123 -" but not
			// "1234" or "51230".
			var ticketNumber = new Regex($"(?<!\\d){ticketId}(?!\\d)", RegexOptions.CultureInvariant);

			// Every condition must hold at once, so an event organised by someone else, or a
			// cancelled copy, never counts even at the right time.
			var matches = (events ?? Enumerable.Empty<CalendarEventInfo>()).Where(e =>
				e != null && e.IsOrganizer && !e.IsCancelled
				&& Close(e.StartUtc, startUtc) && Close(e.EndUtc, endUtc)
				&& (ticketNumber.IsMatch(e.Subject ?? "") || ticketNumber.IsMatch(e.Body ?? ""))).ToList();

			// Two or more candidates are reported as ambiguous rather than choosing one, so no
			// unrelated event gets a Teams meeting added to it.
			return matches.Count switch
			{
				0 => (null, false),
				1 => (matches[0], false),
				_ => (null, true)
			};
		}

		/// <summary>
		/// Start and end must each lie within one minute of the appointment's. An event five
		/// minutes off is treated as a different event.
		/// </summary>
		private static bool Close(DateTime a, DateTime b) => (a - b).Duration() <= TimeTolerance;

		// No calendar sync: nothing copies the appointment into Outlook, so the Teams meeting is
		// sent as an invite from the technician's own calendar.
		private async Task<bool> SendOwnInvite(BookMeetingData data, ConnectWiseSystemMember member, string invitationToken,
			DateTime startUtc, DateTime endUtc)
		{
			// Own invites use the member's Email field only, not the Office 365 fields that
			// SyncedMailbox would try first.
			string? organizer = member.Email?.Trim();
			if (string.IsNullOrEmpty(organizer))
			{
				data.TeamsMeetingStatus = "Failed";
				_taskManager.WriteWarning($"Ticket {data.TicketId}: technician {data.AssignedTechnicianMemberId} has no calendar sync and no email in ConnectWise, so the appointment has no Teams meeting.");
				return true;
			}

			var meeting = await SendNewInvite(organizer!, data, invitationToken, startUtc, endUtc);

			Record(data, meeting, "Own");
			data.TeamsMeetingStatus = "Attached";
			if (!string.IsNullOrEmpty(meeting.JoinUrl))
				AddTeamsNote(data.TicketId, $"Teams invite sent from {DescribeEngineer(member)}'s calendar (they have no ConnectWise calendar sync).\r\nTeams meeting: {meeting.JoinUrl}");

			return true;
		}

		// The ticket's contact is invited when the ticket has an email; otherwise the invite stays
		// in the technician's calendar only
		private async Task<TeamsMeeting> SendNewInvite(string organizer, BookMeetingData data, string invitationToken,
			DateTime startUtc, DateTime endUtc)
		{
			var ticket = await TryGetTicket(data.TicketId);

			string? email = ticket?.ContactEmailAddress?.Trim();
			// The meeting is still created without an attendee, so the technician has the join
			// link.
			if (string.IsNullOrEmpty(email))
				_taskManager.WriteWarning($"Ticket {data.TicketId}: the ticket has no contact email, so the Teams invite is in the technician's calendar only.");

			var meeting = await _teamsMeetings.CreateAsync(organizer, new TeamsInvite
			{
				Subject = TeamsInviteContent.Subject(data.TicketId, ticket?.Summary),
				BodyHtml = TeamsInviteContent.BodyHtml(data.TicketId, ticket?.Summary, string.IsNullOrEmpty(invitationToken) ? null : BuildInvitationUrl(invitationToken)),
				StartUtc = startUtc,
				EndUtc = endUtc,
				AttendeeEmail = email
			});
			await OpenLobby(meeting, data.TicketId);
			return meeting;
		}

		private async Task FormatSyncedBody(string mailbox, string eventId, int ticketId)
		{
			try
			{
				await _teamsMeetings.WriteSyncedBodyAsHtmlAsync(mailbox, eventId);
			}
			catch (Exception ex)
			{
				// The meeting still works: ConnectWise's own body reaches the customer intact,
				// just as plain text
				_taskManager.WriteWarning(ex, $"Ticket {ticketId}: the appointment's text could not be formatted; the Teams meeting is added with ConnectWise's plain text.");
			}
		}

		// The customer follows a link they were sent and should not sit waiting to be admitted.
		// A refused call is not a failed meeting: the join link still reaches the customer.
		private async Task OpenLobby(TeamsMeeting? meeting, int ticketId)
		{
			// A meeting without a join link has no lobby to open.
			if (string.IsNullOrEmpty(meeting?.JoinUrl))
				return;

			try
			{
				await _teamsMeetings.LetEveryoneSkipTheLobbyAsync(meeting);
			}
			catch (Exception ex)
			{
				_taskManager.WriteWarning(ex, $"Ticket {ticketId}: the Teams meeting was set up, but its lobby could not be opened; the customer will wait for the technician to admit them.");
			}
		}

		// A move keeps the meeting that is already running rather than starting a second one for
		// the same appointment, and sends the customer the new time. A meeting the technician
		// deleted in Outlook is replaced: asking for it by id would only ever fail again.
		private async Task<TeamsMeeting> MoveOrResend(TeamsMeeting existing, BookMeetingData data, string invitationToken,
			DateTime startUtc, DateTime endUtc)
		{
			try
			{
				return await _teamsMeetings.MoveAsync(existing, startUtc, endUtc);
			}
			catch (Microsoft.Graph.Models.ODataErrors.ODataError ex) when (ex.ResponseStatusCode == (int)HttpStatusCode.NotFound)
			{
				return await SendNewInvite(existing.Organizer, data, invitationToken, startUtc, endUtc);
			}
		}

		private async Task<ConnectWiseApiTicket?> TryGetTicket(int ticketId)
		{
			try
			{
				return await _connectWiseController.TryGetTicketAsync(ticketId);
			}
			catch (Exception ex)
			{
				_taskManager.WriteWarning(ex, $"Ticket {ticketId}: could not read the ticket for its Teams meeting.");
				return null;
			}
		}

		// Recorded only while the task still owns the appointment: a slow Graph call must not put a
		// meeting id back on a link whose appointment was moved or cancelled while it was running
		private void SaveTeamsMeeting(int invitationId, int? scheduleId, BookMeetingData data)
		{
			var publicLink = _publicLinksController.GetPublicLinkDataById<BookMeetingData>(invitationId);
			// Both a different schedule id and a closed link mean this task no longer owns the
			// appointment. The stored link is then left exactly as the newer action wrote it.
			if (publicLink?.Data is null || publicLink.Data.ScheduleId != scheduleId || publicLink.Data.Status == BookMeetingStatus.Cancelled)
			{
				// This warns only when this run produced a meeting the stored link does not
				// already hold. A run that attached nothing stays silent.
				if (publicLink?.Data is not null && !string.IsNullOrEmpty(data.TeamsMeetingId) && data.TeamsMeetingId != publicLink.Data.TeamsMeetingId)
					// The meeting just attached is not recorded on the link
					_taskManager.WriteWarning($"Ticket {data.TicketId}: the appointment changed while its Teams meeting was being attached; the next attach handles the new one.");
				return;
			}

			publicLink.Data.TeamsMeetingId = data.TeamsMeetingId;
			publicLink.Data.TeamsMeetingOrganizer = data.TeamsMeetingOrganizer;
			publicLink.Data.TeamsJoinUrl = data.TeamsJoinUrl;
			publicLink.Data.TeamsMeetingICalUId = data.TeamsMeetingICalUId;
			publicLink.Data.TeamsMeetingScheduleId = data.TeamsMeetingScheduleId;
			publicLink.Data.TeamsMeetingSource = data.TeamsMeetingSource;
			publicLink.Data.TeamsMeetingStatus = data.TeamsMeetingStatus;
			_publicLinksController.UpdatePublicLink(publicLink);
		}

		private static void Record(BookMeetingData data, TeamsMeeting meeting, string source)
		{
			data.TeamsMeetingId = meeting.Id;
			data.TeamsMeetingOrganizer = meeting.Organizer;
			// A join link already known is kept when the meeting reports none
			data.TeamsJoinUrl = string.IsNullOrEmpty(meeting.JoinUrl) ? data.TeamsJoinUrl : meeting.JoinUrl;
			data.TeamsMeetingICalUId = meeting.ICalUId;
			// The meeting is tied to the schedule id current at recording time. That id is what
			// later decides whether a move counts as "the same appointment".
			data.TeamsMeetingScheduleId = data.ScheduleId;
			data.TeamsMeetingSource = source;
		}

		private static void ClearTeamsMeeting(BookMeetingData data)
		{
			data.TeamsMeetingId = null;
			data.TeamsMeetingOrganizer = null;
			data.TeamsJoinUrl = null;
			data.TeamsMeetingICalUId = null;
			data.TeamsMeetingScheduleId = null;
			data.TeamsMeetingSource = null;
		}

		private static TeamsMeeting Meeting(BookMeetingData data) =>
			new TeamsMeeting
			{
				Id = data.TeamsMeetingId,
				Organizer = data.TeamsMeetingOrganizer ?? "",
				JoinUrl = data.TeamsJoinUrl ?? "",
				ICalUId = data.TeamsMeetingICalUId ?? ""
			};

		private static (DateTime Start, DateTime End) AppointmentWindow(BookMeetingData data)
		{
			var start = RescheduleNotes.AsUtc(data.ScheduledTime!.Value);
			// A link with no positive recorded length still gets a meeting, 30 minutes long.
			int minutes = data.ScheduleDurationInMinutes is > 0 ? data.ScheduleDurationInMinutes.Value : DefaultTeamsMeetingMinutes;

			return (start, start.AddMinutes(minutes));
		}

		// A failure that will never fix itself is handled the moment the attempts run out.
		// Returns true when the work is finished.
		private bool GiveUpOrRetry(BookMeetingData data, bool lastAttempt, string status, string reason)
		{
			// Before the last attempt nothing is written to the status or the log, so a transient
			// failure leaves no trace.
			if (!lastAttempt)
				return false;

			data.TeamsMeetingStatus = status;
			_taskManager.WriteWarning($"Ticket {data.TicketId}: no Teams meeting was added — {reason}.");
			return true;
		}

		private bool TeamsMeetingsConfigured()
		{
			try
			{
				return _teamsMeetings?.IsConfigured == true;
			}
			catch (Exception ex)
			{
				_taskManager.WriteWarning(ex, "Scheduling invitations: could not read the Microsoft Teams Meetings settings.");
				return false;
			}
		}

	private static string DescribeEngineer(ConnectWiseSystemMember member)
	{
		if (!string.IsNullOrWhiteSpace($"{member.FirstName} {member.LastName}"))
			return $"{member.FirstName} {member.LastName}".Trim();

		return member.Identifier;
	}

	private void AddTeamsNote(int ticketId, string note)
	{
		try
		{
			_connectWiseController.AddInternalNote(ticketId, note);
		}
		catch (Exception ex)
		{
			_taskManager.WriteWarning(ex, $"Ticket {ticketId}: could not add the Teams meeting note.");
		}
	}

	// When the appointment is cancelled or its link closed, its Teams meeting is cancelled too
	internal async Task RemoveTeamsMeeting(BookMeetingData? data)
	{
		// This checks only that a service exists, not IsConfigured. A link with a recorded meeting
		// has it cancelled even if Teams is switched off now.
		if (_teamsMeetings is null || string.IsNullOrEmpty(data?.TeamsMeetingId))
			return;

		// The fields are cleared even when the cancel failed, because CancelTeamsInviteQuietly
		// logs the failure instead of throwing.
		await CancelTeamsInviteQuietly(Meeting(data), data.TicketId, "This appointment has been cancelled.");
		ClearTeamsMeeting(data);
	}

	private async Task CancelTeamsInviteQuietly(TeamsMeeting meeting, int ticketId, string comment)
	{
		try
		{
			await _teamsMeetings.CancelAsync(meeting, comment);
		}
		catch (Exception ex)
		{
			_taskManager.WriteError(ex, $"Ticket {ticketId}: could not cancel Teams meeting {meeting.Id} of {meeting.Organizer}; it may still be on the customer's calendar.");
		}
	}
		#endregion

		#region Mapping & Internal Methods

		// Whether a booking link still leads anywhere, in one place: the booking page, the calendar
		// read and the escalate endpoint all have to agree
		internal async Task<SchedulingInvitationLinkState> ResolveLinkState(PublicLink<BookMeetingData>? publicLink)
		{
			if (publicLink?.Data is null)
				return SchedulingInvitationLinkState.Invalid;

			// The checks run from cheapest to dearest. Expiry and a closed status decide without a
			// request, and only an otherwise live link costs a ticket read.
			if (publicLink.ExpirationDate < DateTimeOffset.UtcNow)
				return SchedulingInvitationLinkState.Expired;

			if (publicLink.Data.Status == BookMeetingStatus.Cancelled)
				return SchedulingInvitationLinkState.Cancelled;

			// A closed/resolved ticket means anyone holding the link could move or re-point the
			// appointment on a finished job
			if (await IsTicketClosed(publicLink.Data.TicketId))
				return SchedulingInvitationLinkState.TicketClosed;

			return SchedulingInvitationLinkState.Active;
		}

		// Fail open: an unreadable ticket blocks nothing.
		private async Task<bool> IsTicketClosed(int ticketId)
		{
			try
			{
				return (await _connectWiseController.TryGetTicketAsync(ticketId))?.IsClosed == true;
			}
			catch (Exception ex)
			{
				_taskManager.WriteWarning(ex, $"Ticket {ticketId}: could not read the ticket to check whether it is closed; the booking link stays usable.");
				// If the ticket cannot be read, the link is treated as active.
				return false;
			}
		}

		// A booking link lives at least seven days from now, and at least until its appointment starts.
		internal static DateTimeOffset LinkExpiry(
			DateTimeOffset now, DateTime? appointmentUtc, DateTimeOffset? current = default)
		{
			// For example, an appointment 3 days out gives an expiry of now plus 7 days. An
			// appointment 20 days out gives an expiry at its start. A current expiry 30 days out
			// is kept as it is.
			var expiry = now.AddDays(MinimumLinkLifetimeDays);
			if (appointmentUtc is { } appointment)
			{
				// A Kind-less or local time is first taken as UTC, so the comparison with the
				// 7-day floor is made in one zone.
				var appointmentExpiry = new DateTimeOffset(RescheduleNotes.AsUtc(appointment));
				if (appointmentExpiry > expiry)
					expiry = appointmentExpiry;
			}

			// Never earlier than what the link already had
			return current is { } existing && existing > expiry ? existing : expiry;
		}

		private void RecordCustomerVisit(PublicLink<BookMeetingData> publicLink)
		{
			// The first visit always moves Pending to Accessed and saves. Later visits save at
			// most once a minute, which limits writes when a page is reloaded repeatedly.
			if (publicLink.Data.Status == BookMeetingStatus.Pending)
				publicLink.Data.Status = BookMeetingStatus.Opened;
			else if (publicLink.Data.LastInteractionTimestamp >= DateTime.UtcNow.AddMinutes(-1))
				return;

			publicLink.Data.LastInteractionTimestamp = DateTime.UtcNow;
			_publicLinksController.UpdatePublicLink(publicLink);
		}

		private SchedulingInvitation MapToSchedulingInvitation(PublicLink<BookMeetingData> publicLink, string? linkBase = null)
        {
            return new SchedulingInvitation
            {
                InvitationUrl = linkBase is null ? null : linkBase + publicLink.Link,
                SchedulingInvitationId = publicLink.Id,
                UserId = publicLink.UserId,
                TicketId = publicLink.Data.TicketId,
                AssignedTechnicianMemberId = publicLink.Data.AssignedTechnicianMemberId,
                ScheduledTime = publicLink.Data.ScheduledTime,
                AlternatePhoneNumber = publicLink.Data.AlternatePhoneNumber,
                ScheduleDurationInMinutes = publicLink.Data.ScheduleDurationInMinutes,
                ScheduleId = publicLink.Data.ScheduleId,
                Status = ResolveStatus(publicLink),
                LastInteractionTimestamp = publicLink.Data.LastInteractionTimestamp,
                MembersAndScoresJson = publicLink.Data.MembersAndScoresJson,
                TeamsJoinUrl = publicLink.Data.TeamsJoinUrl,
                TeamsMeetingStatus = publicLink.Data.TeamsMeetingStatus,
                InvitationToken = publicLink.Link,
                CreatedDate = publicLink.CreatedDate.DateTime,
                ExpiredAt = publicLink.ExpirationDate.DateTime,
                SchedulingGroupId = publicLink.Data.SchedulingGroupId,
                ReschedulePolicy = publicLink.Data.ReschedulePolicy
            };
        }

        private static SchedulingInvitationStatus ResolveStatus(PublicLink<BookMeetingData> publicLink)
        {
            // Status is recorded on actions, not expiration; an untouched or only visited link past
            // its expiry shows as Expired
            // BookMeetingStatus and SchedulingInvitationStatus share their numbers (Pending 0 ... Completed 5).
            SchedulingInvitationStatus status = (SchedulingInvitationStatus)publicLink.Data.Status;
            if ((status == SchedulingInvitationStatus.Pending || status == SchedulingInvitationStatus.Opened) && publicLink.ExpirationDate < DateTimeOffset.UtcNow)
                return SchedulingInvitationStatus.Expired;

            return status;
        }

        #endregion
    }
}

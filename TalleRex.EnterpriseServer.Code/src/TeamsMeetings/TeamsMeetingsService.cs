/*
 * Creates, moves, cancels and reads Outlook calendar events in an organizer's mailbox through
 * Microsoft Graph, turning them into Teams online meetings and returning TeamsMeeting or
 * CalendarEventInfo values. Every Graph call goes through Client, which reads the tenant, client
 * id and secret from system settings on each call and reuses one cached GraphServiceClient per
 * credential set. Events are created and read with a preference for immutable ids, so the id kept
 * in a TeamsMeeting can be used for the later move, cancel and lobby calls. Reads also prefer UTC
 * times, which ParseUtc needs to turn event times into DateTime values.
 */
using System.Collections.Concurrent;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.System;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.MailboxArchiving.ApiClients;
using TalleRex.EnterpriseServer.Code.System;
using Microsoft.Graph;
using Microsoft.Graph.Models;
using Microsoft.Graph.Models.ODataErrors;
using Microsoft.Graph.Users.Item;
using Microsoft.Graph.Users.Item.Events;
using Microsoft.Graph.Users.Item.Events.Item;
using Microsoft.Graph.Users.Item.Events.Item.Cancel;
using Microsoft.Graph.Users.Item.OnlineMeetings;
using Microsoft.Graph.Users.Item.OnlineMeetings.Item;
using Microsoft.Kiota.Abstractions;

namespace TalleRex.EnterpriseServer.Code.TeamsMeetings
{
    /// <summary>
    /// Creates Teams meetings as Outlook calendar events created with
    /// <c>isOnlineMeeting</c>, authenticated with the application registration
    /// kept in System Settings.
    /// </summary>
    public class TeamsMeetingsService : ITeamsMeetingsService
    {
        /// <summary>
        /// Static, so every instance of the service shares it. Each entry is keyed by CacheKey and
        /// built on first use by Client.
        /// </summary>
        private static readonly ConcurrentDictionary<string, GraphServiceClient> Clients = new ConcurrentDictionary<string, GraphServiceClient>();

        /// <summary>
        /// Resolved only when ReadCredentials first touches Value.
        /// </summary>
        private readonly Defer<ISystemController> _systemController;

        public TeamsMeetingsService(Defer<ISystemController> systemController)
        {
            _systemController = systemController;
        }

        /// <summary>
        /// Prefer header value that asks Graph for immutable event ids.
        /// </summary>
        private const string ImmutableIds = "IdType=\"ImmutableId\"";
        /// <summary>
        /// Prefer header value that asks Graph to return event times in UTC. ParseUtc rejects times
        /// in any other zone.
        /// </summary>
        private const string UtcTimes = "outlook.timezone=\"UTC\"";

        /// <summary>
        /// Requested on the synced-invite read so the body comes back as plain text.
        /// </summary>
        private const string PlainTextBody = "outlook.body-content-type=\"text\"";

        /// <summary>
        /// The fields read for every calendar event.
        /// </summary>
        private static readonly string[] EventFields = new string[] { "id", "iCalUId", "subject", "body", "start", "end", "isOrganizer", "isCancelled", "onlineMeeting", "attendees" };

        /// <summary>
        /// Reads the settings on every call. True only when all three credential values are
        /// non-empty after trimming.
        /// </summary>
        public bool IsConfigured => ReadCredentials() != null;

        public async Task<TeamsMeeting> CreateAsync(string organizerUpn, TeamsInvite invite)
        {
            // The organizer is required, but the attendee is optional.
            if (String.IsNullOrWhiteSpace(organizerUpn))
            {
                throw new ArgumentException("The technician has no email address to create the Teams invite under.", nameof(organizerUpn));
            }

            string organizer = organizerUpn.Trim();
            List<Attendee> attendees = new List<Attendee>();
            // A blank attendee email leaves the list empty. Such an event is the case that
            // CancelAsync handles by deleting it.
            if (!String.IsNullOrWhiteSpace(invite.AttendeeEmail))
            {
                attendees.Add(new Attendee
                {
                    EmailAddress = new EmailAddress { Address = invite.AttendeeEmail.Trim() },
                    Type = AttendeeType.Required
                });
            }

            // Start and End go out as UTC wall-clock strings tagged "UTC" (see Utc). The
            // immutable-id preference makes created.Id stable for later calls.
            Microsoft.Graph.Models.Event created = await Client().Users[organizer].Events.PostAsync(new Microsoft.Graph.Models.Event
            {
                Subject = invite.Subject,
                Body = new ItemBody { ContentType = BodyType.Html, Content = invite.BodyHtml },
                Start = Utc(invite.StartUtc),
                End = Utc(invite.EndUtc),
                Attendees = attendees,
                // An online-meeting event, with other participants not allowed to
                // propose a new time.
                IsOnlineMeeting = true,
                OnlineMeetingProvider = OnlineMeetingProviderType.TeamsForBusiness,
                AllowNewTimeProposals = false,
                ShowAs = FreeBusyStatus.Busy,
                ResponseRequested = true
            }, config => config.Headers.Add("Prefer", ImmutableIds));

            // Missing response fields become empty strings, so callers test for empty rather than
            // null.
            TeamsMeeting meeting = new TeamsMeeting
            {
                Id = created?.Id ?? String.Empty,
                JoinUrl = created?.OnlineMeeting?.JoinUrl ?? string.Empty,
                Organizer = organizer,
                ICalUId = created?.ICalUId ?? String.Empty
            };

            // The create response may lack the join URL. One extra read of id and onlineMeeting
            // fills it in when an id exists. If the URL is still missing, JoinUrl stays empty.
            if (String.IsNullOrEmpty(meeting.JoinUrl) && !String.IsNullOrEmpty(meeting.Id))
            {
                Microsoft.Graph.Models.Event read = await ReadEvent(meeting);
                meeting.JoinUrl = read?.OnlineMeeting?.JoinUrl ?? string.Empty;
            }

            return meeting;
        }

        public async Task<TeamsMeeting> MoveAsync(TeamsMeeting meeting, DateTime startUtc, DateTime endUtc)
        {
            // The join URL comes back unchanged, so a technician who joined early does
            // not lose their room to a moved appointment.
            Microsoft.Graph.Models.Event updated = await Client().Users[meeting.Organizer].Events[meeting.Id].PatchAsync(
                new Microsoft.Graph.Models.Event { Start = Utc(startUtc), End = Utc(endUtc) });

            // Id, Organizer and ICalUId are copied from the input. The old join URL is kept
            // whenever the patch response carries none.
            return new TeamsMeeting
            {
                Id = meeting.Id,
                JoinUrl = String.IsNullOrEmpty(updated?.OnlineMeeting?.JoinUrl) ? meeting.JoinUrl : updated.OnlineMeeting.JoinUrl,
                Organizer = meeting.Organizer,
                ICalUId = meeting.ICalUId
            };
        }

        public async Task CancelAsync(TeamsMeeting meeting, string comment)
        {
            // Built once so that the cancel and the fallback delete target the same event.
            EventItemRequestBuilder item = Client().Users[meeting.Organizer].Events[meeting.Id];
            try
            {
                // The comment goes out with the cancellation notice.
                await item.Cancel.PostAsync(new CancelPostRequestBody { Comment = comment });
            }
            catch (ODataError error) when (error.ResponseStatusCode == 404)
            {
                // Already gone. Nothing left to cancel.
            }
            catch (ODataError error) when (error.ResponseStatusCode == 400)
            {
                // The organized event has no attendees, so there are no participants to
                // notify and Graph refuses the cancellation — delete it instead.
                await item.DeleteAsync();
            }
        }

        /// <summary>
        /// Lets everyone who joins the invite's Teams meeting bypass the lobby.
        /// </summary>
        public async Task LetEveryoneSkipTheLobbyAsync(TeamsMeeting meeting)
        {
            if (String.IsNullOrEmpty(meeting.JoinUrl))
            {
                throw new InvalidOperationException("The invite has no Teams link yet, so its lobby cannot be set.");
            }

            // The meeting is found through the organizer's online meetings, filtered on
            // the join link.
            UserItemRequestBuilder organizer = Client().Users[meeting.Organizer];
            // There is no direct link from the event to the online meeting here, so the join URL
            // is the lookup key.
            OnlineMeetingCollectionResponse onlineMeetings = await organizer.OnlineMeetings.GetAsync(request =>
            {
                // Single quotes are doubled as OData string literals require. For example, a URL
                // containing a'b is sent as 'a''b'.
                request.QueryParameters.Filter = "JoinWebUrl eq '" + meeting.JoinUrl.Replace("'", "''") + "'";
            });

            // The first match is used. An empty or null result throws.
            OnlineMeeting onlineMeeting = onlineMeetings?.Value?.FirstOrDefault()
                ?? throw new InvalidOperationException("The Teams meeting of the invite was not found.");

            // The patch body sets only LobbyBypassSettings.
            await organizer.OnlineMeetings[onlineMeeting.Id].PatchAsync(new OnlineMeeting
            {
                LobbyBypassSettings = new LobbyBypassSettings { Scope = LobbyBypassScope.Everyone }
            });
        }

        /// <summary>
        /// Calendar reads answer in the mailbox's time zone by default, which for mailboxes
        /// of these invites is the organizer's local one — hence the header.
        /// </summary>
        public async Task<IReadOnlyList<CalendarEventInfo>> FindEventsAsync(string mailbox, DateTime fromUtc, DateTime toUtc)
        {
            // calendarView returns the occurrences that fall between the two instants. With Top
            // set to 50 and no next link followed, at most 50 events come back per call.
            EventCollectionResponse response = await Client().Users[mailbox].CalendarView.GetAsync(request =>
            {
                request.QueryParameters.StartDateTime = IsoUtc(fromUtc);
                request.QueryParameters.EndDateTime = IsoUtc(toUtc);
                request.QueryParameters.Select = EventFields;
                request.QueryParameters.Top = 50;
                // Both preferences are sent as values of the Prefer header, so ids are immutable
                // and times come back in UTC for ParseUtc.
                request.Headers.Add("Prefer", ImmutableIds);
                request.Headers.Add("Prefer", UtcTimes);
            });

            // A null page gives an empty list rather than null.
            return (response?.Value ?? new List<Microsoft.Graph.Models.Event>()).Select(ToInfo).ToList();
        }

        /// <summary>
        /// Returns null when Graph answers 404 or returns no event, so callers can treat "gone"
        /// without catching.
        /// </summary>
        public async Task<CalendarEventInfo> GetEventAsync(string mailbox, string eventId)
        {
            try
            {
                Microsoft.Graph.Models.Event e = await Client().Users[mailbox].Events[eventId].GetAsync(request =>
                {
                    request.QueryParameters.Select = EventFields;
                    request.Headers.Add("Prefer", ImmutableIds);
                    request.Headers.Add("Prefer", UtcTimes);
                });

                return e == null ? null : ToInfo(e);
            }
            catch (ODataError error) when (error.ResponseStatusCode == 404)
            {
                return null;
            }
        }

        /// <summary>
        /// Reading first supplies the iCalUId and any existing join URL. A missing event throws
        /// before anything is written.
        /// </summary>
        public async Task<TeamsMeeting> AddTeamsToEventAsync(string mailbox, string eventId)
        {
            // The event must already be there.
            CalendarEventInfo current = await GetEventAsync(mailbox, eventId)
                ?? throw new InvalidOperationException("The appointment is no longer in the technician's calendar.");

            Microsoft.Graph.Users.Item.Events.Item.EventItemRequestBuilder builder = Client().Users[mailbox].Events[eventId];
            await builder.PatchAsync(
                new Microsoft.Graph.Models.Event { IsOnlineMeeting = true, OnlineMeetingProvider = OnlineMeetingProviderType.TeamsForBusiness },
                config => config.Headers.Add("Prefer", ImmutableIds));

            string joinUrl = current.JoinUrl;
            // This loop is skipped when the event already had a join URL. Otherwise attempt 0
            // reads at once, attempt 1 waits 2 s and attempt 2 waits 4 s. That is at most three
            // reads and 6 s of waiting. After that, JoinUrl is returned empty.
            for (int attempt = 0; String.IsNullOrEmpty(joinUrl) && attempt < 3; attempt++)
            {
                // Graph creates the meeting behind the event write, so its join URL
                // can trail the event for a moment.
                if (attempt > 0) await Task.Delay(TimeSpan.FromSeconds(2 * attempt));
                joinUrl = (await GetEventAsync(mailbox, eventId))?.JoinUrl ?? string.Empty;
            }

            // The mailbox becomes the organizer, because the event is patched in that mailbox.
            return new TeamsMeeting
            {
                Id = eventId,
                JoinUrl = joinUrl,
                Organizer = mailbox,
                ICalUId = current.ICalUId
            };
        }

        /// <summary>
        /// Returns true only when the body was rewritten as HTML.
        /// </summary>
        public async Task<bool> WriteSyncedBodyAsHtmlAsync(string mailbox, string eventId)
        {
            Microsoft.Graph.Users.Item.Events.Item.EventItemRequestBuilder builder = Client().Users[mailbox].Events[eventId];

            // Only body and isOnlineMeeting are read, and the body comes back as plain text, which
            // is what SyncedInviteBody.ToHtml is given.
            Microsoft.Graph.Models.Event current = await builder.GetAsync(request =>
            {
                request.QueryParameters.Select = new string[] { "body", "isOnlineMeeting" };
                request.Headers.Add("Prefer", ImmutableIds);
                request.Headers.Add("Prefer", PlainTextBody);
            });

            // Only appointments without a Teams meeting qualify.
            if (current == null || current.IsOnlineMeeting == true)
            {
                return false;
            }

            string html = SyncedInviteBody.ToHtml(current.Body?.Content);
            // A null result means nothing to write. The event is left untouched and false is
            // returned.
            if (html == null)
            {
                return false;
            }

            // Only the body is sent, marked as HTML.
            await builder.PatchAsync(
                new Microsoft.Graph.Models.Event { Body = new ItemBody { ContentType = BodyType.Html, Content = html } },
                config => config.Headers.Add("Prefer", ImmutableIds));

            return true;
        }

        /// <summary>
        /// Missing text fields become empty strings, missing flags become false and unreadable
        /// times become DateTime.MinValue. Attendees with blank addresses are dropped.
        /// </summary>
        private static CalendarEventInfo ToInfo(Microsoft.Graph.Models.Event e)
        {
            return new CalendarEventInfo
            {
                Id = e.Id ?? String.Empty,
                ICalUId = e.ICalUId ?? String.Empty,
                Subject = e.Subject ?? String.Empty,
                Body = e.Body?.Content ?? String.Empty,
                StartUtc = ParseUtc(e.Start),
                EndUtc = ParseUtc(e.End),
                IsOrganizer = e.IsOrganizer == true,
                IsCancelled = e.IsCancelled == true,
                JoinUrl = e.OnlineMeeting?.JoinUrl ?? string.Empty,
                AttendeeEmails = (e.Attendees ?? new List<Attendee>())
                    .Select(a => a.EmailAddress?.Address)
                    .Where(a => !String.IsNullOrWhiteSpace(a))
                    .Select(a => a)
                    .ToList()
            };
        }

        /// <summary>
        /// Graph answers in the time zone named next to it — UTC here, since that is the
        /// preference these reads carry. A value in any other zone cannot be normalized
        /// without a zone database, so it is reported as unreadable rather than guessed at.
        /// </summary>
        private static DateTime ParseUtc(DateTimeTimeZone value)
        {
            // Any zone other than UTC gives DateTime.MinValue; for example, "Pacific Standard
            // Time" does. The match is case-insensitive, so "utc" is accepted.
            if (value?.DateTime == null || !String.Equals(value.TimeZone, "UTC", StringComparison.OrdinalIgnoreCase))
                return DateTime.MinValue;

            // A string without an offset is read as UTC and returned with Kind Utc. A string with
            // an offset is converted to UTC.
            return DateTime.TryParse(value.DateTime, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out DateTime parsed)
                ? parsed
                : DateTime.MinValue;
        }

        /// <summary>
        /// SpecifyKind relabels the value without converting it. A Local 09:00 is sent as
        /// 09:00:00Z, so callers must pass UTC values.
        /// </summary>
        private static string IsoUtc(DateTime utc)
        {
            return DateTime.SpecifyKind(utc, DateTimeKind.Utc).ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Selects only id and onlineMeeting. CreateAsync uses it to fetch a join URL the create
        /// response lacked.
        /// </summary>
        private async Task<Microsoft.Graph.Models.Event> ReadEvent(TeamsMeeting meeting)
        {
            return await Client().Users[meeting.Organizer].Events[meeting.Id].GetAsync(request =>
            {
                request.QueryParameters.Select = new string[] { "id", "onlineMeeting" };
            });
        }

        /// <summary>
        /// No 'Z' suffix is written, because the zone travels separately in TimeZone.
        /// </summary>
        private static DateTimeTimeZone Utc(DateTime utc)
        {
            return new DateTimeTimeZone
            {
                DateTime = DateTime.SpecifyKind(utc, DateTimeKind.Utc).ToString("yyyy-MM-dd'T'HH:mm:ss", CultureInfo.InvariantCulture),
                TimeZone = "UTC"
            };
        }

        /// <summary>
        /// Reads the credentials on every call, so a settings change picks a new cached client on
        /// the next call. Incomplete settings throw.
        /// </summary>
        private GraphServiceClient Client()
        {
            (string tenantId, string clientId, string clientSecret) = ReadCredentials()
                ?? throw new InvalidOperationException("Microsoft Teams Meetings is not configured in System Settings.");

            string key = CacheKey((tenantId, clientId, clientSecret));
            // Under concurrent first calls, GetOrAdd may run the factory more than once, but only
            // one client is stored and returned.
            return Clients.GetOrAdd(key, _ => new MicrosoftGraphApiClientBase(clientId, clientSecret, tenantId).Client);
        }

        private (string tenantId, string clientId, string clientSecret)? ReadCredentials()
        {
            // The settings are looked up afresh on each call, including from IsConfigured.
            SystemSettings settings = _systemController.Value.GetSystemSettingsInternal("TeamsMeetingsSettings", true);
            string tenantId = settings?["TeamsMeetingsTenantId"]?.Trim();
            string clientId = settings?["TeamsMeetingsClientId"]?.Trim();
            string clientSecret = settings?["TeamsMeetingsClientSecret"]?.Trim();

            // If any one of the three values is missing, the result is null, which IsConfigured
            // and Client both treat as not configured.
            if (String.IsNullOrEmpty(tenantId) || String.IsNullOrEmpty(clientId) || String.IsNullOrEmpty(clientSecret))
            {
                return null;
            }

            return (tenantId, clientId, clientSecret);
        }

        /// <summary>
        /// The same app in another tenant must not share a client, and a rotated
        /// secret must not keep being presented with the old one.
        /// </summary>
        private static string CacheKey((string tenantId, string clientId, string clientSecret) c)
        {
            // The key carries a SHA-256 hash of the secret, as 64 hex characters, instead of the
            // secret itself. A changed secret yields a new key and so a new client.
            byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes(c.clientSecret));
            return $"{c.tenantId}|{c.clientId}|{Convert.ToHexString(hash)}";
        }
    }
}

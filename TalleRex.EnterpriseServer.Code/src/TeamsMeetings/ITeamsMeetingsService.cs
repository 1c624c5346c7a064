/*
 * Declares calendar and Teams meeting operations on mailboxes: creating, moving and cancelling
 * meetings, letting everyone skip the lobby, and finding, reading and adding Teams to calendar
 * events. IsConfigured is also exposed. TeamsMeetingSource holds two string constants, ConnectWise
 * and Own.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base.Log;

namespace TalleRex.EnterpriseServer.Code.TeamsMeetings
{
    public interface ITeamsMeetingsService
    {
        bool IsConfigured { get; }

        Task<TeamsMeeting> CreateAsync(string organizerUpn, TeamsInvite invite);

        /// <summary>
        /// The new start and end are UTC DateTime values, as the parameter names state.
        /// </summary>
        Task<TeamsMeeting> MoveAsync(TeamsMeeting meeting, DateTime startUtc, DateTime endUtc);

        Task CancelAsync(TeamsMeeting meeting, string comment);

        Task LetEveryoneSkipTheLobbyAsync(TeamsMeeting meeting);

        Task<IReadOnlyList<CalendarEventInfo>> FindEventsAsync(string mailbox, DateTime fromUtc, DateTime toUtc);

        Task<CalendarEventInfo> GetEventAsync(string mailbox, string eventId);

        Task<TeamsMeeting> AddTeamsToEventAsync(string mailbox, string eventId);

        Task<bool> WriteSyncedBodyAsHtmlAsync(string mailbox, string eventId);
    }

    public static class TeamsMeetingSource
    {
        public const string ConnectWise = "ConnectWise";
        public const string Own = "Own";
    }
}

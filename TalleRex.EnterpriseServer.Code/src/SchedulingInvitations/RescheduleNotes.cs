#nullable enable

using System;
using System.Globalization;
using System.Text;
using TalleRex.EnterpriseServer.Base.ConnectWise;

namespace TalleRex.EnterpriseServer.Code.SchedulingInvitations
{
    /// <summary>
    /// The ticket notes SchedulingInvitationsController writes when a customer reschedules, and the time helpers
    /// they share.
    /// </summary>
    public static class RescheduleNotes
    {
        /// <summary>What the reschedule did to the ticket's owner (the internal note says it).</summary>
        public enum OwnerOutcome
        {
            OwnerUnchanged,
            OwnerSet,
            InvalidRequestRejected,
        }

        /// <summary>The customer's zone by id (Windows or IANA); UTC when missing or unknown.</summary>
        public static TimeZoneInfo ResolveTimeZone(string? timeZoneId)
        {
            if (string.IsNullOrWhiteSpace(timeZoneId)) return TimeZoneInfo.Utc;
            try { return TimeZoneInfo.FindSystemTimeZoneById(timeZoneId.Trim()); }
            catch (TimeZoneNotFoundException) { return TimeZoneInfo.Utc; }
            catch (InvalidTimeZoneException) { return TimeZoneInfo.Utc; }
        }

        /// <summary>The time as UTC: Local converted, Unspecified read as UTC (the stored times are UTC).</summary>
        public static DateTime AsUtc(DateTime value) => value.Kind switch
        {
            DateTimeKind.Utc => value,
            DateTimeKind.Local => value.ToUniversalTime(),
            _ => DateTime.SpecifyKind(value, DateTimeKind.Utc),
        };

        /// <summary>e.g. "Monday, March 2, 2026 at 10:30 AM (Eastern Standard Time)".</summary>
        public static string FormatLong(DateTime utc, TimeZoneInfo zone)
        {
            var local = TimeZoneInfo.ConvertTimeFromUtc(AsUtc(utc), zone);
            return local.ToString("dddd, MMMM d, yyyy 'at' h:mm tt", CultureInfo.InvariantCulture) + " (" + ZoneName(zone, local) + ")";
        }

        /// <summary>e.g. "2026-03-02 10:30 (Eastern Standard Time)".</summary>
        public static string FormatShort(DateTime utc, TimeZoneInfo zone)
        {
            var local = TimeZoneInfo.ConvertTimeFromUtc(AsUtc(utc), zone);
            return local.ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture) + " (" + ZoneName(zone, local) + ")";
        }

        /// <summary>"First Last (identifier)"; the identifier alone without a member; "unassigned" without either.</summary>
        public static string DescribeEngineer(ConnectWiseSystemMember? member, string? identifier)
        {
            var name = FullName(member);
            var id = string.IsNullOrWhiteSpace(identifier) ? member?.Identifier : identifier;
            if (string.IsNullOrWhiteSpace(name)) return string.IsNullOrWhiteSpace(id) ? "unassigned" : id!;
            return string.IsNullOrWhiteSpace(id) ? name! : $"{name} ({id})";
        }

        /// <summary>The member's name, else the identifier, else "unassigned".</summary>
        public static string NameOnly(ConnectWiseSystemMember? member, string? identifier)
        {
            var name = FullName(member);
            if (!string.IsNullOrWhiteSpace(name)) return name!;
            return string.IsNullOrWhiteSpace(identifier) ? "unassigned" : identifier!;
        }

        /// <summary>The customer-visible note: the new time, the engineer, the policy's message and (when given) the link.</summary>
        public static string BuildCustomerNote(int ticketId, string newTime, string engineer, bool ownerChanged,
            string? reschedulingMessage, string? invitationToken, string linkBase, bool teamsMeetingComing)
        {
            var sb = new StringBuilder();
            sb.AppendLine($"Your appointment for ticket #{ticketId} has been rescheduled to {newTime}.");
            sb.AppendLine(ownerChanged ? $"Your new engineer is {engineer}." : $"Your engineer is {engineer}.");
            if (teamsMeetingComing) sb.AppendLine("A Microsoft Teams meeting invitation will follow.");
            if (!string.IsNullOrWhiteSpace(reschedulingMessage)) sb.AppendLine(reschedulingMessage!.Trim());
            // The controller passes the link token and the link base separately (BuildInvitationUrl joins them the same way).
            if (!string.IsNullOrWhiteSpace(invitationToken)) sb.AppendLine($"To reschedule again: {linkBase}{invitationToken}");
            return sb.ToString().TrimEnd();
        }

        /// <summary>The internal note: old and new time and engineer, what happened to the owner, the alternate phone and the Teams link.</summary>
        public static string BuildInternalNote(int invitationId, string? previousTime, string previousEngineer, string newTime,
            string newEngineer, OwnerOutcome ownerOutcome, string previousOwnerName, string newOwnerName, string? alternatePhone,
            string? teamsJoinUrl)
        {
            var sb = new StringBuilder();
            sb.AppendLine($"The customer rescheduled the appointment (scheduling invitation {invitationId}).");
            sb.AppendLine($"Previous: {previousTime ?? "not scheduled"} with {previousEngineer}.");
            sb.AppendLine($"New: {newTime} with {newEngineer}.");
            sb.AppendLine(ownerOutcome switch
            {
                OwnerOutcome.OwnerSet => $"Ticket owner changed from {previousOwnerName} to {newOwnerName}.",
                OwnerOutcome.InvalidRequestRejected => $"A technician change was requested but the invitation does not allow it; the owner stays {previousOwnerName}.",
                _ => $"Ticket owner unchanged ({newOwnerName}).",
            });
            if (!string.IsNullOrWhiteSpace(alternatePhone)) sb.AppendLine($"Alternate phone: {alternatePhone!.Trim()}");
            if (!string.IsNullOrWhiteSpace(teamsJoinUrl)) sb.AppendLine($"Teams meeting: {teamsJoinUrl}");
            return sb.ToString().TrimEnd();
        }

        private static string? FullName(ConnectWiseSystemMember? member)
        {
            if (member == null) return null;
            var name = $"{member.FirstName} {member.LastName}".Trim();
            return name.Length == 0 ? null : name;
        }

        private static string ZoneName(TimeZoneInfo zone, DateTime local) =>
            zone == TimeZoneInfo.Utc ? "UTC" : zone.IsDaylightSavingTime(local) ? zone.DaylightName : zone.StandardName;
    }
}

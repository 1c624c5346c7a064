using System;
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.SchedulingGroups
{
    /// <summary>
    /// Canonical action keys and helpers for the per-group "Test Mode Actions"
    /// list. Each list entry has the shape <c>"{Action}={true|false}"</c>
    /// (e.g. <c>"AddInternalNoteToTicket=true"</c>), where the boolean is the
    /// action's value when the org is flagged as a test company. Actions
    /// absent from the list produce no change while the org is in test mode —
    /// i.e. they continue to run production behavior.
    /// </summary>
    public static class SchedulingActions
    {
        /// <summary>Set the ticket owner to a group member.</summary>
        public const string AssignOwner = "AssignOwner";

        /// <summary>When both AssignOwner and SkillBasedScheduling are on, run picker before setting owner.</summary>
        public const string SkillBasedOwnerAssignment = "SkillBasedOwnerAssignment";

        /// <summary>When both AssignOwner and SkillBasedScheduling are on, prefer the tech that owns this contact's most recent ticket.</summary>
        public const string PreferSameOwnerForContactTickets = "PreferSameOwnerForContactTickets";

        /// <summary>Only assign owner if the active-members list is non-empty (i.e. someone is checked in).</summary>
        public const string AssignOwnerIfExists = "AssignOwnerIfExists";

        /// <summary>Restrict owner assignment to checked-in members.</summary>
        public const string AssignOwnerMustCheckIn = "AssignOwnerMustCheckIn";

        /// <summary>Restrict owner assignment to members currently inside business hours.</summary>
        public const string AssignOwnerWithinBusinessHours = "AssignOwnerWithinBusinessHours";

        /// <summary>Add each scheduled member to the ticket's resources list.</summary>
        public const string AddAsResource = "AddAsResource";

        /// <summary>Drop a calendar appointment for the ticket on the assigned member's calendar.</summary>
        public const string ScheduleOnCalendar = "ScheduleOnCalendar";

        /// <summary>Pick the best-skilled member; otherwise round-robin.</summary>
        public const string SkillBasedScheduling = "SkillBasedScheduling";

        /// <summary>When SkillBasedScheduling is on, schedule the chosen owner alone (skip the other M-1 members).</summary>
        public const string ScheduleOwnerOnly = "ScheduleOwnerOnly";

        /// <summary>Auto-add a closure note when the ticket is closing without one.</summary>
        public const string ResolutionNoteIfClosed = "ResolutionNoteIfClosed";

        /// <summary>Add an internal scheduling note to the ticket.</summary>
        public const string AddInternalNoteToTicket = "AddInternalNoteToTicket";

        /// <summary>Route the ticket to the SOC processor subgroup — single-group mode.</summary>
        public const string SendToSocProcessor = "SendToSocProcessor";

        /// <summary>Append the scheduling note to ExternalNotes.</summary>
        public const string AddSchedulingNoteToExternalNotes = "AddSchedulingNoteToExternalNotes";

        /// <summary>Include a rescheduling link in the scheduling note (only affects TalleRex-into-ExternalNotes path).</summary>
        public const string IncludeReschedulingLinkInNote = "IncludeReschedulingLinkInNote";

        /// <summary>Add a scheduling note to the ticket's discussion tab.</summary>
        public const string AddNoteToPublicDiscussion = "AddNoteToPublicDiscussion";

        /// <summary>Send a Teams/email notification to affected techs.</summary>
        public const string SendMessageToAffectedTechs = "SendMessageToAffectedTechs";

        /// <summary>Send a Teams message when ticket priority is a scheduling priority.</summary>
        public const string SendTeamsMessageToAffectedTechsBySchedulingPriority = "SendTeamsMessageToAffectedTechsBySchedulingPriority";

        /// <summary>Send a Teams message when ticket priority is an immediate-work priority.</summary>
        public const string SendTeamsMessageToAffectedTechsByImmediateWorkPriority = "SendTeamsMessageToAffectedTechsByImmediateWorkPriority";

        /// <summary>Post an admin note to a Teams group chat when the ticket is successfully scheduled.</summary>
        public const string SendNotificationToTeamsChat = "SendNotificationToTeamsChat";

        /// <summary>
        /// Character that separates an action key from its value.
        /// Recognized format: <c>"{Action}={value}"</c>.
        /// </summary>
        public const char ValueSeparator = '=';

        /// <summary>
        /// Extracts the action key from a raw list entry, trimmed. Returns the
        /// entry unchanged when no <see cref="ValueSeparator"/> is present.
        /// </summary>
        public static string GetActionKey(string entry)
        {
            // A null or empty entry yields an empty key, which never matches a real action name,
            // so such entries are skipped during lookup.
            if (string.IsNullOrEmpty(entry))
            {
                return string.Empty;
            }

            // Only the first separator counts: "A=b=c" gives key "A", and the value part "b=c"
            // later fails to parse as a boolean.
            var sepIdx = entry.IndexOf(ValueSeparator);
            // Trimming lets " AssignOwner = true" match; the key comparison elsewhere is also
            // case-insensitive.
            return (sepIdx < 0 ? entry : entry.Substring(0, sepIdx)).Trim();
        }

        /// <summary>
        /// Returns true when the given action has an entry in the list — i.e.
        /// the action is registered for test companies.
        /// </summary>
        public static bool IsTestMode(IEnumerable<string> testModeActions, string action)
        {
            // Presence alone counts here; an entry such as "AssignOwner=maybe" still reports test
            // mode even though its value falls back to production.
            return FindEntry(testModeActions, action) != null;
        }

        /// <summary>
        /// Resolves the effective value of an action for the current org.
        /// Non-test orgs get <paramref name="productionValue"/> unchanged.
        /// Test orgs get the value bound in the matching list entry, or
        /// <paramref name="productionValue"/> if the action has no entry.
        /// </summary>
        public static bool GetEffectiveValue(
            bool isTestOrg,
            IEnumerable<string> testModeActions,
            string action,
            bool productionValue)
        {
            // The test-mode list is ignored entirely for non-test orgs, so the same list can be
            // stored on every group without side effects.
            if (!isTestOrg)
            {
                return productionValue;
            }

            return GetTestModeValue(testModeActions, action, productionValue);
        }

        /// <summary>
        /// Parses the boolean from a list entry of the form
        /// <c>"{Action}={true|false}"</c>. Falls back to
        /// <paramref name="productionValue"/> if the action has no entry or
        /// the value cannot be parsed.
        /// </summary>
        public static bool GetTestModeValue(
            IEnumerable<string> testModeActions,
            string action,
            bool productionValue)
        {
            // When an action appears more than once, the first matching entry wins and later
            // duplicates are never read.
            var entry = FindEntry(testModeActions, action);
            if (entry == null)
            {
                return productionValue;
            }

            var sepIdx = entry.IndexOf(ValueSeparator);
            // A bare key with no separator is registered for test mode but carries no value, so
            // the production value is kept.
            if (sepIdx < 0)
            {
                return productionValue;
            }

            var rawValue = entry.Substring(sepIdx + 1).Trim();
            // bool.TryParse is case-insensitive and also accepts surrounding whitespace, so "TRUE"
            // and "false" both parse; anything else, including "1" or "yes", falls back to
            // production.
            return bool.TryParse(rawValue, out var parsed) ? parsed : productionValue;
        }

        /// <summary>
        /// Builds a canonical entry string for an action. Use this when seeding
        /// test-mode entries programmatically.
        /// </summary>
        public static string Format(string action, bool testValue)
        {
            // The lowercase literals produce entries that GetTestModeValue parses back to the same
            // boolean, so Format output always round-trips.
            return action + ValueSeparator + (testValue ? "true" : "false");
        }

        /// <summary>
        /// A linear scan that returns the raw entry, not just the key, so callers can still read
        /// the value part after the separator.
        /// </summary>
        private static string FindEntry(IEnumerable<string> testModeActions, string action)
        {
            // A null list is treated like an empty one: no action is in test mode and every lookup
            // falls back to production.
            if (testModeActions == null)
            {
                return null;
            }

            foreach (var entry in testModeActions)
            {
                // Keys are compared ordinally and case-insensitively, so "assignowner" matches the
                // AssignOwner constant.
                if (string.Equals(GetActionKey(entry), action, StringComparison.OrdinalIgnoreCase))
                {
                    return entry;
                }
            }

            return null;
        }
    }
}

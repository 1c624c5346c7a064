using System;

namespace TalleRex.EnterpriseServer.Base.WindowsAgent.Base
{
    /// <summary>
    /// Pure rule-matching for incoming DEX events.
    /// </summary>
    public static class DexEventClassifier
    {
        /// <summary>
        /// Returns the first rule in <paramref name="rules"/> that matches the event,
        /// or <c>null</c> if nothing matches.
        /// </summary>
        public static DeviceDexEventRule Match(
            DeviceDexEventRule[] rules,
            string channel,
            int eventId,
            string providerName,
            DeviceDexEventLevel? level)
        {
            // A null rule list means no classification, not an error.
            if (rules == null)
            {
                return null;
            }

            foreach (var rule in rules)
            {
                // Null entries are skipped so that one bad rule does not stop matching.
                if (rule == null)
                {
                    continue;
                }

                // A rule with a null Channel only matches an event whose channel is also null.
                if (!string.Equals(rule.Channel, channel, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                // A rule with null EventIds never matches. Unlike ProviderNames, an empty list is
                // not a wildcard.
                if (!ContainsEventId(rule.EventIds, eventId))
                {
                    continue;
                }

                if (!ProviderMatches(rule.ProviderNames, providerName))
                {
                    continue;
                }

                if (!LevelMatches(rule.MinLevel, level))
                {
                    continue;
                }

                // Conditions are AND'd together and the first rule passing all of them is
                // returned.
                return rule;
            }

            return null;
        }

        /// <summary>
        /// A null list counts as not containing the id.
        /// </summary>
        private static bool ContainsEventId(int[] eventIds, int eventId)
        {
            return eventIds != null && Array.IndexOf(eventIds, eventId) >= 0;
        }

        /// <summary>
        /// Matching is case-insensitive. Empty entries in the list are ignored, and a null event
        /// provider never satisfies a non-empty filter.
        /// </summary>
        public static bool ProviderMatches(string[] ruleProviderNames, string eventProviderName)
        {
            // null/empty filter means no provider requirement (matches everything)
            if (ruleProviderNames == null || ruleProviderNames.Length == 0)
            {
                return true;
            }

            foreach (var p in ruleProviderNames)
            {
                if (!string.IsNullOrEmpty(p)
                    && string.Equals(p, eventProviderName, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }

            // A filter made up only of empty strings rejects every event.
            return false;
        }

        /// <summary>
        /// If either level is missing the check passes, so events without a level still match a
        /// rule that has MinLevel.
        /// </summary>
        public static bool LevelMatches(DeviceDexEventLevel? minLevel, DeviceDexEventLevel? eventLevel)
        {
            if (!minLevel.HasValue || !eventLevel.HasValue)
            {
                return true;
            }

            // LOWER numeric level = MORE serious (Critical=1 < ... < Verbose=5).
            // Match means event is at LEAST as serious as the rule allows.
            return (int)eventLevel.Value <= (int)minLevel.Value;
        }
    }
}

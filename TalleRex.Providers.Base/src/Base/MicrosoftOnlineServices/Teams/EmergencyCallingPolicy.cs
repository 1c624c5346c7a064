/*
 * Models an emergency calling policy of notification group, dial-out number and a mode from
 * NotificationModes. Equals compares the three strings ignoring case, and IsValid checks that the
 * fields the chosen mode needs are filled in.
 */
using TalleRex.Providers.Base.Common.Attributes;
using System;
using System.Collections.Generic;
using System.Text;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.Teams
{
    public class EmergencyCallingPolicy : TeamsPolicyBase, IEquatable<EmergencyCallingPolicy>
    {
        /// <summary>
        /// Allowed NotificationMode values; the switch in IsValid matches the same literals but
        /// does not read this list, so editing the list does not change validation.
        /// </summary>
        public static List<string> NotificationModes = new List<string>()
        {
            "NotificationOnly",
            "ConferenceMuted",
            "ConferenceUnMuted",
        };

        [PsObjectProperty]
        public string NotificationGroup { get; set; }
        [PsObjectProperty]
        public string NotificationDialOutNumber { get; set; }
        /// <inheritdoc cref="NotificationModes"/>
        [PsObjectProperty]
        public string NotificationMode { get; set; }

        public bool Equals(EmergencyCallingPolicy? other)
        {
            if (other == null)
                return false;

            // A null on this side is treated as empty before the case-insensitive comparison, so
            // "Ops" equals "OPS".
            if ((NotificationGroup ?? "").Equals(other.NotificationGroup, StringComparison.OrdinalIgnoreCase))
            {
                if ((NotificationDialOutNumber ?? "").Equals(other.NotificationDialOutNumber, StringComparison.OrdinalIgnoreCase))
                {
                    return (NotificationMode ?? "").Equals(other.NotificationMode, StringComparison.OrdinalIgnoreCase);
                }
            }

            return false;
        }

        protected override void NameBuilder(StringBuilder sb)
        {
            sb.Append("_EmergencyCallingPolicy");
        }

        /// <summary>
        /// Verifies the configuration is correct based on the NotificationMode.
        /// </summary>
        /// <returns>If false, then at the moment this instance is invalid.</returns>
        public bool IsValid()
        {
            // Matching is ordinal and case-sensitive, so "notificationonly", null or any other
            // value falls through every case and the method returns true.
            switch (NotificationMode)
            {
                // For example, mode NotificationOnly with an empty NotificationGroup returns false
                // even when a dial-out number is set.
                case "NotificationOnly":
                    {
                        //Notification group must be defined
                        if (string.IsNullOrEmpty(NotificationGroup))
                        {
                            return false;
                        }
                        break;
                    }
                // Both conference modes accept either contact: an empty group with a dial-out
                // number set passes, and only both empty fails.
                case "ConferenceMuted":
                    {
                        //Either the notification group or the dial-out number must be defined.
                        if (string.IsNullOrEmpty(NotificationGroup) && string.IsNullOrEmpty(NotificationDialOutNumber))
                        {
                            return false;
                        }
                        break;
                    }
                case "ConferenceUnMuted":
                    {
                        //Either the notification group or the dial-out number must be defined.
                        if (string.IsNullOrEmpty(NotificationGroup) && string.IsNullOrEmpty(NotificationDialOutNumber))
                        {
                            return false;
                        }
                        break;
                    }

            }
            return true;
        }
    }
}

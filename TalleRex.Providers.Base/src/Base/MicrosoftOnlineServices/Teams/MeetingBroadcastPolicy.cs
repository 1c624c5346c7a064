/*
 * Models a meeting broadcast policy of two flags and two string modes whose allowed values are
 * kept in public static lists. The constructor defaults each mode to the first entry of its list,
 * and Equals requires all four properties to match.
 */
using TalleRex.Providers.Base.Common.Attributes;
using System;
using System.Collections.Generic;
using System.Text;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.Teams
{
    public class MeetingBroadcastPolicy : TeamsPolicyBase, IEquatable<MeetingBroadcastPolicy>
    {
        /// <summary>
        /// Entry 0, "EveryoneInCompany", is the default for BroadcastAttendeeVisibilityMode, so
        /// reordering this list changes that default.
        /// </summary>
        public static List<string> BroadcastAttendeeVisibilityModes = new List<string>()
        {
            "EveryoneInCompany",
            "Everyone",
            "InvitedUsersInCompany"
        };
        /// <summary>
        /// Entry 0, "AlwaysEnabled", is the default for BroadcastRecordingMode.
        /// </summary>
        public static List<string> BroadcastRecordingModes = new List<string>()
        {
            "AlwaysEnabled",
            "AlwaysDisabled",
            "UserOverride"
        };

        public MeetingBroadcastPolicy()
        {
            BroadcastRecordingMode = BroadcastRecordingModes[0];
            BroadcastAttendeeVisibilityMode = BroadcastAttendeeVisibilityModes[0];
        }

        [PsObjectProperty]
        public bool AllowBroadcastScheduling { get; set; }
        [PsObjectProperty]
        public bool AllowBroadcastTranscription { get; set; }
        /// <summary>
        /// The setter does not check the value against BroadcastAttendeeVisibilityModes.
        /// </summary>
        [PsObjectProperty]
        public string BroadcastAttendeeVisibilityMode { get; set; }
        [PsObjectProperty]
        public string BroadcastRecordingMode { get; set; }

        public bool Equals(MeetingBroadcastPolicy? other)
        {
            if (other == null)
                return false;

            // The flags are checked first; both modes are then compared ignoring case, so
            // "everyone" matches "Everyone".
            if (AllowBroadcastScheduling.Equals(other.AllowBroadcastScheduling))
            {
                if (AllowBroadcastTranscription.Equals(other.AllowBroadcastTranscription))
                {
                    if (BroadcastRecordingMode.Equals(other.BroadcastRecordingMode, StringComparison.OrdinalIgnoreCase))
                    {
                        return BroadcastAttendeeVisibilityMode.Equals(other.BroadcastAttendeeVisibilityMode, StringComparison.OrdinalIgnoreCase);
                    }
                }
            }

            return false;
        }
        protected override void NameBuilder(StringBuilder sb)
        {
            sb.Append("_MeetingBroadcastPolicy");
        }
    }
}

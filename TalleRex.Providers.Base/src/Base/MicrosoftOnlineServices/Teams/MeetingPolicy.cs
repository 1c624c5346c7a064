/*
 * Models a Teams meeting policy made of booleans, an integer bit rate and string modes whose
 * allowed values sit in public static lists. The constructor sets each string mode to the first
 * entry of its list, the bit rate to 5000 and AllowMeetNow to true. Equals requires all 24
 * properties to match: the 16 booleans are checked first, then the string modes and the bit rate.
 * NameBuilder appends a fixed suffix, and the type is marked Serializable.
 */
using TalleRex.Providers.Base.Common.Attributes;
using System;
using System.Collections.Generic;
using System.Text;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.Teams
{
    [Serializable]
    public class MeetingPolicy : TeamsPolicyBase, IEquatable<MeetingPolicy>
    {
        /// <summary>
        /// Allowed IPAudioMode values; entry 0 is the constructor default. Like the other lists
        /// here, this is a public static mutable List shared by all instances, so reordering or
        /// editing it changes the defaults of every MeetingPolicy created afterwards.
        /// </summary>
        public static List<string> IPAudioModes = new List<string>()
        {
            "EnabledOutgoingIncoming",
            "Disabled",
        };

        /// <summary>
        /// Allowed IPVideoMode values; entry 0, "EnabledOutgoingIncoming", is the default.
        /// </summary>
        public static List<string> IPVideoModes = new List<string>()
        {
            "EnabledOutgoingIncoming",
            "Disabled",
        };

        /// <summary>
        /// Allowed ScreenSharingMode values; entry 0, "SingleApplication", is the default, and
        /// Equals compares this mode ignoring case.
        /// </summary>
        public static List<string> ScreenSharingModes = new List<string>()
        {
            "SingleApplication",
            "EntireScreen",
            "Disabled ",
        };

        /// <summary>
        /// Allowed DesignatedPresenterRoleMode values; entry 0, "EveryoneUserOverride", is the
        /// default.
        /// </summary>
        public static List<string> DesignatedPresenterRoleModes = new List<string>()
        {
            "EveryoneUserOverride",
            "EveryoneInCompanyUserOverride",
            "EveryoneInSameAndFederatedCompanyUserOverride",
            "OrganizerOnlyUserOverride",
        };

        /// <summary>
        /// Allowed AutoAdmittedUsers values; entry 0, "EveryoneInCompany", is the default. Equals
        /// compares this value ordinally, so its case must match.
        /// </summary>
        public static List<string> AutoAdmittedUsersList = new List<string>()
        {
            "EveryoneInCompany",
            "Everyone",
            "EveryoneInSameAndFederatedCompany",
            "OrganizerOnly",
        };

        /// <summary>
        /// Allowed LiveCaptionsEnabledType values; entry 0, "DisabledUserOverride", is the default,
        /// and Equals compares it ordinally.
        /// </summary>
        public static List<string> LiveCaptionsEnabledTypes = new List<string>()
        {
            "DisabledUserOverride",
            "Disabled"
        };

        /// <summary>
        /// Allowed MeetingChatEnabledType values; entry 0, "Enabled", is the default, and Equals
        /// compares it ordinally.
        /// </summary>
        public static List<string> MeetingChatEnabledTypes = new List<string>()
        {
            "Enabled",
            "Disabled"
        };

        /// <summary>
        /// Runs after the property initializers, so its assignments take precedence over them; each
        /// list must stay non-empty, or indexing [0] throws ArgumentOutOfRangeException.
        /// </summary>
        public MeetingPolicy()
        {
            MeetingChatEnabledType = MeetingChatEnabledTypes[0];
            LiveCaptionsEnabledType = LiveCaptionsEnabledTypes[0];
            AutoAdmittedUsers = AutoAdmittedUsersList[0];
            DesignatedPresenterRoleMode = DesignatedPresenterRoleModes[0];
            ScreenSharingMode = ScreenSharingModes[0];
            IPAudioMode = IPAudioModes[0];
            IPVideoMode = IPVideoModes[0];
            // A fixed default bit rate; Equals compares it exactly, so 5000 and 4999 make two
            // policies unequal.
            MediaBitRateKb = 5000;
            // Overrides the false initializer on AllowMeetNow, so a new policy allows Meet Now
            // while every other boolean starts false.
            AllowMeetNow = true;
        }

        /// <summary>
        /// Each check is an exact match, and the first mismatch falls through the nesting to the
        /// final false, so the order only decides which property is examined first, never the
        /// result.
        /// </summary>
        public bool Equals(MeetingPolicy? other)
        {
            if (other == null)
                return false;

            // The 16 booleans are checked in an order unrelated to their declaration order.
            if (AllowTranscription.Equals(other.AllowTranscription))
            {
                if (AllowWhiteboard.Equals(other.AllowWhiteboard))
                {
                    if (AllowCloudRecording.Equals(other.AllowCloudRecording))
                    {
                        if (AllowMeetNow.Equals(other.AllowMeetNow))
                        {
                            if (AllowSharedNotes.Equals(other.AllowSharedNotes))
                            {
                                if (AllowChannelMeetingScheduling.Equals(other.AllowChannelMeetingScheduling))
                                {
                                    if (AllowIPVideo.Equals(other.AllowIPVideo))
                                    {
                                        if (AllowOutlookAddIn.Equals(other.AllowOutlookAddIn))
                                        {
                                            if (AllowPowerPointSharing.Equals(other.AllowPowerPointSharing))
                                            {
                                                if (AllowPrivateMeetingScheduling.Equals(other.AllowPrivateMeetingScheduling))
                                                {
                                                    if (AllowPrivateMeetNow.Equals(other.AllowPrivateMeetNow))
                                                    {
                                                        if (AllowNDIStreaming.Equals(other.AllowNDIStreaming))
                                                        {
                                                            if (AllowParticipantGiveRequestControl.Equals(other.AllowParticipantGiveRequestControl))
                                                            {
                                                                if (AllowAnonymousUsersToStartMeeting.Equals(other.AllowAnonymousUsersToStartMeeting))
                                                                {
                                                                    if (AllowExternalParticipantGiveRequestControl.Equals(other.AllowExternalParticipantGiveRequestControl))
                                                                    {
                                                                        if (AllowPSTNUsersToBypassLobby.Equals(other.AllowPSTNUsersToBypassLobby))
                                                                        {
                                                                            // AutoAdmittedUsers uses an ordinal, case-sensitive
                                                                            // comparison, unlike the four mode strings below it.
                                                                            if (AutoAdmittedUsers.Equals(other.AutoAdmittedUsers))
                                                                            {
                                                                                // ScreenSharingMode, DesignatedPresenterRoleMode,
                                                                                // IPAudioMode and IPVideoMode are compared ignoring
                                                                                // case, so "disabled" equals "Disabled".
                                                                                if (ScreenSharingMode.Equals(other.ScreenSharingMode, StringComparison.OrdinalIgnoreCase))
                                                                                {
                                                                                    if (DesignatedPresenterRoleMode.Equals(other.DesignatedPresenterRoleMode, StringComparison.OrdinalIgnoreCase))
                                                                                    {
                                                                                        if (IPAudioMode.Equals(other.IPAudioMode, StringComparison.OrdinalIgnoreCase))
                                                                                        {
                                                                                            if (IPVideoMode.Equals(other.IPVideoMode, StringComparison.OrdinalIgnoreCase))
                                                                                            {
                                                                                                if (MediaBitRateKb.Equals(other.MediaBitRateKb))
                                                                                                {
                                                                                                    // The last two strings are compared ordinally, so
                                                                                                    // "enabled" does not equal "Enabled".
                                                                                                    if (MeetingChatEnabledType.Equals(other.MeetingChatEnabledType))
                                                                                                    {
                                                                                                        return LiveCaptionsEnabledType.Equals(other.LiveCaptionsEnabledType);
                                                                                                    }
                                                                                                }
                                                                                            }
                                                                                        }
                                                                                    }
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return false;
        }
        /// <summary>
        /// Appends this type's suffix to the StringBuilder that the base class passes in.
        /// </summary>
        protected override void NameBuilder(StringBuilder sb)
        {
            sb.Append("_MeetingPolicy");
        }

        #region Properties

        /// <summary>
        /// Starts true for new instances because the constructor overrides this initializer.
        /// </summary>
        [PsObjectProperty]
        public bool AllowMeetNow { get; set; } = false;
        [PsObjectProperty]
        public bool AllowOutlookAddIn { get; set; } = false;
        [PsObjectProperty]
        public bool AllowChannelMeetingScheduling { get; set; } = false;
        [PsObjectProperty]
        public bool AllowPrivateMeetingScheduling { get; set; } = false;
        [PsObjectProperty]
        public bool AllowTranscription { get; set; } = false;
        [PsObjectProperty]
        public bool AllowCloudRecording { get; set; } = false;
        /// <summary>
        /// Holds one of the IPAudioModes values by convention; the setter accepts any string.
        /// </summary>
        [PsObjectProperty]
        public string IPAudioMode { get; set; }
        /// <summary>
        /// Defaults to IPVideoModes[0] and is compared ignoring case in Equals.
        /// </summary>
        [PsObjectProperty]
        public string IPVideoMode { get; set; }
        [PsObjectProperty]
        public bool AllowIPVideo { get; set; } = false;
        [PsObjectProperty]
        public bool AllowNDIStreaming { get; set; } = false;
        /// <summary>
        /// Defaults to 5000 from the constructor; no range is enforced when it is set.
        /// </summary>
        [PsObjectProperty]
        public int MediaBitRateKb { get; set; }
        /// <summary>
        /// Defaults to ScreenSharingModes[0]; the setter does not validate the value.
        /// </summary>
        [PsObjectProperty]
        public string ScreenSharingMode { get; set; }
        [PsObjectProperty]
        public bool AllowParticipantGiveRequestControl { get; set; } = false;
        [PsObjectProperty]
        public bool AllowExternalParticipantGiveRequestControl { get; set; } = false;
        [PsObjectProperty]
        public bool AllowPowerPointSharing { get; set; } = false;
        [PsObjectProperty]
        public bool AllowWhiteboard { get; set; } = false;
        [PsObjectProperty]
        public bool AllowSharedNotes { get; set; } = false;
        [PsObjectProperty]
        public bool AllowAnonymousUsersToStartMeeting { get; set; } = false;
        /// <summary>
        /// Defaults to DesignatedPresenterRoleModes[0] and is compared ignoring case in Equals.
        /// </summary>
        [PsObjectProperty]
        public string DesignatedPresenterRoleMode { get; set; }
        /// <summary>
        /// Defaults to AutoAdmittedUsersList[0] and is matched case-sensitively in Equals.
        /// </summary>
        [PsObjectProperty]
        public string AutoAdmittedUsers { get; set; }
        [PsObjectProperty]
        public bool AllowPSTNUsersToBypassLobby { get; set; } = false;
        [PsObjectProperty]
        public bool AllowPrivateMeetNow { get; set; } = false;
        /// <summary>
        /// Defaults to LiveCaptionsEnabledTypes[0]; the setter accepts any string.
        /// </summary>
        [PsObjectProperty]
        public string LiveCaptionsEnabledType { get; set; }
        /// <summary>
        /// Defaults to MeetingChatEnabledTypes[0] and is compared case-sensitively in Equals.
        /// </summary>
        [PsObjectProperty]
        public string MeetingChatEnabledType { get; set; }

        #endregion
    }
}

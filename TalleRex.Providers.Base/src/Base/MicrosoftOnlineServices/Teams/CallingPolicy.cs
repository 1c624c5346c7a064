/*
 * Models a Teams calling policy of seven flags and two string options whose allowed values sit in
 * the public static lists. The constructor picks the first entry of each list, and Equals requires
 * all nine properties to match, checking the flags first.
 */
using System;
using System.Collections.Generic;
using System.Text;
using TalleRex.Providers.Base.Common.Attributes;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.Teams
{
    public class CallingPolicy : TeamsPolicyBase, IEquatable<CallingPolicy>
    {
        /// <summary>
        /// Allowed values for AllowVoicemail; entry 0 is the constructor default, so reordering
        /// this shared, mutable list changes what every new instance starts with.
        /// </summary>
        public static List<string> AllowVoicemails = new List<string>()
        {
            "AlwaysEnabled",
            "AlwaysDisabled",
            "UserOverride",
        };
        /// <summary>
        /// Allowed values for BusyOnBusyEnabledType; entry 0, "Enabled", is the constructor
        /// default.
        /// </summary>
        public static List<string> BusyOnBusyEnabledTypes = new List<string>()
        {
            "Enabled",
            "Disabled",
        };

        public CallingPolicy()
        {
            // The setters do not check membership in these lists, so later assignments can hold
            // any string.
            AllowVoicemail = AllowVoicemails[0];
            BusyOnBusyEnabledType = BusyOnBusyEnabledTypes[0];
        }

        #region Properties

        [PsObjectProperty]
        public bool AllowPrivateCalling { get; set; } = false;
        [PsObjectProperty]
        public bool AllowCallForwardingToUser { get; set; } = false;
        [PsObjectProperty]
        public bool AllowCallForwardingToPhone { get; set; } = false;
        [PsObjectProperty]
        public string AllowVoicemail { get; set; }
        [PsObjectProperty]
        public bool AllowCallGroups { get; set; } = false;
        [PsObjectProperty]
        public bool AllowDelegation { get; set; } = false;
        [PsObjectProperty]
        public bool PreventTollBypass { get; set; } = false;
        [PsObjectProperty]
        public string BusyOnBusyEnabledType { get; set; }
        [PsObjectProperty]
        public bool AllowWebPSTNCalling { get; set; } = false;

        #endregion

        /// <summary>
        /// Any mismatching flag falls through to the final false; the nesting only orders the
        /// checks and does not change the result.
        /// </summary>
        public bool Equals(CallingPolicy? other)
        {
            if (other == null)
                return false;

            if (AllowDelegation.Equals(other.AllowDelegation))
            {
                if (AllowCallGroups.Equals(other.AllowCallGroups))
                {
                    if (PreventTollBypass.Equals(other.PreventTollBypass))
                    {
                        if (AllowPrivateCalling.Equals(other.AllowPrivateCalling))
                        {
                            if (AllowCallForwardingToPhone.Equals(other.AllowCallForwardingToPhone))
                            {
                                if (AllowCallForwardingToUser.Equals(other.AllowCallForwardingToUser))
                                {
                                    if (AllowWebPSTNCalling.Equals(other.AllowWebPSTNCalling))
                                    {
                                        // AllowVoicemail is compared ignoring case, so
                                        // "alwaysenabled" equals "AlwaysEnabled".
                                        if (AllowVoicemail.Equals(other.AllowVoicemail, StringComparison.OrdinalIgnoreCase))
                                        {
                                            // Unlike AllowVoicemail, this comparison is ordinal,
                                            // so "enabled" and "Enabled" differ.
                                            return BusyOnBusyEnabledType.Equals(other.BusyOnBusyEnabledType);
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

        protected override void NameBuilder(StringBuilder sb)
        {
            sb.Append("_CallingPolicy");
        }
    }
}

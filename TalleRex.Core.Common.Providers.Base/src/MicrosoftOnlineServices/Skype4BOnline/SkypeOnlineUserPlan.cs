/*
 * Holds a Skype for Business Online user plan: identifying fields, voice and dial plan policy
 * names, and boolean switches for outside voice, mobility, IP video and external access. Three
 * read-only properties turn groups of those switches into policy name strings, and IsEqual
 * compares two plans on the voice and access switches. An Obsolete region keeps older fields, so
 * references to them draw compiler warnings.
 */
using System;
using TalleRex.Core.Common.Attributes;
using TalleRex.Core.Common.HostedSolution;

namespace TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.Skype4BOnline
{
    [AutoDataContract]
    public class SkypeOnlineUserPlan
    {
        public int PlanId { get; set; }
        public int ItemId { get; set; }
        public string PlanName { get; set; }
        public int PlanType { get; set; }
        public bool IsDefault { get; set; }

        public bool IM { get; set; }

        public bool EnterpriseVoiceEnabled { get; set; }
        public string TelephonyVoicePolicy { get; set; }
        public string TelephonyDialPlanPolicy { get; set; }
        public bool EnableOutsideVoice { get; set; }
        public bool EnableMobility { get; set; }

        /// <summary>
        /// Flags go in the order outside voice, then mobility: outside voice on and mobility off
        /// gives "_10".
        /// </summary>
        public string MobilityPolicyName
        {
            get { return GetPlanName(EnableOutsideVoice, EnableMobility); }
        }

        public bool AllowIPVideo { get; set; }

        /// <summary>
        /// A single flag, so the name is "_1" when IP video is allowed and "_0" otherwise.
        /// </summary>
        public string ConferencingPolicyName
        {
            get { return GetPlanName(AllowIPVideo); }
        }

        public bool EnableFederationAccess { get; set; }
        public bool EnableOutsideAccess { get; set; }

        /// <summary>
        /// Federation comes first, then outside access; both on gives "_11", federation off with
        /// outside access on gives "_01".
        /// </summary>
        public string ExternalAccessPolicyName
        {
            get { return GetPlanName(EnableFederationAccess, EnableOutsideAccess); }
        }

        #region Old properties

        /// <summary>
        /// Older plan fields, kept so existing references still compile with a warning; neither
        /// GetPlanName nor IsEqual reads them.
        /// </summary>
        [Obsolete]
        public bool Federation { get; set; }

        [Obsolete]
        public bool Conferencing { get; set; }

        [Obsolete]
        public bool EnterpriseVoice { get; set; }

        [Obsolete]
        public bool Mobility { get; set; }

        [Obsolete]
        public bool MobilityEnableOutsideVoice { get; set; }

        [Obsolete]
        public LyncVoicePolicyType VoicePolicy { get; set; }

        [Obsolete]
        public bool RemoteUserAccess { get; set; }

        [Obsolete]
        public bool PublicIMConnectivity { get; set; }

        [Obsolete]
        public bool AllowOrganizeMeetingsWithExternalAnonymous { get; set; }

        [Obsolete]
        public int Telephony { get; set; }

        [Obsolete]
        public string ServerURI { get; set; }

        [Obsolete]
        public string ArchivePolicy { get; set; }

        #endregion

        /// <summary>
        /// Starts from an underscore and appends "1" or "0" per flag in argument order, so the name
        /// length is one more than the flag count; with no flags it returns "_".
        /// </summary>
        private static string GetPlanName(params bool[] enables)
        {
            string r = "_";
            foreach (bool i in enables)
            {
                r += i ? "1" : "0";
            }
            return r;
        }

        /// <summary>
        /// Returns false at the first differing switch; plan id, name, type, default flag, IM, dial
        /// plan policy and the obsolete fields are not compared. It does not override Equals, and a
        /// null plan2 throws when its first field is read.
        /// </summary>
        public bool IsEqual(SkypeOnlineUserPlan plan2)
        {
            SkypeOnlineUserPlan plan1 = this;

            // EV
            if (plan1.EnterpriseVoiceEnabled != plan2.EnterpriseVoiceEnabled)
                return false;

            // The voice policy matters only when enterprise voice is on; two plans with voice off
            // match even if their policy strings differ. The string test is ordinal and
            // case-sensitive.
            if (plan1.EnterpriseVoiceEnabled
                && plan1.TelephonyVoicePolicy != plan2.TelephonyVoicePolicy)
                return false;

            if (plan1.EnableOutsideVoice != plan2.EnableOutsideVoice)
                return false;

            // Mobile
            if (plan1.EnableMobility != plan2.EnableMobility)
                return false;

            // Conf
            if (plan1.AllowIPVideo != plan2.AllowIPVideo)
                return false;

            //Federation
            if (plan1.EnableFederationAccess != plan2.EnableFederationAccess)
                return false;

            if (plan1.EnableOutsideAccess != plan2.EnableOutsideAccess)
                return false;

            return true;
        }
    }
}

/*
 * Data contracts for an online voice and messaging user and the plan assigned to it.
 * SkypeOnlineUser extends LyncUser with policy and voice settings, several of them tagged
 * PsObjectProperty, and starts with an empty plan. SkypeOnlineUserPlan stores on/off switches and
 * derives policy names from them by writing each switch as a digit. IsEqual compares two plans on
 * selected switches. SkypeOnlineUsersPaged carries one page of users along with a record count.
 */
using System;
using TalleRex.Providers.HostedSolution;
using TalleRex.Providers.Common.Attributes;
using System.Runtime.Serialization;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Skype4BOnline;

namespace TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline
{
    [Serializable]
    [AutoDataContract]
    [DataContract]
    public class SkypeOnlineUser : LyncUser
    {
        [DataMember]
        [PsObjectProperty]
        public Guid ObjectId { get; set; }

        [DataMember]
        [PsObjectProperty]
        public bool EnterpriseVoiceEnabled { get; set; }

        [DataMember]
        [PsObjectProperty]
        public string VoicePolicy { get; set; }

        [DataMember]
        [PsObjectProperty]
        public string MobilityPolicy { get; set; }

        [DataMember]
        [PsObjectProperty]
        public string ConferencingPolicy { get; set; }

        [DataMember]
        [PsObjectProperty]
        public string DialPlan { get; set; }

        [DataMember]
        [PsObjectProperty]
        public string ExternalAccessPolicy { get; set; }

        [DataMember]
        public SkypeOnlineUserPlan UserPlan { get; set; }

        public SkypeOnlineUser()
        {
            UserPlan = new SkypeOnlineUserPlan();
        }
    }

    [DataContract]
    [AutoDataContract]
    public class SkypeOnlineUserPlan
    {
        [DataMember]
        public Int32 PlanId { get; set; }
        [DataMember]
        public Int32 ItemId { get; set; }
        [DataMember]
        public string PlanName { get; set; }
        [DataMember]
        public Int32 PlanType { get; set; }
        [DataMember]
        public bool IsDefault { get; set; }

        [DataMember]
        public bool IM { get; set; }
        [DataMember]
        public bool EnterpriseVoiceEnabled { get; set; }
        [DataMember]
        public string TelephonyVoicePolicy { get; set; }

        [DataMember]
        public string TelephonyDialPlanPolicy { get; set; }
        [DataMember]
        public bool EnableOutsideVoice { get; set; }
        [DataMember]
        public bool EnableMobility { get; set; }
        [DataMember]
        public string MobilityPolicyName
        {
            get
            {
                // Two digits, outside voice first and then mobility; e.g. outside voice on and
                // mobility off gives "_10".
                return GetPlanName(EnableOutsideVoice, EnableMobility);
            }
            // The empty private setter gives the serializer a set accessor to call; any incoming
            // value is discarded, so the name stays derived from the switches.
            private set { }
        }
        [DataMember]
        public bool AllowIPVideo { get; set; }
        [DataMember]
        public string ConferencingPolicyName
        {
            get
            {
                // One digit for IP video, so the name is either "_1" or "_0".
                return GetPlanName(AllowIPVideo);
            }
            private set { }
        }

        [DataMember]
        public bool EnableFederationAccess { get; set; }
        [DataMember]
        public bool EnableOutsideAccess { get; set; }
        [DataMember]
        public string ExternalAccessPolicyName
        {
            get
            {
                // Federation first, then outside access; e.g. both on gives "_11".
                return GetPlanName(EnableFederationAccess, EnableOutsideAccess);
            }
            private set { }
        }

        #region Obsolete (deprecated properties for backward compatibility)
        /// <summary>
        /// These are still DataMembers and are serialized, but IsEqual and the name getters ignore
        /// them.
        /// </summary>
        [DataMember]
        [Obsolete]
        public bool Federation { get; set; }
        [DataMember]
        [Obsolete]
        public bool Conferencing { get; set; }
        [DataMember]
        [Obsolete]
        public bool EnterpriseVoice { get; set; }
        [DataMember]
        [Obsolete]
        public bool Mobility { get; set; }
        [DataMember]
        [Obsolete]
        public bool MobilityEnableOutsideVoice { get; set; }
        [DataMember]
        [Obsolete]
        public LyncVoicePolicyType VoicePolicy { get; set; }
        [DataMember]
        [Obsolete]
        public bool RemoteUserAccess { get; set; }
        [DataMember]
        [Obsolete]
        public bool PublicIMConnectivity { get; set; }
        [DataMember]
        [Obsolete]
        public bool AllowOrganizeMeetingsWithExternalAnonymous { get; set; }
        [DataMember]
        [Obsolete]
        public int Telephony { get; set; }
        [DataMember]
        [Obsolete]
        public string ServerURI { get; set; }
        [DataMember]
        [Obsolete]
        public string ArchivePolicy { get; set; }
        #endregion

        /// <summary>
        /// Builds an underscore followed by one 0 or 1 per argument, in argument order; with no
        /// arguments the result is just "_".
        /// </summary>
        private static string GetPlanName(params bool[] enables)
        {
            string planName = "_";
            foreach (bool enable in enables)
            {
                planName += (enable ? "1" : "0");
            }
            return planName;
        }

        /// <summary>
        /// Two plans match when their enterprise voice state and five on/off switches agree. The
        /// voice policy is compared only when both plans have voice enabled, so two voice-disabled
        /// plans with different policies still count as equal. PlanId, PlanName, IM, the dial plan
        /// policy and the obsolete members are not compared.
        /// </summary>
        public bool IsEqual(SkypeOnlineUserPlan plan2)
        {
            SkypeOnlineUserPlan plan1 = this;

            //If they have different Enterprise Voice state 
            if (plan1.EnterpriseVoiceEnabled != plan2.EnterpriseVoiceEnabled) return false;
            //If they have the same state, but the state is "enabled"
            if (plan1.EnterpriseVoiceEnabled)
            {
                //and they have different Voice policies
                if (plan1.TelephonyVoicePolicy != plan2.TelephonyVoicePolicy) return false;
            }
            if (plan1.EnableOutsideVoice != plan2.EnableOutsideVoice ||
                plan1.EnableMobility != plan2.EnableMobility ||
                plan1.AllowIPVideo != plan2.AllowIPVideo ||
                plan1.EnableFederationAccess != plan2.EnableFederationAccess ||
                plan1.EnableOutsideAccess != plan2.EnableOutsideAccess) return false;

            return true;
        }
    }

    [DataContract]
    [AutoDataContract]
    public class SkypeOnlineUsersPaged
    {
        [DataMember]
        public int RecordsCount { get; set; }

        [DataMember]
        public SkypeOnlineUser[] PageUsers { get; set; }
    }
}

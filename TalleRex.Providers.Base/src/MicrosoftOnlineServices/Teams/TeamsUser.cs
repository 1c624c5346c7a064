/*
 * Teams user record whose tagged members carry PsObjectProperty. LineUri's attribute gives
 * "LineURI", which differs in case from the property name. UserPlan has no such attribute, and the
 * constructor sets it to a fresh TeamsUserPlan, so it is not null after construction unless
 * reassigned.
 */
using System;
using System.Runtime.Serialization;
using TalleRex.Providers.Common.Attributes;

namespace TalleRex.Providers.MicrosoftOnlineServices.Teams
{
    [DataContract]
    [AutoDataContract]
    [Serializable]
    public class TeamsUser
    {
        [DataMember]
        [PsObjectProperty]
        public string SipAddress { get; set; }

        [DataMember]
        [PsObjectProperty]
        public string UserPrincipalName { get; set; }

        [DataMember]
        [PsObjectProperty]
        public string DisplayName { get; set; }

        [DataMember]
        [PsObjectProperty("LineURI")]
        public string LineUri { get; set; }

        [DataMember]
        [PsObjectProperty]
        public Guid ObjectId { get; set; }

        [DataMember]
        [PsObjectProperty]
        public bool EnterpriseVoiceEnabled { get; set; }

        /// <summary>
        /// TeamsUserPlan derives its policy names as "_" followed by digits, for example "_10".
        /// </summary>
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
        public TeamsUserPlan UserPlan { get; set; }

        public TeamsUser()
        {
            UserPlan = new TeamsUserPlan();
        }
    }
}

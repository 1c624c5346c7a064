/*
 * A Teams user record that links an account to a plan and stores, as strings, the names of the
 * policies assigned to the user. Most identity and policy properties carry PsObjectProperty, with
 * LineUri given the explicit name "LineURI". The calling, emergency, dial plan and voice routing
 * entries carry no such attribute.
 */
using System;
using System.Security.Policy;
using TalleRex.Providers.Base.Common.Attributes;
using Newtonsoft.Json;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.Teams
{
    [Serializable]
    public class TeamsUser
    {
        /// <summary>
        /// Both timestamps start as local DateTime.Now at construction, not UTC.
        /// </summary>
        public TeamsUser()
        {
            CreatedDate = DateTime.Now;
            ModifiedDate = DateTime.Now;
        }
        public int Id { get; set; }
        public int AccountId { get; set; }
        public DateTime CreatedDate { get; set; }
        public DateTime ModifiedDate { get; set; }

        [PsObjectProperty]
        public string SipAddress { get; set; }
        [PsObjectProperty]
        public string UserPrincipalName { get; set; }
        [PsObjectProperty]
        public string DisplayName { get; set; }
        [PsObjectProperty("LineURI")]
        public string LineUri { get; set; }
        [PsObjectProperty]
        public Guid ObjectId { get; set; }
        [PsObjectProperty]
        public string Identity { get; set; }
        [PsObjectProperty]
        public string CallingLineIdentity { get; set; }

        public string TeamsCallingPolicy { get; set; }
        [PsObjectProperty]
        public string TeamsCallParkPolicy { get; set; }
        [PsObjectProperty]
        public string TeamsChannelsPolicy { get; set; }
        [PsObjectProperty]
        public string TeamsMeetingBroadcastPolicy { get; set; }
        [PsObjectProperty]
        public string TeamsMeetingPolicy { get; set; }
        [PsObjectProperty]
        public string TeamsMessagingPolicy { get; set; }
        [PsObjectProperty]
        public string TeamsUpdateManagementPolicy { get; set; }
        public string TeamsEmergencyCallingPolicy { get; set; }
        public string TenantDialPlan { get; set; }

        public string OnlineVoiceRoutingPolicy { get; set; }
        public string TeamsEmergencyCallRoutingPolicy { get; set; }
        /// <summary>
        /// Pairs the plan's id with the plan object. TeamsUserPlan.TeamsUsers is excluded from
        /// JSON, so serializing a user together with its plan does not cycle back to the users.
        /// </summary>
        public int TeamsUserPlanId { get; set; }
        public TeamsUserPlan TeamsUserPlan { get; set; }
    }
}

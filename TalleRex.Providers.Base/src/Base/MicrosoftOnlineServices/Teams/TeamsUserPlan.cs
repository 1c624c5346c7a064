/*
 * A Teams user plan that bundles one instance of each Teams policy type and compares plans by
 * those policies. The constructor creates every policy, so Equals can call Equals on each property
 * without null checks as long as none is later set to null. TeamsUsers is excluded from JSON, and
 * each policy excludes its link back to the plan, so serializing a plan does not loop back to the
 * plan or its users. TeamsUsers is not created here and stays null until it is assigned.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.Teams
{
    public class TeamsUserPlan : IEquatable<TeamsUserPlan>
    {
        public TeamsUserPlan()
        {
            CallParkPolicy = new CallParkPolicy();
            CallerIdPolicy = new CallerIdPolicy();
            CallingPolicy = new CallingPolicy();
            MeetingBroadcastPolicy = new MeetingBroadcastPolicy();
            MeetingPolicy = new MeetingPolicy();
            MessagingPolicy = new MessagingPolicy();
            UpdateManagementPolicy = new UpdateManagementPolicy();
            ChannelsPolicy = new ChannelsPolicy();
            DialPlan = new DialPlan();
            OnlineVoiceRoutingPolicy = new OnlineVoiceRoutingPolicy();
            EmergencyCallingPolicy = new EmergencyCallingPolicy();
            EmergencyCallRoutingPolicy = new EmergencyCallRoutingPolicy();
        }
        public int Id { get; set; }
        public int ItemId { get; set; }
        public int CustomerId { get; set; }
        [JsonIgnore]
        public List<TeamsUser> TeamsUsers { get; set; }
        public string PlanName { get; set; }
        public TeamsUserPlanType PlanType { get; set; }
        public bool IsDefault { get; set; }
        public MeetingPolicy MeetingPolicy { get; set; }
        public MessagingPolicy MessagingPolicy { get; set; }
        public MeetingBroadcastPolicy MeetingBroadcastPolicy { get; set; }
        public CallParkPolicy CallParkPolicy { get; set; }
        public CallingPolicy CallingPolicy { get; set; }
        public CallerIdPolicy CallerIdPolicy { get; set; }
        public ChannelsPolicy ChannelsPolicy { get; set; }
        public UpdateManagementPolicy UpdateManagementPolicy { get; set; }
        public EmergencyCallingPolicy EmergencyCallingPolicy { get; set; }
        public DialPlan DialPlan { get; set; }
        public OnlineVoiceRoutingPolicy OnlineVoiceRoutingPolicy { get; set; }
        public EmergencyCallRoutingPolicy EmergencyCallRoutingPolicy { get; set; }

        /// <summary>
        /// Compares ten of the twelve policies in the order listed and stops at the first mismatch.
        /// CallerIdPolicy and EmergencyCallingPolicy do not affect the result, and neither do Id,
        /// ItemId, CustomerId, PlanName, PlanType or IsDefault. A null other gives false.
        /// </summary>
        public bool Equals(TeamsUserPlan other)
        {
            if(other == null) return false;

            return MeetingPolicy.Equals(other.MeetingPolicy)
                   && MessagingPolicy.Equals(other.MessagingPolicy)
                   && MeetingBroadcastPolicy.Equals(other.MeetingBroadcastPolicy)
                   && CallParkPolicy.Equals(other.CallParkPolicy)
                   && CallingPolicy.Equals(other.CallingPolicy)
                   && ChannelsPolicy.Equals(other.ChannelsPolicy)
                   && UpdateManagementPolicy.Equals(other.UpdateManagementPolicy)
                   && DialPlan.Equals(other.DialPlan)
                   && OnlineVoiceRoutingPolicy.Equals(other.OnlineVoiceRoutingPolicy)
                   && EmergencyCallRoutingPolicy.Equals(other.EmergencyCallRoutingPolicy);
        }
    }
}

/*
 * Converts Microsoft Teams policy objects between the provider-side models and the database entity
 * classes. For every type except channels policies, there is a method pair, one for each
 * direction. Channels policies are declared here only for the provider-to-entity direction.
 * Mapperly supplies the body of each partial method, copying properties whose names match. Where a
 * collection has a different name on each side, a MapProperty attribute pairs the two names. The
 * items in that collection are converted by the single-item methods declared further down in this
 * class.
 */
using Riok.Mapperly.Abstractions;

namespace TalleRex.EnterpriseServer.Code.Mapper
{
    public static partial class EsMapper
    {
        // Teams Account
        public static partial TalleRex.EnterpriseServer.Code.Data.Entity.Entities.TeamsChannelsPoliciesEntity ToTeamsChannelsPoliciesEntity(TalleRex.Providers.Base.MicrosoftOnlineServices.Teams.ChannelsPolicy source);
        
        /// <summary>
        /// The entity holds the dial plan's rules in TeamsNormalizationRules, while the provider
        /// model names them NormalizationRules, so matching by name alone would not pair them.
        /// Because the attribute uses nameof, renaming either property breaks the build instead of
        /// silently dropping the rules.
        /// </summary>
        [MapProperty(nameof(TalleRex.EnterpriseServer.Code.Data.Entity.Entities.TeamsDialPlansEntity.TeamsNormalizationRules), nameof(TalleRex.Providers.Base.MicrosoftOnlineServices.Teams.DialPlan.NormalizationRules))]
        public static partial TalleRex.Providers.Base.MicrosoftOnlineServices.Teams.DialPlan ToDialPlan(TalleRex.EnterpriseServer.Code.Data.Entity.Entities.TeamsDialPlansEntity source);
        /// <summary>
        /// This is the reverse of the pairing above, so the two attributes must be kept in step. If
        /// only one direction is updated, a dial plan could lose its rules on a round trip from
        /// provider model to entity and back.
        /// </summary>
        [MapProperty(nameof(TalleRex.Providers.Base.MicrosoftOnlineServices.Teams.DialPlan.NormalizationRules), nameof(TalleRex.EnterpriseServer.Code.Data.Entity.Entities.TeamsDialPlansEntity.TeamsNormalizationRules))]
        public static partial TalleRex.EnterpriseServer.Code.Data.Entity.Entities.TeamsDialPlansEntity ToTeamsDialPlansEntity(TalleRex.Providers.Base.MicrosoftOnlineServices.Teams.DialPlan source);
        
        /// <summary>
        /// No attribute is applied to this pair, so every property is matched by its name alone.
        /// Renaming a property on one side only will stop its value from being copied.
        /// </summary>
        public static partial TalleRex.Providers.Base.MicrosoftOnlineServices.Teams.EmergencyCallingPolicy ToEmergencyCallingPolicy(TalleRex.EnterpriseServer.Code.Data.Entity.Entities.TeamsEmergencyCallingPoliciesEntity source);
        public static partial TalleRex.EnterpriseServer.Code.Data.Entity.Entities.TeamsEmergencyCallingPoliciesEntity ToTeamsEmergencyCallingPoliciesEntity(TalleRex.Providers.Base.MicrosoftOnlineServices.Teams.EmergencyCallingPolicy source);
        
        /// <summary>
        /// The emergency numbers follow the same pattern as the dial plan's rules: the entity's
        /// TeamsEmergencyNumbers is paired with the model's EmergencyNumbers. Each item in the
        /// collection is converted by ToEmergencyNumber, declared below.
        /// </summary>
        [MapProperty(nameof(TalleRex.EnterpriseServer.Code.Data.Entity.Entities.TeamsEmergencyCallRoutingPoliciesEntity.TeamsEmergencyNumbers), nameof(TalleRex.Providers.Base.MicrosoftOnlineServices.Teams.EmergencyCallRoutingPolicy.EmergencyNumbers))]
        public static partial TalleRex.Providers.Base.MicrosoftOnlineServices.Teams.EmergencyCallRoutingPolicy ToEmergencyCallRoutingPolicy(TalleRex.EnterpriseServer.Code.Data.Entity.Entities.TeamsEmergencyCallRoutingPoliciesEntity source);
        /// <summary>
        /// This is the reverse pairing for the routing policy's numbers. Here each item goes
        /// through ToTeamsEmergencyNumbersEntity.
        /// </summary>
        [MapProperty(nameof(TalleRex.Providers.Base.MicrosoftOnlineServices.Teams.EmergencyCallRoutingPolicy.EmergencyNumbers), nameof(TalleRex.EnterpriseServer.Code.Data.Entity.Entities.TeamsEmergencyCallRoutingPoliciesEntity.TeamsEmergencyNumbers))]
        public static partial TalleRex.EnterpriseServer.Code.Data.Entity.Entities.TeamsEmergencyCallRoutingPoliciesEntity ToTeamsEmergencyCallRoutingPoliciesEntity(TalleRex.Providers.Base.MicrosoftOnlineServices.Teams.EmergencyCallRoutingPolicy source);
        
        /// <summary>
        /// Besides standalone use, this pair also converts each item inside the routing-policy
        /// collections above. Changing how it maps therefore changes what routing policies carry as
        /// well.
        /// </summary>
        public static partial TalleRex.Providers.Base.MicrosoftOnlineServices.Teams.EmergencyNumber ToEmergencyNumber(TalleRex.EnterpriseServer.Code.Data.Entity.Entities.TeamsEmergencyNumbersEntity source);
        public static partial TalleRex.EnterpriseServer.Code.Data.Entity.Entities.TeamsEmergencyNumbersEntity ToTeamsEmergencyNumbersEntity(TalleRex.Providers.Base.MicrosoftOnlineServices.Teams.EmergencyNumber source);
        
        public static partial TalleRex.Providers.Base.MicrosoftOnlineServices.Teams.MeetingBroadcastPolicy ToMeetingBroadcastPolicy(TalleRex.EnterpriseServer.Code.Data.Entity.Entities.TeamsMeetingBroadcastPoliciesEntity source);
        public static partial TalleRex.EnterpriseServer.Code.Data.Entity.Entities.TeamsMeetingBroadcastPoliciesEntity ToTeamsMeetingBroadcastPoliciesEntity(TalleRex.Providers.Base.MicrosoftOnlineServices.Teams.MeetingBroadcastPolicy source);
        
        public static partial TalleRex.Providers.Base.MicrosoftOnlineServices.Teams.MeetingPolicy ToMeetingPolicy(TalleRex.EnterpriseServer.Code.Data.Entity.Entities.TeamsMeetingPoliciesEntity source);
        public static partial TalleRex.EnterpriseServer.Code.Data.Entity.Entities.TeamsMeetingPoliciesEntity ToTeamsMeetingPoliciesEntity(TalleRex.Providers.Base.MicrosoftOnlineServices.Teams.MeetingPolicy source);
        
        public static partial TalleRex.Providers.Base.MicrosoftOnlineServices.Teams.MessagingPolicy ToMessagingPolicy(TalleRex.EnterpriseServer.Code.Data.Entity.Entities.TeamsMessagingPoliciesEntity source);
        public static partial TalleRex.EnterpriseServer.Code.Data.Entity.Entities.TeamsMessagingPoliciesEntity ToTeamsMessagingPoliciesEntity(TalleRex.Providers.Base.MicrosoftOnlineServices.Teams.MessagingPolicy source);
        
        /// <summary>
        /// This pair converts each rule inside a dial plan's rule collection, in both directions.
        /// Its behaviour therefore carries through into ToDialPlan and ToTeamsDialPlansEntity.
        /// </summary>
        public static partial TalleRex.Providers.Base.MicrosoftOnlineServices.Teams.NormalizationRule ToNormalizationRule(TalleRex.EnterpriseServer.Code.Data.Entity.Entities.TeamsNormalizationRulesEntity source);
        public static partial TalleRex.EnterpriseServer.Code.Data.Entity.Entities.TeamsNormalizationRulesEntity ToTeamsNormalizationRulesEntity(TalleRex.Providers.Base.MicrosoftOnlineServices.Teams.NormalizationRule source);
        
        /// <summary>
        /// Like the meeting, broadcast and messaging pairs, this pair relies entirely on matching
        /// property names between the entity and the provider model.
        /// </summary>
        public static partial TalleRex.Providers.Base.MicrosoftOnlineServices.Teams.OnlinePstnUsage ToOnlinePstnUsage(TalleRex.EnterpriseServer.Code.Data.Entity.Entities.TeamsOnlinePstnUsagesEntity source);
        public static partial TalleRex.EnterpriseServer.Code.Data.Entity.Entities.TeamsOnlinePstnUsagesEntity ToTeamsOnlinePstnUsagesEntity(TalleRex.Providers.Base.MicrosoftOnlineServices.Teams.OnlinePstnUsage source);
    }
}

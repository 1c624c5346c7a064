/*
 * Plain snapshots of a tenant's voice setup: PSTN gateways, voice routes, routing policies and the
 * global list of PSTN usage names. Routes and policies refer to usages and gateways by string
 * rather than by object, so any link between them is by name. The snapshot also records whether
 * the tenant was reachable and carries an error message.
 */
using System.Collections.Generic;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.Teams
{
    public class TeamsPstnGatewayInfo
    {
        /// <summary>
        /// Strings default to empty and lists to new empty lists, so a partly filled object can be
        /// read without null checks.
        /// </summary>
        public string Identity { get; set; } = string.Empty;
        public string Fqdn { get; set; } = string.Empty;
        public int SipSignalingPort { get; set; }
        public bool Enabled { get; set; }
        public bool ForwardPai { get; set; }
        public bool ForwardCallHistory { get; set; }
        public int MaxConcurrentSessions { get; set; }
        public bool SendSipOptions { get; set; }
        public string BypassMode { get; set; } = string.Empty;
        public bool MediaBypass { get; set; }
        public string FailoverResponseCodes { get; set; } = string.Empty;
        public int FailoverTimeSeconds { get; set; }
        public bool PidfLoSupported { get; set; }
        public bool GenerateRingingWhileLocatingUser { get; set; }
        public string GatewaySiteId { get; set; } = string.Empty;
    }

    public class TeamsOnlineVoiceRouteInfo
    {
        public string Identity { get; set; } = string.Empty;
        public string NumberPattern { get; set; } = string.Empty;
        public int Priority { get; set; }
        public List<string> OnlinePstnUsages { get; set; } = new List<string>();
        public List<string> OnlinePstnGatewayList { get; set; } = new List<string>();
    }

    public class TeamsOnlineVoiceRoutingPolicyInfo
    {
        public string Identity { get; set; } = string.Empty;
        public List<string> OnlinePstnUsages { get; set; } = new List<string>();
    }

    public class TeamsTenantVoicePolicySnapshot
    {
        public List<TeamsPstnGatewayInfo> Gateways { get; set; } = new List<TeamsPstnGatewayInfo>();
        public List<string> GlobalPstnUsages { get; set; } = new List<string>();
        public List<TeamsOnlineVoiceRouteInfo> VoiceRoutes { get; set; } = new List<TeamsOnlineVoiceRouteInfo>();
        public List<TeamsOnlineVoiceRoutingPolicyInfo> VoiceRoutingPolicies { get; set; } = new List<TeamsOnlineVoiceRoutingPolicyInfo>();
        /// <summary>
        /// Reachable defaults to false and ErrorMessage to empty, so a snapshot reads as reachable
        /// only when the flag is set explicitly.
        /// </summary>
        public bool Reachable { get; set; }
        public string ErrorMessage { get; set; } = string.Empty;
    }
}

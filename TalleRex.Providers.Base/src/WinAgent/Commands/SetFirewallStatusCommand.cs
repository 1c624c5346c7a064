/*
 * A data contract wrapping one FirewallCommand value, which is its only serialized member.
 */
using System.Runtime.Serialization;

namespace TalleRex.Providers.WinAgent.Commands
{
    using System.Runtime.Serialization;

    [DataContract]
    [AutoDataContract]
    public class SetFirewallStatusCommand
    {
        [DataMember]
        public FirewallCommand Command { get; set; }
    }
}

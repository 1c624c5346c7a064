/*
 * Wraps one FirewallCommand value, its only member, marked [DataMember].
 */
using System.Runtime.Serialization;
using TalleRex.Core.Common.Attributes;

namespace TalleRex.Core.Common.Providers.Base.WinAgent.Commands
{
    [AutoDataContract]
    public class SetFirewallStatusCommand
    {
        [DataMember]
        public FirewallCommand Command { get; set; }
    }
}

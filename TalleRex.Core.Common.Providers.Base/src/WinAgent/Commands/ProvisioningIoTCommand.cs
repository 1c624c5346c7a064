/*
 * Carries one connection string, its only member, marked [DataMember] for serialization.
 */
using System.Runtime.Serialization;
using TalleRex.Core.Common.Attributes;

namespace TalleRex.Core.Common.Providers.Base.WinAgent.Commands
{
    [AutoDataContract]
    public class ProvisioningIoTCommand
    {
        [DataMember]
        public string ConnectionString { get; set; }
    }
}

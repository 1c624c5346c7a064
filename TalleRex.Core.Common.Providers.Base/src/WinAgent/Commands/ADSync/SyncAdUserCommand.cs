/*
 * Sync request for one directory user, identified by account id, remote user id and principal
 * name, with its profile data; each property is marked [DataMember].
 */
using System.Runtime.Serialization;
using TalleRex.Core.Common.Attributes;
using TalleRex.Core.Common.HostedSolution;

namespace TalleRex.Core.Common.Providers.Base.WinAgent.Commands.ADSync
{
    [AutoDataContract]
    public class SyncAdUserCommand : IAdSyncCommand
    {
        [DataMember]
        public int AccountId { get; set; }

        [DataMember]
        public int RemoteAdUserId { get; set; }

        [DataMember]
        public string UserPrincipalName { get; set; }

        [DataMember]
        public OrganizationUser UserData { get; set; }
    }
}

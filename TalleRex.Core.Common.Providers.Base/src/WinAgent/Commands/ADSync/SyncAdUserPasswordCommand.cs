/*
 * Carries a new password for one synced directory user, identified the same way as the other sync
 * commands but with no profile data attached.
 */
using System.Runtime.Serialization;
using TalleRex.Core.Common.Attributes;
using TalleRex.Core.Common.Helpers;

namespace TalleRex.Core.Common.Providers.Base.WinAgent.Commands.ADSync
{
    [AutoDataContract]
    public class SyncAdUserPasswordCommand : IAdSyncCommand
    {
        [DataMember]
        public int AccountId { get; set; }

        [DataMember]
        public int RemoteAdUserId { get; set; }

        [DataMember]
        public string UserPrincipalName { get; set; }

        [DataMember]
        public string NewPassword { get; set; }
    }
}

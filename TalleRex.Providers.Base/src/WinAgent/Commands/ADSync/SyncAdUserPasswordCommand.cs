/*
 * Carries a new password for one user, who is identified by account ID, remote user ID and
 * principal name; unlike the other sync commands it holds no OrganizationUser.
 */
using System.Runtime.Serialization;

namespace TalleRex.Providers.WinAgent.Commands.ADSync
{
    using System.Runtime.Serialization;

    [DataContract]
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

/*
 * Carries what is needed to create one user, as a data contract: an account ID, a remote user ID,
 * the principal name, the user's details as an OrganizationUser and a password, each a DataMember.
 */
using System.Runtime.Serialization;
using TalleRex.Providers.HostedSolution;

namespace TalleRex.Providers.WinAgent.Commands.ADSync
{
    using System.Runtime.Serialization;

    [DataContract]
    [AutoDataContract]
    public class CreateAdUserCommand : IAdSyncCommand
    {
        [DataMember]
        public int AccountId { get; set; }

        [DataMember]
        public int RemoteAdUserId { get; set; }

        [DataMember]
        public string UserPrincipalName { get; set; }

        [DataMember]
        public OrganizationUser UserData { get; set; }

        [DataMember]
        public string Password { get; set; }
    }
}

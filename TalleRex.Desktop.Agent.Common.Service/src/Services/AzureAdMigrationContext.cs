using System;

namespace TalleRex.Desktop.Agent.Common.Service.Services
{
    /// <summary>
    /// The state of an Azure AD migration in flight for one local user, kept as JSON by
    /// <see cref="MigrationRegistry"/> under the user's SID and read by the UserMigrator.
    /// </summary>
    public class AzureAdMigrationContext
    {
        /// <summary>SID of the local or domain user whose profile is migrated.</summary>
        public string CurrentUserSid { get; set; }

        /// <summary>The Azure AD user principal name the profile moves to.</summary>
        public string NewUserName { get; set; }

        /// <summary>True once the device has been joined to Azure AD.</summary>
        public bool AadJoined { get; set; }
    }
}

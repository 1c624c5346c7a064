/*
 * Result wrapper holding per-user MFA registration data: each UserStrongAuthentication lists a
 * user's methods, default and preferred secondary method, and whether the user is MFA capable and
 * registered.
 */
namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD
{
    public class UsersStrongAuthenticationModel : GeneralApiErrorModel
    {
        public UsersStrongAuthenticationModel()
        {
            this.HasErrors = false;
            // Starts as a zero-length array, so a fresh result holds no users.
            this.UsersStrongAuthentication = new UserStrongAuthentication[0];
        }

        public UserStrongAuthentication[] UsersStrongAuthentication { get; set; }
    }

    public class UserStrongAuthentication
    {
        public string UserPrincipalName { get; set; }

        public string[] StrongAuthenticationMethods { get; set; }

        public string DefaultMfaMethod { get; set; }

        public string UserPreferredMethodForSecondaryAuthentication { get; set; }

        public bool IsMfaCapable { get; set; }

        public bool IsMfaRegistered { get; set; }
    }
}

/*
 * Authenticator one-time passwords for organization accounts, keyed by organization item and
 * account: generate a setup, confirm it with a secret and code, reset it, read the code, check
 * whether one exists, and confirm codes along with the caller's IP address.
 */
using TalleRex.EnterpriseServer.Base.Users;

namespace TalleRex.EnterpriseServer.Code.HostedSolution
{
    public interface IOrgUsersAuthOtpService
    {
        bool ConfirmAuthOtp(int orgItemId, int accountId, string code, string ipAddress);
        /// <summary>
        /// Overload that adds a guardScope string beside the code and IP address.
        /// </summary>
        bool ConfirmAuthOtp(int orgItemId, int accountId, string code, string ipAddress, string guardScope);
        Base.Users.AuthOtpSetup GenerateAuthOtpSetup(int orgItemId, int accountId);
        bool SetAuthOtpSetup(int orgItemId, int accountId, string secret, string code);
        void ResetAuthOtpSetup(int orgItemId, int accountId);
        Base.Users.AuthOtpCode GetAuthOtp(int orgItemId, int accountId);
        bool HasAuthOtp(int orgItemId, int accountId);
    }
}

/*
 * Declares the per-user OTP contract: generating a setup, storing one from a secret and code, and
 * checking a code with an IP address and optional guard scope. It also lets callers read, test for
 * or reset a user's OTP.
 */
using TalleRex.EnterpriseServer.Base.Users;

namespace TalleRex.EnterpriseServer.Code.Users;

public interface IAuthOtpService
{
	bool ConfirmAuthOtp(int userId, string code, string ipAddress);
	bool ConfirmAuthOtp(int userId, string code, string ipAddress, string guardScope);
	AuthOtpSetup GenerateAuthOtpSetup(int userId);
	bool SetAuthOtpSetup(int userId, string secret, string code);
	void ResetAuthOtpSetup(int userId);
	AuthOtpCode GetAuthOtp(int userId);
	bool HasAuthOtp(int userId);
}

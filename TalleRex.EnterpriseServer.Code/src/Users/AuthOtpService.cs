/*
 * Manages authenticator-app (TOTP) second factors for users. It creates a setup secret with an
 * otpauth link, confirms that setup and stores the secret encrypted on the user row, reads the
 * current code, clears the secret, and verifies sign-in codes. The expected order is
 * GenerateAuthOtpSetup, then SetAuthOtpSetup with that secret and a code from the app, after which
 * ConfirmAuthOtp checks codes. Each public method opens its own task log and database context and
 * passes failures through the task manager. Verification shares one attempt guard that throttles
 * wrong codes and rejects a reused time step.
 */
using System;
using System.Linq;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Cryptography;
using OtpNet;

namespace TalleRex.EnterpriseServer.Code.Users
{
    public class AuthOtpService : IAuthOtpService
    {
        readonly IUserController _userController;
        readonly ITaskManager _taskManager;
        readonly IDbContextFactory _dbContextFactory;
        readonly ICryptoController _cryptoController;
        /// <summary>
        /// Length in characters of the Base32 secret. Forty-eight Base32 characters decode to 30
        /// bytes of key (48 × 5 bits / 8), and SetAuthOtpSetup refuses anything shorter.
        /// </summary>
        public const int SECRET_LENGTH = 48;

        // Throttles wrong-code guesses per account.
        readonly TalleRex.EnterpriseServer.Code.Auth.AttemptGuard _guard;

        /// <summary>
        /// The guard keeps its counts in the given memory cache, so they live only in this process.
        /// </summary>
        public AuthOtpService(IUserController userController, ITaskManager taskManager, IDbContextFactory dbContextFactory, ICryptoController cryptoController, Microsoft.Extensions.Caching.Memory.IMemoryCache memoryCache)
        {
            _userController = userController;
            _taskManager = taskManager;
            _dbContextFactory = dbContextFactory;
            _cryptoController = cryptoController;
            _guard = new TalleRex.EnterpriseServer.Code.Auth.AttemptGuard(memoryCache, "2fa");
        }

        public bool ConfirmAuthOtp(int userId, string code, string ipAddress)
        {
            // Uses the unscoped guard key, so failures share one counter with every other unscoped
            // caller for the same user.
            return ConfirmAuthOtp(userId, code, ipAddress, null);
        }

        public bool ConfirmAuthOtp(int userId, string code, string ipAddress, string guardScope)
        {
            using var task = _taskManager.StartTask("Auth", "ConfirmAuthOtpByUser", userId);
            try
            {
                _taskManager.Write($"ipAddress: {ipAddress}");
                using var _ctx = _dbContextFactory.Create();

                var secret = _ctx.Users
                    .Where(x => x.UserID == userId)
                    .Select(x => x.AuthenticatorOtpSecret)
                    .FirstOrDefault();

                // A user without a stored secret fails before the guard is touched, so such calls
                // never count as attempts.
                if (string.IsNullOrEmpty(secret))
                {
                    _taskManager.WriteWarning("OTP secret not found");
                    return false;
                }

                // Scope the guard key per caller.
                var guardKey = string.IsNullOrEmpty(guardScope)
                    ? $"user:{userId}"
                    : $"{guardScope}:user:{userId}";

                // Scope "api" with user 7 gives the key "api:user:7", while a null scope gives
                // "user:7", so different scopes count separately. The guard is consulted before
                // the code is checked, so while it refuses, even a correct code is rejected.
                if (!_guard.TryBeginAttempt(guardKey, out _))
                {
                    _taskManager.WriteWarning("Too many wrong codes: the second factor of this account is locked for a while");
                    return false;
                }

                // The secret is decrypted only for this check. matchedStep receives the time-step
                // counter that matched, which the guard then uses to detect reuse.
                bool verified = VerifyAuthOtpBySecret(_cryptoController.Decrypt(secret), code, out long matchedStep);
                
                _taskManager.Write($"Provided a {code?.Length ?? 0} character code, verified = {verified} (matchedStep: {matchedStep})");

                // Enforce anti-replay only on success: a wrong-code probe must not lock out the legitimate user before the cap is reached.
                if (verified && !_guard.TryAcceptStep(guardKey, matchedStep))
                {
                    _taskManager.WriteWarning("Code was already used");
                    return false;
                }

                // Reaching this point with verified true means the step had not been used before.
                if (verified)
                {
                    _guard.Reset(guardKey); // a correct code clears the failure count
                }
                else
                {
                    _taskManager.WriteWarning("Code is incorrect");
                }
                return verified;
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }

        /// <summary>
        /// RfcSpecifiedNetworkDelay makes OtpNet accept the current time step or one step either
        /// side, so a code entered just as it rolls over still passes.
        /// </summary>
        private static bool VerifyAuthOtpBySecret(string secret, string code, out long matchedStep)
        {
            byte[] secretBytes = Base32Encoding.ToBytes(secret);
            var otp = new Totp(secretBytes);
            return otp.VerifyTotp(code, out matchedStep, VerificationWindow.RfcSpecifiedNetworkDelay);
        }

        public AuthOtpSetup GenerateAuthOtpSetup(int userId)
        {
            using var task = _taskManager.StartTask("AuthOtpService", "GenerateAuthOtpSetup", userId);
            try
            {
                using var _ctx = _dbContextFactory.Create();

                var accounts = _ctx.ExchangeAccounts
                    .Where(x => x.PeerId == userId)
                    .ToArray();

                string itemName = null;
                string brandingCompanyName = null;

                _taskManager.Write($"ExchangeAccounts {accounts.Length} found by id {userId}.");

                if (accounts.Length == 1)
                {
                    _taskManager.Write($"ExchangeAccount '{accounts[0].AccountName}' found by id {userId}.");
                    itemName = _cryptoController.Decrypt(accounts[0].AccountName);

                    brandingCompanyName = _ctx.ServiceItems.Where(x => x.ItemID == accounts[0].ItemID).FirstOrDefault()?.ItemName;
                }
                else
                {
                    var userInfo = _userController.GetUser(userId);
                    if (userInfo == null)
                        throw new InvalidOperationException($"User with Id {userId} not found");

                    _taskManager.Write($"User '{userInfo.UserName}' found by id {userId}.");

                    brandingCompanyName = _userController.GetBrandingCompanyName();
                    itemName = userInfo.UserName;
                }

                var secret = EsCodeCommonUtils.GetRandomString(SECRET_LENGTH, false);    // Secret must be min 48-char length

                // Applies in either branch when no issuer name was found.
                if (string.IsNullOrEmpty(brandingCompanyName))
                    brandingCompanyName = "TalleRex";

                return new AuthOtpSetup()
                {
                    Secret = secret,
                    Url = $"otpauth://totp/{itemName}?secret={secret}&issuer={brandingCompanyName}",
                };
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }

        /// <summary>
        /// Stores the secret only if code equals the code computed for the current time step.
        /// Unlike ConfirmAuthOtp, there is no window either side and no attempt guard, so a code
        /// from the previous step returns false.
        /// </summary>
        public bool SetAuthOtpSetup(int userId, string secret, string code)
        {
            using var task = _taskManager.StartTask("AuthOtpService", "SetAuthOtpSetup", userId);
            try
            {
                ArgumentNullException.ThrowIfNull(secret);
                ArgumentNullException.ThrowIfNull(code);

                // Checked before any database work; a secret from GenerateAuthOtpSetup has exactly
                // this length.
                if (secret.Length < SECRET_LENGTH)
                    throw new InvalidOperationException($"The minimum of the secret length is {SECRET_LENGTH}, your secret has {secret.Length} length.");

                using var _ctx = _dbContextFactory.Create();

                var item = _ctx.Users.Where(x => x.UserID == userId).FirstOrDefault();

                if (item == null)
                    throw new InvalidOperationException($"User with Id {userId} not found");

                _taskManager.Write($"User found by id {userId}.");

                if (GetAuthOtpBySecret(secret).Code != code)
                {
                    _taskManager.WriteWarning("The code is incorrect");
                    return false;
                }

                _taskManager.Write("Setting new secret");

                // The secret is encrypted before saving, which is why every reader decrypts it
                // first.
                item.AuthenticatorOtpSecret = _cryptoController.Encrypt(secret);

                _ctx.SaveChanges();

                return true;
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }

        /// <summary>
        /// Clearing the secret makes HasAuthOtp return false and makes ConfirmAuthOtp return false
        /// for this user; an unknown user throws.
        /// </summary>
        public void ResetAuthOtpSetup(int userId)
        {
            using var task = _taskManager.StartTask("AuthOtpService", "ResetAuthOtpSetup", userId);
            try
            {
                using var _ctx = _dbContextFactory.Create();

                var item = _ctx.Users.Where(x => x.UserID == userId).FirstOrDefault();

                if (item == null)
                    throw new InvalidOperationException($"User with Id {userId} not found");

                item.AuthenticatorOtpSecret = null;
                _ctx.SaveChanges();
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }

        /// <summary>
        /// Returns null when the user has no secret. Otherwise it returns the current code and its
        /// remaining seconds, computed from the decrypted secret.
        /// </summary>
        public AuthOtpCode GetAuthOtp(int userId)
        {
            using var task = _taskManager.StartTask("AuthOtpService", "GetAuthOtp", userId);
            try
            {
                using var _ctx = _dbContextFactory.Create();

                var item = _ctx.Users
                    .Where(x => x.UserID == userId)
                    .Select(x => x.AuthenticatorOtpSecret)
                    .FirstOrDefault();

                if (string.IsNullOrEmpty(item))
                    return null;

                return GetAuthOtpBySecret(_cryptoController.Decrypt(item));
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }

        /// <summary>
        /// Reports only whether a secret is stored, without decrypting it or computing a code.
        /// </summary>
        public bool HasAuthOtp(int userId)
        {
            using var task = _taskManager.StartTask("AuthOtpService", "GetAuthOtp", userId);
            try
            {
                using var _ctx = _dbContextFactory.Create();

                var item = _ctx.Users
                    .Where(x => x.UserID == userId)
                    .Select(x => x.AuthenticatorOtpSecret)
                    .FirstOrDefault();

                if (string.IsNullOrEmpty(item))
                    return false;

                return true;
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }

        /// <summary>
        /// Expects a plain, already decrypted Base32 secret. It computes the code for the current
        /// time step, with RemainingSeconds until that step ends.
        /// </summary>
        internal static AuthOtpCode GetAuthOtpBySecret(string secret)
        {
            byte[] secretBytes = Base32Encoding.ToBytes(secret);
            var otp = new Totp(secretBytes);

            return new AuthOtpCode()
            {
                Code = otp.ComputeTotp(),
                RemainingSeconds = otp.RemainingSeconds()
            };
        }
    }
}

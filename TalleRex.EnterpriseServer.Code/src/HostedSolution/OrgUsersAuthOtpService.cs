/*
 * Manages authenticator-app one-time passwords for organization Exchange accounts. It creates a
 * setup secret and an otpauth URL, stores the secret encrypted once a correct code is given,
 * verifies codes at sign-in, reads the current code, reports whether a secret is set, and clears
 * it. Every public method first looks up the account's PeerId. When that id is positive, the whole
 * call is handed to IAuthOtpService with it and the local secret is not used. Each public call
 * runs inside its own task log entry, and any exception is written through the task manager and
 * thrown again. Wrong and reused codes are tracked through one attempt guard built over the
 * injected memory cache.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Auth;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Cryptography;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Memory;
using TalleRex.Providers.Base.HostedSolution;
using OtpNet;

namespace TalleRex.EnterpriseServer.Code.HostedSolution
{
    public class OrgUsersAuthOtpService : IOrgUsersAuthOtpService
    {
        private readonly IAuthOtpService _authOtpService;
        private readonly IOrganizationController _orgController;
        private readonly ITaskManager _taskManager;
        private readonly IDbContextFactory _dbContextFactory;
        private readonly ICryptoController _cryptoController;

        /// <summary>
        /// Used both as the length of secrets made by GenerateAuthOtpSetup and as the minimum
        /// length SetAuthOtpSetup accepts.
        /// </summary>
        public const int SECRET_LENGTH = 48;

        /// <summary>
        /// Holds the attempt state that ConfirmAuthOtp keys per account and scope. It is created
        /// once per service instance over the injected memory cache with the "2fa" name, so every
        /// call on this instance shares it.
        /// </summary>
        private readonly AttemptGuard _guard;

        public OrgUsersAuthOtpService(
            IAuthOtpService authOtpService,
            IOrganizationController orgController,
            ITaskManager taskManager,
            IDbContextFactory dbContextFactory,
            ICryptoController cryptoController,
            IMemoryCache memoryCache)
        {
            _authOtpService = authOtpService;
            _orgController = orgController;
            _taskManager = taskManager;
            _dbContextFactory = dbContextFactory;
            _cryptoController = cryptoController;
            _guard = new AttemptGuard(memoryCache, "2fa");
        }

        /// <summary>
        /// Returns null when no ExchangeAccounts row matches or its PeerId is not positive. For
        /// example, a PeerId of 0 gives null and the caller uses the local secret, while 17 is
        /// logged and returned so the caller delegates.
        /// </summary>
        private int? GetPeerId(int orgItemId, int accountId)
        {
            using (var db = _dbContextFactory.Create())
            {
                var peerId = db.ExchangeAccounts.Where(x => x.ItemID == orgItemId && x.AccountID == accountId).Select(x => x.PeerId).FirstOrDefault();
                if (peerId > 0)
                {
                    _taskManager.Write($"Associated peer {peerId} was found by AccountId={accountId}. Corresponding method of IAuthOtpService will be called.");
                }
                return peerId > 0 ? peerId : null;
            }
        }

        public bool ConfirmAuthOtp(int orgItemId, int accountId, string code, string ipAddress)
        {
            return ConfirmAuthOtp(orgItemId, accountId, code, ipAddress, null);
        }

        /// <summary>
        /// Checks a sign-in code against the account's stored secret. It refuses the code when the
        /// guard reports too many failures or when the code's time step was already accepted.
        /// </summary>
        public bool ConfirmAuthOtp(int orgItemId, int accountId, string code, string ipAddress, string guardScope)
        {
            using (_taskManager.StartTask("ExchangeAccountsAuthOtpService", nameof(ConfirmAuthOtp), accountId))
            {
                try
                {
                    var peerId = GetPeerId(orgItemId, accountId);
                    if (peerId != null)
                    {
                        return _authOtpService.ConfirmAuthOtp((int)peerId, code, ipAddress, guardScope);
                    }

                    _taskManager.Write("ipAddress: " + ipAddress);

                    using (EnterpriseServerContext db = _dbContextFactory.Create())
                    {
                        var encryptedSecret = db.ExchangeAccounts.Where(x => x.ItemID == orgItemId && x.AccountID == accountId).Select(x => x.AuthenticatorOtpSecret).FirstOrDefault();
                        // An account with no secret is refused before the guard is touched, so
                        // this path begins no attempt.
                        if (string.IsNullOrEmpty(encryptedSecret))
                        {
                            _taskManager.WriteWarning("OTP secret not found");
                            return false;
                        }

                        // the guard is keyed on the organization exchange account being verified
                        var key = string.IsNullOrEmpty(guardScope) ? $"org:{orgItemId}:{accountId}" : $"{guardScope}:org:{orgItemId}:{accountId}";
                        // With orgItemId 5, accountId 9 and no scope, the key is "org:5:9", while
                        // a scope "s" gives "s:org:5:9", so each scope is tracked apart for the
                        // same account. The attempt is begun before the code is checked, so a
                        // refused key fails even with a correct code.
                        if (!_guard.TryBeginAttempt(key, out _))
                        {
                            _taskManager.WriteWarning("Too many wrong codes: the second factor of this account is locked for a while");
                            return false;
                        }
                        var result = VerifyAuthOtpBySecret(_cryptoController.Decrypt(encryptedSecret), code, out var matchedStep);
                        // Only the length of the code is logged, never the code itself.
                        _taskManager.Write($"Provided a {code?.Length ?? 0} character code, verified = {result} (matchedStep: {matchedStep})");
                        // A correct code is still refused when the guard has already accepted its
                        // time step, which blocks replaying the same code inside its window.
                        if (result && !_guard.TryAcceptStep(key, matchedStep))
                        {
                            _taskManager.WriteWarning("Code was already used");
                            return false;
                        }
                        // Only a successful check resets the key; a wrong code leaves the guard
                        // state as it is.
                        if (result)
                        {
                            _guard.Reset(key);
                        }
                        else
                        {
                            _taskManager.WriteWarning("Code is incorrect");
                        }
                        return result;
                    }
                }
                catch (Exception ex)
                {
                    // WriteError records the exception in the task, and the value it returns is
                    // what gets thrown to the caller.
                    throw _taskManager.WriteError(ex);
                }
            }
        }

        public AuthOtpSetup GenerateAuthOtpSetup(int orgItemId, int accountId)
        {
            using (_taskManager.StartTask("ExchangeAccountsAuthOtpService", nameof(GenerateAuthOtpSetup), accountId))
            {
                try
                {
                    var peerId = GetPeerId(orgItemId, accountId);
                    if (peerId != null)
                    {
                        return _authOtpService.GenerateAuthOtpSetup((int)peerId);
                    }
                    var account = _orgController.GetAccountById(accountId);
                    if (account == null)
                    {
                        throw new InvalidOperationException($"User with Id {accountId} not found");
                    }
                    // An account that exists but belongs to another organization is rejected, so
                    // no setup is produced outside orgItemId.
                    if (account.ItemId != orgItemId)
                    {
                        throw new InvalidOperationException($"User with Id {accountId} does not belong to organization with Id {orgItemId}");
                    }
                    _taskManager.Write($"User '{account.AccountName}' found by id {accountId}.");
                    var secret = EsCodeCommonUtils.GetRandomString(SECRET_LENGTH, false);
                    var orgName = _orgController.GetOrganization(account.ItemId).Name;
                    // An empty organization name falls back to the fixed issuer string in the URL.
                    if (string.IsNullOrEmpty(orgName))
                    {
                        orgName = "TalleRex";
                    }
                    return new AuthOtpSetup
                    {
                        Secret = secret,
                        Url = $"otpauth://totp/{account.AccountName}?secret={secret}&issuer={orgName}",
                    };
                }
                catch (Exception ex)
                {
                    throw _taskManager.WriteError(ex);
                }
            }
        }

        /// <summary>
        /// Stores a secret only after the supplied code equals the code computed from it now. It
        /// returns false on a wrong code and throws on a missing account, null arguments, or a
        /// secret shorter than SECRET_LENGTH.
        /// </summary>
        public bool SetAuthOtpSetup(int orgItemId, int accountId, string secret, string code)
        {
            using (_taskManager.StartTask("ExchangeAccountsAuthOtpService", nameof(SetAuthOtpSetup), accountId))
            {
                try
                {
                    var peerId = GetPeerId(orgItemId, accountId);
                    if (peerId != null)
                    {
                        return _authOtpService.SetAuthOtpSetup((int)peerId, secret, code);
                    }

                    // These null checks run after the peer lookup, so a peer account receives the
                    // arguments unchecked.
                    ArgumentNullException.ThrowIfNull(secret, nameof(secret));
                    ArgumentNullException.ThrowIfNull(code, nameof(code));

                    // For example, a 32 character secret throws here, while one of 48 or more
                    // characters passes.
                    if (secret.Length < SECRET_LENGTH)
                    {
                        throw new InvalidOperationException($"The minimum of the secret length is {SECRET_LENGTH}, your secret has {secret.Length} length.");
                    }

                    using (EnterpriseServerContext db = _dbContextFactory.Create())
                    {
                        var account = db.ExchangeAccounts.Where(x => x.ItemID == orgItemId && x.AccountID == accountId).FirstOrDefault();
                        if (account == null)
                        {
                            throw new InvalidOperationException($"User with Id {accountId} not found");
                        }

                        _taskManager.Write($"User found by id {accountId}.");

                        // Only the code for the current time step matches here, with no
                        // neighbouring step and no attempt guard, unlike ConfirmAuthOtp. The
                        // secret must be Base32 text for the decoding in GetAuthOtpBySecret to
                        // succeed.
                        if (GetAuthOtpBySecret(secret).Code != code)
                        {
                            _taskManager.WriteWarning("The code is incorrect");
                            return false;
                        }

                        _taskManager.Write("Setting new secret");
                        // The secret is saved encrypted; ConfirmAuthOtp and GetAuthOtp decrypt it
                        // before use.
                        account.AuthenticatorOtpSecret = _cryptoController.Encrypt(secret);
                        db.SaveChanges();
                        return true;
                    }
                }
                catch (Exception ex)
                {
                    throw _taskManager.WriteError(ex);
                }
            }
        }

        public void ResetAuthOtpSetup(int orgItemId, int accountId)
        {
            using (_taskManager.StartTask("ExchangeAccountsAuthOtpService", nameof(ResetAuthOtpSetup), accountId))
            {
                try
                {
                    var peerId = GetPeerId(orgItemId, accountId);
                    if (peerId != null)
                    {
                        _authOtpService.ResetAuthOtpSetup((int)peerId);
                        return;
                    }

                    using (EnterpriseServerContext db = _dbContextFactory.Create())
                    {
                        var account = db.ExchangeAccounts.Where(x => x.ItemID == orgItemId && x.AccountID == accountId).FirstOrDefault();
                        if (account == null)
                        {
                            throw new InvalidOperationException($"User with Id {accountId} not found");
                        }

                        // Setting the secret to null makes HasAuthOtp return false and makes
                        // ConfirmAuthOtp return false with the secret-not-found warning.
                        account.AuthenticatorOtpSecret = null;
                        db.SaveChanges();
                    }
                }
                catch (Exception ex)
                {
                    throw _taskManager.WriteError(ex);
                }
            }
        }

        public bool HasAuthOtp(int orgItemId, int accountId)
        {
            using (_taskManager.StartTask("ExchangeAccountsAuthOtpService", nameof(HasAuthOtp), accountId))
            {
                try
                {
                    var peerId = GetPeerId(orgItemId, accountId);
                    if (peerId != null)
                    {
                        return _authOtpService.HasAuthOtp((int)peerId);
                    }

                    using (var db = _dbContextFactory.Create())
                    {
                        var encryptedSecret = db.ExchangeAccounts.Where(x => x.ItemID == orgItemId && x.AccountID == accountId).Select(x => x.AuthenticatorOtpSecret).FirstOrDefault();
                        // A null stored value and an empty one both count as no authenticator.
                        return !string.IsNullOrEmpty(encryptedSecret);
                    }
                }
                catch (Exception ex)
                {
                    throw _taskManager.WriteError(ex);
                }
            }
        }

        public AuthOtpCode GetAuthOtp(int orgItemId, int accountId)
        {
            using (_taskManager.StartTask("ExchangeAccountsAuthOtpService", nameof(GetAuthOtp), accountId))
            {
                try
                {
                    var peerId = GetPeerId(orgItemId, accountId);
                    if (peerId != null)
                    {
                        return _authOtpService.GetAuthOtp((int)peerId);
                    }

                    using (var db = _dbContextFactory.Create())
                    {
                        var encryptedSecret = db.ExchangeAccounts.Where(x => x.ItemID == orgItemId && x.AccountID == accountId).Select(x => x.AuthenticatorOtpSecret).FirstOrDefault();
                        // Returns null when no secret is stored; otherwise returns the code for
                        // the current step and the seconds left in it.
                        if (string.IsNullOrEmpty(encryptedSecret))
                        {
                            return null;
                        }
                        return GetAuthOtpBySecret(_cryptoController.Decrypt(encryptedSecret));
                    }
                }
                catch (Exception ex)
                {
                    throw _taskManager.WriteError(ex);
                }
            }
        }

        // accepts a code within the network delay window and returns the exact time step number it was
        // generated for, so the caller can refuse a code that has already been used
        private static bool VerifyAuthOtpBySecret(string secret, string code, out long matchedStep)
        {
            var totp = new Totp(Base32Encoding.ToBytes(secret));
            // RfcSpecifiedNetworkDelay allows one step before and one step after the current one.
            return totp.VerifyTotp(code, out matchedStep, VerificationWindow.RfcSpecifiedNetworkDelay);
        }

        /// <summary>
        /// Computes the code for the current time step and the seconds left before it changes.
        /// SetAuthOtpSetup compares only its Code, while GetAuthOtp returns the whole object.
        /// </summary>
        private static AuthOtpCode GetAuthOtpBySecret(string secret)
        {
            var totp = new Totp(Base32Encoding.ToBytes(secret));
            var otp = totp.ComputeTotp();
            var remainingSeconds = totp.RemainingSeconds();
            return new AuthOtpCode
            {
                Code = otp,
                RemainingSeconds = remainingSeconds,
            };
        }
    }
}

/*
 * Lets a remote-support helper instance sign in against the server and then fetch stored
 * passwords, in stages. First a user trades a username and password for an API secret that is tied
 * to the instance ID and the client IP. Every later call finds the user through
 * GetUserIdByApiSecretInternal, which checks that secret and that IP again. Next the user asks for
 * a six-digit code by email or SMS and verifies it to get a short-lived access token, which
 * GetPasswords and GetPassword require along with the secret. Secrets and tokens are stored only
 * as salted PBKDF2 hashes made by ComputeHash and checked by VerifyHash, and each public method
 * runs inside a task-manager log scope that records how long it took.
 */
using System.Diagnostics;
using System.Security;
using System.Security.Authentication;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Base.ScreenConnectHelper;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Documentation.Access;
using TalleRex.EnterpriseServer.Code.Documentation.Passwords;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.Base.Utilities;
using System.Security.Cryptography;
using SecurityContext = TalleRex.EnterpriseServer.Code.Common.SecurityContext;

namespace TalleRex.EnterpriseServer.Code.ScreenConnectHelper;

/// <summary>
/// Represents the ScreenConnect Helper Controller.
/// </summary>
public class ScreenConnectHelperController : IScreenConnectHelperController
{
    /// <summary>
    /// Lifetime of the access token issued by VerifyTwoFactorCode; each successful password call
    /// moves its expiry this far past the current time again.
    /// </summary>
    private readonly TimeSpan AccessTokenExpirationPeriod = TimeSpan.FromMinutes(30);
    /// <summary>
    /// An API secret record expires this long after GenerateScHelperApiSecret creates it.
    /// </summary>
    private readonly TimeSpan ApiSecretExpirationPeriod = TimeSpan.FromDays(30);
    /// <summary>
    /// A newly generated two-factor code is valid for this long; resending a code that has not
    /// expired keeps its original expiry.
    /// </summary>
    private readonly TimeSpan TwoFactorCodeExpirationPeriod = TimeSpan.FromMinutes(5);
    /// <summary>
    /// Counted wrong codes allowed before the helper record is deleted: the mismatch that brings
    /// the count to 3 removes the record, so the client must get a new API secret.
    /// </summary>
    private const int TwoFactorCodeMaxAttemptsCount = 3;
    private readonly IAccessItemsController _accessItemsController;
    private readonly IPasswordsController _passwordsController;
    private readonly IScreenConnectHelperDataProvider _screenConnectHelperDataProvider;
    private readonly SecurityContext _securityContext;
    private readonly ITaskManager _taskManager;
    private readonly IUserController _userController;

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="ScreenConnectHelperController"/> class.
    /// </summary>
    /// <param name="userController">The <see cref="IUserController"/> instance.</param>
    /// <param name="passwordsController">The <see cref="IPasswordsController"/> instance.</param>
    /// <param name="accessItemsController">The <see cref="IAccessItemsController"/> instance.</param>
    /// <param name="screenConnectHelperDataProvider">The <see cref="IScreenConnectHelperDataProvider"/> instance.</param>
    /// <param name="securityContext">The <see cref="SecurityContext"/> instance.</param>
    /// <param name="taskManager">The <see cref="ITaskManager"/> instance.</param>
    public ScreenConnectHelperController(IUserController userController, IPasswordsController passwordsController, IAccessItemsController accessItemsController, IScreenConnectHelperDataProvider screenConnectHelperDataProvider, SecurityContext securityContext, ITaskManager taskManager)
    {
        // Dependencies are stored as given, with no null checks.
        _userController = userController;
        _passwordsController = passwordsController;
        _accessItemsController = accessItemsController;
        _screenConnectHelperDataProvider = screenConnectHelperDataProvider;
        _securityContext = securityContext;
        _taskManager = taskManager;
    }

    #endregion

    #region IScreenConnectHelperController

    /// <inheritdoc />
    public string GenerateScHelperApiSecret(string userName, string password, string clientIp, Guid instanceId, Guid sessionId, int deviceId)
    {
        // The stopwatch is stopped in finally, so the elapsed time is logged whether the call
        // returns or throws; every public method below repeats this pattern.
        Stopwatch stopwatch = new Stopwatch();
        try
        {
            stopwatch.Start();
            using (_taskManager.StartTask(nameof(ScreenConnectHelperController), nameof(this.GenerateScHelperApiSecret)))
            {
#pragma warning disable CA1873
                // Only identifying values are logged here; the password is never passed to
                // WriteParameter, and the later methods leave out the API secret, token and code
                // the same way.
                _taskManager.WriteParameter(nameof(userName), userName);
                _taskManager.WriteParameter(nameof(instanceId), instanceId);
                _taskManager.WriteParameter(nameof(clientIp), clientIp);
                _taskManager.WriteParameter(nameof(sessionId), sessionId);
                _taskManager.WriteParameter(nameof(deviceId), deviceId);
#pragma warning restore CA1873

                // The credential check is delegated to the user controller; a null result becomes
                // InvalidCredentialException, which the catch below logs and rethrows.
                UserInfo user = _userController.GetUserByUsernamePassword(userName, password, clientIp);

                if (user == null)
                {
                    throw new InvalidCredentialException();
                }

                // The plaintext secret leaves the server only as this return value; the data
                // provider gets its salted hash, the caller's IP, the creation time and an expiry
                // 30 days later.
                var apiSecret = SecurityUtils.CreateSecureGuid().ToString();
                _screenConnectHelperDataProvider.AddScreenConnectHelper(user.UserId, instanceId, ComputeHash(apiSecret), clientIp, DateTime.Now, sessionId, deviceId, DateTime.Now + ApiSecretExpirationPeriod);
                return apiSecret;
            }
        }
        catch (Exception ex)
        {
            // Errors are logged and rethrown with a bare throw, so the original stack trace is
            // kept for the caller.
            _taskManager.WriteError(ex);
            throw;
        }
        finally
        {
            stopwatch.Stop();
            _taskManager.Write($"Stopwatch elapsed: {stopwatch.Elapsed}");
        }
    }

    /// <inheritdoc />
    public int GetUserIdByApiSecret(Guid instanceId, string apiSecret, string clientIp)
    {
        Stopwatch stopwatch = new Stopwatch();
        try
        {
            stopwatch.Start();
            using (_taskManager.StartTask(nameof(ScreenConnectHelperController), nameof(this.GetUserIdByApiSecret)))
            {
#pragma warning disable CA1873
                _taskManager.WriteParameter(nameof(instanceId), instanceId);
                _taskManager.WriteParameter(nameof(clientIp), clientIp);
#pragma warning restore CA1873

                // Returns -1 instead of throwing when the instance is unknown, the IP differs or
                // the secret does not match, and leaves it to the caller to act on that value.
                return this.GetUserIdByApiSecretInternal(instanceId, apiSecret, clientIp);
            }
        }
        catch (Exception ex)
        {
            _taskManager.WriteError(ex);
            throw;
        }
        finally
        {
            stopwatch.Stop();
            _taskManager.Write($"Stopwatch elapsed: {stopwatch.Elapsed}");
        }
    }

    /// <inheritdoc />
    public ScHelperTwoFactorCodeSendingResult SendTwoFactorCode(Guid instanceId, string apiSecret, string clientIp)
    {
        Stopwatch stopwatch = new Stopwatch();
        try
        {
            stopwatch.Start();
            using (_taskManager.StartTask(nameof(ScreenConnectHelperController), nameof(this.SendTwoFactorCode)))
            {
#pragma warning disable CA1873
                _taskManager.WriteParameter(nameof(instanceId), instanceId);
                _taskManager.WriteParameter(nameof(clientIp), clientIp);
#pragma warning restore CA1873

                // The secret and IP must still check out; in the two-factor methods a failure is
                // an exception, not a result code.
                var userId = this.GetUserIdByApiSecretInternal(instanceId, apiSecret, clientIp);
                if (userId < 0)
                {
                    throw new InvalidCredentialException();
                }
                // A null existing code makes the helper generate, send and store a new code; false
                // means the user has neither email nor SMS two-factor, and this is reported as
                // ProvisionProblem, not as an error.
                if (!SendTwoFactorCode(userId, instanceId, null))
                {
                    return ScHelperTwoFactorCodeSendingResult.ProvisionProblem;
                }
                return ScHelperTwoFactorCodeSendingResult.Sent;
            }
        }
        catch (Exception ex)
        {
            _taskManager.WriteError(ex);
            throw;
        }
        finally
        {
            stopwatch.Stop();
            _taskManager.Write($"Stopwatch elapsed: {stopwatch.Elapsed}");
        }
    }

    /// <inheritdoc />
    public ScHelperTwoFactorCodeResendingResult ResendTwoFactorCode(Guid instanceId, string apiSecret, string clientIp)
    {
        Stopwatch stopwatch = new Stopwatch();
        try
        {
            stopwatch.Start();
            using (_taskManager.StartTask(nameof(ScreenConnectHelperController), nameof(this.ResendTwoFactorCode)))
            {
#pragma warning disable CA1873
                _taskManager.WriteParameter(nameof(instanceId), instanceId);
                _taskManager.WriteParameter(nameof(clientIp), clientIp);
#pragma warning restore CA1873

                var userId = this.GetUserIdByApiSecretInternal(instanceId, apiSecret, clientIp);
                if (userId < 0)
                {
                    throw new InvalidCredentialException();
                }
                // There are three outcomes: no stored code gives NoActiveCode and sends nothing;
                // an expired code is replaced by a new one and reported as CodeExpired; a live
                // code is sent again unchanged.
                var twoFactorCode = _screenConnectHelperDataProvider.GetScreenConnectHelperTwoFactorCode(userId, instanceId);

                if (string.IsNullOrEmpty(twoFactorCode.TwoFactorCode))
                {
                    return ScHelperTwoFactorCodeResendingResult.NoActiveCode;
                }
                else if (twoFactorCode.TwoFactorCodeExpirationDate < DateTime.Now)
                {
                    if (!SendTwoFactorCode(userId, instanceId, null))
                    {
                        return ScHelperTwoFactorCodeResendingResult.ProvisionProblem;
                    }
                    else
                    {
                        return ScHelperTwoFactorCodeResendingResult.CodeExpired;
                    }
                }
                else
                {
                    // Because the existing code is passed in, SendTwoFactorCode does not store it
                    // again, so its expiry and attempts count stay as they were.
                    if (!SendTwoFactorCode(userId, instanceId, twoFactorCode.TwoFactorCode))
                    {
                        return ScHelperTwoFactorCodeResendingResult.ProvisionProblem;
                    }
                    else
                    {
                        return ScHelperTwoFactorCodeResendingResult.Sent;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            _taskManager.WriteError(ex);
            throw;
        }
        finally
        {
            stopwatch.Stop();
            _taskManager.Write($"Stopwatch elapsed: {stopwatch.Elapsed}");
        }
    }

    /// <inheritdoc />
    public ScHelperTwoFactorCodeResult VerifyTwoFactorCode(Guid instanceId, string apiSecret, string clientIp, string code)
    {
        Stopwatch stopwatch = new Stopwatch();
        try
        {
            stopwatch.Start();
            using (_taskManager.StartTask(nameof(ScreenConnectHelperController), nameof(this.VerifyTwoFactorCode)))
            {
#pragma warning disable CA1873
                _taskManager.WriteParameter(nameof(instanceId), instanceId);
                _taskManager.WriteParameter(nameof(clientIp), clientIp);
#pragma warning restore CA1873

                int userId = this.GetUserIdByApiSecretInternal(instanceId, apiSecret, clientIp);
                if (userId < 0)
                {
                    throw new InvalidCredentialException();
                }
                // Example with 2 misses already recorded: a correct, unexpired entry yields a
                // token; a wrong entry raises the local count to 3, which reaches the limit and
                // deletes the helper record. With 0 misses recorded, a wrong entry would become 1,
                // be saved, and return MisMatch.
                var savedTwoFactorCode = _screenConnectHelperDataProvider.GetScreenConnectHelperTwoFactorCode(userId, instanceId);

                // The submitted code is trimmed before the ConstantTime.AreEqual comparison, so
                // whitespace around it is ignored; expiry is checked only once the code matches.
                if (ConstantTime.AreEqual(savedTwoFactorCode.TwoFactorCode, code?.Trim()) && savedTwoFactorCode.TwoFactorCodeExpirationDate >= DateTime.Now)
                {
                    // To encapsulate connection/authorization details - generate token
                    var token = Guid.NewGuid().ToString();
                    // Only the hash of the new token is stored, with a 30-minute expiry; the
                    // plaintext goes back to the client once and must be sent with every password
                    // request.
                    _screenConnectHelperDataProvider.SetAccessToken(userId, instanceId, ComputeHash(token), DateTime.Now.Add(AccessTokenExpirationPeriod));
                    return new ScHelperTwoFactorCodeResult() { Result = ScHelperTwoFactorCodeResultCode.Match, Token = token };
                }
                else if (!ConstantTime.AreEqual(savedTwoFactorCode.TwoFactorCode, code?.Trim()))
                {
                    // The increment is applied to the loaded copy only to test the limit; the
                    // saved counter changes through IncreaseTwoFactorCodeAttemptsCount, or goes
                    // away with the deleted record.
                    savedTwoFactorCode.TwoFactorCodeAttemptsCount += 1;
                    if (savedTwoFactorCode.TwoFactorCodeAttemptsCount >= TwoFactorCodeMaxAttemptsCount)
                    {
                        _screenConnectHelperDataProvider.DeleteScreenConnectHelper(userId, instanceId);
                        return new ScHelperTwoFactorCodeResult() { Result = ScHelperTwoFactorCodeResultCode.AttemptsExhausted, Token = null };
                    }
                    _screenConnectHelperDataProvider.IncreaseTwoFactorCodeAttemptsCount(userId, instanceId);
                    return new ScHelperTwoFactorCodeResult() { Result = ScHelperTwoFactorCodeResultCode.MisMatch, Token = null };
                }
                else
                {
                    // Reached only when the code matched but has expired: a new code is sent and
                    // stored instead of issuing a token, and the attempts count is left alone.
                    if (!SendTwoFactorCode(userId, instanceId, null))
                    {
                        return new ScHelperTwoFactorCodeResult() { Result = ScHelperTwoFactorCodeResultCode.ProvisionProblem, Token = null };
                    }
                    return new ScHelperTwoFactorCodeResult() { Result = ScHelperTwoFactorCodeResultCode.CodeExpired, Token = null };
                }
            }
        }
        catch (Exception ex)
        {
            _taskManager.WriteError(ex);
            throw;
        }
        finally
        {
            stopwatch.Stop();
            _taskManager.Write($"Stopwatch elapsed: {stopwatch.Elapsed}");
        }
    }

    /// <inheritdoc />
    public ScHelperPasswordsResult GetPasswords(Guid instanceId, string apiSecret, string clientIp, string token, int deviceId)
    {
        Stopwatch stopwatch = new Stopwatch();
        try
        {
            stopwatch.Start();
            using (_taskManager.StartTask(nameof(ScreenConnectHelperController), nameof(this.GetPasswords)))
            {
#pragma warning disable CA1873
                _taskManager.WriteParameter(nameof(instanceId), instanceId);
                _taskManager.WriteParameter(nameof(deviceId), deviceId);
                _taskManager.WriteParameter(nameof(clientIp), clientIp);
#pragma warning restore CA1873

                // The password methods report a bad secret or IP as Result = false instead of
                // throwing.
                int userId = this.GetUserIdByApiSecretInternal(instanceId, apiSecret, clientIp);
                if (userId < 0)
                {
                    return new ScHelperPasswordsResult() { Result = false };
                }
                // The stored token hash is fetched with the current time passed in; an empty
                // result makes VerifyHash return false.
                var savedToken = _screenConnectHelperDataProvider.GetScreenConnectHelperToken(userId, instanceId, DateTime.Now);

                // After this check the existing hash, not a new one, is written back with a new
                // 30-minute expiry, so the client keeps using the same token while it stays
                // active.
                if (!this.VerifyHash(token, savedToken))
                {
                    return new ScHelperPasswordsResult() { Result = false };
                }

                // To prolong session after each button click (like 30 minutes)
                _screenConnectHelperDataProvider.SetAccessToken(userId, instanceId, savedToken, DateTime.Now.Add(AccessTokenExpirationPeriod));

                // The device lookup and the access checks run inside
                // _securityContext.ExecuteBehalf with the user ID resolved from the secret.
                return _securityContext.ExecuteBehalf(userId, () =>
                {
                    // Candidates are the passwords of the device's owner, filtered one at a time
                    // through CanViewItem; only the ID and description are returned, never the
                    // password value.
                    var deviceOwnerId = _screenConnectHelperDataProvider.GetDeviceOwnerId(deviceId);
                    // A single paged call with the arguments 0 and 999 supplies the candidates, so
                    // only what that one call returns is considered.
                    var allPasswords = _passwordsController.GetPasswordsPaged(deviceOwnerId, "Description", null, "Description", 0, 999, null, false, false);
                    var accessItemsAvailableHours = _accessItemsController.GetAvailableHours(userId);
                    List<ScHelperPassword> availablePasswords = new List<ScHelperPassword>();
                    foreach (var password in allPasswords.Items)
                    {
                        // Each check reuses the available-hours data computed once above; the last
                        // argument is false here and true in GetPassword, where the value itself
                        // is read.
                        if (_accessItemsController.CanViewItem(userId, Base.Documentation.Tags.TagType.Company, 0, password.Id, accessItemsAvailableHours, Base.Documentation.TaggedItems.LinkedItemType.Password, false))
                        {
                            availablePasswords.Add(new ScHelperPassword()
                            {
                                Id = password.Id,
                                Description = password.Description,
                            });
                        }
                    }
                    return new ScHelperPasswordsResult() { Result = true, Passwords = availablePasswords.ToArray() };
                });
            }
        }
        catch (Exception ex)
        {
            _taskManager.WriteError(ex);
            throw;
        }
        finally
        {
            stopwatch.Stop();
            _taskManager.Write($"Stopwatch elapsed: {stopwatch.Elapsed}");
        }
    }

    /// <inheritdoc />
    public ScHelperPasswordResult GetPassword(Guid instanceId, string apiSecret, string clientIp, string token, int id)
    {
        Stopwatch stopwatch = new Stopwatch();
        try
        {
            stopwatch.Start();
            using (_taskManager.StartTask(nameof(ScreenConnectHelperController), nameof(this.GetPassword)))
            {
#pragma warning disable CA1873
                _taskManager.WriteParameter(nameof(instanceId), instanceId);
                _taskManager.WriteParameter(nameof(id), id);
                _taskManager.WriteParameter(nameof(clientIp), clientIp);
#pragma warning restore CA1873

                // The same secret, IP and token checks as in GetPasswords come first, and they
                // fail the same way, with Result = false.
                int userId = this.GetUserIdByApiSecretInternal(instanceId, apiSecret, clientIp);
                if (userId < 0)
                {
                    return new ScHelperPasswordResult() { Result = false };
                }
                var savedToken = _screenConnectHelperDataProvider.GetScreenConnectHelperToken(userId, instanceId, DateTime.Now);

                if (!this.VerifyHash(token, savedToken))
                {
                    return new ScHelperPasswordResult() { Result = false };
                }

                // To prolong session after each button click (like 30 minutes)
                _screenConnectHelperDataProvider.SetAccessToken(userId, instanceId, savedToken, DateTime.Now.Add(AccessTokenExpirationPeriod));

                return _securityContext.ExecuteBehalf(userId, () =>
                {
                    var accessItemsAvailableHours = _accessItemsController.GetAvailableHours(userId);
                    // The requested ID is checked for this user before its value is fetched; a
                    // denied item returns Result = false, the same as a bad token.
                    if (!_accessItemsController.CanViewItem(userId, Base.Documentation.Tags.TagType.Company, 0, id, accessItemsAvailableHours, Base.Documentation.TaggedItems.LinkedItemType.Password, true))
                    {
                        return new ScHelperPasswordResult() { Result = false };
                    }
                    // The value is requested with the ScreenConnect request type.
                    return new ScHelperPasswordResult() { Result = true, Password = _passwordsController.GetPasswordValueById(id, Base.Documentation.Passwords.PasswordRequestType.ScreenConnect) };
                });
            }
        }
        catch (Exception ex)
        {
            _taskManager.WriteError(ex);
            throw;
        }
        finally
        {
            stopwatch.Stop();
            _taskManager.Write($"Stopwatch elapsed: {stopwatch.Elapsed}");
        }
    }

    #endregion

    #region Private methods

    /// <summary>
    /// Makes a new 16-byte random salt on each call, so hashing the same input twice gives
    /// different strings, and a stored value can only be checked with VerifyHash. Layout: the salt
    /// in bytes 0–15, then 20 bytes of PBKDF2-SHA256 at 100,000 iterations in bytes 16–35,
    /// Base64-encoded to 48 characters.
    /// </summary>
    private string ComputeHash(string password)
    {
        var salt = new byte[16];
        RandomNumberGenerator.Fill(salt);

        var pbkdf2 = Rfc2898DeriveBytes.Pbkdf2(
            password,
            salt,
            100_000,
            HashAlgorithmName.SHA256,
            20
        );

        var hashBytes = new byte[36];
        Array.Copy(salt, 0, hashBytes, 0, 16);
        Array.Copy(pbkdf2, 0, hashBytes, 16, 20);

        return Convert.ToBase64String(hashBytes);
    }

    /// <summary>
    /// Reverses ComputeHash: it reads the salt from the first 16 decoded bytes, runs PBKDF2 again
    /// with the same iteration count and length, and compares the 20 derived bytes with bytes
    /// 16–35. A null or empty stored hash returns false before decoding; Convert.FromBase64String
    /// throws on text that is not Base64.
    /// </summary>
    private bool VerifyHash(string password, string savedPasswordHash)
    {
        if (string.IsNullOrEmpty(savedPasswordHash))
        {
            return false;
        }

        var hashBytes = Convert.FromBase64String(savedPasswordHash);

        var salt = new byte[16];
        Array.Copy(hashBytes, 0, salt, 0, 16);

        var pbkdf2 = Rfc2898DeriveBytes.Pbkdf2(
            password,
            salt,
            100_000,
            HashAlgorithmName.SHA256,
            20
        );

        // Returns false at the first byte that differs; true only if all 20 bytes match.
        for (var i = 0; i < 20; i++)
        {
            if (hashBytes[i + 16] != pbkdf2[i])
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Shared resolver for every public method. The record is found by instance ID alone; then the
    /// caller's IP must equal the IP saved at creation, and the secret must match its stored hash.
    /// Any failure gives -1, which each caller maps to its own error form.
    /// </summary>
    private int GetUserIdByApiSecretInternal(Guid instanceId, string apiSecret, string clientIp)
    {
        var scHelper = _screenConnectHelperDataProvider.GetScreenConnectHelper(instanceId);
        if (scHelper == null)
        {
            return -1;
        }

        if (scHelper.CreationClientIp != clientIp)
        {
            return -1;
        }

        if (!this.VerifyHash(apiSecret, scHelper.ApiSecret))
        {
            return -1;
        }
        return scHelper.UserId;
    }

    private bool SendTwoFactorCode(int userId, Guid instanceId, string existingCode)
    {
        // The user is loaded and the delivery channel comes from its typed two-factor provider;
        // any provider other than Email or Sms returns false before a code is generated into
        // storage.
        var user = _userController.GetUserInternally(userId);
        // A null or empty existingCode means a new six-digit code from SecureRandom; otherwise the
        // given code is sent again as it is.
        var code = string.IsNullOrEmpty(existingCode) ? SecureRandom.GetSixDigitCode() : existingCode;

        if (user.GetTwoFactorProviderTyped() == TwoFactorProvider.Email)
        {
            _userController.SendPeerTwoFactorEmail(userId, user, code);
        }
        else if (user.GetTwoFactorProviderTyped() == TwoFactorProvider.Sms)
        {
            _userController.SendPeerTwoFactorCodeSms(userId, user, code);
        }
        else
        {
            return false;
        }

        // Only new codes are saved, with an expiry 5 minutes from now; resending an existing code
        // leaves its stored expiry unchanged.
        if (string.IsNullOrEmpty(existingCode))
        {
            _screenConnectHelperDataProvider.UpdateScreenConnectHelperTwoFactorCode(userId, instanceId, code, DateTime.Now + TwoFactorCodeExpirationPeriod);
        }
        return true;
    }

    #endregion
}

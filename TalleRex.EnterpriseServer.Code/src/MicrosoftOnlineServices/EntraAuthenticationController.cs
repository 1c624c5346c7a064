/*
 * Manages Entra sign-in methods and a push-based user verification for accounts of a hosted
 * organization. Most public methods resolve the organization's online service and its settings
 * through microsoftOnlineServiceUtils and forward the call. The verification path first records a
 * pending row in UserVerifications through CreatePendingVerification. It then makes sure an
 * application secret exists and is stored through passwordsController, calls the service, and
 * finally writes Succeeded or Failed with the current time. LastVerificationSecondsAgo and its
 * batch form read those rows back as an age in seconds, with -1 for none or failed.
 */
using Microsoft.EntityFrameworkCore;
using TalleRex.Base.Common;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Documentation.Passwords;
using TalleRex.EnterpriseServer.Code.ExchangeServer;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices;
using TalleRex.Providers.Base.MicrosoftOnlineServices.EntraAuthMethods;
using Utils = TalleRex.Base.Common.Utils;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;

public class EntraAuthenticationController : IEntraAuthenticationController
{
    /// <summary>
    /// Key under which the application secret is read and saved in passwordsController; the service
    /// calls themselves never receive it.
    /// </summary>
    private const string MfaClientApplicationId = "981f26a1-7f43-403b-a875-f8b09b8cd720";
    /// <summary>
    /// Static, so it is shared by all instances; CreatePendingVerification's read, check and write
    /// therefore run one at a time per process, even across separate database contexts.
    /// </summary>
    private static readonly object Locker = new object();
    private readonly IMicrosoftOnlineServiceUtils microsoftOnlineServiceUtils;
    private readonly IPasswordsController passwordsController;
    private readonly IDbContextFactory dbContextFactory;
    private readonly IExchangeServerController exchangeServerController;
    private readonly ITaskManager taskManager;

    public EntraAuthenticationController(
        IMicrosoftOnlineServiceUtils microsoftOnlineServiceUtils, IPasswordsController passwordsController,
        IDbContextFactory dbContextFactory, IExchangeServerController exchangeServerController, ITaskManager taskManager)
    {
        this.microsoftOnlineServiceUtils = microsoftOnlineServiceUtils;
        this.passwordsController = passwordsController;
        this.dbContextFactory = dbContextFactory;
        this.exchangeServerController = exchangeServerController;
        this.taskManager = taskManager;
    }

    /// <summary>
    /// The user is named only by principal name and the call goes straight to the organization's
    /// service; no account row is looked up here or in the other pass-through methods below.
    /// </summary>
    public async Task<AuthMethod[]> GetUserAuthMethods(int orgItemId, string userPrincipalName)
    {
        var service = microsoftOnlineServiceUtils.GetMicrosoftOnlineService(out var settings, orgItemId);
        return await service.GetUserAuthMethodsAsync(settings, userPrincipalName);
    }

    /// <summary>
    /// An orgItemId of zero or less skips the lookup entirely and ends in the same exception as an
    /// account that GetAccount does not return.
    /// </summary>
    private ExchangeAccount GetOrganizationAccount(int orgItemId, int accountId)
    {
        var a = orgItemId > 0 ? exchangeServerController.GetAccount(orgItemId, accountId, false) : null;
        if (a == null)
            throw new UnauthorizedAccessException("The account does not belong to the organization.");
        return a;
    }

    /// <summary>
    /// Throws through GetOrganizationAccount when the account is not in the organization, instead
    /// of returning false.
    /// </summary>
    public async Task<bool> CheckGetUserAuthenticatorMethod(int orgItemId, int accountId)
    {
        var account = GetOrganizationAccount(orgItemId, accountId);
        // Accounts not flagged as online accounts return false without any call to the service.
        if (!account.IsO365Account) return false;
        var service = microsoftOnlineServiceUtils.GetMicrosoftOnlineService(out var settings, orgItemId);
        var result = await service.GetUserAuthMethodsAsync(settings, account.UserPrincipalName);
        return result.Any(m => m.AuthMethodType == AuthMethodType.MicrosoftAuthenticator);
    }

    /// <summary>
    /// Not async, so an exception from GetMicrosoftOnlineService is thrown at call time rather than
    /// inside the returned task; CreatePhoneAuthMethod behaves the same way.
    /// </summary>
    public Task<EmailAuthMethod> CreateEmailAuthMethod(int orgItemId, string userPrincipalName, string emailAddress)
    {
        var service = microsoftOnlineServiceUtils.GetMicrosoftOnlineService(out var settings, orgItemId);
        return service.CreateEmailAuthMethodAsync(settings, userPrincipalName, emailAddress);
    }

    public async Task DeleteEmailAuthMethod(int orgItemId, string userPrincipalName, string emailMethodId)
    {
        var service = microsoftOnlineServiceUtils.GetMicrosoftOnlineService(out var settings, orgItemId);
        await service.DeleteEmailAuthMethodAsync(settings, userPrincipalName, emailMethodId);
    }

    public Task<PhoneAuthMethod> CreatePhoneAuthMethod(int orgItemId, string userPrincipalName, string phoneNumber,
        AuthPhoneType phoneType)
    {
        var service = microsoftOnlineServiceUtils.GetMicrosoftOnlineService(out var settings, orgItemId);
        return service.CreatePhoneAuthMethodAsync(settings, userPrincipalName, phoneNumber, phoneType);
    }

    public async Task DeletePhoneAuthMethod(int orgItemId, string userPrincipalName, string phoneMethodId)
    {
        var service = microsoftOnlineServiceUtils.GetMicrosoftOnlineService(out var settings, orgItemId);
        await service.DeletePhoneAuthMethodAsync(settings, userPrincipalName, phoneMethodId);
    }

    public async Task PhoneAuthMethodEnableSmsSignIn(int orgItemId, string userPrincipalName, string phoneMethodId)
    {
        var service = microsoftOnlineServiceUtils.GetMicrosoftOnlineService(out var settings, orgItemId);
        await service.PhoneAuthMethodEnableSmsSignInAsync(settings, userPrincipalName, phoneMethodId);
    }

    public async Task PhoneAuthMethodDisableSmsSignIn(int orgItemId, string userPrincipalName, string phoneMethodId)
    {
        var service = microsoftOnlineServiceUtils.GetMicrosoftOnlineService(out var settings, orgItemId);
        await service.PhoneAuthMethodDisableSmsSignInAsync(settings, userPrincipalName, phoneMethodId);
    }

    public async Task<TemporaryAccessPassAuthMethod> CreateTemporaryAccessPassAuthMethod(int orgItemId,
        string userPrincipalName, int? lifeTimeMinutes, bool? isUsableOnce, DateTimeOffset? startDateTime)
    {
        var service = microsoftOnlineServiceUtils.GetMicrosoftOnlineService(out var settings, orgItemId);
        return await
            service.CreateTemporaryAccessPassAuthMethodAsync(settings, userPrincipalName, lifeTimeMinutes, isUsableOnce,
                startDateTime);
    }

    public async Task DeleteTemporaryAccessPassAuthMethod(int orgItemId, string userPrincipalName,
        string temporaryAccessPassMethodId)
    {
        var service = microsoftOnlineServiceUtils.GetMicrosoftOnlineService(out var settings, orgItemId);
        await service.DeleteTemporaryAccessPassAuthMethodAsync(settings, userPrincipalName,
            temporaryAccessPassMethodId);
    }

    public async Task DeleteFido2AuthMethod(int orgItemId, string userPrincipalName, string methodId)
    {
        var service = microsoftOnlineServiceUtils.GetMicrosoftOnlineService(out var settings, orgItemId);
        await service.DeleteFido2AuthMethodAsync(settings, userPrincipalName, methodId);
    }

    public async Task DeleteMicrosoftAuthenticatorMethod(int orgItemId, string userPrincipalName, string methodId)
    {
        var service = microsoftOnlineServiceUtils.GetMicrosoftOnlineService(out var settings, orgItemId);
        await service.DeleteMicrosoftAuthenticatorMethodAsync(settings, userPrincipalName, methodId);
    }

    public async Task DeleteSoftwareOathMethod(int orgItemId, string userPrincipalName, string methodId)
    {
        var service = microsoftOnlineServiceUtils.GetMicrosoftOnlineService(out var settings, orgItemId);
        await service.DeleteSoftwareOathMethodAsync(settings, userPrincipalName, methodId);
    }

    public async Task DeleteWindowsHelloForBusinessMethod(int orgItemId, string userPrincipalName, string methodId)
    {
        var service = microsoftOnlineServiceUtils.GetMicrosoftOnlineService(out var settings, orgItemId);
        await service.DeleteWindowsHelloForBusinessMethodAsync(settings, userPrincipalName, methodId);
    }

    public async Task<UserVerificationInfo> LastVerificationSecondsAgo(int orgItemId, int accountId)
    {
        await using var db = dbContextFactory.Create();

        // The join on ExchangeAccounts with ItemID restricts the result to verifications of an
        // account in this organization; any other pair yields null and so -1.
        var lastVerification = await db.UserVerifications.Join(db.ExchangeAccounts, v => v.AccountId, a => a.AccountID,
                (v, a) => new { v, a })
            .Where(v => v.v.AccountId == accountId && v.a.ItemID == orgItemId).OrderByDescending(v => v.v.VerificationTime)
            .Select(v => v.v)
            .FirstOrDefaultAsync();

        return ToUserVerificationInfo(lastVerification);
    }

    public async Task<Dictionary<int, UserVerificationInfo>> LastVerificationSecondsAgoBatch(int orgItemId,
        int[] accountIds)
    {
        var result = new Dictionary<int, UserVerificationInfo>();
        await using var db = dbContextFactory.Create();
        // Ids that are not accounts of this organization are dropped here, so their verifications
        // are never loaded and they map to -1.
        var organizationAccountIds = await db.ExchangeAccounts.Where(a => a.ItemID == orgItemId)
            .Where(a => accountIds.Contains(a.AccountID)).Select(a => a.AccountID).ToListAsync();
        // Loads every verification row of those accounts in one query; the latest row per account
        // is then picked in memory instead of by one query per id.
        var lastVerifications = await db.UserVerifications.Where(v => organizationAccountIds.Contains(v.AccountId)).ToListAsync();
        // Iterates the caller's ids, not the filtered ones, so every requested id gets an entry; a
        // duplicate id makes Dictionary.Add throw.
        foreach (var accountId in accountIds)
        {
            var lastVerification = lastVerifications.Where(v => v.AccountId == accountId)
                .OrderByDescending(v => v.VerificationTime).FirstOrDefault();
            result.Add(accountId, ToUserVerificationInfo(lastVerification));
        }
        return result;
    }

    private static UserVerificationInfo ToUserVerificationInfo(UserVerificationsEntity? lastVerification)
    {
        // Both "never verified" and "last attempt failed" give -1, so callers cannot tell them
        // apart.
        if (lastVerification == null || lastVerification.Status == (int)UserVerificationStatus.Failed)
            return new UserVerificationInfo { SecondsAgo = -1 };

        // Pending and succeeded rows both report their age. For example, a row stamped 90.7
        // seconds ago gives SecondsAgo 90, because the cast truncates.
        return new UserVerificationInfo
        {
            SecondsAgo = (int)(DateTimeOffset.Now - lastVerification.VerificationTime).TotalSeconds,
            Method = (UserVerificationMethod?)lastVerification.Method
        };
    }

    public async Task<bool> BeginTwoWayAuthentication(int orgItemId, int accountId)
    {
        var account = GetOrganizationAccount(orgItemId, accountId);
        // The returned scope closes the task log on every exit, including the early false return
        // and the rethrown exception.
        using (taskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "AuthenticationUserVerification", account.UserPrincipalName))
        {
            taskManager.WriteParameter("UserPrincipalName", account.UserPrincipalName);
            await using var db = dbContextFactory.Create();
            // Runs before the try, so its business errors (already verifying, too frequent) reach
            // the caller without the row being marked Failed.
            var userVerification = CreatePendingVerification(db, account);

            try
            {
                var service = microsoftOnlineServiceUtils.GetMicrosoftOnlineService(out var settings, orgItemId);
                // Without a tenant the service cannot be called; the pending row is closed as
                // Failed so it does not block the next attempt for 180 seconds.
                if (!settings.TenantId.HasValue)
                {
                    userVerification.Status = (int)UserVerificationStatus.Failed;
                    userVerification.VerificationTime = DateTimeOffset.Now;
                    await db.SaveChangesAsync();
                    return false;
                }

                // "D" gives the hyphenated GUID form without braces.
                var tenantId = settings.TenantId.Value.ToString("D");
                // A missing stored secret becomes an empty string, which the comparison below
                // treats as a change.
                var currentSecret = passwordsController.GetApplicationSecret(orgItemId,
                    MfaClientApplicationId) ?? string.Empty;
                var secret = await service.AddOrUpdateMfaClientPasswordAsync(tenantId, currentSecret);
                // The service returned a different secret than the stored one, so the new value is
                // saved for later calls.
                if (secret != currentSecret)
                {
                    passwordsController.SaveApplicationSecret(orgItemId,
                        MfaClientApplicationId, secret);
                    // Waits five seconds after a new secret before first using it.
                    await Task.Delay(5000);
                }

                // Passes five attempts, 5000 and the text "Invalid client secret provided" to
                // Utils.RepeatingRunAttempts, which wraps the call to the service.
                var result = await Utils.RepeatingRunAttempts(5, 5000, "Invalid client secret provided",
                    () => service.BeginTwoWayAuthenticationAsync(tenantId, secret, account.UserPrincipalName));
                // The reply is a text payload; success is recognized only by this exact element
                // appearing in it, ignoring case, and anything else counts as not accepted.
                var accepted = result.Contains("<AuthenticationResult>true</AuthenticationResult>",
                    StringComparison.InvariantCultureIgnoreCase);
                userVerification.Status = accepted
                    ? (int)UserVerificationStatus.Succeeded
                    : (int)UserVerificationStatus.Failed;
                userVerification.VerificationTime = DateTimeOffset.Now;
                await db.SaveChangesAsync();
                // The full reply is logged only on rejection, to keep the reason.
                if (accepted == false) taskManager.WriteWarning("AuthenticationResult: " + result);
                return accepted;
            }
            catch
            {
                // Any failure closes the pending row as Failed before rethrowing, so a crashed
                // attempt does not leave the account stuck in Pending.
                userVerification.Status = (int)UserVerificationStatus.Failed;
                userVerification.VerificationTime = DateTimeOffset.Now;
                await db.SaveChangesAsync();
                throw;
            }
        }
    }

    /// <summary>
    /// Returns the tracked row that BeginTwoWayAuthentication later updates in the same context. It
    /// throws BusinessErrorException when a verification is in progress or the last one is too
    /// recent.
    /// </summary>
    private static UserVerificationsEntity CreatePendingVerification(EnterpriseServerContext db, ExchangeAccount account)
    {
        lock (Locker)
        {
            // Uses synchronous queries because await is not allowed inside a lock block.
            var lastVerification = db.UserVerifications.Where(v => v.AccountId == account.AccountId)
                .OrderByDescending(v => v.VerificationTime).FirstOrDefault();
            // A pending row younger than 180 seconds is treated as a live attempt and refused with
            // code Pending. An older one is treated as abandoned and saved as Failed with the
            // current time.
            if (lastVerification is { Status: (int)UserVerificationStatus.Pending })
            {
                if (lastVerification.VerificationTime.AddSeconds(180) > DateTimeOffset.Now)
                    throw new BusinessErrorException(new[] { new BusinessError
                        { Message = "The user is verifying already", Code = "Pending" } });

                lastVerification.Status = (int)UserVerificationStatus.Failed;
                lastVerification.VerificationTime = DateTimeOffset.Now;
                db.SaveChanges();
            }

            if (lastVerification != null)
            {
                // For example, a row stamped 40 seconds ago has stamp plus 60 still in the future,
                // so the call is refused; at 61 seconds it passes.
                if (lastVerification.VerificationTime.AddSeconds(60) > DateTimeOffset.Now)
                    throw new BusinessErrorException(new[] { new BusinessError
                        { Message = $"Do not allow more than one verification per {60} seconds." } });
            }

            // A new row is added only when the account has no verification yet.
            if (lastVerification == null)
            {
                var result = new UserVerificationsEntity
                {
                    VerificationTime = DateTimeOffset.Now,
                    AccountId = account.AccountId,
                    Status = (int)UserVerificationStatus.Pending,
                    Method = (int)UserVerificationMethod.Authenticator
                };
                db.UserVerifications.Add(result);
                db.SaveChanges();
                return result;
            }

            // Otherwise the latest row is reused and reset to Pending with the current time,
            // rather than adding a row per attempt.
            lastVerification.VerificationTime = DateTimeOffset.Now;
            lastVerification.Status = (int)UserVerificationStatus.Pending;
            lastVerification.Method = (int)UserVerificationMethod.Authenticator;
            // Update marks all columns modified; the row is already tracked by this context, so
            // SaveChanges writes the new values.
            db.UserVerifications.Update(lastVerification);
            db.SaveChanges();

            return lastVerification;
        }
    }
}

using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.HostedSolution.UserRoles;
using TalleRex.EnterpriseServer.Base.PendingActiveUserRequests;
using TalleRex.EnterpriseServer.Code.HostedSolution.UserRoles;
using TalleRex.Providers.Base.HostedSolution;

namespace TalleRex.EnterpriseServer.Code.HostedSolution
{
    /// <summary>
    /// Folds role settings into new-user requests and classifies failures when applying them.
    /// </summary>
    public static class UserRolesOnboarding
    {
        /// <summary>
        /// The title of the warning raised when the role settings could not be applied.
        /// </summary>
        public const string WarningTitle = "User Roles";

        /// <summary>
        /// Folds the merged role settings into a user the admin filled in by hand.
        /// </summary>
        public static void ApplyMergedSettings(CreateOrgUserModel model, UserRoleDefinition merged)
        {
            // Never reduce what the admin set.
            bool neverExpires = model.IsPasswordNeverExpire;
            bool mustChange = model.IsUserMustChangePassword;
            bool autoRenew = model.AutoRenewPassword;
            bool savePassword = model.SavePasswordToVault;

            // With a sent password, the admin's own password flags are kept as they are;
            // GetExcludedIssueKeys reports the two role flags as excluded in that case.
            if (!model.IsSendPassword)
            {
                // The role's password settings apply only when the password is not sent.
                neverExpires |= merged.PasswordNeverExpired;
                mustChange |= merged.UserMustChangePassword;
                autoRenew |= merged.AutoRenewPassword;
                savePassword |= merged.SavePassword;
            }

            bool excludedFromUiReport = model.ExcludedFromUiReport | merged.ExcludeFromInactivityReport;
            bool excludeFromMailchimpSync = model.ExcludeFromMailchimpSync | merged.ExcludeFromMailchimpSyncing;

            List<SiteListPermission> sharePointPermissions = model.SharePointPermissions;

            string[] licensesOffers = model.UserRoleLicensesOffers;

            // The settings below are taken from the role for Office 365 users only.
            ExchangeAccountType exchangeOnlineAccountType = model.ExchangeOnlineAccountType;
            bool excludeFromMFACompliance = model.ExcludeFromMFACompliance;
            bool blockingExclude = model.BlockingExclude;
            bool blockLocalSignatures = model.BlockLocalSignatures;
            int? disclaimerId = model.DisclaimerId;
            int? emailSignatureId = model.EmailSignatureId;
            int? replySignatureId = model.ReplySignatureId;

            // For non-Office 365 users these values are written back unchanged;
            // GetExcludedIssueKeys lists the matching settings as excluded.
            if (model.IsO365User)
            {
                if (merged.SiteListPermissions.Count > 0)
                {
                    List<SiteListPermission> existing = model.SharePointPermissions ?? new List<SiteListPermission>();
                    // The role's entries are added only when their SiteListKey is not already
                    // present, compared ignoring case, so admin entries win and duplicates are
                    // skipped.
                    HashSet<string> existingKeys = new HashSet<string>(existing.Select(UserRoleMerger.SiteListKey), StringComparer.OrdinalIgnoreCase);

                    // Concat, not List.AddRange, so the model's own list is not grown in place.
                    sharePointPermissions = existing
                        .Concat(merged.SiteListPermissions.Where(permission => !existingKeys.Contains(UserRoleMerger.SiteListKey(permission))))
                        .ToList();
                }

                // A non-empty role offer list replaces the admin's list outright rather than
                // merging with it.
                if (merged.LicensesOffers.Length > 0)
                {
                    licensesOffers = merged.LicensesOffers;
                }

                // Null or zero means the role sets no mailbox type, so the admin's type stays.
                if (merged.MailboxType > 0)
                {
                    exchangeOnlineAccountType = (ExchangeAccountType)merged.MailboxType.Value;
                }

                excludeFromMFACompliance |= merged.ExcludeFromMfaCompliance;
                blockingExclude |= merged.ExcludeFromMailboxLogonBlocking;
                blockLocalSignatures |= merged.BlockLocalSignatures;

                // Signatures the admin left unset take the role's.
                if (disclaimerId == null) disclaimerId = merged.DeclaimerId;
                if (emailSignatureId == null) emailSignatureId = merged.EmailSignatureId;
                if (replySignatureId == null) replySignatureId = merged.ReplySignatureId;
            }

            // The admin's own device profile wins; the role's is a fallback.
            int? deviceProfileOverride = model.DeviceProfileOverride ?? merged.DeviceProfileOverride;

            // Privilege: granted by the role, never revoked - if either says VIP, VIP is granted.
            bool vip = model.Vip || merged.IsVip;

            // Only a blank service level takes the role's - a user already on a service level keeps it.
            int serviceLevel = model.ServiceLevel;
            if (serviceLevel <= 0 && merged.ServiceLevelId > 0)
            {
                serviceLevel = merged.ServiceLevelId.Value;
            }

            // Every property is written back together at the end, after all values have been
            // computed from the original model.
            model.IsPasswordNeverExpire = neverExpires;
            model.IsUserMustChangePassword = mustChange;
            model.AutoRenewPassword = autoRenew;
            model.SavePasswordToVault = savePassword;
            model.ExcludedFromUiReport = excludedFromUiReport;
            model.ExcludeFromMailchimpSync = excludeFromMailchimpSync;
            model.SharePointPermissions = sharePointPermissions;
            model.UserRoleLicensesOffers = licensesOffers;
            model.ExchangeOnlineAccountType = exchangeOnlineAccountType;
            model.ExcludeFromMFACompliance = excludeFromMFACompliance;
            model.BlockingExclude = blockingExclude;
            model.BlockLocalSignatures = blockLocalSignatures;
            model.DisclaimerId = disclaimerId;
            model.EmailSignatureId = emailSignatureId;
            model.ReplySignatureId = replySignatureId;
            model.DeviceProfileOverride = deviceProfileOverride;
            model.Vip = vip;
            model.ServiceLevel = serviceLevel;
        }

        /// <summary>
        /// The role settings excluded for this user, as "<see cref="UserRoleSettingKind"/>|key" strings.
        /// </summary>
        public static string[] GetExcludedIssueKeys(CreateOrgUserModel model)
        {
            List<string> keys = new List<string>();

            // Keys must match what the merge skips: the password-sent case and the Office 365 only
            // block above.
            if (model.IsSendPassword)
            {
                keys.Add(Key(UserRoleSettingKind.Flag, nameof(UserRoleDefinition.PasswordNeverExpired)));
                keys.Add(Key(UserRoleSettingKind.Flag, nameof(UserRoleDefinition.AutoRenewPassword)));
            }

            if (!model.IsO365User)
            {
                // Office 365 only settings do not apply to other users.
                keys.Add(Key(UserRoleSettingKind.SharePointPermission, string.Empty));
                keys.Add(Key(UserRoleSettingKind.License, string.Empty));
                keys.Add(Key(UserRoleSettingKind.Flag, nameof(UserRoleDefinition.ExcludeFromMfaCompliance)));
                keys.Add(Key(UserRoleSettingKind.Flag, nameof(UserRoleDefinition.ExcludeFromMailboxLogonBlocking)));
                keys.Add(Key(UserRoleSettingKind.Flag, nameof(UserRoleDefinition.BlockLocalSignatures)));
                keys.Add(Key(UserRoleSettingKind.Value, nameof(UserRoleDefinition.MailboxType)));
                keys.Add(Key(UserRoleSettingKind.Value, nameof(UserRoleDefinition.DeclaimerId)));
                keys.Add(Key(UserRoleSettingKind.Value, nameof(UserRoleDefinition.EmailSignatureId)));
                keys.Add(Key(UserRoleSettingKind.Value, nameof(UserRoleDefinition.ReplySignatureId)));
            }

            return keys.ToArray();
        }

        private static string Key(UserRoleSettingKind kind, string settingKey)
        {
            return $"{kind}|{settingKey}";
        }

        private static readonly int[] TransientSqlErrorNumbers = { -2, 64, 233, 1205, 10053, 10054, 10060, 10928, 10929, 40143, 40197, 40501, 40613, 49918, 49919, 49920 };

        /// <summary>
        /// True when the failure is one a fresh attempt can succeed at - a dropped connection or a timed out request.
        /// </summary>
        public static bool IsTransientFailure(Exception exception)
        {
            // Cancellation is never retried, even when it wraps a transient cause.
            if (exception == null || exception is OperationCanceledException)
            {
                return false;
            }

            if (exception is AggregateException aggregateException)
            {
                // Transient if any inner exception is, checked recursively.
                return aggregateException.InnerExceptions.Any(IsTransientFailure);
            }

            if (exception is TimeoutException || exception is global::System.Net.Http.HttpRequestException || exception is global::System.IO.IOException || exception is global::System.Net.Sockets.SocketException)
            {
                return true;
            }

            if (exception is DbException databaseException && IsTransientDatabaseFailure(databaseException))
            {
                return true;
            }

            // Walks the inner chain; a null at the end yields false.
            return IsTransientFailure(exception.InnerException);
        }

        private static bool IsTransientDatabaseFailure(DbException exception)
        {
            if (exception.IsTransient)
            {
                return true;
            }

            // Used when the provider does not flag the error as transient itself; any listed
            // number among the errors is enough.
            return exception is SqlException sqlException && sqlException.Errors.Cast<SqlError>().Any(error => TransientSqlErrorNumbers.Contains(error.Number));
        }

        /// <summary>
        /// <paramref name="action"/>, retried once after <paramref name="delay"/> when it fails with a transient
        /// error. Only reads belong here - a write that failed in flight may or may not have applied, and running it
        /// twice can act twice.
        /// </summary>
        public static async Task<T> RunWithTransientRetryAsync<T>(Func<Task<T>> action, TimeSpan delay, Action<Exception>? onRetry = null)
        {
            try
            {
                // Exactly two attempts at most; a failure on the second attempt propagates
                // unchanged.
                return await action();
            }
            catch (Exception exception) when (IsTransientFailure(exception))
            {
                onRetry?.Invoke(exception);

                await Task.Delay(delay);

                return await action();
            }
        }

        /// <summary>
        /// The note a failed processing pass leaves on the request. The request id is what an admin quotes back.
        /// </summary>
        public static string BuildWarningText(int requestId)
        {
            return "Could not be assigned automatically - open the user's User Roles tab in TalleRex " +
                   $"and assign them by hand (see the audit log of the user; request {requestId})";
        }

        /// <summary>
        /// Location is written without quotes, unlike the two text fields.
        /// </summary>
        public static string DescribeMatchingInputs(CreateOrgUserModel model)
        {
            return $"Job Title '{model.JobTitle}', Department '{model.Department}', Location {model.Location}";
        }

        /// <summary>
        /// The exception's type and message, with the innermost exception's when there is one, on one line and
        /// clipped to 400 characters.
        /// </summary>
        public static string DescribeFailure(Exception exception)
        {
            var root = exception;
            while (root.InnerException != null)
            {
                root = root.InnerException;
            }

            // With no inner exception only the outer is shown; otherwise outer plus root, for
            // example "SqlException: X (Win32Exception: Y)".
            var text = ReferenceEquals(root, exception) ? exception.GetType().Name + ": " + exception.Message : $"{exception.GetType().Name}: {exception.Message} ({root.GetType().Name}: {root.Message})";
            text = text.Replace('\r', ' ').Replace('\n', ' ');
            // 397 characters plus "..." keeps the result at 400 at most.
            return text.Length > 400 ? text.Substring(0, 397) + "..." : text;
        }
    }
}

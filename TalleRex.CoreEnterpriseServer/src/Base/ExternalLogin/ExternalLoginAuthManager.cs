/*
 * Keeps external-login settings per destination in a process-wide static dictionary and builds a
 * new provider from them on each call, and only the Microsoft type has a provider. Settings are
 * registered first through ConfigureExternalLoginSettings or
 * ConfigureExternalLoginSettingsIfNecessary. ExternalLoginChallange then writes the chosen type
 * and destination into the session and starts the provider challenge. On the returning request,
 * ExternalLoginHandleRedirect reads those session keys back and either challenges again or clears
 * them. Writes to the settings take one lock; reads do not.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.AspNetCore.Http;

namespace TalleRex.CoreEnterpriseServer.Base.ExternalLogin
{
    public class ExternalLoginAuthManager {

        /// <summary>
        /// Shared by all requests and keyed by destination. If a destination has no entry, the
        /// indexer in GetProvider throws KeyNotFoundException.
        /// </summary>
        private static Dictionary<ExternalLoginDest, UserSettings> _externalLoginSettings = new Dictionary<ExternalLoginDest, UserSettings>();

        private static readonly object LockObject = new object();

        private const string SessionExternalLoginType = "ExternalLoginAuthManager_Type";
        private const string SessionExternalLoginCallback = "ExternalLoginAuthManager_Callback";
        private const string SessionExternalLoginDest = "ExternalLoginAuthManager_Dest";
        private const string SessionExternalLoginCredentialsAsked = "ExternalLoginAuthManager_CredentialsAsked";

        public static bool ExternalLoginEnabled(ExternalLoginType type, ExternalLoginDest dest, IHttpContextAccessor httpContextAccessor)
        {
            return GetProvider(dest, type, httpContextAccessor).Enabled;
        }

        public static bool ExternalLoginEnabled(ExternalLoginDest dest, IHttpContextAccessor httpContextAccessor)
        {
            // With nothing configured this returns false before the loop, so GetProvider is never
            // reached for a missing key.
            if (!_externalLoginSettings.Any())
            {
                return false;
            }

            // Returns true on the first enabled type. Any type other than Microsoft that reaches
            // GetProvider throws NotImplementedException.
            foreach (ExternalLoginType tmpType in Enum.GetValues(typeof(ExternalLoginType)))
            {
                if (GetProvider(dest, tmpType, httpContextAccessor).Enabled)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Builds a new provider on each call from the current settings for dest, so replaced
        /// settings take effect on the next call.
        /// </summary>
        private static IExternalLoginProvider GetProvider(ExternalLoginDest dest, ExternalLoginType type, IHttpContextAccessor httpContextAccessor)
        {
            if (type == ExternalLoginType.Microsoft)
            {
                return new MicrosoftExternalLoginProvider(_externalLoginSettings[dest], httpContextAccessor);
            }

            throw new NotImplementedException($"Provider {type} is not implemented");
        }

        public static void ConfigureExternalLoginSettingsIfNecessary(ExternalLoginDest dest, Func<UserSettings> getExternalLoginSettings)
        {
            // Fast path without the lock. The check is repeated inside the lock, so when two
            // threads race here the factory runs once for a destination.
            if (_externalLoginSettings.ContainsKey(dest))
            {
                return;
            }

            lock (LockObject)
            {
                if (_externalLoginSettings.ContainsKey(dest))
                {
                    return;
                }

                // Monitor locks are reentrant, so the nested lock taken by
                // ConfigureExternalLoginSettings on the same thread does not block.
                ConfigureExternalLoginSettings(dest, getExternalLoginSettings());
            }
        }

        public static void ConfigureExternalLoginSettings(ExternalLoginDest dest, UserSettings settings)
        {
            lock (LockObject)
            {
                // Adds or overwrites, so a second call replaces earlier settings, unlike the
                // IfNecessary variant.
                if (!_externalLoginSettings.ContainsKey(dest))
                {
                    _externalLoginSettings.Add(dest, settings);
                }
                else
                {
                    _externalLoginSettings[dest] = settings;
                }
            }
        }

        public static void ExternalLoginChallange(HttpContext context, ExternalLoginType type, ExternalLoginDest dest, Action<Func<string>> callback, IHttpContextAccessor httpContextAccessor)
        {
            //store session variables
            context.Session.SetInt32(SessionExternalLoginType, (int)type);
            // Type and destination are stored as ints because the redirect handler casts them back
            // to enums to rebuild the same provider. CredentialsAsked starts as "false", and
            // Callback "true" marks a challenge in progress.
            context.Session.SetInt32(SessionExternalLoginDest, (int)dest);
            context.Session.SetString(SessionExternalLoginCredentialsAsked, "false");
            context.Session.SetString(SessionExternalLoginCallback, "true");

            GetProvider(dest, type, httpContextAccessor).Challange(LoginPrompt.SelectAccount);
        }

        public static string GetLogOutUrl(ExternalLoginType type, ExternalLoginDest dest, IHttpContextAccessor httpContextAccessor)
        {
            return GetProvider(dest, type, httpContextAccessor).GetLogOutUrl();
        }

        public static bool HandleAccountIsNotAssociated()
        {
            return false;
        }

        public static void ExternalLoginHandleRedirect(IHttpContextAccessor httpContextAccessor)
        {

            var context = httpContextAccessor.HttpContext;

            if (context == null)
            {
                return;
            }

            // The null-conditional covers a missing session before Response is used.
            if (context.Session?.GetString(SessionExternalLoginDest) == null
                || context.Session.GetString(SessionExternalLoginType) == null
                || context.Session.GetString(SessionExternalLoginCallback) == null)
            {
                // Redirects to the site root and stops processing.
                context.Response.Redirect(context.Request.Scheme + System.Uri.SchemeDelimiter + context.Request.Host);
                return;
            }

            // Above, GetString works as a presence test because it returns null only for an absent
            // key, so both GetInt32 values are non-null here.
            var provider = GetProvider((ExternalLoginDest)context.Session.GetInt32(SessionExternalLoginDest),
            (ExternalLoginType)context.Session.GetInt32(SessionExternalLoginType),
                httpContextAccessor);

            // Interaction is checked before consent. Either case marks credentials as asked and
            // restarts the challenge with its prompt, and the session keys stay in place for the
            // next redirect.
            if (provider.IsInteractionRequired)
            {
                //store session variables
                context.Session.SetString(SessionExternalLoginCredentialsAsked, "true");
                provider.Challange(LoginPrompt.SelectAccount);
            }
            else if (provider.IsConsentRequired)
            {
                //store session variables
                context.Session.SetString(SessionExternalLoginCredentialsAsked, "true");
                provider.Challange(LoginPrompt.Consent);
            }
            else
            {
                // No prompt is needed, so all four keys are removed, and a later redirect without
                // a new challenge takes the site-root branch.
                ClearContextSession(context);
            }
        }

        private static void ClearContextSession(HttpContext context)
        {
            if (context != null && context.Session != null)
            {
                context.Session.Remove(SessionExternalLoginType);
                context.Session.Remove(SessionExternalLoginCallback);
                context.Session.Remove(SessionExternalLoginDest);
                context.Session.Remove(SessionExternalLoginCredentialsAsked);
            }
        }
    }
}

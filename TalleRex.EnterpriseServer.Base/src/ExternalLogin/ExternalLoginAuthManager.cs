using System;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.Providers.Base.Common;

namespace TalleRex.EnterpriseServer.Base.ExternalLogin
{
/// <summary>
/// Stores the sign-in state in session, redirects away, then rebuilds the state from session when
/// the provider redirects back.
/// </summary>
public class ExternalLoginAuthManager
    {
        /// <summary>
        /// Handler variant: only the handler's type name is stored, and the handler is created
        /// again with its parameterless constructor on return.
        /// </summary>
        public static void ExternalLoginHandler<T>(string url, Users.ExternalLoginType type, ExternalLoginDest dest, IExternalLoginContext context)
            where T : IExternalLoginHandler, new()
        {
            if (string.IsNullOrEmpty(url))
            {
                throw new ArgumentNullException(nameof(url));
            }

            if (context == null)
            {
                throw new ArgumentNullException(nameof(context));
            }

            context.SetSession(SessionExternalLoginType, type);
            context.SetSession(SessionExternalLoginDest, dest);
            // The assembly-qualified name is needed so Type.GetType can find the handler type
            // again on return.
            context.SetSession(SessionExternalLoginHandlerType, typeof(T).AssemblyQualifiedName);

            // The session values must be set before redirecting, because the return request reads
            // them back.
            context.Redirect(url);
        }

        /// <summary>
        /// Delegate variant: the response factory and callback delegates themselves are kept in
        /// session.
        /// </summary>
        public static void ExternalLoginChallange<T>(string url, Users.ExternalLoginType type, ExternalLoginDest dest, 
                                                  Func<KeyValue[], T> responseFunc,
                                                  Action<T> callback, 
                                                  IExternalLoginContext context)
            where T: IExternalLoginResponse
        {
            if (string.IsNullOrEmpty(url))
            {
                throw new ArgumentNullException(nameof(url));
            }

            if (context == null)
            {
                throw new ArgumentNullException(nameof(context));
            }

            context.SetSession(SessionExternalLoginType, type);
            context.SetSession(SessionExternalLoginResponseFunc, responseFunc);
            context.SetSession(SessionExternalLoginCallbackAct, callback);
            context.SetSession(SessionExternalLoginDest, dest);

            context.Redirect(url);
        }

        public static void ExternalLoginHandleRedirect(IExternalLoginContext context)
        {
            try
            {
                // Missing state sends the user to the site root. If context itself is null,
                // reading RequestUrl throws and ClearContextSession then runs with null as well.
                if (context == null || context.GetSession(SessionExternalLoginDest) == null || context.GetSession(SessionExternalLoginType) == null)
                {
                    var uri = context.RequestUrl;
                    context.Redirect(uri.Scheme + Uri.SchemeDelimiter + uri.Authority);
                    return;
                }

                // The handler entry decides which branch runs; without it, the stored delegates
                // are used.
                var handler = context.GetSession(SessionExternalLoginHandlerType) == null ? 
                    null : (IExternalLoginHandler)Activator.CreateInstance(Type.GetType(context.GetSession(SessionExternalLoginHandlerType).ToString()));

                var dest = (ExternalLoginDest) context.GetSession(SessionExternalLoginDest);

                var type = (Users.ExternalLoginType) context.GetSession(SessionExternalLoginType);

                if (handler != null)
                {
                    var response = handler.GetResponse(context, dest, type, context.GetRequestQueryValues());
                    // A non-empty RedirectUrl means another round trip is needed, so the callback
                    // is skipped.
                    if (!string.IsNullOrEmpty(response?.RedirectUrl))
                    {
                        context.Redirect(response?.RedirectUrl);
                        return;
                    }

                    handler.Callback(context, dest, type, response);
                }
                else
                {
                    // Invoked through reflection because the stored delegate's generic type is not
                    // known here.
                    var func = (Delegate) context.GetSession(SessionExternalLoginResponseFunc);
                    var response = func.Method.Invoke(func.Target, new[] {context.GetRequestQueryValues()}) as IExternalLoginResponse;

                    if (!string.IsNullOrEmpty(response?.RedirectUrl))
                    {
                        context.Redirect(response?.RedirectUrl);
                        return;
                    }

                    var callback = (Delegate) context.GetSession(SessionExternalLoginCallbackAct);
                    callback.Method.Invoke(callback.Target, new object[] {response});
                }
            }
            finally
            {
                // Runs on every path, including redirects and exceptions, so stale state never
                // carries over into the next sign-in.
                ClearContextSession(context);
            }
        }

        private static void ClearContextSession(IExternalLoginContext context)
        {
            context.SetSession(SessionExternalLoginType, null);
            context.SetSession(SessionExternalLoginResponseFunc, null);
            context.SetSession(SessionExternalLoginCallbackAct, null);
            context.SetSession(SessionExternalLoginDest, null);
            context.SetSession(SessionExternalLoginHandlerType, null);
        }

        private const string SessionExternalLoginType = "ExternalLoginAuthManager_Type";
        private const string SessionExternalLoginCallbackAct = "ExternalLoginAuthManager_CallbackAct";
        private const string SessionExternalLoginResponseFunc = "ExternalLoginAuthManager_ResponseFunc";
        private const string SessionExternalLoginHandlerType = "ExternalLoginAuthManager_HandlerType";
        private const string SessionExternalLoginDest = "ExternalLoginAuthManager_Dest";

#if NETFRAMEWORK
        // The portal's (System.Web) form: the settings of each destination, kept for the process once read (or
        // saved by the settings screen), and the Microsoft provider over them; a challenge keeps its callback in
        // the session for the return from the provider, where the callback is handed the identity.
        private static readonly Dictionary<ExternalLoginDest, UserSettings> _externalLoginSettings = new Dictionary<ExternalLoginDest, UserSettings>();
        private static readonly object LockObject = new object();
        private const string SessionExternalLoginIdentityCallback = "ExternalLoginAuthManager_IdentityCallback";

        private static IExternalLoginProvider GetProvider(ExternalLoginDest dest, Users.ExternalLoginType type)
        {
            UserSettings settings;
            lock (LockObject)
                _externalLoginSettings.TryGetValue(dest, out settings);
            return new MicrosoftExternalLoginProvider(settings);
        }

        /// <summary>False until the destination's settings are configured, or while they lack any Microsoft value.</summary>
        public static bool ExternalLoginEnabled(Users.ExternalLoginType type, ExternalLoginDest dest)
        {
            return GetProvider(dest, type).Enabled;
        }

        /// <summary>Reads the destination's settings once (the first caller's getter), unless they are set already.</summary>
        public static void ConfigureExternalLoginSettingsIfNecessary(ExternalLoginDest dest, Func<UserSettings> getExternalLoginSettings)
        {
            lock (LockObject)
            {
                if (!_externalLoginSettings.ContainsKey(dest))
                    _externalLoginSettings[dest] = getExternalLoginSettings();
            }
        }

        public static void ConfigureExternalLoginSettings(ExternalLoginDest dest, UserSettings settings)
        {
            lock (LockObject)
                _externalLoginSettings[dest] = settings;
        }

        /// <summary>Sends the browser to the provider's sign-in (account choice); callback waits in the session.</summary>
        public static void ExternalLoginChallange(Users.ExternalLoginType type, ExternalLoginDest dest, Action<Func<string>> callback)
        {
            var session = global::System.Web.HttpContext.Current.Session;
            session[SessionExternalLoginType] = type;
            session[SessionExternalLoginDest] = dest;
            session[SessionExternalLoginIdentityCallback] = callback;
            GetProvider(dest, type).Challange(LoginPrompt.SelectAccount);
        }
#endif
    }

/// <summary>
/// Maps each login destination to the name of its user setting.
/// </summary>
public static class ExternalLoginDestExtensions
    {
        public static string GetUserSettingsName(this ExternalLoginDest dest)
        {
            switch (dest)
            {
                case ExternalLoginDest.WebDav:
                    return UserSettings.EXTERNAL_LOGIN_WEBDAV;
                case ExternalLoginDest.CorePortal:
                    return UserSettings.EXTERNAL_LOGIN_CORE_PORTAL;
                default:
                    // Any destination without a mapping throws, so a new enum value must be added
                    // here.
                    throw new IndexOutOfRangeException();
            }
        }
    }
}

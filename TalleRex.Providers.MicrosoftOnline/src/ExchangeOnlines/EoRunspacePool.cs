/*
 * Keeps one logged-in Exchange Online PowerShell runspace per credential triple in the ASP.NET
 * cache and runs scripts or commands on it. Each public execute method builds a key from the
 * credentials, takes a per-key lock, and asks GetRunspace for an open runspace. That runspace is
 * either reused from the cache or created by running the login scripts. Cache entries expire 30
 * seconds after last access, and the removal callback then removes the remote session and closes
 * the runspace under the same per-key lock. Depending on the method, errors are either thrown as
 * one exception or added to a ResultObject.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Web;
using System.Web.Caching;
using TalleRex.Core;
using TalleRex.Providers.Common;
using TalleRex.Providers.ExchangeOnlineServices;
using TalleRex.Providers.MicrosoftOnlineServices.Exceptions;
using TalleRex.Providers.RemoteDesktopServices;

namespace TalleRex.Providers.MicrosoftOnline.ExchangeOnlines
{
    public class EoRunspacePool
    {
        /// <summary>
        /// Created lazily by Instance; the constructor is also public, so other pools with their
        /// own lock tables can exist.
        /// </summary>
        private static EoRunspacePool _instance;

        private static readonly object LockObject = new object();

        /// <summary>
        /// Taken from the current request's context, so a pool must be constructed during an HTTP
        /// request or HttpContext.Current is null.
        /// </summary>
        private readonly Cache _cache;
        /// <summary>
        /// One lock object per key, never removed, so commands and the removal callback for the
        /// same credentials serialize on the same object.
        /// </summary>
        private readonly ConcurrentDictionary<string, object> _locks;
        /// <summary>
        /// Held in a field so the same delegate instance is passed to every cache insertion.
        /// </summary>
        private readonly CacheItemRemovedCallback _removedCallbackDelegate;

        public static EoRunspacePool Instance
        {
            get
            {
                // The lock is taken on every read, so two first callers cannot each build a pool.
                lock (LockObject)
                {
                    if (_instance == null)
                    {
                        _instance = new EoRunspacePool();
                    }
                }

                return _instance;
            }
        }

        public EoRunspacePool()
        {
            _cache = HttpContext.Current.Cache;
            _locks = new ConcurrentDictionary<string, object>();
            _removedCallbackDelegate = RemoveCallback;
        }

        private void RemoveCallback(string key, object value, CacheItemRemovedReason reason)
        {
            // Takes the per-key lock, which is kept for the life of the pool, so a runspace is
            // never closed while a command is still running on it.
            var keyLock = _locks.GetOrAdd(key, new object());

            // Cache entries that are not a CachedRunspace are left alone.
            var cr = value as CachedRunspace;
            if (cr == null)
            {
                return;
            }

            lock (keyLock)
            try
            {
                var cmd = new Command("Remove-PSSession");
                cmd.Parameters.Add("Session", cr.ExchangeOnlineSession);
                cr.Runspace.ExecuteShellCommand(cmd);
                cr.Runspace.Close();
            }
            catch (Exception ex)
            {
                // Failures are only logged with the removal reason, because the entry has already
                // left the cache.
                Log.WriteError(string.Format("ExchangeOnlineRunspaceNotClosed {0}", reason), ex);
            }
        }

        private Runspace GetRunspace(string key, ExchangeOnlineCredentials credentials)
        {
            // Reading through the indexer counts as an access, so it also renews the 30-second
            // sliding expiration.
            var cr = _cache[key] as CachedRunspace;

            // A cached runspace in any state other than Opened is replaced rather than reused.
            if (cr != null && cr.Runspace.RunspaceStateInfo.State == RunspaceState.Opened)
            {
                return cr.Runspace;
            }

            PSObject exchangeOnlineSession;
            var runspace = CreateLoginedRunSpace(credentials, out exchangeOnlineSession);

            // Removing a stale entry fires the removal callback for the old session, and clears
            // the key because Add does not replace an existing item with the same key.
            _cache.Remove(key);
            cr = new CachedRunspace
            {
                Runspace = runspace,
                ExchangeOnlineSession = exchangeOnlineSession
            };

            // There is no absolute expiry, only a 30-second sliding window, so a runspace left
            // idle that long is evicted and closed through RemoveCallback.
            _cache.Add(key, cr, null, Cache.NoAbsoluteExpiration, new TimeSpan(0, 0, 30), CacheItemPriority.Normal, _removedCallbackDelegate);

            return runspace;
        }

        public List<PSObject> ExecuteShellCommandsWithCatchErrors(ExchangeOnlineCredentials credentials, string script)
        {
            return ExecuteShellCommandsWithCatchErrors(credentials, new List<string> { script });
        }

        public virtual List<PSObject> ExecuteShellCommandsWithCatchErrors(ExchangeOnlineCredentials credentials, List<string> scripts)
        {
            var key = GetAuthorizationString(credentials);

            // Holding the per-key lock for the whole call means only one command at a time runs on
            // a shared runspace, and eviction of that runspace waits until it ends.
            lock (_locks.GetOrAdd(key, new object()))
            {
                object[] errors;
                var result =
                    GetRunspace(key, credentials)
                        .ExecuteShellCommand(scripts, out errors)
                        .ToList();

                // Any error fails the call: only the first error is reported, prefixed with the
                // user name, and the output is discarded.
                if (errors.Any())
                {
                    throw new Exception(string.Format("credentials.UserName='{0}'; {1}", credentials.UserName, errors.First()));
                }

                return result;
            }
        }

        public List<PSObject> ExecuteShellCommands(ExchangeOnlineCredentials credentials, string script, ResultObject resultObject)
        {
            return ExecuteShellCommands(credentials, new List<string> { script }, resultObject);
        }

        public List<PSObject> ExecuteShellCommands(ExchangeOnlineCredentials credentials, List<string> scripts, ResultObject resultObject)
        {
            var key = GetAuthorizationString(credentials);

            lock (_locks.GetOrAdd(key, new object()))
            {
                List<PSObject> result;
                object[] errors;
                result = GetRunspace(key, credentials).ExecuteShellCommand(scripts, out errors).ToList();

                // Errors do not stop this call: each one becomes an entry in resultObject, and the
                // output is still returned.
                foreach (var error in errors)
                {
                    resultObject.AddError(error.ToString(), null);
                }

                return result;
            }
        }

        public List<PSObject> ExecuteShellCommandsWithCatchErrors(ExchangeOnlineCredentials credentials, Command command)
        {
            var key = GetAuthorizationString(credentials);

            lock (_locks.GetOrAdd(key, new object()))
            {
                object[] errors;
                var result = GetRunspace(key, credentials).ExecuteShellCommand(command, false, string.Empty, out errors).ToList();

                if (errors.Any())
                {
                    throw new Exception(string.Format("credentials.UserName='{0}'; {1}", credentials.UserName, errors.First()));
                }

                return result;
            }
        }

        public List<PSObject> ExecuteShellCommands(ExchangeOnlineCredentials credentials, Command command, ResultObject resultObject)
        {
            var key = GetAuthorizationString(credentials);

            lock (_locks.GetOrAdd(key, new object()))
            {
                List<PSObject> result;
                object[] errors;
                result = GetRunspace(key, credentials).ExecuteShellCommand(command, false, string.Empty, out errors).ToList();

                foreach (var error in errors)
                {
                    resultObject.AddError(error.ToString(), null);
                }

                return result;
            }

        }

        public bool ExecuteShellCommandWhatIf(ExchangeOnlineCredentials credentials, string command)
        {
            // The check is a case-insensitive substring match, so "whatif" anywhere in the text
            // passes, including inside an argument value.
            if (!command.ToLowerInvariant().Contains("whatif"))
            {
                throw new Exception("Whatif parametr is missing");
            }

            // Any exception yields false, including one raised for errors reported by the script,
            // and its reason is not kept.
            try
            {
                ExecuteShellCommandsWithCatchErrors(credentials, new List<string> { command });
                return true;
            }
            catch
            {
                return false;
            }
        }

        private Runspace CreateLoginedRunSpace(ExchangeOnlineCredentials credentials, out PSObject exchangeSession)
        {
            var scripts = GetOnlineExchangeShellSessionCommands(credentials);
            // The runspace is opened before the login runs so that it can be closed if the login
            // scripts throw.
            var runspace = RdsRunspaceExtensions.OpenRunspace();

            try
            {
                object[] errors;
                // The login scripts emit output only from the final $Session line, so the first
                // output object is the remote session that Remove-PSSession later receives.
                exchangeSession = runspace.ExecuteShellCommand(scripts, out errors).FirstOrDefault();
            }
            catch (Exception ex)
            {
                runspace.CloseRunspace();

                // This message text is mapped to ExchangeAccountNotFoundException naming the
                // tenant; any other failure becomes a generic connection exception wrapping the
                // original.
                if (ex.Message.Contains("Cannot validate argument on parameter 'Session'"))
                {
                    throw new ExchangeAccountNotFoundException("Current default domain - '" + credentials.TenantPrincipalName + "'");
                }
                throw new Exception("Can't connect to Online Exchange using this data: UserName='" + credentials.UserName
                      + "'; Organization Domain='" + credentials.TenantPrincipalName + "'", ex);
            }

            return runspace;
        }

        private List<string> GetOnlineExchangeShellSessionCommands(ExchangeOnlineCredentials credentials)
        {
            // Values go into single-quoted PowerShell strings with each ' doubled, so a'b becomes
            // 'a''b'. UserName and TenantPrincipalName fall back to empty, but Password must not
            // be null. The tenant is sent as the DelegatedOrg query value.
            return new List<string>
            {
                "$User = '" + (credentials.UserName ?? string.Empty).Replace("'","''")+"'",
                "$PWord = ConvertTo-SecureString -String '" + credentials.Password.Replace("'","''")+ "' -AsPlainText -Force",
                "$UserCredential = New-Object -TypeName System.Management.Automation.PSCredential -ArgumentList $User, $PWord",
                "$Session = New-PSSession -ConfigurationName Microsoft.Exchange -ConnectionUri 'https://ps.outlook.com/powershell-liveid?DelegatedOrg="+(credentials.TenantPrincipalName ?? string.Empty).Replace("'","''")+"' -Credential $UserCredential -Authentication Basic -AllowRedirection",
                "$s = Import-PSSession $Session",
                "$Session"
            };
        }

        private string GetAuthorizationString(ExchangeOnlineCredentials credentials)
        {
            // For example, user a, password b and tenant c give "a | b | c"; a change in any of
            // the three values gets its own runspace and lock.
            return credentials.UserName + " | " + credentials.Password + " | " + credentials.TenantPrincipalName;
        }
    }
}

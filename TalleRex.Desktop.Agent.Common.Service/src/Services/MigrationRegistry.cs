/*
 * Stores and reads Azure AD migration state for each user SID under
 * HKLM\SOFTWARE\TalleRex\Migration, along with two values held on the Migration key itself. All
 * access goes through NativeHklm, a base key opened once for the process, and each public method
 * opens, uses and disposes its own subkey handle. The private GetValue, SetValue and DeleteValue
 * helpers build the per-SID path. Getters log failures and return null or false, while per-SID
 * setters and the Ensure methods log and rethrow. MigrateFromWow64IfNeeded moves data left in the
 * 32-bit view into the native view, and GrantUserAccess and RevokeUserAccess edit key DACLs for an
 * AzureAD account.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Security.AccessControl;
using System.Security.Principal;
using Microsoft.Win32;
using NLog;
using Newtonsoft.Json;

namespace TalleRex.Desktop.Agent.Common.Service.Services
{
    /// <summary>
    /// Central registry accessor for the in-flight Azure AD
    /// migration context. Every path under HKLM\Software\… is resolved
    /// through the native view on a 64-bit OS (Registry64) and through
    /// Registry32 otherwise.
    ///
    /// Schema:
    ///   HKLM\Software\TalleRex\Migration\{sid}
    ///     AzureAdMigrationStatus         REG_SZ
    ///     AzureAdMigrationStatusPending  REG_SZ
    ///     AzureAdMigrationContext        REG_SZ  (JSON AzureAdMigrationContext)
    ///     AzureAdMigrationShellSetUtc    REG_SZ  (round-trip UTC timestamp)
    ///
    /// Every method opens/closes its own RegistryKey handle.
    /// </summary>
    public static class MigrationRegistry
    {
        /// <summary>
        /// Registry value names under the {sid} subkey.
        /// </summary>
        private const string StatusValue = "AzureAdMigrationStatus";
        /// <summary>
        /// Each of these four names also appears in MigrationValueNames, which drives the
        /// WOW6432Node copy, so a new per-SID value must be added there as well to be migrated.
        /// </summary>
        private const string StatusPendingValue = "AzureAdMigrationStatusPending";
        private const string ContextValue = "AzureAdMigrationContext";
        private const string ShellSetUtcValue = "AzureAdMigrationShellSetUtc";

        /// <summary>Global-scoped value name directly under the root key:
        /// "1" when user migration is activated, "0" otherwise.</summary>
        private const string UserMigrationActivatedValue = "UserMigrationActivated";

        /// <summary>
        /// Used only by GrantUserAccess, which puts a read rule on this ancestor so the account can
        /// traverse down to Migration.
        /// </summary>
        private const string TalleRexKeyPath = "SOFTWARE\\TalleRex";

        /// <summary>
        /// The path is relative to HKLM and is resolved through whichever view the calling base key
        /// uses. Through Wow64Hklm on a 64-bit OS, the system redirects it to
        /// WOW6432Node\SOFTWARE\TalleRex\Migration.
        /// </summary>
        public const string MigrationKeyPath = "SOFTWARE\\TalleRex\\Migration";

        /// <summary>
        /// Every method logs under the "MigrationRegistry.&lt;method&gt;" context, so log lines can
        /// be traced back to the call that produced them.
        /// </summary>
        private static readonly NLog.Logger Log = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// HKLM opened through Registry64 on a 64-bit OS (no WOW6432Node
        /// redirect) and through Registry32 on a 32-bit OS.
        /// </summary>
        private static readonly Microsoft.Win32.RegistryKey NativeHklm =
            Microsoft.Win32.RegistryKey.OpenBaseKey(
                Microsoft.Win32.RegistryHive.LocalMachine,
                Environment.Is64BitOperatingSystem
                    ? Microsoft.Win32.RegistryView.Registry64
                    : Microsoft.Win32.RegistryView.Registry32);

        /// <summary>
        /// Always the 32-bit view, on any OS. It is only read by MigrateFromWow64IfNeeded, which
        /// returns before touching it on a 32-bit OS, where this view and NativeHklm are the same.
        /// </summary>
        private static readonly Microsoft.Win32.RegistryKey Wow64Hklm =
            Microsoft.Win32.RegistryKey.OpenBaseKey(
                Microsoft.Win32.RegistryHive.LocalMachine,
                Microsoft.Win32.RegistryView.Registry32);

        /// <summary>All value names that may exist under the {sid} subkey.</summary>
        private static readonly string[] MigrationValueNames = new[]
        {
            StatusValue,
            StatusPendingValue,
            ContextValue,
            ShellSetUtcValue
        };

        // ------------------------------------------------------------------
        // GetContext / SetContext
        // ------------------------------------------------------------------

        /// <summary>
        /// Returns the persisted migration context for the user, or null when
        /// no context is stored.
        /// </summary>
        public static AzureAdMigrationContext GetContext(string sid)
        {
            // A missing subkey or value gives null. Malformed JSON throws inside
            // DeserializeObject, is caught below, and also gives null, so callers cannot tell
            // "absent" from "unreadable".
            try
            {
                var raw = GetValue(sid, ContextValue) as string;
                if (string.IsNullOrEmpty(raw)) return null;
                // A stored JSON literal null also deserializes to a null result here.
                return JsonConvert.DeserializeObject<AzureAdMigrationContext>(raw);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "MigrationRegistry.GetContext");
                return null;
            }
        }

        /// <summary>
        /// Serializes the context to JSON and writes it to the registry
        /// value. Clears the value when the argument is null.
        /// </summary>
        public static void SetContext(string sid, AzureAdMigrationContext context)
        {
            try
            {
                if (context == null)
                {
                    // Clearing removes only this one value. The SID subkey and its other values
                    // stay; use DeleteAll to drop the whole subkey.
                    DeleteValue(sid, ContextValue);
                    return;
                }

                // SetValue creates the SID subkey when it is missing, so no EnsureKeyExists call
                // is needed first. The JSON string is written as REG_SZ.
                SetValue(sid, ContextValue, JsonConvert.SerializeObject(context));
            }
            catch (Exception ex)
            {
                Log.Error(ex, "MigrationRegistry.SetContext");
                // The rethrow keeps the original stack, and callers see the failure; this differs
                // from the getters, which swallow it.
                throw;
            }
        }

        // ------------------------------------------------------------------
        // Status
        // ------------------------------------------------------------------

        public static string GetStatus(string sid)
        {
            try
            {
                // The "as string" cast turns a value of any non-string kind (for example a DWORD
                // written by other code) into null, the same result as a missing value.
                return GetValue(sid, StatusValue) as string;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "MigrationRegistry.GetStatus");
                return null;
            }
        }

        public static void SetStatus(string sid, string status)
        {
            try
            {
                // A null status deletes the value, whereas SetGlobalStatus writes an empty string
                // for null.
                if (status == null)
                {
                    DeleteValue(sid, StatusValue);
                    return;
                }

                SetValue(sid, StatusValue, status);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "MigrationRegistry.SetStatus");
                throw;
            }
        }

        /// <summary>
        /// Read with the same rules as GetStatus: a missing key, a missing value or a non-string
        /// kind all give null.
        /// </summary>
        public static string GetStatusPending(string sid)
        {
            try
            {
                return GetValue(sid, StatusPendingValue) as string;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "MigrationRegistry.GetStatusPending");
                return null;
            }
        }

        /// <summary>
        /// The same delete-on-null and create-on-write contract as SetStatus, applied to the
        /// pending status value.
        /// </summary>
        public static void SetStatusPending(string sid, string value)
        {
            try
            {
                if (value == null)
                {
                    DeleteValue(sid, StatusPendingValue);
                    return;
                }

                SetValue(sid, StatusPendingValue, value);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "MigrationRegistry.SetStatusPending");
                throw;
            }
        }

        // ------------------------------------------------------------------
        // Shell-set UTC timestamp, stored in round-trip ("o") format.
        // ------------------------------------------------------------------

        public static DateTime? GetShellSetUtc(string sid)
        {
            try
            {
                var raw = GetValue(sid, ShellSetUtcValue) as string;
                if (string.IsNullOrEmpty(raw)) return null;
                // RoundtripKind restores the DateTimeKind encoded by the "o" format: a trailing Z
                // gives Utc, an offset gives Local, and no suffix gives Unspecified. A string in
                // any other shape throws FormatException and ends as null.
                return DateTime.Parse(raw, null, DateTimeStyles.RoundtripKind);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "MigrationRegistry.GetShellSetUtc");
                return null;
            }
        }

        public static void SetShellSetUtc(string sid, DateTime? value)
        {
            try
            {
                if (value == null)
                {
                    DeleteValue(sid, ShellSetUtcValue);
                    return;
                }

                // The value's Kind is written as given. Nothing here converts it to UTC, so a
                // Local value keeps its offset in the stored string.
                SetValue(sid, ShellSetUtcValue, value.Value.ToString("o"));
            }
            catch (Exception ex)
            {
                Log.Error(ex, "MigrationRegistry.SetShellSetUtc");
                throw;
            }
        }

        /// <summary>
        /// Tutte le subkey SID attualmente presenti sotto la chiave Migration.
        /// </summary>
        public static string[] GetAllMigrationSids()
        {
            try
            {
                // Opened read-only; if the Migration key does not exist, key is null and the
                // result is an empty array instead of null.
                using (var key = NativeHklm.OpenSubKey(MigrationKeyPath, false))
                {
                    return key?.GetSubKeyNames() ?? Array.Empty<string>();
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "MigrationRegistry.GetAllMigrationSids");
                return Array.Empty<string>();
            }
        }

        /// <summary>
        /// True if at least one SID has Status = "Started".
        /// </summary>
        public static bool HasAnyActiveMigration()
        {
            try
            {
                foreach (var sid in GetAllMigrationSids())
                {
                    // The comparison is ordinal and case-sensitive, so "started" does not count.
                    // GetStatus already swallows per-SID read errors, so one unreadable SID is
                    // treated as not active.
                    if (GetStatus(sid) == "Started") return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "MigrationRegistry.HasAnyActiveMigration");
                return false;
            }
        }

        /// <summary>
        /// Returns a list of tuples (sid, context) for every SID with a stored
        /// context. Empty if there is none.
        /// </summary>
        public static List<(string Sid, AzureAdMigrationContext Context)> GetAllContexts()
        {
            // The list is created before the try so that a failure partway through still returns
            // the pairs gathered up to that point.
            var result = new List<(string, AzureAdMigrationContext)>();
            try
            {
                foreach (var sid in GetAllMigrationSids())
                {
                    // GetContext returns null for both missing and unparsable JSON, so such SIDs
                    // are skipped. For example, with three SID subkeys of which one has no
                    // context, two pairs are returned.
                    var ctx = GetContext(sid);
                    if (ctx != null) result.Add((sid, ctx));
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "MigrationRegistry.GetAllContexts");
            }
            return result;
        }

        // ------------------------------------------------------------------
        // UserMigrationActivated (global, non per-SID)
        // ------------------------------------------------------------------

        /// <summary>
        /// True when UserMigrationActivated is "1"; any other or missing value -> false.
        /// </summary>
        public static bool GetUserMigrationActivated()
        {
            try
            {
                using (var key = NativeHklm.OpenSubKey(MigrationKeyPath, false))
                {
                    // Only the string "1" counts. A DWORD 1 fails the "as string" cast and yields
                    // false, as do "0", "true" and a missing key.
                    return (key?.GetValue(UserMigrationActivatedValue) as string) == "1";
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "MigrationRegistry.GetUserMigrationActivated");
                return false;
            }
        }

        public static void SetUserMigrationActivated(bool activated)
        {
            try
            {
                // Creating the root first means the writable open below finds the key. If creation
                // throws, the catch below only logs it, so the caller gets no error.
                EnsureRootKeyExists();
                using (var key = NativeHklm.OpenSubKey(MigrationKeyPath, true))
                {
                    // The flag is stored as REG_SZ "1" or "0", matching the string comparison in
                    // GetUserMigrationActivated.
                    key?.SetValue(UserMigrationActivatedValue, activated ? "1" : "0", Microsoft.Win32.RegistryValueKind.String);
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "MigrationRegistry.SetUserMigrationActivated");
            }
        }

        /// <summary>
        /// Restituisce lo Status globale della chiave radice, o null.
        /// </summary>
        public static string GetGlobalStatus()
        {
            try
            {
                using (var key = NativeHklm.OpenSubKey(MigrationKeyPath, false))
                {
                    // This reads the Status value on the Migration key itself, which shares its
                    // name with the per-SID status value but is a separate value.
                    return key?.GetValue(StatusValue) as string;
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "MigrationRegistry.GetGlobalStatus");
                return null;
            }
        }

        /// <summary>
        /// Writes the global Status directly on the root key (not on a per-SID subkey).
        /// A null status is written as an empty string.
        /// </summary>
        public static void SetGlobalStatus(string status)
        {
            try
            {
                EnsureRootKeyExists();
                using (var key = NativeHklm.OpenSubKey(MigrationKeyPath, true))
                {
                    // Because null is stored as "", a later GetGlobalStatus returns "" rather than
                    // null after a null write.
                    key?.SetValue(StatusValue, status ?? "", Microsoft.Win32.RegistryValueKind.String);
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "MigrationRegistry.SetGlobalStatus");
            }
        }

        // ------------------------------------------------------------------
        // WOW6432Node migration — copies per-SID data from the legacy 32-bit
        // view to the native Registry64 view on 64-bit systems.
        // ------------------------------------------------------------------

        /// <summary>
        /// On 64-bit systems, copies any data at WOW6432Node\SOFTWARE\TalleRex\Migration\{sid}
        /// to SOFTWARE\TalleRex\Migration\{sid} and removes the WOW6432Node key.
        ///
        /// Safe to call repeatedly; no-op when the WOW6432Node key does not exist.
        /// </summary>
        public static void MigrateFromWow64IfNeeded()
        {
            // On a 32-bit OS, Wow64Hklm and NativeHklm address the same keys, so there is nothing
            // to move.
            if (!Environment.Is64BitOperatingSystem)
                return;

            try
            {
                // Opened writable because values and SID subkeys are deleted from it afterwards.
                // The WOW Migration key itself is never deleted, so later calls open it and find
                // nothing left to process.
                using (var wowRoot = Wow64Hklm.OpenSubKey(MigrationKeyPath, writable: true))
                {
                    if (wowRoot == null) return;

                    // Copia lo status globale legacy nella chiave radice nativa,
                    // se questa non ne ha gia' uno.
                    var wowStatus = wowRoot.GetValue(StatusValue) as string;
                    if (!string.IsNullOrEmpty(wowStatus))
                    {
                        using (var native = NativeHklm.CreateSubKey(MigrationKeyPath))
                        {
                            // An existing native status wins and is never overwritten.
                            if (native != null && native.GetValue(StatusValue) == null)
                            {
                                native.SetValue(StatusValue, wowStatus, Microsoft.Win32.RegistryValueKind.String);
                                Log.Info(
                                    "MigrationRegistry.MigrateFromWow64: copied global status from WOW6432Node.");
                            }
                        }
                        // The WOW status is removed whether or not it was copied, so a value that
                        // lost to an existing native status is discarded.
                        wowRoot.DeleteValue(StatusValue, throwOnMissingValue: false);
                    }

                    // Migra le subkey per-SID dalla vista 32-bit a quella 64-bit
                    var sidNames = wowRoot.GetSubKeyNames();
                    foreach (var sidName in sidNames)
                    {
                        try
                        {
                            MigrateWow64Sid(wowRoot, sidName);
                        }
                        catch (Exception migEx)
                        {
                            Log.Warn(migEx,
                                "MigrationRegistry.MigrateFromWow64: failed for SID " + sidName + ".");
                        }
                    }

                    // The count is the number of subkeys attempted, including any that failed and
                    // were only logged as warnings.
                    Log.Info(string.Format(
                        "MigrationRegistry.MigrateFromWow64: completed. Processed {0} SID subkeys.",
                        sidNames.Length));
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "MigrationRegistry.MigrateFromWow64IfNeeded");
            }
        }

        /// <summary>
        /// Migra i valori noti da una subkey WOW6432Node a quella nativa a 64 bit:
        /// ogni valore presente nella WOW viene copiato nella nativa solo se li'
        /// manca ancora. Al termine cancella la subkey WOW se nessuna copia e' fallita.
        /// </summary>
        private static void MigrateWow64Sid(Microsoft.Win32.RegistryKey wowRoot, string sid)
        {
            string sidName = sid;
            bool copyFailed = false;

            // A null here means the subkey vanished after it was listed. Returning skips the final
            // delete, and nothing is copied.
            using (var wowSidKey = wowRoot.OpenSubKey(sidName, writable: true))
            {
                if (wowSidKey == null) return;

                // Assicura l'esistenza della subkey nella nativa a 64 bit
                EnsureKeyExists(sid);

                string nativeSidPath = GetSubKeyPath(sid);
                using (var nativeSidKey = NativeHklm.OpenSubKey(nativeSidPath, writable: true))
                {
                    // Returning here exits before the final delete, so the WOW data stays for a
                    // later call.
                    if (nativeSidKey == null) return;

                    // Elenca i valori noti presenti nella WOW e li copia nella nativa
                    var valuesToMigrate = new List<string>();
                    foreach (var valueName in MigrationValueNames)
                    {
                        try
                        {
                            // DoNotExpandEnvironmentNames keeps a REG_EXPAND_SZ value as its raw
                            // text, so that, together with GetValueKind below, the copy keeps both
                            // the stored text and the original value kind.
                            var wowValue = wowSidKey.GetValue(valueName, null, RegistryValueOptions.DoNotExpandEnvironmentNames);
                            if (wowValue == null) continue;

                            // Copia SOLO se non esiste già nella nativa
                            if (nativeSidKey.GetValue(valueName) == null)
                            {
                                var kind = wowSidKey.GetValueKind(valueName);
                                nativeSidKey.SetValue(valueName, wowValue, kind);
                                Log.Info($"MigrationRegistry.MigrateFromWow64: copied '{valueName}' for SID {sid}.");
                            }
                            // A name is queued for deletion both when it was copied and when the
                            // native key already had it. In the second case the WOW value is
                            // dropped and the native one is kept.
                            valuesToMigrate.Add(valueName);
                        }
                        catch (Exception valEx)
                        {
                            // A single failed value keeps the whole WOW subkey, with that value
                            // still in it, so the next call can retry it.
                            copyFailed = true;
                            Log.Warn(valEx,
                                $"MigrationRegistry.MigrateFromWow64: failed to copy '{valueName}' for SID {sid}.");
                        }
                    }

                    // Pulizia: rimuove dalla WOW i valori gia' gestiti.
                    foreach (var valueName in valuesToMigrate)
                    {
                        // Failures here are ignored and do not set copyFailed, so the subkey
                        // delete below still runs.
                        try { wowSidKey.DeleteValue(valueName, throwOnMissingValue: false); }
                        catch { /* best effort cleanup */ }
                    }
                }
            }

            // Rimuove completamente la subkey WOW
            if (!copyFailed)
                try { wowRoot.DeleteSubKey(sidName, throwOnMissingSubKey: false); } catch { /* best effort */ }
        }

        // ------------------------------------------------------------------
        // GrantUserAccess — concede all'utente AzureAD l'accesso alla chiave
        // TalleRex, alla chiave Migration e alla subkey Migration\{sid}.
        // RevokeUserAccess rimuove le regole dalla subkey del SID.
        // ------------------------------------------------------------------
        public static void GrantUserAccess(string sid, string entraSamName)
        {
            try
            {
                // The account is given as "AzureAD\" plus the name. It is resolved to a SID when a
                // rule is added, and a name that cannot be resolved throws into the outer catch,
                // leaving the remaining keys unchanged.
                var identity = new NTAccount($"AzureAD\\{entraSamName}");
                Log.Info($"MigrationRegistry.GrantUserAccess - granting ReadKey on grandparent 'SOFTWARE\\TalleRex' to '{identity}'...");

                // ReadKey sul secondo antenato HKLM\Software\TalleRex.
                using (var ancestorKey = NativeHklm.OpenSubKey(
                           TalleRexKeyPath,
                           RegistryKeyPermissionCheck.ReadWriteSubTree,
                           RegistryRights.QueryValues | RegistryRights.EnumerateSubKeys | RegistryRights.Notify | RegistryRights.ReadPermissions | RegistryRights.ChangePermissions))
                {
                    if (ancestorKey != null)
                    {
                        var ancestorAcl = ancestorKey.GetAccessControl();
                        // ExecuteKey carries the same rights as ReadKey. InheritanceFlags.None
                        // limits the rule to this key, so the account can read the TalleRex key
                        // but gains nothing on its other subkeys through this rule.
                        var ancestorRule = new RegistryAccessRule(
                            identity,
                            RegistryRights.ExecuteKey,
                            InheritanceFlags.None,
                            PropagationFlags.None,
                            AccessControlType.Allow);
                        // AddAccessRule merges into an existing allow rule for the same account
                        // and flags, so repeated grants do not pile up duplicate entries.
                        ancestorAcl.AddAccessRule(ancestorRule);
                        ancestorKey.SetAccessControl(ancestorAcl);
                        Log.Info($"MigrationRegistry.GrantUserAccess - grandparent key ReadKey granted.");
                    }
                    else
                    {
                        Log.Warn($"MigrationRegistry.GrantUserAccess - grandparent key not found, cannot grant ReadKey.");
                    }
                }

                // ReadKey|SetValue|CreateSubKey sul parent Migration.
                Log.Info($"MigrationRegistry.GrantUserAccess - granting ReadKey|SetValue|CreateSubKey on parent '{MigrationKeyPath}' to '{identity}'...");
                using (var parentKey = NativeHklm.OpenSubKey(
                           MigrationKeyPath,
                           RegistryKeyPermissionCheck.ReadWriteSubTree,
                           RegistryRights.QueryValues | RegistryRights.EnumerateSubKeys | RegistryRights.Notify | RegistryRights.ReadPermissions | RegistryRights.ChangePermissions))
                {
                    // Unlike the ancestor step, a missing Migration key is skipped without a
                    // warning.
                    if (parentKey != null)
                    {
                        var parentAcl = parentKey.GetAccessControl();
                        // CreateSubKey and SetValue on the Migration key itself let the account
                        // add keys and values there. InheritanceFlags.None keeps these rights from
                        // reaching sibling SID subkeys.
                        var parentRule = new RegistryAccessRule(
                            identity,
                            RegistryRights.QueryValues | RegistryRights.SetValue | RegistryRights.CreateSubKey | RegistryRights.EnumerateSubKeys | RegistryRights.Notify | RegistryRights.ReadPermissions,
                            InheritanceFlags.None,
                            PropagationFlags.None,
                            AccessControlType.Allow);
                        parentAcl.AddAccessRule(parentRule);
                        parentKey.SetAccessControl(parentAcl);
                        Log.Info($"MigrationRegistry.GrantUserAccess - parent key ReadKey|SetValue|CreateSubKey granted.");
                    }
                }

                Log.Info($"MigrationRegistry.GrantUserAccess - granting FullControl to '{identity}' on subkey '{sid}'...");
                // FullControl sulla subkey del SID target
                var subKeyPath = GetSubKeyPath(sid);
                using (var subKey = NativeHklm.OpenSubKey(
                           subKeyPath,
                           RegistryKeyPermissionCheck.ReadWriteSubTree,
                           RegistryRights.QueryValues | RegistryRights.EnumerateSubKeys | RegistryRights.Notify | RegistryRights.ReadPermissions | RegistryRights.ChangePermissions))
                {
                    // The SID subkey is created and the whole method runs again. The second pass
                    // re-adds the two ancestor rules, which merge with the ones just written.
                    if (subKey == null)
                    {
                        Log.Warn($"MigrationRegistry.GrantUserAccess - subkey does not exist, creating it first.");
                        EnsureKeyExists(sid);
                        // ricorsivo con il subkey creato
                        GrantUserAccess(sid, entraSamName);
                        return;
                    }

                    var acl = subKey.GetAccessControl();
                    // ContainerInherit and ObjectInherit extend FullControl to any subkeys later
                    // created under this SID key.
                    var rule = new RegistryAccessRule(
                        identity,
                        RegistryRights.FullControl,
                        InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                        PropagationFlags.None,
                        AccessControlType.Allow);
                    acl.AddAccessRule(rule);
                    subKey.SetAccessControl(acl);
                    Log.Info($"MigrationRegistry.GrantUserAccess - done.");
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "MigrationRegistry.GrantUserAccess");
            }
        }

        /// <summary>
        /// Rimuove TUTTE le regole DACL associate all'utente dalla subkey Migration\{sid}.
        /// </summary>
        public static void RevokeUserAccess(string sid, string entraSamName)
        {
            try
            {
                // With no name there is no identity to purge, so the method returns without
                // touching the registry.
                if (string.IsNullOrEmpty(entraSamName)) return;

                Log.Info($"MigrationRegistry.RevokeUserAccess - removing ACL for 'AzureAD\\{entraSamName}' on subkey '{sid}'...");
                var subKeyPath = GetSubKeyPath(sid);
                using (var subKey = NativeHklm.OpenSubKey(
                           subKeyPath,
                           RegistryKeyPermissionCheck.ReadWriteSubTree,
                           RegistryRights.QueryValues | RegistryRights.EnumerateSubKeys | RegistryRights.Notify | RegistryRights.ReadPermissions | RegistryRights.ChangePermissions))
                {
                    // A missing subkey means there are no rules to remove, so the method returns
                    // without logging.
                    if (subKey == null) return;

                    var acl = subKey.GetAccessControl();
                    var identity = new NTAccount($"AzureAD\\{entraSamName}");
                    // PurgeAccessRules rimuove TUTTE le regole (qualsiasi AccessControlType)
                    // appartenenti all'identita specificata.
                    acl.PurgeAccessRules(identity);
                    subKey.SetAccessControl(acl);
                    Log.Info($"MigrationRegistry.RevokeUserAccess - done.");
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "MigrationRegistry.RevokeUserAccess");
            }
        }

        // ------------------------------------------------------------------
        // Key / cleanup
        // ------------------------------------------------------------------
        public static void EnsureRootKeyExists()
        {
            try
            {
                // The returned handle is disposed at once, since the call is made only for its
                // side effect of creating the key.
                using (NativeHklm.CreateSubKey(MigrationKeyPath))
                {
                    // CreateSubKey idempotent: apre o crea la chiave senza cancellare
                    // eventuali subkey/valori gia presenti.
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "MigrationRegistry.EnsureRootKeyExists");
                // The rethrow reaches SetUserMigrationActivated and SetGlobalStatus, which catch
                // and log it themselves.
                throw;
            }
        }

        /// <summary>
        /// Creates the per-SID subkey HKLM\Software\TalleRex\Migration\{sid}
        /// if it does not already exist.
        /// </summary>
        public static void EnsureKeyExists(string sid)
        {
            try
            {
                // Creating the SID path also creates the Migration and TalleRex keys if they are
                // missing.
                using (NativeHklm.CreateSubKey(GetSubKeyPath(sid)))
                {
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "MigrationRegistry.EnsureKeyExists");
                // When called from MigrateWow64Sid, this rethrow ends that SID's migration and is
                // logged as a warning there.
                throw;
            }
        }

        /// <summary>
        /// Removes the entire per-SID subkey HKLM\Software\TalleRex\Migration\{sid}
        /// (along with every value inside it). The shared root key is
        /// left intact.
        /// </summary>
        public static void DeleteAll(string sid)
        {
            try
            {
                // DeleteSubKeyTree removes the subkey and any child keys, and ignores a SID that
                // is not present. The success line below is logged in both cases.
                NativeHklm.DeleteSubKeyTree(GetSubKeyPath(sid), throwOnMissingSubKey: false);
                Log.Info($"MigrationRegistry.DeleteAll - subkey '{sid}' deleted.");
            }
            catch (Exception ex)
            {
                // Non-fatal: the error is only logged.
                Log.Error(ex, "MigrationRegistry.DeleteAll");
            }
        }

        // ------------------------------------------------------------------
        // Low-level helpers
        // ------------------------------------------------------------------
        private static string GetSubKeyPath(string sid)
        {
            // The SID is inserted as given; for example, sid "X" yields
            // "SOFTWARE\TalleRex\Migration\X".
            return $"{MigrationKeyPath}\\{sid}";
        }

        private static object GetValue(string sid, string name)
        {
            // Opened read-only, so reads work for callers that lack write access. A missing subkey
            // gives null instead of an exception.
            using (var key = NativeHklm.OpenSubKey(GetSubKeyPath(sid), false))
            {
                return key?.GetValue(name);
            }
        }

        private static void SetValue(string sid, string name, object value)
        {
            var subKeyPath = GetSubKeyPath(sid);
            using (var key = NativeHklm.OpenSubKey(subKeyPath, writable: true))
            {
                if (key == null)
                {
                    // A first write for a new SID creates its subkey here, then writes the value
                    // into the new handle.
                    using (var newKey = NativeHklm.CreateSubKey(subKeyPath))
                    {
                        // No value kind is passed, so the kind is inferred from the object type;
                        // the string values used in this class become REG_SZ.
                        newKey.SetValue(name, value);
                        return;
                    }
                }
                key.SetValue(name, value);
            }
        }

        private static void DeleteValue(string sid, string name)
        {
            // Opened writable only to delete. A missing subkey returns silently, so clearing a
            // value for a SID that was never written is a no-op.
            using (var key = NativeHklm.OpenSubKey(GetSubKeyPath(sid), true))
            {
                if (key == null) return;
                // A missing value is ignored, so repeated null writes through the setters never
                // throw.
                key.DeleteValue(name, throwOnMissingValue: false);
            }
        }
    }
}

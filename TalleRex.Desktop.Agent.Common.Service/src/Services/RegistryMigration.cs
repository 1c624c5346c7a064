/*
 * Moves the agent's settings out of older registry locations and into
 * SOFTWARE\TalleRex\DeviceSettings. For machine-wide values the destination is the native registry
 * view. For user values it is each loaded user hive. EnsureDeviceSettingsKey creates that key with
 * a fixed set of access rules, and MigrateIfNeeded does nothing until the key exists.
 * MigrateIfNeeded runs the WebClient\Parameters migration first. On 64-bit Windows it then runs
 * the WOW6432Node migration, but only while the native key still lacks the device GUID. Each step
 * is made one-shot by a DWORD flag of 1 in the native key, and a step is retried on a later start
 * when the GUID stays behind at its source.
 */
using Microsoft.Win32;
using NLog;
using System;
using System.Collections.Generic;
using System.Security.AccessControl;
using System.Security.Principal;

namespace TalleRex.Desktop.Agent.Common.Service.Services
{
    public static class RegistryMigration
    {
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// On 64-bit Windows this opens the 64-bit view even from a 32-bit process, so SOFTWARE
        /// paths are not redirected to WOW6432Node; every read and write of the destination key and
        /// the flags goes through this handle.
        /// </summary>
        private static readonly RegistryKey NativeHklm = RegistryKey.OpenBaseKey(
            RegistryHive.LocalMachine,
            Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32);

        /// <summary>
        /// Always the 32-bit view; on 64-bit Windows SOFTWARE paths opened through it resolve under
        /// WOW6432Node, which is where MigrateFromWow64 reads from.
        /// </summary>
        private static readonly RegistryKey Wow64Hklm = RegistryKey.OpenBaseKey(
            RegistryHive.LocalMachine,
            RegistryView.Registry32);

        /// <summary>
        /// Only these names are copied from, and then deleted at, an HKLM source; any other value
        /// at the source stays where it is.
        /// </summary>
        private static readonly string[] HklmValueNames = new[]
        {
            "TalleRexDeviceGuid",
            "AdSyncEnabled",
            "AdLdapsEnabled",
            "FileSizeLimitInBytes",
            "ScreenConnectGroupName",
            "ScreenConnectClientName",
            "InstallO365",
            "LogAnalyticsIntegrationEnabled",
            "LogAnalyticsWorkspaceId",
            "LogAnalyticsPrimaryKey",
            "PowerManagementSleepTimeout",
            "VeeamConnectionString",
            "VeeamO365Url",
            "VeeamO365Login",
            "VeeamO365Pass",
            "VeeamO365SyncDate",
            "SystemLevelCredential",
            "IsUserlessInstallation",
            "UserlessDomainName",
            "EnvironmentVersion",
            "HeartbeatCache",
            "AuthForwardServerList",
            "FirstHeartbeat",
            "InstallationTimeUtc",
            "AzureIotDisabled",
            "WarrantyInfoEnabled",
            "GeolocationEnabled",
            "TelemetryEnabled",
            "PowerManagementSleepTimeoutDCPower",
            "PowerManagementDisplayTimeout",
            "PowerManagementDisplayTimeoutDCPower",
            "PowerManagementSleepTimeoutEnabled",
            "PowerManagementSleepTimeoutDCPowerEnabled",
            "PowerManagementDisplayTimeoutEnabled",
            "PowerManagementDisplayTimeoutDCPowerEnabled",
            "DeviceName",
            "IntuneDeviceOwnershipEnabled",
            "VeeamBackupDateTime",
            "TsPrintCheckingVersionDate",
            "TsScanCheckingVersionDate",
            "LogAnalyticsCheckingVersionDate",
            "AutomaticallyDetectSettings",
            "LatestRepairSettingsUtcTime",
            "WsusServerCertSerialNumber",
            "DataCollectionRuleAssociationId",
            "DataCollectionRuleObjectId",
            "DataCollectionRuleAssociationName",
            "ExternalIp",
            "ExternalIpV6",
            "DeviceLocalAdmin",
            "Windows11Compatible",
            "WindowsAutopilotState",
            "BitLockerRecoveryKeyHash",
            "BitLockerLastSyncTimeUtc",
            "ApplicationsWithBlockedUpdates",
            "ApplicationsUpdateForceReboot"
        };

        /// <summary>
        /// Per-user names, copied only within the same user's hive and never into HKLM.
        /// </summary>
        private static readonly string[] HkcuValueNames = new[]
        {
            "TalleRexID",
            "ScreenConnectIntegrationEnabled",
            "AutoUpdateEnabled",
            "EmailSignatureEnabled",
            "DisableOutlookRoamingSignature",
            "EmailSignaturePrefix",
            "DriveMappingEnabled",
            "RemoteAppEnabled",
            "WsusServerEnabled",
            "DeviceGuid",
            "TalleRexFederatedSearchFolderName",
            "TalleRexTrustedSites",
            "TalleRexApi",
            "RemoteAppFolderName",
            "MappedDrives",
            "MappedDrivesCloudFolders"
        };

        /// <summary>
        /// Both flags live in the native DeviceSettings key and count as set only when they read
        /// back as 1.
        /// </summary>
        private const string LegacyMigrationFlag = "SettingsMigrationCompleted";
        private const string Wow64MigrationFlag = "Wow64MigrationCompleted";
        /// <summary>
        /// Used only to create the parent key and set its access rules; the other paths are written
        /// out in full.
        /// </summary>
        private const string TalleRexKeyPath = @"SOFTWARE\TalleRex";

        /// <summary>
        /// Logs and swallows every exception so service start continues; if the key was not
        /// created, MigrateIfNeeded later finds it missing and returns.
        /// </summary>
        public static void EnsureDeviceSettingsKey()
        {
            try
            {
                EnsureHklmKeyWithAcl();
            }
            catch (Exception ex)
            {
                Log.Error(ex,
                    "RegistryMigration.EnsureDeviceSettingsKey — CRITICAL: unable to create/verify HKLM DeviceSettings key. Settings reads/writes may fail.");
            }
        }

        public static void MigrateIfNeeded()
        {
            // Opened read-only and closed at once; only whether the key exists matters here.
            using (var dsKey = NativeHklm.OpenSubKey(@"SOFTWARE\TalleRex\DeviceSettings", false))
            {
                if (dsKey == null)
                {
                    Log.Error("RegistryMigration: DeviceSettings key does not exist. Cannot proceed with migration. Will retry on next start.");
                    return;
                }
            }

            // Runs before the WOW64 check so that a GUID copied from the legacy location makes the
            // native key count as having data. For example, on 64-bit Windows with the GUID under
            // WebClient\Parameters, the GUID is copied here, the else-if branch is taken and
            // WOW6432Node is never read.
            MigrateFromLegacy();

            // On 32-bit Windows neither branch runs, so the WOW64 flag is never written there.
            if (Environment.Is64BitOperatingSystem && !NativeDeviceSettingsHasData())
            {
                MigrateFromWow64();
                // Called only in the same case as MigrateFromWow64: a 64-bit OS with no device
                // GUID in the native key.
                MigrationRegistry.MigrateFromWow64IfNeeded();
            }
            else if (Environment.Is64BitOperatingSystem)
            {
                Log.Info("RegistryMigration: native DeviceSettings already has data, skipping WOW6432Node migration.");
                // Writing the flag here means that if the native GUID is later missing,
                // MigrateFromWow64 still returns early on its flag check.
                SetMigrationFlag(Wow64MigrationFlag);
            }
        }

        /// <summary>
        /// Copies legacy HKLM and per-user values, then sets the legacy flag unless the device GUID
        /// was left behind. Any exception before the flag write leaves it unset for the next start.
        /// </summary>
        private static void MigrateFromLegacy()
        {
            try
            {
                if (IsMigrationFlagSet(LegacyMigrationFlag))
                {
                    Log.Info("RegistryMigration: LegacyMigrationFlag already set, skipping.");
                    return;
                }

                Log.Info("RegistryMigration: starting migration from legacy WebClient\\Parameters...");

                MigrateHklmValuesFrom(NativeHklm,
                    @"SYSTEM\CurrentControlSet\Services\WebClient\Parameters",
                    "legacy WebClient\\Parameters");

                // Runs whatever the HKLM copy did, and runs again on every start for as long as
                // the legacy flag stays unset.
                MigrateHkcuValues();

                // The flag is set even if MigrateHklmValuesFrom or MigrateHkcuValues logged
                // errors, because both catch their own exceptions; only a device identifier left
                // at the source but missing at the new path, or a failure in the flag check or
                // the flag write itself, leads to a retry here.
                if (SourceStillHoldsDeviceGuid(NativeHklm, @"SYSTEM\CurrentControlSet\Services\WebClient\Parameters"))
                {
                    Log.Error("RegistryMigration: TalleRexDeviceGuid not migrated from legacy WebClient\\Parameters — will retry on next service start");
                    return;
                }
                SetMigrationFlag(LegacyMigrationFlag);

                // Records that WOW6432Node no longer needs reading once the legacy source supplied
                // the GUID.
                if (NativeDeviceSettingsHasData())
                {
                    SetMigrationFlag(Wow64MigrationFlag);
                }

                Log.Info("RegistryMigration: legacy migration completed successfully.");
            }
            catch (Exception ex)
            {
                Log.Error(ex, "RegistryMigration.MigrateFromLegacy failed — will retry on next service start");
            }
        }

        /// <summary>
        /// Same pattern as the legacy step, with WOW6432Node as the only source and no per-user
        /// part.
        /// </summary>
        private static void MigrateFromWow64()
        {
            try
            {
                if (IsMigrationFlagSet(Wow64MigrationFlag))
                {
                    Log.Info("RegistryMigration: Wow64MigrationFlag already set, skipping.");
                    return;
                }

                Log.Info("RegistryMigration: starting migration from WOW6432Node DeviceSettings...");

                // The source path is identical to the destination path; only the 32-bit view makes
                // it point at the WOW6432Node copy.
                MigrateHklmValuesFrom(Wow64Hklm,
                    @"SOFTWARE\TalleRex\DeviceSettings",
                    "WOW6432Node DeviceSettings");

                if (SourceStillHoldsDeviceGuid(Wow64Hklm, @"SOFTWARE\TalleRex\DeviceSettings"))
                {
                    Log.Error("RegistryMigration: TalleRexDeviceGuid not migrated from WOW6432Node DeviceSettings — will retry on next service start");
                    return;
                }
                SetMigrationFlag(Wow64MigrationFlag);

                Log.Info("RegistryMigration: WOW6432Node migration completed successfully.");
            }
            catch (Exception ex)
            {
                Log.Error(ex, "RegistryMigration.MigrateFromWow64 failed — will retry on next service start");
            }
        }

        /// <summary>
        /// A missing key or value gives false. A stored value that Convert.ToInt32 cannot parse
        /// throws, and the caller's catch logs it and skips the step for this start.
        /// </summary>
        private static bool IsMigrationFlagSet(string flagName)
        {
            using (var dsKey = NativeHklm.OpenSubKey(@"SOFTWARE\TalleRex\DeviceSettings", false))
            {
                var val = dsKey?.GetValue(flagName);
                return val != null && Convert.ToInt32(val) == 1;
            }
        }

        /// <summary>
        /// If the key is missing the flag is silently not written, so the step runs again next
        /// start. An existing flag is overwritten with 1.
        /// </summary>
        private static void SetMigrationFlag(string flagName)
        {
            using (var dsKey = NativeHklm.OpenSubKey(@"SOFTWARE\TalleRex\DeviceSettings", true))
            {
                if (dsKey == null) return;
                dsKey.SetValue(flagName, 1, RegistryValueKind.DWord);
            }
        }

        /// <summary>
        /// Returns true only when the native key lacks the GUID and the source has one. If native
        /// already has a GUID, this returns false even when the source still holds its own copy,
        /// for example after a failed delete.
        /// </summary>
        private static bool SourceStillHoldsDeviceGuid(RegistryKey sourceHklm, string sourceSubKey)
        {
            if (NativeDeviceSettingsHasData()) return false;
            using (var srcKey = sourceHklm.OpenSubKey(sourceSubKey, false))
            {
                return srcKey?.GetValue("TalleRexDeviceGuid") != null;
            }
        }

        /// <summary>
        /// Only the presence of a value named TalleRexDeviceGuid is tested; any value under that
        /// name counts, whatever its type or content.
        /// </summary>
        private static bool NativeDeviceSettingsHasData()
        {
            using (var dsKey = NativeHklm.OpenSubKey(@"SOFTWARE\TalleRex\DeviceSettings", false))
            {
                return dsKey?.GetValue("TalleRexDeviceGuid") != null;
            }
        }

        /// <summary>
        /// Builds one rule set, then for the parent key and for DeviceSettings it creates the key,
        /// reopens it with ChangePermissions and writes the rules. Exceptions propagate to
        /// EnsureDeviceSettingsKey.
        /// </summary>
        private static void EnsureHklmKeyWithAcl()
        {
            var security = new RegistrySecurity();

            // The same rule set is applied to both the TalleRex key and DeviceSettings, and
            // ContainerInherit with ObjectInherit passes it down to any subkeys created later.
            security.AddAccessRule(new RegistryAccessRule(
                new SecurityIdentifier(WellKnownSidType.LocalSystemSid, null),
                RegistryRights.FullControl,
                InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                PropagationFlags.None,
                AccessControlType.Allow));

            security.AddAccessRule(new RegistryAccessRule(
                new SecurityIdentifier(WellKnownSidType.BuiltinAdministratorsSid, null),
                RegistryRights.FullControl,
                InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                PropagationFlags.None,
                AccessControlType.Allow));

            // Users get read-only rights, so write rights from these rules go only to SYSTEM and
            // Administrators.
            security.AddAccessRule(new RegistryAccessRule(
                new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null),
                RegistryRights.ExecuteKey,
                InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                PropagationFlags.None,
                AccessControlType.Allow));

            // CreateSubKey opens the key or creates it, and the handle is dropped at once; the key
            // is reopened with ChangePermissions, which SetAccessControl requires.
            using (var talleRexKey = NativeHklm.CreateSubKey(TalleRexKeyPath))
            {
            }
            using (var mcKey = NativeHklm.OpenSubKey(TalleRexKeyPath,
                RegistryKeyPermissionCheck.ReadWriteSubTree,
                RegistryRights.ReadKey | RegistryRights.ChangePermissions | RegistryRights.ReadPermissions))
            {
                mcKey.SetAccessControl(security);
            }
            Log.Info("RegistryMigration: HKLM\\SOFTWARE\\TalleRex key created/verified with ACLs.");

            // DeviceSettings is created after the parent already carries the inheritable rules,
            // and it then gets the same rules set on itself as well.
            using (var dsKey = NativeHklm.CreateSubKey(@"SOFTWARE\TalleRex\DeviceSettings"))
            {
            }
            using (var dsKey = NativeHklm.OpenSubKey(@"SOFTWARE\TalleRex\DeviceSettings",
                RegistryKeyPermissionCheck.ReadWriteSubTree,
                RegistryRights.ReadKey | RegistryRights.ChangePermissions | RegistryRights.ReadPermissions))
            {
                dsKey.SetAccessControl(security);
            }
            Log.Info("RegistryMigration: HKLM DeviceSettings key created/verified with ACLs.");
        }

        /// <summary>
        /// Two phases: copy listed values into native DeviceSettings, then delete them from the
        /// source only if the GUID check passes. The source is opened writable for the deletes, and
        /// the description is used only in log text. A destination value that already exists is
        /// kept but still recorded. For example, source DeviceName "A" and native DeviceName "B"
        /// leave "B" in place and delete "A".
        /// </summary>
        private static void MigrateHklmValuesFrom(RegistryKey sourceHklm, string sourceSubKey, string description)
        {
            try
            {
                using (var oldKey = sourceHklm.OpenSubKey(sourceSubKey, true))
                {
                    if (oldKey == null)
                    {
                        Log.Info("RegistryMigration: source HKLM key (" + description + ") does not exist, nothing to migrate.");
                        return;
                    }

                    using (var newKey = NativeHklm.OpenSubKey(@"SOFTWARE\TalleRex\DeviceSettings", true))
                    {
                        var migratedValues = new List<string>();

                        foreach (var valueName in HklmValueNames)
                        {
                            try
                            {
                                // Raw, unexpanded text is read so that an ExpandString value keeps
                                // its %NAME% references when it is written back with its original
                                // kind.
                                object value = oldKey.GetValue(valueName, null, RegistryValueOptions.DoNotExpandEnvironmentNames);
                                if (value == null) continue;

                                if (newKey.GetValue(valueName) == null)
                                {
                                    // Keeps the source's value type, so a DWord stays a DWord
                                    // instead of being inferred from the .NET object.
                                    var kind = oldKey.GetValueKind(valueName);
                                    newKey.SetValue(valueName, value, kind);
                                    Log.Info("RegistryMigration: copied HKLM value '" + valueName + "' from " + description + ".");
                                }

                                migratedValues.Add(valueName);
                            }
                            catch (Exception ex)
                            {
                                // A value that fails here is never added to migratedValues, so its
                                // source copy is not deleted.
                                Log.Warn(ex, "RegistryMigration: failed to copy HKLM value '" + valueName + "' from " + description + ".");
                            }
                        }

                        // A failed GUID check blocks deletion of every copied value, not just the
                        // GUID.
                        if (!ValidateCriticalHklmValues(oldKey, newKey))
                        {
                            Log.Error("RegistryMigration: critical value validation FAILED after copy phase (" + description + "). Aborting delete phase to preserve old values.");
                            return;
                        }

                        // Passing false makes DeleteValue ignore a name that is already gone.
                        foreach (var valueName in migratedValues)
                        {
                            try
                            {
                                oldKey.DeleteValue(valueName, false);
                            }
                            catch (Exception ex)
                            {
                                Log.Warn(ex, "RegistryMigration: failed to delete old HKLM value '" + valueName + "' from " + description + ".");
                            }
                        }

                        // The count covers every value found at the source, including ones not
                        // written because the destination already had them.
                        Log.Info(string.Format("RegistryMigration: HKLM migration from {0} complete. Copied={1} values.",
                            description, migratedValues.Count));
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "RegistryMigration.MigrateHklmValuesFrom(" + description + ")");
            }
        }

        /// <summary>
        /// Three cases: the GUID at the destination passes, the GUID absent at both paths passes,
        /// and the GUID only at the source fails.
        /// </summary>
        private static bool ValidateCriticalHklmValues(RegistryKey oldKey, RegistryKey newKey)
        {
            if (newKey.GetValue("TalleRexDeviceGuid") != null)
            {
                Log.Info("RegistryMigration: critical value TalleRexDeviceGuid verified at new path.");
                return true;
            }

            if (oldKey.GetValue("TalleRexDeviceGuid") == null)
            {
                Log.Info("RegistryMigration: TalleRexDeviceGuid absent from both old and new paths (fresh install or pre-registration). OK to proceed.");
                return true;
            }

            Log.Error("RegistryMigration: CRITICAL — TalleRexDeviceGuid exists at old path but NOT at new path after copy phase. Migration integrity check FAILED.");
            return false;
        }

        /// <summary>
        /// Only hives currently loaded under HKEY_USERS are visited. Because the legacy flag is set
        /// regardless, a user whose hive is not loaded during the run that sets it is not visited
        /// again.
        /// </summary>
        private static void MigrateHkcuValues()
        {
            try
            {
                string[] subKeyNames = Registry.Users.GetSubKeyNames();
                foreach (var sid in subKeyNames)
                {
                    // Keeps account SIDs with the well-known S-1-5-21- prefix and skips their
                    // paired _Classes hives.
                    if (!sid.StartsWith("S-1-5-21-") || sid.EndsWith("_Classes"))
                        continue;

                    MigrateHkcuForUser(sid);
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "RegistryMigration.MigrateHkcuValues");
            }
        }

        /// <summary>
        /// Works on relative paths inside one user's hive. Unlike the HKLM copy, the destination is
        /// created on demand and there is no GUID check, so the delete phase always follows the
        /// copy.
        /// </summary>
        private static void MigrateHkcuForUser(string sid)
        {
            string oldPath = sid + @"\SYSTEM\CurrentControlSet\Services\WebClient\Parameters";
            string newPath = sid + @"\SOFTWARE\TalleRex\DeviceSettings";

            try
            {
                using (var oldKey = Registry.Users.OpenSubKey(oldPath, true))
                {
                    // Users without the legacy key are skipped, so no new key is created for them.
                    if (oldKey == null) return;

                    using (var newKey = Registry.Users.CreateSubKey(newPath))
                    {
                        var migratedValues = new List<string>();

                        foreach (var valueName in HkcuValueNames)
                        {
                            try
                            {
                                object value = oldKey.GetValue(valueName, null, RegistryValueOptions.DoNotExpandEnvironmentNames);
                                if (value == null) continue;

                                if (newKey.GetValue(valueName) == null)
                                {
                                    var kind = oldKey.GetValueKind(valueName);
                                    newKey.SetValue(valueName, value, kind);
                                    Log.Info("RegistryMigration: copied HKCU value '" + valueName + "' for SID " + sid + ".");
                                }

                                migratedValues.Add(valueName);
                            }
                            catch (Exception ex)
                            {
                                Log.Warn(ex, "RegistryMigration: failed to copy HKCU value '" + valueName + "' for SID " + sid + ".");
                            }
                        }

                        // Deletes every recorded name, including ones whose destination already
                        // held a value that was kept.
                        foreach (var valueName in migratedValues)
                        {
                            try
                            {
                                oldKey.DeleteValue(valueName, false);
                            }
                            catch (Exception ex)
                            {
                                Log.Warn(ex, "RegistryMigration: failed to delete old HKCU value '" + valueName + "' for SID " + sid + ".");
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Warn(ex, "RegistryMigration: failed to process HKCU hive for SID " + sid + ".");
            }
        }
    }
}

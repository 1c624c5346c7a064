using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace TalleRex.EnterpriseServer.Base.WindowsAgent
{
    public class DeviceOrganizationInfo
    {
        public int ItemID { get; set; }
        public string OrganizationID { get; set; }
    }

    public class DeviceSettings
    {
        /// <summary>
        /// Default limits used when the device's Veeam policy values are null.
        /// </summary>
        public const int DefaultMaxLastSeenDaysCount = 10;
        public const int DefaultMinRestorePointsCount = 1;
        public const int DefaultMinCopiesCount = 1;

        public bool AdEnabled { get; set; }
        public bool AdLdapsEnabled { get; set; }
        public string AdLogin { get; set; }
        public string AdPass { get; set; }
        public bool AdSyncPass { get; set; }
        public bool? AdLastLoginResult { get; set; }
        public string AdLastLoginMessage { get; set; }
        public bool VeeamEnabled { get; set; }
        public string VeeamServer { get; set; }
        public string VeeamDb { get; set; }
        public bool VeeamTrusted { get; set; }
        public string VeeamLogin { get; set; }
        public string VeeamPass { get; set; }
        public bool? VeeamLastConnectResult { get; set; }
        public string VeeamLastConnectMessage { get; set; }
        public int? VeeamMaxLastSeenDaysCount { get; set; }
        public int? VeeamMinRestorePointsCount { get; set; }
        public int? VeeamMinCopiesCount { get; set; }
        public O365Version? InstallO365 { get; set; }
        public char[] ExcludedLowSpaceDrives { get; set; }

        /// <summary>
        /// Returns null unless the feature is enabled and both server and database are set. When
        /// VeeamTrusted is true, integrated security is requested even though the login and
        /// password are also written to the string.
        /// </summary>
        public string GetVeeamConnectionString()
        {
            return VeeamEnabled && !string.IsNullOrEmpty(VeeamServer) && !string.IsNullOrEmpty(VeeamDb)
                ? new global::System.Data.SqlClient.SqlConnectionStringBuilder
                {
                    DataSource = VeeamServer,
                    InitialCatalog = VeeamDb,
                    UserID = VeeamLogin,
                    Password = VeeamPass,
                    IntegratedSecurity = VeeamTrusted
                }.ToString()
                : null;
        }

        public bool AzureIotDisabled { get; set; }

        // Not in TalleRex.CoreEnterpriseServer's copy; named by the agent (TalleRex.Desktop.Agent.Common.Service SystemSettingsService reads them from the
        // device settings answer) and by TalleRex.EnterpriseServer.Code's WindowsAgentController, which fills and clears them.
        public AzureAdMigrationStatus AzureAdMigrationStatus { get; set; }
        public bool VeeamO365Enabled { get; set; }
        public string VeeamO365ApiUrl { get; set; }
        public string VeeamO365ApiLogin { get; set; }
        public string VeeamO365ApiPass { get; set; }

        /// <summary>The last connection test of the device's Veeam for Microsoft 365 server (as for VeeamLastConnectResult).</summary>
        public bool? VeeamO365LastConnectResult { get; set; }
        public string VeeamO365LastConnectMessage { get; set; }

        // Device settings the AI edits and the automatic diagnosis read (DeviceSettingsAiEdits, DeviceAutoDeepDiveService).
        public string AdDomainSuffixForNewUsers { get; set; }
        public int? VeeamMinRpoDaysAllowed { get; set; }
        public bool? AutoDeepDiveEnabled { get; set; }
        public ProcessRingMode? DiagnosticsProcessRing { get; set; }
        public Base.DeviceOwnerTypeEnum IntuneDeviceOwnership { get; set; }
        public bool AutoDiagnosisExcluded { get; set; }
        public string AutoDiagnosisExclusionReason { get; set; }
        public string AutoDiagnosisExclusionUpdatedBy { get; set; }
        public DateTime? AutoDiagnosisExclusionUpdatedOnUtc { get; set; }

        // Named by TalleRex.EnterpriseServer.Code's WindowsAgentController.DeviceSettings (the Veeam command's database type; who last changed the exclusion).
        public VeeamDatabaseType VeeamDatabaseType { get; set; }
        public int? AutoDiagnosisExclusionUpdatedByUserId { get; set; }

        /// <summary>
        /// The secrets this save keeps (SecretFields: sent as the mask, or blank with their UseExisting flag) whose
        /// connection target differs from the stored settings' (targets compared trimmed, without a trailing slash,
        /// ignoring case).
        /// </summary>
        public string[] KeptSecretsWithChangedTarget(DeviceSettings stored)
        {
            if (stored == null) return new string[0];
            var secrets = new (string Name, string Stored, string[] Targets, string[] StoredTargets)[]
            {
                (nameof(AdPass), stored.AdPass, new[] { AdLogin }, new[] { stored.AdLogin }),
                (nameof(VeeamPass), stored.VeeamPass, new[] { VeeamServer, VeeamDb, VeeamLogin }, new[] { stored.VeeamServer, stored.VeeamDb, stored.VeeamLogin }),
                (nameof(VeeamO365ApiPass), stored.VeeamO365ApiPass, new[] { VeeamO365ApiUrl, VeeamO365ApiLogin }, new[] { stored.VeeamO365ApiUrl, stored.VeeamO365ApiLogin }),
            };
            return secrets
                .Where(s => !string.IsNullOrEmpty(s.Stored) && Common.SecretFields.Keeps(this, s.Name)
                    && s.Targets.Where((t, i) => !string.Equals((t ?? "").Trim().TrimEnd('/'), (s.StoredTargets[i] ?? "").Trim().TrimEnd('/'), StringComparison.OrdinalIgnoreCase)).Any())
                .Select(s => s.Name)
                .ToArray();
        }
    }
}

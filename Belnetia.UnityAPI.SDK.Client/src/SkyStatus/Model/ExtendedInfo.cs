/*
 * Extended endpoint state covering uninstall, language, license expiry, remediation, infection
 * history, shutdown and agent startup, and a coded system state with its update time.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Belnetia.UnityAPI.SDK.Client.SkyStatus.Model
{
    public class ExtendedInfo
    {
        /// <summary>
        /// These are the codes used for SystemState. An unset SystemState is 0, which is
        /// SYSTEMSTATES_UNKNOWN.
        /// </summary>
        public const int SYSTEMSTATES_UNKNOWN = 0;
        public const int SYSTEMSTATES_BOOTEDUP = 1;
        public const int SYSTEMSTATES_SHUTDOWN = 2;
        public const int SYSTEMSTATES_SUSPENDED = 3;

        public bool Uninstalled { get; set; }
        public string Language { get; set; }
        public bool IsExpired { get; set; }
        public int DaysRemaining { get; set; }
        /// <summary>
        /// Unlike the other timestamps this one is not nullable, so an unset value is
        /// DateTime.MinValue rather than null.
        /// </summary>
        public DateTime ExpirationDate { get; set; }
        public bool RemediationEnabled { get; set; }

        public bool ThreatBlocked { get; set; }
        public bool WasJustInfected { get; set; }
        public bool HasBeenInfected { get; set; }
        public string LatestThreat { get; set; }
        public bool CurrentlyCleaning { get; set; }
        public bool CleanShutdown { get; set; }
        public bool ManualAgentShutdown { get; set; }
        public DateTime? AgentStartupTime { get; set; }

        public int SystemState { get; set; }
        public DateTime? SystemStateUpdated { get; set; }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using TalleRex.Providers.Base.MicrosoftOnlineServices.MicrosoftThreatProtectionApi;

namespace TalleRex.EnterpriseServer.Base.Common
{
    /// <summary>
    /// Turns a Microsoft Defender incident into display text for the EMS incidents report and the
    /// ConnectWise incident tickets. The incident-wide values are gathered from its alerts; a value
    /// that is missing gives an empty string.
    /// </summary>
    public static class MicrosoftDefenderIncidentHelper
    {
        public static string FormatMicrosoftDefenderIncidentSeverityEnum(EnumParsedValueModel<MicrosoftDefenderIncidentSeverityEnum> data)
        {
            return data == null ? string.Empty : data.EnumValue?.ToString() ?? data.Value ?? string.Empty;
        }

        public static string FormatMicrosoftDefenderIncidentStatusEnum(EnumParsedValueModel<MicrosoftDefenderIncidentStatusEnum> data)
        {
            return data == null ? string.Empty : data.EnumValue?.ToString() ?? data.Value ?? string.Empty;
        }

        public static string FormatMicrosoftDefenderIncidentInvestigationState(MicrosoftDefenderIncident incident)
        {
            return JoinDistinct(Alerts(incident).Select(a => a.InvestigationState == null ? null : a.InvestigationState.EnumValue?.ToString() ?? a.InvestigationState.Value));
        }

        public static string FormatMicrosoftDefenderIncidentCategories(MicrosoftDefenderIncident incident)
        {
            return JoinDistinct(Alerts(incident).Select(a => a.Category));
        }

        /// <summary>The devices (DNS name) and users (UPN, else account name) the alerts name.</summary>
        public static string FormatMicrosoftDefenderIncidentImpactedAssests(MicrosoftDefenderIncident incident)
        {
            var devices = Alerts(incident).SelectMany(a => a.Devices ?? new List<MicrosoftDefenderIncidentAlertDevice>()).Select(d => d.DeviceDnsName);
            var users = Alerts(incident).SelectMany(a => a.Entities ?? new List<MicrosoftDefenderIncidentAlertEntity>())
                .Select(e => e.UserPrincipalName ?? e.AccountName);
            return JoinDistinct(devices.Concat(users));
        }

        /// <summary>"active/all": the alerts whose status is not Resolved, of all the incident's alerts.</summary>
        public static string FormatMicrosoftDefenderIncidentActiveAlerts(MicrosoftDefenderIncident incident)
        {
            var alerts = Alerts(incident).ToList();
            var active = alerts.Count(a => !string.Equals(a.Status?.EnumValue?.ToString() ?? a.Status?.Value, "Resolved", StringComparison.OrdinalIgnoreCase));
            return $"{active}/{alerts.Count}";
        }

        public static string FormatMicrosoftDefenderServiceSources(MicrosoftDefenderIncident incident)
        {
            return JoinDistinct(Alerts(incident).Select(a => a.ServiceSource));
        }

        public static string FormatMicrosoftDefenderDetectionSources(MicrosoftDefenderIncident incident)
        {
            return JoinDistinct(Alerts(incident).Select(a => a.DetectionSource));
        }

        public static string FormatMicrosoftDefenderFirstActivity(MicrosoftDefenderIncident incident)
        {
            var first = Alerts(incident).Where(a => a.FirstActivity.HasValue).Select(a => a.FirstActivity.Value).DefaultIfEmpty().Min();
            return first == default ? string.Empty : first.ToString("G");
        }

        public static string FormatMicrosoftDefenderLastActivity(MicrosoftDefenderIncident incident)
        {
            var last = Alerts(incident).Where(a => a.LastActivity.HasValue).Select(a => a.LastActivity.Value).DefaultIfEmpty().Max();
            return last == default ? string.Empty : last.ToString("G");
        }

        private static IEnumerable<MicrosoftDefenderIncidentAlert> Alerts(MicrosoftDefenderIncident incident)
        {
            return incident?.Alerts ?? Enumerable.Empty<MicrosoftDefenderIncidentAlert>();
        }

        private static string JoinDistinct(IEnumerable<string> values)
        {
            return string.Join(", ", values.Where(v => !string.IsNullOrWhiteSpace(v)).Distinct(StringComparer.OrdinalIgnoreCase));
        }
    }
}

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base.Azure.AzureSecurity;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
    // The Identity Protection reads of IMicrosoftOnlineServiceUtils.IdentityProtection.cs, over the provider
    // contract's GetRiskDetections/GetRiskySignIns/GetRiskySignIn/GetRiskyDetection/GetRiskyUser. An organization
    // without a service or tenant gets an empty answer; a provider error is written as a warning.
    public partial class MicrosoftOnlineServiceUtils
    {
        /// <summary>
        /// With a policy, its details, event types, levels and states filter the detections and its day count
        /// bounds them, unless startWithinLastXDays is given; usePolicy takes the organization's own policy
        /// (securitySettings.RiskDetectionPolicy, the override) instead of the global one.
        /// </summary>
        public List<RiskDetection> GetAzureADRiskDetections(int itemId, int? startWithinLastXDays, string userObjectId = null,
            RiskDetectionPolicy riskDetectionPolicy = null, OrganizationAzureSecuritySettings securitySettings = null, bool usePolicy = false)
        {
            var mos = GetMicrosoftOnlineService(out var settings, itemId);
            if (mos == null || settings?.TenantId == null)
            {
                return new List<RiskDetection>();
            }

            string[] details = null, eventTypes = null, levels = null, states = null;
            var days = startWithinLastXDays;
            if (usePolicy && securitySettings?.RiskDetectionPolicy != null)
            {
                var policy = securitySettings.RiskDetectionPolicy;
                details = ToGraphValues(policy.RiskDetectionDetails);
                eventTypes = ToGraphValues(policy.RiskDetectionEventTypes);
                levels = ToGraphValues(policy.RiskDetectionLevels);
                states = ToGraphValues(policy.RiskDetectionStates);
                days ??= policy.RiskDetectionDays;
            }
            else if (riskDetectionPolicy != null)
            {
                details = ToGraphValues(riskDetectionPolicy.RiskDetectionDetails);
                eventTypes = ToGraphValues(riskDetectionPolicy.RiskDetectionEventTypes);
                levels = ToGraphValues(riskDetectionPolicy.RiskDetectionLevels);
                states = ToGraphValues(riskDetectionPolicy.RiskDetectionStates);
                days ??= riskDetectionPolicy.RiskDetectionDays;
            }

            var userIds = string.IsNullOrEmpty(userObjectId) ? null : new[] { userObjectId };
            var response = mos.GetRiskDetections(settings, days, userIds, details, eventTypes, levels, states);
            if (response == null || response.HasErrors)
            {
                WriteRiskApiWarning(itemId, response);
                return new List<RiskDetection>();
            }

            return response.RiskDetections ?? new List<RiskDetection>();
        }

        public List<RiskySignIn> GetAzureADRiskySignIns(int itemId, int? startWithinLastXDays, RiskySignInRiskState[] riskStates)
        {
            var mos = GetMicrosoftOnlineService(out var settings, itemId);
            if (mos == null || settings?.TenantId == null)
            {
                return new List<RiskySignIn>();
            }

            var response = mos.GetRiskySignIns(settings, startWithinLastXDays, riskStates, null);
            if (response == null || response.HasErrors)
            {
                WriteRiskApiWarning(itemId, response);
                return new List<RiskySignIn>();
            }

            return response.RiskySignIns ?? new List<RiskySignIn>();
        }

        public async Task<RiskySignIn> GetAzureADRiskySignInById(int itemId, string id)
        {
            var mos = GetMicrosoftOnlineService(out var settings, itemId);
            return mos == null || settings?.TenantId == null ? null : await mos.GetRiskySignIn(id, TenantIdOf(settings));
        }

        public async Task<RiskyUserModel> GetRiskyUser(int itemId, string id)
        {
            var mos = GetMicrosoftOnlineService(out var settings, itemId);
            return mos == null || settings?.TenantId == null ? null : await Task.Run(() => mos.GetRiskyUser(id, TenantIdOf(settings)));
        }

        public async Task<RiskDetection> GetRiskyDetection(int itemId, string id)
        {
            var mos = GetMicrosoftOnlineService(out var settings, itemId);
            return mos == null || settings?.TenantId == null ? null : await mos.GetRiskyDetection(id, TenantIdOf(settings));
        }

        private static string TenantIdOf(TalleRex.Providers.Base.HostedSolution.OrganizationO365Settings settings) =>
            settings.TenantId.Value.ToString("D", CultureInfo.InvariantCulture);

        // Graph's filter values are the enum names in camel case (e.g. AtRisk -> atRisk); an empty list filters nothing.
        private static string[] ToGraphValues<T>(T[] values) where T : struct, Enum =>
            values == null || values.Length == 0
                ? null
                : values.Select(v => v.ToString()).Select(n => char.ToLowerInvariant(n[0]) + n.Substring(1)).ToArray();

        private void WriteRiskApiWarning(int itemId, GeneralApiErrorModel response) =>
            _taskManager.WriteWarning(response == null
                ? $"No Identity Protection answer for organization {itemId}."
                : $"Error on execute api call: '{response.ApiUrl}' for Organization Id:'{itemId}'. Status Code: '{(int)response.ErrorStatusCode}'. Error Content: '{response.ErrorResponseContent}'.");
    }
}

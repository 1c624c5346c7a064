/*
 * Provides two reporting helpers over injected controllers. GetResolvedIncidents fetches resolved
 * Defender incidents for an organization item, records the full unfiltered result as a task
 * parameter, and returns only incidents with alert activity in the previous calendar month. That
 * month window is anchored on MonthStartDate. GetSeveritiesCount builds severity thresholds from
 * the security compliance policy settings and passes them to the compliance report logic.
 */
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Code.EmsComplianceReport;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.Providers.Base.MicrosoftOnlineServices.MicrosoftThreatProtectionApi;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.Helpers;

public static class IncidentsHelper
{
    /// <summary>
    /// Returns the first day of the current UTC month. For example, on the 17th it subtracts 16
    /// days to reach the 1st, then keeps only the date part.
    /// </summary>
    public static DateTimeOffset MonthStartDate()
    {
        var month = DateTimeOffset.UtcNow;
        month = month.AddDays(-(DateTimeOffset.UtcNow.Day - 1));
        return month.Date;
    }

    public static IEnumerable<MicrosoftDefenderIncident> GetResolvedIncidents(
        IMicrosoftOnlineServicesController mosController, ITaskManager taskManager, int orgItemId)
    {
        try
        {
            // A null result means nothing was fetched, so an empty sequence is returned and no
            // parameter is written.
            var resolvedIncidents = mosController.GetMicrosoftDefenderResolvedIncidents(orgItemId);
            if (resolvedIncidents == null)
            {
                return [];
            }

            // The window runs from one month before the month start through the day before it, so
            // a run on 17 March keeps alerts last active from 1 February through the last day of
            // February. Incidents with null Alerts are dropped. The Where is lazy, so the filter
            // runs when the caller enumerates the result, outside this try block.
            var monthStartDate = MonthStartDate();
            var incidents = resolvedIncidents.Incidents.Where(x => x.Alerts != null && x.Alerts.Any(a =>
                a.LastActivity.HasValue &&
                a.LastActivity.Value.Date >= monthStartDate.AddMonths(-1).Date &&
                a.LastActivity.Value.Date <= monthStartDate.AddDays(-1).Date));
            // The parameter receives the whole fetched object, not the filtered subset.
            var resolvedStr = JsonConvert.SerializeObject(resolvedIncidents);
            taskManager.WriteParameter("ResolvedIncidents", resolvedStr);

            return incidents;
        }
        catch (Exception ex)
        {
            // Failures are logged to the task and the method falls through to return an empty
            // sequence.
            taskManager.WriteError(ex);
        }

        return [];
    }
    public static EMSSecurityRecommendationsReportData GetSeveritiesCount(
        IUserController userController,
        IEmsComplianceReportLogic emsComplianceReportLogic,
        int packageId, int orgItemId)
    {
        // Default-constructed thresholds are used when no policy settings exist. Otherwise all
        // three thresholds are overwritten from the policy.
        var thresholds = new EMSSecurityRecommendationsSeverityThresholds();
        var securityCompliancePolicySettings = userController.GetSecurityCompliancePolicySettingsInternal();
        if (securityCompliancePolicySettings != null)
        {
            thresholds.High = securityCompliancePolicySettings.RecommendationsSeverityHighThreshold;
            thresholds.Medium = securityCompliancePolicySettings.RecommendationsSeverityMediumThreshold;
            thresholds.Low = securityCompliancePolicySettings.RecommendationsSeverityLowThreshold;
        }
        return emsComplianceReportLogic.GetSecurityRecommendationsReportData(packageId, orgItemId, thresholds);
    }
}

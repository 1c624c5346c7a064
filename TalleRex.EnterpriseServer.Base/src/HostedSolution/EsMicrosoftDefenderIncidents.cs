/*
 * Wraps one page of Defender incidents as a list with a long total Count; either built empty or
 * copied from the provider's result.
 */
using System.Collections.Generic;
using TalleRex.Providers.Base.MicrosoftOnlineServices.MicrosoftThreatProtectionApi;

namespace TalleRex.EnterpriseServer.Base.HostedSolution
{
    public class EsMicrosoftDefenderIncidents
    {
        public List<MicrosoftDefenderIncident> Incidents { get; set; }
        public long Count { get; set; }

        public EsMicrosoftDefenderIncidents()
        {
        }

        // The provider's page as returned: its Count and Incidents (MicrosoftOnlineServicesController.SecurityAndDefenderIncidents).
        public EsMicrosoftDefenderIncidents(MicrosoftDefenderIncidents incidents)
        {
            // A null argument gives Count 0 and a null Incidents, not an empty list.
            Count = incidents?.Count ?? 0;
            Incidents = incidents?.Incidents;
        }
    }
}

using System;
using System.Net;
using TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces;
using TalleRex.Providers.Base.MicrosoftOnlineServices.MicrosoftThreatProtectionApi;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Services
{
    // The member ConnectWiseSyncTaskLogic.IncidentAutoClose's incident auto-close calls.
    public partial class ConnectWiseSyncTaskLogic : IConnectWiseSyncTaskLogic
    {
        /// <summary>
        /// The incident as Microsoft Defender holds it; null where no Microsoft Online service answers or Defender does not
        /// know the id (404). Any other failed answer is thrown, so that the incident is not taken as gone.
        /// </summary>
        private MicrosoftDefenderIncident GetMicrosoftDefenderIncidentOrNull(int itemId, long incidentId)
        {
            var incident = _microsoftOnlineServicesController.Value.GetMicrosoftDefenderIncident(itemId, incidentId);
            if (incident == null || !incident.HasErrors)
                return incident;
            if (incident.ErrorStatusCode == HttpStatusCode.NotFound)
                return null;
            throw new Exception($"Error on execute api call: '{incident.ApiUrl}' for Organization Id:'{itemId}'. " +
                                $"Status Code: '{(int)incident.ErrorStatusCode}'. Error Content: '{incident.ErrorResponseContent}'.");
        }
    }
}

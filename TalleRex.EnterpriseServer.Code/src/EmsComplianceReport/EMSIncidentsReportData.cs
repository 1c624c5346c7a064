/*
 * Holds the unresolved-incident part of a report. A wrapper carries an incident list and a count.
 * Each incident copies the fields of a Defender incident and adds ticket number, status and
 * resource fields.
 */
using System.Collections.Generic;
using TalleRex.Providers.Base.MicrosoftOnlineServices.MicrosoftThreatProtectionApi;

namespace TalleRex.EnterpriseServer.Code.EmsComplianceReport
{
    public class EMSIncidentsReportData
    {
        public EMSIncidentsReportData()
        {
            // The data starts as null, not as an empty wrapper, so readers must check for null
            // before reading Incidents or Count.
            UnresolvedIncidentsData = null;
        }

        public EMSIncidents UnresolvedIncidentsData { get; set; }
    }

    public class EMSIncidents
    {
        public List<EMSIncident> Incidents { get; set; }
        /// <summary>
        /// Count is a separate settable long, not derived from Incidents, so nothing here keeps it
        /// equal to the list length.
        /// </summary>
        public long Count { get; set; }
    }

    public class EMSIncident : MicrosoftDefenderIncident
    {
        /// <summary>
        /// Copies nine named fields from the source incident, and other base members keep their
        /// defaults. Passing a null incident throws a NullReferenceException on the first read.
        /// </summary>
        public EMSIncident(MicrosoftDefenderIncident incident)
        {
            IncidentName = incident.IncidentName;
            IncidentId = incident.IncidentId;
            Tags = incident.Tags;
            Severity = incident.Severity;
            Status = incident.Status;
            AssignedTo = incident.AssignedTo;
            Classification = incident.Classification;
            Determination = incident.Determination;
            Alerts = incident.Alerts;
        }
        /// <summary>
        /// Nullable, so an incident with no ticket has no number rather than zero.
        /// </summary>
        public int? ConnectWiseTicketNumber { get; set; }
        public string ConnectWiseTicketStatus { get; set; }
        public List<string> ConnectWiseTicketResources { get; set; }
    }
}

/*
 * A plain property bag for one request, with no logic; Requester and Technician share the same
 * user type.
 */
using System;

namespace TalleRex.EnterpriseServer.Base.ManageEngine
{
    public class ManageEngineSdpRequest
    {
        /// <summary>
        /// Id and DisplayId are separate long values, and neither is derived from the other here.
        /// </summary>
        public long Id { get;set;}
        public string Subject { get;set;}
        public string Description { get;set;}
        public string ImpactDetails { get;set;}
        /// <summary>
        /// This defaults to null when not assigned, as do the other reference-typed properties.
        /// </summary>
        public string[] EmailIdsToNotify { get;set;}
        public string UpdateReason { get;set;}
        /// <summary>
        /// DateTimeOffset keeps the zone offset, unlike the plain nullable DateTime used for
        /// CreatedTime and LastUpdatedTime.
        /// </summary>
        public DateTimeOffset? DueByTime { get;set;}
        public string Status { get;set;}
        public ManageEngineSdpRequestUser Requester { get;set;}
        public string Site { get;set;}
        public string ServiceCategory { get;set;}
        public string Category { get;set;}
        public string SubCategory { get;set;}
        public string Group { get;set;}
        public ManageEngineSdpRequestUser Technician { get;set;}
        public string Priority { get;set;}
        public string Item { get;set;}
        public string Urgency { get;set;}
        public bool HasNotes { get;set;}
        public string Resolution { get;set;}
        public DateTime? CreatedTime { get;set;}
        public DateTime? LastUpdatedTime { get;set;}
        public long DisplayId { get;set;}
    }
}

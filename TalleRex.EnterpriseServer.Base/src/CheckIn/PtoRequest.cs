using System;

namespace TalleRex.EnterpriseServer.Base.CheckIn
{
    /// <summary>
    /// A paid-time-off request as the check-in service hands it out and takes it in (EsMapper's
    /// ToPtoRequest/ToPtoRequestsEntity pair it with PtoRequestsEntity, the PtoRequests table).
    /// </summary>
    public class PtoRequest
    {
        public int Id { get; set; }
        public int UserId { get; set; }
        public string UserFirstName { get; set; }
        public string UserLastName { get; set; }
        public string UserEmail { get; set; }
        public DateTime DateFrom { get; set; }
        public DateTime DateTo { get; set; }
        public string Reason { get; set; }
        public PtoRequestStatus Status { get; set; }
        public DateTime CreatedDate { get; set; }
        public int? ApprovedBy { get; set; }
        public string ApprovedByFullName { get; set; }
        public string ApprovedByUsername { get; set; }
        public DateTime? ApprovedDate { get; set; }
        public DateTime UpdatedDate { get; set; }
        public int? ConnectWiseScheduleEntryId { get; set; }
        public string ConnectWiseTimeEntryIds { get; set; }
        public string ConnectWisePersonalTimeEntryIds { get; set; }
    }
}

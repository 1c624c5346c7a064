/*
 * Carries one request entity together with the first and last names of the requesting user and the
 * approving user.
 */
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;

namespace TalleRex.EnterpriseServer.Code.CheckIn
{
    public class PtoRequestView
    {
        public PtoRequestsEntity Request { get; set; }

        public string FirstNameForRequestUser { get; set; }
        public string LastNameForRequestUser { get; set; }

        /// <summary>
        /// These name strings are plain settable properties and are not checked against the
        /// request.
        /// </summary>
        public string FirstNameForApprovalUser { get; set; }
        public string LastNameForApprovalUser { get; set; }
    }
}

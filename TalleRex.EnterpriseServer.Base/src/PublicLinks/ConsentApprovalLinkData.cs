/*
 * Public-link data naming a consent request and the approver's user id.
 */
namespace TalleRex.EnterpriseServer.Base.PublicLinks
{
    public class ConsentApprovalLinkData
    {
        public int RequestId { get; set; }
        public int ApproverUserId { get; set; }
    }
}

/*
 * Decision on an access request: NotSet 0 until approved (1) or declined (2).
 */
namespace TalleRex.EnterpriseServer.Base.Documentation.Confirmation
{
    public enum ConfirmAccessRequestItem
    {
        NotSet = 0,
        Approve = 1,
        Decline = 2
    }
}

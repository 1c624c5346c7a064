/*
 * Approve or decline choices for an access request, defaulting to NotSet (0).
 */
namespace TalleRex.CoreEnterpriseServer.Base.Documentation.Confirmation
{
    public enum ConfirmAccessRequestItem
    {
        NotSet = 0,
        Approve = 1,
        Decline = 2
    }
}

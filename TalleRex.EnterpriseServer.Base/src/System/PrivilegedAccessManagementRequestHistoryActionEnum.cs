/*
 * PAM request history action; RemovePermissionsByUser (1) is the only one.
 */
namespace TalleRex.EnterpriseServer.Base.System
{
    public enum PrivilegedAccessManagementRequestHistoryActionEnum
    {
        RemovePermissionsByUser = 1,
    }
}

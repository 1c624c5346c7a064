/*
 * Current PAM access state: Request 1, Active 2, Revoked 3, Expired 4.
 */
namespace TalleRex.EnterpriseServer.Base.System
{
    public  enum PamCurrentAccessStatus
    {
        Request = 1,
        Active  = 2,
        Revoked = 3,
        Expired = 4
    }
}

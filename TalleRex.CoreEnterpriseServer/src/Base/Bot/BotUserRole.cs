/*
 * Numbers bot user roles from Anonymous at 0 up to AuthenticatedEmployeeAdmin at 5.
 */
namespace TalleRex.CoreEnterpriseServer.Base.Bot
{
    public enum BotUserRole
    {
        Anonymous = 0,
        AuthenticatedGuest = 1,
        AuthenticatedCustomerUser = 2,
        AuthenticatedEmployeeUser = 3,
        AuthenticatedCustomerAdmin = 4,
        AuthenticatedEmployeeAdmin = 5
    }
}

/*
 * An item carrying a settable access user id.
 */
namespace TalleRex.EnterpriseServer.Base.Documentation.Access
{
    public interface IAccessUserId
    {
        int AccessUserId { get; set; }
    }
}

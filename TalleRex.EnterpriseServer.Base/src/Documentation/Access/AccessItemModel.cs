/*
 * A minimal IAccessUserId that carries only a user id and user name.
 */
namespace TalleRex.EnterpriseServer.Base.Documentation.Access;

public class AccessItemModel : IAccessUserId
{
    public int AccessUserId { get; set; }
    public string AccessUserName { get; set; }
}

/*
 * A page of passwords plus a separate Count value.
 */
namespace TalleRex.EnterpriseServer.Base.Documentation.Passwords;

public class PasswordsPaged
{
    public Password[] Items { get; set; }
    public int Count { get; set; }
}

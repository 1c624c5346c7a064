/*
 * A page of password log entries plus a separate Count.
 */
namespace TalleRex.EnterpriseServer.Base.Documentation.Passwords;

public class PasswordsLogPaged
{
    public PasswordsLog[] Items { get; set; }
    public int Count { get; set; }
}

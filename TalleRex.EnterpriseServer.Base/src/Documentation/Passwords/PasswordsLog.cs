/*
 * One log entry for a password: the acting user, the time, a comment and that user's name.
 */
using System;

namespace TalleRex.EnterpriseServer.Base.Documentation.Passwords;

public class PasswordsLog
{
    public long Id { get; set; }
    public int UserId { get; set; }
    public int PasswordId { get; set; }
    public DateTime CreatedDate { get; set; }
    public string Comment { get; set; }

    public string UserName { get; set; }
}

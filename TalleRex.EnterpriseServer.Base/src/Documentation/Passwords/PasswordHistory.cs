/*
 * One version of a password secret; every field except Version is nullable, so missing attributes
 * stay null.
 */
using System;

namespace TalleRex.EnterpriseServer.Base.Documentation.Passwords;

public class PasswordHistory
{
    public string Version { get; set; }
    public bool? Enabled { get; set; }
    public DateTime? Expires { get; set; }
    public DateTime? Created { get; set; }
    public DateTime? NotBefore { get; set; }
    public string RecoveryLevel { get; set; }
    public DateTime? Updated { get; set; }
}

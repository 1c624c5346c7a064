/*
 * One version of a password: every field except Version is nullable, so any of the dates, the
 * enabled state or the recovery level may be absent.
 */
using System;

namespace TalleRex.CoreEnterpriseServer.Base.Documentation.Passwords
{
    public class PasswordHistory
    {
        public string Version { get; set; }
        public DateTime? Updated { get; set; }
        public bool? Enabled { get; set; }
        public DateTime? Expires { get; set; }
        public DateTime? Created { get; set; }
        public DateTime? NotBefore { get; set; }
        public string RecoveryLevel { get; set; }
    }
}

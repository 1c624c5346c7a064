/*
 * Log entries recorded against a password, each naming the user, time and comment, plus a page
 * wrapper with an entry array and a count.
 */
using System;

namespace TalleRex.CoreEnterpriseServer.Base.Documentation.Passwords
{
    public class PasswordsLog
    {
        public long Id { get; set; }
        public int UserId { get; set; }
        public int PasswordId { get; set; }
        public DateTime CreatedDate { get; set; }
        public string Comment { get; set; }
        public string UserName { get; set; }
    }

    public class PasswordsLogPaged
    {
        public PasswordsLog[] Items { get; set; }
        public int Count { get; set; }
    }
}

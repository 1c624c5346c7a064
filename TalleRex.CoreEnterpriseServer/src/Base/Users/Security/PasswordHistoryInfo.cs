/*
 * One stored password entry for a user: the password value, its salt and the date it was recorded.
 */
using System;

namespace TalleRex.CoreEnterpriseServer.Base.Users.Security
{
    public class PasswordHistoryInfo
    {
        public int Id { get; set; }
        public int UserId { get; set; }
        public string Password { get; set; }
        public string Salt { get; set; }
        public DateTime PasswordDate { get; set; }
    }
}

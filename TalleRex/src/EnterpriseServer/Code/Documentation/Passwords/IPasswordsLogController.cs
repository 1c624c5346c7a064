/*
 * Declares the password log contract, shaped like the note log: entries hold a user, a password
 * id, a date and a comment, and are read back per password in filtered, sorted pages.
 */
using System;

using TalleRex.CoreEnterpriseServer;
using TalleRex.CoreEnterpriseServer.Base.Documentation.Passwords;

namespace TalleRex.EnterpriseServer.Code.Documentation.Passwords
{
    public interface IPasswordsLogController
    {
        void AddPasswordLog(int userId, int passwordId, DateTime createdDate, string comment);
        PasswordsLogPaged GetPasswordsLogPaged(int passwordId, string filterColumn, string filterValue,
            string sortColumn, int startRow, int maximumRows);
    }
}

/*
 * Appends comment entries to a password's log and reads them back a page at a time, using string
 * filter and sort parameters and a startRow/maximumRows window.
 */
using System;
using TalleRex.EnterpriseServer.Base.Documentation.Passwords;

namespace TalleRex.EnterpriseServer.Code.Documentation.Passwords;

public interface IPasswordsLogController
{
    /// <summary>
    /// The caller passes the entry's timestamp rather than leaving it to the log.
    /// </summary>
    void AddPasswordLog(int userId,
                        int passwordId,
                        DateTime createdDate,
                        string comment);

    PasswordsLogPaged GetPasswordsLogPaged(int passwordId,
                                           string filterColumn,
                                           string filterValue,
                                           string sortColumn,
                                           int startRow,
                                           int maximumRows);
}

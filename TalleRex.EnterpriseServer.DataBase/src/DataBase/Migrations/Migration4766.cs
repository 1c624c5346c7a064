/*
 * Redefines two procedures under QUOTED_IDENTIFIER ON. RecalcUserLockout locks a user, unlocks
 * them or resets their failure count, and UpdateUserFailedLoginAttempt records or clears a failed
 * login.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

/// <summary>
/// Fixes RecalcUserLockout and UpdateUserFailedLoginAttempt to include SET QUOTED_IDENTIFIER ON.
/// The filtered index IX_Users_AiKeyPrefix (from Migration4765) requires QUOTED_IDENTIFIER ON
/// for UPDATE statements against the Users table.
/// </summary>
[Migration(4766, "Fix QUOTED_IDENTIFIER on RecalcUserLockout and UpdateUserFailedLoginAttempt: " +
                 "filtered index IX_Users_AiKeyPrefix (Migration4765) requires QUOTED_IDENTIFIER ON for all UPDATE statements on Users")]
public class Migration4766 : Migration
{
    /// <summary>
    /// SQL Server stores the QUOTED_IDENTIFIER setting with a procedure when it is created or
    /// altered and uses that stored value at run time, so the SET must come before the ALTER.
    /// </summary>
    public override void Up()
    {
        Execute.Sql("SET QUOTED_IDENTIFIER ON");
        // Example: threshold 5, reset window 30, lockout 15. A user with 5 failures, the last one
        // 10 minutes ago, gets locked. Once locked, a call made more than 15 minutes after
        // LoginLockedUtc clears the status and counters, while a lockout of 0 never expires here.
        Execute.Sql(@"
ALTER PROCEDURE [dbo].[RecalcUserLockout]
(
    @UserID int,
    @LockOutMinutes int,
    @LockOutThreshold int,
    @AttemptResetMinutes int
)
AS

IF (@LockOutMinutes < 0 OR @LockOutThreshold < 0 OR @AttemptResetMinutes < 0)
    RETURN

DECLARE @FailedLogins int = 0
DECLARE @LoginStatusId int = 0
DECLARE @FailedLoginUtc DATETIME = 0
DECLARE @LoginLockedUtc DATETIME = 0

SELECT
    @FailedLogins = isnull(FailedLogins, 0),
    @LoginStatusId = isnull(LoginStatusID, 0),
    @FailedLoginUtc = isnull(FailedLoginUtc, GETUTCDATE()),
    @LoginLockedUtc = isnull(LoginLockedUtc, GETUTCDATE())
FROM Users WHERE UserID = @UserID

IF @LoginStatusId = 2
BEGIN
    IF @LockOutMinutes > 0 AND DATEADD(minute, @LockOutMinutes, @LoginLockedUtc) < GETUTCDATE()
        UPDATE Users SET LoginStatusID = 0, FailedLogins = 0, LoginLockedUtc = NULL, FailedLoginUtc = NULL WHERE UserID = @UserID

    RETURN;
END

IF @AttemptResetMinutes > 0 AND DATEADD(minute, @AttemptResetMinutes, @FailedLoginUtc) < GETUTCDATE()
BEGIN
    UPDATE Users SET FailedLogins = 0, FailedLoginUtc = NULL WHERE UserID = @UserID
    RETURN
END

IF (@FailedLogins >= @LockOutThreshold)
BEGIN
    UPDATE Users SET LoginStatusID = 2, LoginLockedUtc = GETUTCDATE() WHERE UserID = @UserID
    RETURN
END
");
        // Repeated so this ALTER does not depend on the setting carried over from the previous
        // statement.
        Execute.Sql("SET QUOTED_IDENTIFIER ON");
        // When @Reset is not 1, a NULL count becomes 1 and FailedLoginUtc is stamped with the
        // current time, which starts the reset window that RecalcUserLockout checks.
        Execute.Sql(@"
ALTER PROCEDURE [dbo].[UpdateUserFailedLoginAttempt]
(
    @UserID int,
    @LockOut int,
    @Reset int
)
AS

IF (@Reset = 1)
    UPDATE Users SET FailedLogins = 0, FailedLoginUtc = NULL WHERE UserID = @UserID
ELSE
    UPDATE Users SET FailedLogins = isnull(FailedLogins, 0) + 1, FailedLoginUtc = GETUTCDATE() WHERE UserID = @UserID
");
    }

    public override void Down()
    {
    }
}

/*
 * Redefines SetUserOneTimePassword, which sets a user's OneTimePasswordState and Changed time,
 * with QUOTED_IDENTIFIER ON.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4796, "#14736. Fix SetUserOneTimePassword failing with QUOTED_IDENTIFIER error on password reset")]
    public class Migration4796 : Migration
    {
        public override void Up()
        {
            // SQL Server stores the session's QUOTED_IDENTIFIER setting with the procedure, and
            // EXEC keeps ALTER PROCEDURE alone in its batch.
            Execute.Sql(@"
SET QUOTED_IDENTIFIER ON;

EXEC('
ALTER PROCEDURE [dbo].[SetUserOneTimePassword]
(
    @UserID int,
    @OneTimePasswordState NVARCHAR(200)
)
AS
UPDATE Users
SET OneTimePasswordState = @OneTimePasswordState, Changed = GetDate()
WHERE UserID = @UserID
RETURN
');
");
        }

        public override void Down() { }
    }
}

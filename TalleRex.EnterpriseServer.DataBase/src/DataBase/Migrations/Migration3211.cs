/*
 * Recreates CheckFirstInstall. It sets Result to 1 only when Users has at most one row and user 1
 * has an empty password and NULL salt; otherwise Result is 0.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	[Migration(3211, "#4597: esAuthenticationController - clean up and security")]
	public class Migration3211 : Migration
	{
		public override void Up()
		{
			// The procedure is dropped first because CREATE PROCEDURE fails on an existing name.
			// With two users the count test returns 0 at once, and with no users the existence
			// test finds nothing, so Result is also 0.
			Execute.Sql(@"IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'CheckFirstInstall')
DROP PROCEDURE CheckFirstInstall
GO

CREATE PROCEDURE [dbo].[CheckFirstInstall]
(
 @Result bit OUTPUT
)
AS

/*
@Result values:
 0 - already exists
 1 - OK
*/

SET @Result = 0 -- NOT OK

DECLARE @cnt int

SELECT @cnt = COUNT(*) FROM [dbo].[Users]

IF (@cnt > 1)
BEGIN
 RETURN
END

-- check
IF EXISTS(SELECT [UserID] FROM [dbo].[Users] WHERE [Password] = '' AND [Salt] IS NULL AND UserId=1)
BEGIN
 SET @Result = 1
 RETURN
END

RETURN
GO
");
		}
		public override void Down()
		{
		}
	}
}

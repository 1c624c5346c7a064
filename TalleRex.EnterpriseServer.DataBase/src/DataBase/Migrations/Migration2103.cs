/*
 * Migration 2103 redefines ResetRecoveryPassword and adds VerifyRestorePassword, which both run
 * master-key statements built from a password parameter.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(2103, "Change ResetRecoveryPassword procedure")]
    public class Migration2103 : Migration
    {
        public override void Up()
        {
            // Each procedure doubles single quotes in the password so that it stays inside the
            // quoted literal of the dynamic statement.
            Execute.Sql(@"
ALTER PROCEDURE [dbo].[ResetRecoveryPassword](
	@NewPassword NVARCHAR(MAX)
)
AS
	
	DECLARE @SQL NVARCHAR(MAX) = 
	'ALTER MASTER KEY REGENERATE WITH ENCRYPTION BY PASSWORD = ''' + REPLACE(@NewPassword, '''', '''''') + ''''

	EXEC sp_ExecuteSQL @SQL
GO

CREATE PROCEDURE [dbo].[VerifyRestorePassword]
(
	@OldPassword NVARCHAR(MAX)
)
AS
	DECLARE @SQL NVARCHAR(MAX) = 
	'open master key decryption by password = ''' + REPLACE(@OldPassword, '''', '''''') + ''''

	EXEC sp_ExecuteSQL @SQL
GO
            ");
        }

        /// <summary>
        /// Rolling back leaves both procedures as they are.
        /// </summary>
        public override void Down()
        {
        }
    }
}

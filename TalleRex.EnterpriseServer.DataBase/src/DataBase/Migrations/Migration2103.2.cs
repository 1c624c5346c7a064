/*
 * Redefines ResetRecoveryPassword to regenerate the database master key under a new password, and
 * adds VerifyRestorePassword, which opens the master key with a supplied password.
 */
using FluentMigrator;


namespace TalleRex.EnterpriseServer.Database.Migrations
{
    [Migration(2103, "Change ResetRecoveryPassword procedure")]
    public class Migration2103 : Migration
    {
        public override void Up()
        {
            // Each password is spliced into statement text with every single quote doubled, so
            // ab'c becomes the literal 'ab''c'.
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

        public override void Down()
        {
        }
    }
}

/*
 * Redefines the EncryptDevice procedure to encrypt DeviceInfo.Info and Device.ApiKey between
 * opening and closing the key.
 */
using FluentMigrator;
using FluentMigrator.Expressions;
using FluentMigrator.Runner;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4484, "#13073: Maintenance Mode Prevents Access to Encrypt Sensitive Data Functionality")]
    public class Migration4484 : Migration
    {
        public override void Up()
        {
            // Rows are updated only where decrypting yields NULL, which marks them as not yet
            // encrypted, so running the procedure again leaves already encrypted values alone.
            Execute.Sql(@"

ALTER PROCEDURE [dbo].[EncryptDevice]
AS
BEGIN
	EXEC OpenCYNEDEXKey
	
	UPDATE [dbo].[DeviceInfo]
	SET [Info] = dbo.CYNEDEXEncryptBigString(Info)
	WHERE dbo.CYNEDEXDecryptBigString(Info) is NULL
				
	UPDATE [dbo].[Device]
	SET	[ApiKey] = dbo.CYNEDEXEncryptString(ApiKey) 
	WHERE dbo.CYNEDEXDecryptString(ApiKey) is NULL AND ApiKey IS NOT NULL 
	
	EXEC CloseCYNEDEXKey
RETURN

END
GO

                ");
        }

        public override void Down()
        {
        }
    }
}

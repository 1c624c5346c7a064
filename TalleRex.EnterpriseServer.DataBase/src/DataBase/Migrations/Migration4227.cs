/*
 * Drops SetDeviceInfo if it exists and creates it again. The new body writes @Info, encrypted by
 * dbo.NewBigFieldEncrypt, into the DeviceInfo row whose ID equals @Id, between the key open and
 * close calls. It changes nothing when no row matches.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4227, "#1880: Devices table refactoring - 1")]
    public class Migration4227 : Migration
    {
        public override void Up()
        {
            Execute.Sql(@"
IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'SetDeviceInfo')
DROP PROCEDURE SetDeviceInfo
GO
CREATE PROCEDURE [dbo].[SetDeviceInfo]
(
	@Id int,
	@Info NVARCHAR(MAX)
)
AS
EXEC OpenCYNEDEXKey

	UPDATE DeviceInfo
	SET [Info] = dbo.NewBigFieldEncrypt(@Info)
	WHERE ID = @Id

EXEC CloseCYNEDEXKey
GO
");
        }

        public override void Down()
        {
        }
    }
}

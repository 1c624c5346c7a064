/*
 * Fills DeviceInfo.DateOfLastWindowsUpdate from the date held in the decrypted Info JSON, with the
 * update run between the dbo.OpenCYNEDEXKey and dbo.CloseCYNEDEXKey calls.
 */
using System.Linq;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	[Migration(4821, "Backfill DeviceInfo.DateOfLastWindowsUpdate from encrypted Info JSON for devices that have not yet checked in since column was added")]
	public class Migration4821 : Migration
	{
		public override void Up()
		{
			// Only rows with no date yet are touched; TRY_CONVERT with style 127 yields NULL
			// rather than failing when the JSON value is missing or not an ISO 8601 date.
			Execute.Sql(@"
exec dbo.OpenCYNEDEXKey;
GO

UPDATE DeviceInfo
SET DateOfLastWindowsUpdate = TRY_CONVERT(
    DATETIME,
    JSON_VALUE(dbo.CYNEDEXDecryptBigString(Info), '$.SystemInfo.Updates.DateOfLastWindowsUpdate'),
    127
)
WHERE DateOfLastWindowsUpdate IS NULL
  AND Info IS NOT NULL;
GO

exec dbo.CloseCYNEDEXKey;
GO
");
		}

		public override void Down()
		{
		}
	}
}

/*
 * Drops four dbo stored procedures, each in its own GO batch behind a sys.objects existence check,
 * so the script runs whether or not each procedure is present.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	[Migration(3396, "#10213, Removing unused procedures")]
	public class Migration3396 : Migration
	{
		public override void Up()
		{
			Execute.Sql(@"
IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetCustomFields')
    DROP PROCEDURE [dbo].[GetCustomFields]
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'AddCustomField')
    DROP PROCEDURE [dbo].[AddCustomField]
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'UpdateCustomField')
    DROP PROCEDURE [dbo].[UpdateCustomField]
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'DeleteCustomField')
    DROP PROCEDURE [dbo].[DeleteCustomField]
GO
");
		}

		/// <summary>
		/// Down is empty, so rolling back does not recreate the dropped procedures.
		/// </summary>
		public override void Down()
		{
		}
	}
}

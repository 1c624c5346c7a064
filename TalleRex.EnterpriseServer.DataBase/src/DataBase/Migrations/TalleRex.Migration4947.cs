/*
 * Adds a nullable INT TicketId column to DeviceDiagnosticBundles. COL_LENGTH returns NULL only
 * when the column is missing, so a rerun skips the ALTER.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	[Migration(4947, "#16846 Add DeviceDiagnosticBundles.TicketId")]
	public class Migration4947 : Migration
	{
		public override void Up()
		{
			Execute.Sql(@"
IF COL_LENGTH('dbo.DeviceDiagnosticBundles', 'TicketId') IS NULL
BEGIN
    ALTER TABLE [dbo].[DeviceDiagnosticBundles] ADD [TicketId] INT NULL
END
GO
");
		}

		public override void Down() => throw new NotImplementedException();
	}
}

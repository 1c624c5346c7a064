/*
 * Adds a non-null ListName column to SharepointOnlineMappedDrives when it is missing, and fills
 * each existing row with its ListId cast to text. Down refuses to roll back.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	[Migration(3351, "#5671: Cloud Folders based on Sharepoint Online - fix1")]
	public class Migration3351 : Migration
	{
		public override void Up()
		{
			// The UPDATE runs through sp_executesql so it compiles only after the ALTER has added
			// the column.
			Execute.Sql(@"
IF NOT EXISTS(SELECT * FROM sys.columns WHERE [name] = N'ListName' AND [object_id] = OBJECT_ID(N'SharepointOnlineMappedDrives'))
	BEGIN
		ALTER TABLE [dbo].[SharepointOnlineMappedDrives] ADD [ListName] NVARCHAR (512) NOT NULL DEFAULT '';
		EXECUTE sp_executesql N'UPDATE [dbo].[SharepointOnlineMappedDrives] SET ListName = CAST(ListId as nvarchar(512))';
	END
GO");
		}

		public override void Down()
		{
			throw new NotSupportedException();
		}
	}
}

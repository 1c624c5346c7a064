/*
 * Creates MissedMailboxItemClasses, which holds a bigint Counter per ClassName. ClassName is the
 * clustered primary key, so each name appears at most once, and the sys.tables check skips
 * creation when the table exists.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	[Migration(3222, "Add table for log missed mailboxes items while archiving (#4800)")]
	public class Migration3222 : Migration
	{

		public override void Up()
		{
			Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM sys.tables WHERE name = 'MissedMailboxItemClasses')
BEGIN
	CREATE TABLE [dbo].[MissedMailboxItemClasses](
		[ClassName] nvarchar(256) NOT NULL,
		[Counter] bigint NOT NULL,
		CONSTRAINT [PK_MissedMailboxItemClasses] PRIMARY KEY CLUSTERED 
		(
			[ClassName] ASC
		)
	)
END
GO

");
		}

		public override void Down()
		{
		}
	}
}
